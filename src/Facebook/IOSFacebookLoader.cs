/*
 * Supplies the iOS Facebook implementation to the loader base class by fetching an IOSFacebook
 * component through FBComponentFactory.
 */
using UnityEngine;

namespace Facebook
{
    public class IOSFacebookLoader : global::FB.CompiledFacebookLoader
    {
        protected override IFacebook fb
        {
            get
            {
                return FBComponentFactory.GetComponent<IOSFacebook>();
            }
        }
    }
}
