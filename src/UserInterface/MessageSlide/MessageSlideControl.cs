/*
 * One entry in the messages list. Init fills the header widgets from MessageSlideData and keeps
 * the data. Apply runs the data's accept action, removes the message through SocialConduit and
 * destroys the entry. Each widget field is optional and is filled only when assigned.
 */
using SocialModule;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface.MessageSlide
{
    public class MessageSlideControl : MonoBehaviour
    {
        [SerializeField]
        private Text _subtext;

        [SerializeField]
        private Image _pic;

        [SerializeField]
        private Transform _iconParent;

        [SerializeField]
        private Text _buttonText;

        [SerializeField]
        private Text _headerText;

        private MessageSlideData _data;

        /// <summary>
        /// The header is filled before _data is stored. Apply needs Init to have run first.
        /// </summary>
        public virtual void Init(MessageSlideData data)
        {
            PopulateHeader(data);
            _data = data;
        }

        /// <summary>
        /// acceptAll is passed on to the accept action. The messages popup passes true when
        /// accepting everything.
        /// </summary>
        public void Apply(bool acceptAll = false)
        {
            if (_data.onAccept == null)
            {
                Debug.LogError("Message slide data has not been given an action");
                return;
            }

            _data.onAccept(acceptAll);
            // The message is removed only after its action has run. Without an action, nothing is
            // removed and the slide stays.
            SocialConduit.RemoveMessage(_data.message);
            Close();
        }

        protected void PopulateHeader(MessageSlideData data)
        {
            if (_subtext != null)
            {
                _subtext.text = data.text;
            }

            if (_pic != null)
            {
                // The picture comes from the first of these that applies: a given sprite, then a
                // profile picture fetched by avatar id, then the bundled support avatar.
                if (data.pic)
                {
                    _pic.sprite = data.pic;
                }
                else if (!string.IsNullOrEmpty(data.avatarId))
                {
                    SocialModule.SocialNetwork.Service.RetrieveProfilePicture(data.avatarId, (result, pic) =>
                        {
                            // The fetch is asynchronous. Unity's overloaded null check skips the
                            // callback if this slide was destroyed in the meantime.
                            if (this == null)
                            {
                                return;
                            }

                            if (result.Succeeded)
                            {
                                _pic.sprite = SpriteTools.SpriteFromTexture(pic);
                            }
                        });
                }
                else
                {
                    _pic.sprite = Resources.Load<Sprite>("Messages_Support_Avatar");
                    // The support avatar also hides the image on its parent and takes its sprite's
                    // native size.
                    Image background = _pic.transform.parent.GetComponent<Image>();
                    background.enabled = false;
                    _pic.SetNativeSize();
                }
            }

            if (_headerText != null)
            {
                _headerText.text = data.title;
            }

            if (_iconParent != null && data.icon != null)
            {
                // A copy of the icon prefab is placed under the icon parent, keeping its local
                // layout.
                GameObject headerIcon = Instantiate(data.icon);

                if (headerIcon != null)
                {
                    headerIcon.transform.SetParent(_iconParent, false);
                }
            }

            if (_buttonText != null)
            {
                // buttonText is a localization term that is looked up here, not display text.
                _buttonText.text = I2.Loc.ScriptLocalization.Get(data.buttonText);
            }
        }

        public void Close()
        {
            Destroy(this.gameObject);
        }
    }
}
