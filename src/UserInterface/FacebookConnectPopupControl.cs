/*
 * Starts the login through its popup once the opening animation finishes. Escape does nothing
 * here, so the back action can't dismiss the popup mid-login.
 */
using System;
using System.Collections;
using UnityEngine;
using SocialModule;

namespace UserInterface
{
    public class FacebookConnectPopupControl : AnimatedPopupControl
    {
        public void TestFakeConnect(Action callback)
        {
            // The coroutine runs on this component, so it stops if the object is destroyed or
            // deactivated within 1.5 seconds, and the callback is then never called.
            StartCoroutine(FakeConnect(callback));
        }

        private IEnumerator FakeConnect(Action callback)
        {
            yield return new WaitForSeconds(1.5f);

            if (callback != null)
            {
                callback();
            }
        }

        public override void BeginPostAnimation()
        {
            base.BeginPostAnimation();

            var popup = GetPopup<FacebookConnectPopup>();
            popup.Connect();
        }

        public override void Escape()
        {
        }
    }
}
