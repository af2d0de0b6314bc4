/*
 * Holds a picture type plus width and height, sent as query parameters when requesting Facebook
 * profile pictures.
 */
namespace SocialModule.Network
{
    public class PictureDimentions
    {
        #region Members

        public PictureSize size;
        public int width, height;

        #endregion

        #region Constructors

        public PictureDimentions(PictureSize size, int width, int height)
        {
            this.size = size;
            this.width = width;
            this.height = height;
        }

        #endregion
    }
}
