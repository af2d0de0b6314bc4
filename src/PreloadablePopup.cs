/*
 * Lets a popup reuse an already spawned control instead of loading its resource. When PreloadedUi
 * is set, SpawnUi binds that control to this popup and begins it; otherwise it falls back to the
 * base spawning.
 */
using UnityEngine;
using UserInterface.System;

public abstract class PreloadablePopup<T> : Popup where T : PopupControl
{
	//~~~~~~~~~~~~~~~~~~~~~~~~
  #region Properties

  protected T PreloadedUi { get; set; }

  #endregion

  //~~~~~~~~~~~~~~~~~~~~~~~~
  #region Methods

  protected override void SpawnUi(string resourceName)
	{
		if (PreloadedUi == null)
		{
      base.SpawnUi(resourceName);
      return;
		}

		SpawnedUi = PreloadedUi.gameObject;
		SpawnedControl = PreloadedUi;

		if (SpawnedControl == null)
		{
			return;
		}

		SpawnedControl.Base = this;
		SpawnedControl.BeginPopup();
	}

  #endregion
}
