/*
 * Bestiary UI state that loads the Bestiary scene and its UI. It passes the star counts to
 * BestiaryControl before Init, then records the owned stars as seen so the same notifications
 * don't show next time. Escape returns to the map through the control.
 */
using UserInterface.System;
using UnityEngine;

namespace UserInterface.System
{
    /// <summary>
    /// Bestiary user interface state.
    /// </summary>
    public class BestiaryState : UiState
    {
        public override string SceneToLoad { get { return "Bestiary"; } }

        /// <summary>
        /// Store our bestiary control resource
        /// </summary>
        protected override string UiToLoad { get { return "BestiaryUi"; } }
		
        public override void BeginState()
        {
            base.BeginState();

            var bestiaryControl = GetControl<BestiaryControl>();
            if (bestiaryControl != null)
            {
                // This must come before Init, which pushes these values to the tab groups.
                bestiaryControl.SetNotificationData(BestiaryMediator.LastSeen, BestiaryMediator.StarsOwned);
                bestiaryControl.Init();
            }

            // Runs after Init has already used the old LastSeen value.
            BestiaryMediator.LastSeen = BestiaryMediator.StarsOwned;
            BestiaryMediator.ResetNotifications();
        }

        public override void Escape()
        {
            base.Escape();

            var bestiaryControl = GetControl<BestiaryControl>();
            if (bestiaryControl == null)
                return;
            
            bestiaryControl.BackToMenu();
        }
    }
}
