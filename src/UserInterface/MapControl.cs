/*
 * Entry points for the map screen's buttons: each one opens a popup through PopupMachine or
 * switches scene state through StateMachine. The invite and send-lives actions first check the
 * social login, and show a connect-help popup instead while the player is signed out.
 */
using I2.Loc;
using ParseModule;
using SocialModule;
using UnityEngine;
using UserInterface;
using UserInterface.Store;
using UserInterface.System;

namespace UserInterface
{
	/// <summary>
	/// Controls the 3D Map's UI Events.
	/// </summary>
	public class MapControl : UiControl
	{
		private const int _MAP_AMOUNT = 3;
        private const int _MAP_SIZE = 320;
		
		public void BackToMenu ()
		{
			PopupMachine.Spawn (new MenuPopup());
		}

		public void BuyMoreLives ()
		{
			PopupMachine.Spawn (new LifePopup (false));
		}

		public void OpenStore ()
		{
			StorePopup.SpawnGoldStore (true);
		}

		public void OpenBoosterStore()
		{
			StorePopup.SpawnBoosterStore (true);
		}

		public void OpenMessages ()
		{
			PopupMachine.Spawn (new MessagesPopup ());
		}
		
		public void OpenInvites()
		{
			var service = SocialNetwork.Service;
			// When signed out, a help popup keyed to the requested action opens and the method
			// stops there.
			if(!service.IsLoggedIn)
			{
				PopupMachine.Spawn(new ConnectHelpPopup("CONH_InviteFriends"));
				return;
			}

			PopupMachine.Spawn(new InviteFriendsPopup());
		}

		public void OpenSendLives()
		{
			var service = SocialNetwork.Service;
			if(!service.IsLoggedIn)
			{
				PopupMachine.Spawn(new ConnectHelpPopup("CONH_SendLives"));
				return;
			}

			PopupMachine.Spawn(new SendLivesPopup(null));
		}

		public void OpenOptions ()
		{
			PopupMachine.Spawn (new MenuPopup (), true);
		}

		public void OpenBestiary ()
		{
			StateMachine.LoadNewState (new BestiaryState ());
		}

		public void LoadTotemScene ()
		{
			StateMachine.LoadNewState (new TotemState ());
		}

		/// <summary>
		/// Runs an action without interfering with events.
		/// </summary>
		/// <param name="run">The event to run.</param>
		public void RunSplineDelay (global::System.Action run)
		{
			// The action runs in a coroutine that yields once, so it executes on the next frame
			// rather than inside the caller's current event handling; a null action is ignored.
			this.StartCoroutine (RunSpline (run));
		}

		private global::System.Collections.IEnumerator RunSpline (global::System.Action run)
		{
			yield return null;
			if (run != null)
			{
				run ();
			}
		}
	}
}
