using UnityEngine;
using System;
using System.Collections;
using UserInterface.System;

namespace UserInterface
{
	/// <summary>
	/// A generic Icon to be used by the Map and the Roadblock Map.
	/// </summary>
	public class Icon : MonoBehaviour
	{
		#region Public Variables

		/// <summary>
		/// The LevelData held by this Icon.
		/// </summary>
		internal LevelData _iconData;

		#endregion
		#region Private Variables

		/// <summary>
		/// Is the Icon locked?
		/// </summary>
		private bool _locked = false;

		/// <summary>
		/// Is the button held down?
		/// </summary>
		private bool _buttonDown;

		/// <summary>
		/// The position of the camera when the user's mouse was pressed down.
		/// </summary>
		private Vector3 mouseDownCamPos;

		#endregion
		#region Open Functions

		/// <summary>
		/// Opens the icon's popup if available, or performs a "locked" shake if not available.
		/// </summary>
		public void OpenQuest ()
		{
			if (_locked)
			{
				OpenLocked ();
			}
			else
			{
				Open ();
			}
		}

		/// <summary>
		/// Called when the user clicks the Icon, but it is locked.
		/// </summary>
		internal virtual void OpenLocked ()
		{
            PopupMachine.Spawn(
                new GenericTextPopup(
                    I2.Loc.ScriptLocalization.Get("MAP_LockedTitle"),
                    I2.Loc.ScriptLocalization.Get("MAP_Locked"),
                    I2.Loc.ScriptLocalization.Get("MAP_Okay"),
                    null
                ),
                true
            );
        }

		/// <summary>
		/// Called when the user clicks the Icon, and it is unlocked.
		/// </summary>
		internal virtual void Open ()
		{

		}

		#endregion
		/// <summary>
		/// Sets this Icon to use specific data, based on map and quest.
		/// </summary>
		/// <param name="map">The level's map. </param>
		/// <param name="quest">The level's quest. </param>
		public void SetLevelData (int map, int quest)
		{
			_iconData = new LevelData (map, quest);

			if (_iconData.CompareTo (MapConstants.MaximumLevel) > 0){
				gameObject.SetActive (false);
				return;
			}

			if (!gameObject.activeSelf){
				gameObject.SetActive (true);
			}

			Refresh ();
		}

		/// <summary>
		/// Refreshes the UI to the data we want.
		/// </summary>
		internal virtual void Refresh ()
		{
			SetLockedStatus ();
		}

		/// <summary>
		/// Sets the Icon to locked, or unlocked.
		/// </summary>
		public void SetLockedStatus ()
		{
			// Don't proceed if we're still loading.
			if (StateMachine.State == null)
			{
				SetLocked ();
				return;
			}
			
			// Is the player further than this level?
			if (_iconData.CompareTo (StorageMediator.UnlockedProgress) > 0){
				SetLocked ();
			} else {
				SetUnlocked ();
			}
		}

		/// <summary>
		/// Sets the Icon to unlocked.
		/// </summary>
		public void SetUnlocked ()
		{
			SetLocked (false);
		}

		/// <summary>
		/// Sets the icon to locked.
		/// </summary>
		internal virtual void SetLocked (bool isLock = true)
		{
			_locked = isLock;
		}

		#region Events

		#region Mouse Events

		/// <summary>
		/// Called when the user presses the button.
		/// </summary>
		internal virtual void ButtonDown ()
		{
			_buttonDown = true;
			mouseDownCamPos = Camera.main.transform.position;
		}

		/// <summary>
		/// Called when the user releases the button.
		/// </summary>
		internal virtual void ButtonUp ()
		{
			// Not loaded? return.
			if (StateMachine.State == null)
			{
				return;
			}

			// Did we just click this button.
			if (_buttonDown && Vector3.Distance(Camera.main.transform.position, mouseDownCamPos) < 0.25f)
			{
				// clicked
				if (!_locked)
				{
					Open ();
				}
				else
				{
					OpenLocked ();
				}
			}
			_buttonDown = false;
		}
		#endregion

		#region Utilities

		/// <summary>
		/// Is the icon the current quest?
		/// </summary>
		public bool IsCurrent ()
		{

			return new LevelData(_iconData.map, _iconData.quest, 0).CompareTo(StorageMediator.UnlockedProgress) == 0;

		}

		#endregion

		#region Unity Callbacks
		
		private IEnumerator OnMouseDown()
		{
			yield return new WaitForEndOfFrame();
			if (!PopupMachine.IsPopupActive && !UICollisionNet.BlockWorldInput)
			{
                ButtonDown();
			}
		}
		
		private IEnumerator OnMouseUp()
		{
			yield return new WaitForEndOfFrame();
			if (!PopupMachine.IsPopupActive && !UICollisionNet.BlockWorldInput)
			{
                ButtonUp();
			}
		}
		#endregion
		#endregion
	}
}
