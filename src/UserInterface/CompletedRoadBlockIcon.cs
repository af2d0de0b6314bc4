using UnityEngine;
using I2.Loc;
using UserInterface.System;

namespace UserInterface
{
	/// <summary>
	/// The Icon for completed Roadblocks.
	/// </summary>
	public class CompletedRoadBlockIcon : Icon
	{
		#region Trip Wires

		[SerializeField]
		private Animation anim;

		#endregion

		#region Events

		/// <summary>
		/// Called when the user clicks the Icon and it is not locked.
		/// </summary>
		internal override void Open ()
		{
			PopupMachine.Spawn (new CompletedRoadblockPopup (_iconData));
		}

		/// <summary>
		/// Called when the user presses the button.
		/// </summary>
		internal override void ButtonDown ()
		{
			anim.Play ("ButtonDown");
			base.ButtonDown ();
		}

		/// <summary>
		/// Called when the user releases the button.
		/// </summary>
		internal override void ButtonUp ()
		{
			anim.Play ("ButtonUp");
			base.ButtonUp ();
		}

		#endregion
	}

}
