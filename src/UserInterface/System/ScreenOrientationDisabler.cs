/*
 * Shows its game object only in the chosen orientation. Start applies the resolution detector's
 * current state once and subscribes to resolution changes, and OnDestroy unsubscribes. Each update
 * activates the object when the portrait flag matches _enableWhenIn and deactivates it otherwise.
 */
using UnityEngine;

namespace UserInterface.System
{
	public class ScreenOrientationDisabler : MonoBehaviour
	{
		//~~~~~~~~~~~~~~~~~~~~~~~~
		#region Definitions

		private enum Orientation
		{
			Portrait,
			Landscape
		}

		#endregion

		//~~~~~~~~~~~~~~~~~~~~~~~~
		#region Variables

		[SerializeField] private Orientation _enableWhenIn = Orientation.Portrait;

		#endregion

		//~~~~~~~~~~~~~~~~~~~~~~~~
		#region Methods

		//~~~~~~~~~~~~~~~~~~~~
		#region Mono Methods

		private void Start()
		{
			UpdateOrientation( ResolutionDetector.Instance.CurrentResolution, ResolutionDetector.IsPortrait() );

			// Subscribing after the first update means the current state is applied even if no
			// change ever occurs.
			ResolutionDetector.ResolutionChanged += UpdateOrientation;
		}

		private void OnDestroy()
		{
			ResolutionDetector.ResolutionChanged -= UpdateOrientation;
		}

		#endregion

		//~~~~~~~~~~~~~~~~~~~~
		#region Orientation Logic

		private void UpdateOrientation( IntVector2 newRes, bool isPortrait )
		{
			if ( isPortrait )
			{
				// Deactivating the object does not unsubscribe it, so a later change back to the
				// chosen orientation can reactivate it.
				gameObject.SetActive( _enableWhenIn == Orientation.Portrait );
			}
			else
			{
				gameObject.SetActive( _enableWhenIn == Orientation.Landscape );
			}
		}

		#endregion
		#endregion
	}
}
