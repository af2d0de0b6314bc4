/*
 * Popup descriptor for a roadblock that holds the level data and hands it to RoadblockPopupControl
 * through SetData when the popup begins. If the control isn't found, the data is not passed on.
 */
using I2.Loc;
using SocialModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

namespace UserInterface
{
	public class RoadblockPopup : Popup
	{
		protected override string UiToLoad
		{
			get
			{
				return "RoadblockPopup";
			}
		}

		public RoadblockPopup(LevelData data)
		{
			this._data = data;
		}

		public override void Begin()
		{
			base.Begin();
			RoadblockPopupControl control = base.GetControl<RoadblockPopupControl>();
			if (control == null)
			{
				return;
			}
			control.SetData(this._data);
		}

		private readonly LevelData _data;
	}
}
