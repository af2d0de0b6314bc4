/*
 * Sizes and places a scroll bar inside barTrack every LateUpdate, using ElementTiler state. The
 * bar shrinks linearly from the full track to 10% as the content exceeds the viewport by 0 to 10
 * viewport heights. Its position combines the number of rows tiled past with the fraction of the
 * way to the next tiling trigger.
 */
using UnityEngine;

public class ScrollBar : MonoBehaviour {

	public ElementTiler tiler;
	public RectTransform bar;
	public RectTransform barTrack;

	const float minHeight = 0.1f;
	/// <summary>
	/// Excess content, in viewport heights, at which the bar reaches its smallest size.
	/// </summary>
	const float contentHeightAtMax = 10;

	void LateUpdate() {
		SetScrollBar();
	}

	void SetScrollBar() {
		// Determine height of bar
		float barHeight = barTrack.sizeDelta.y * DetermineSize();
		bar.sizeDelta	= new Vector2(bar.sizeDelta.x, barHeight);
		
		// Determine position of bar
		float position = DeterminePosition();
		// Position 0 puts the bar at the top of the track; position 1 moves it down by the track
		// height minus the bar height, so the bottom edges meet.
		Vector2 anchoredPos = new Vector2(0, Mathf.Lerp(0, -barTrack.sizeDelta.y + barHeight, position));
		bar.anchoredPosition = anchoredPos;
	}

	#region Determine Bar State

	/// <summary>
	/// Example: 20 rows and 6 panels leave 14 extra rows; position 7 with tile fraction 0.5 gives
	/// 7/15 + 0.5/14 ≈ 0.50.
	/// </summary>
	float DeterminePosition() {
		// Might be def/0 warning
		if (tiler.VirtualRows == 0) { return 0f; }
		
		// [!] Could not divide by 0 if boundHeight > virtualHeight [!]
		// Determine whether there are more element rows than panels in the tiler
		int extraRowsActual = tiler.VirtualRows - tiler.PanelAmount;
		// With as many panels as rows nothing tiles, so the Scroller's normalised scroll is used
		// directly and NaN is read as 0.
		if (extraRowsActual == 0) { 
			// Handle NaN case in case of error div by 0 error
			return float.IsNaN(tiler.scroller.NormalisedScroll) ? 0f : tiler.scroller.NormalisedScroll;  
		}
		// Log current progression through tiler without consideration of how many panels
		float current = (float) tiler.CurrentPos / (extraRowsActual + 1);
		// Normalised height [0, panelHeight] that describes how far through the tiler we are  + 1 becomes an extra webtile 
		// to fill up the web panel as we web only the extra rows
		float tilePos = tiler.NormalisedTilePos;

		// Set bar position
		return current + (1f/(extraRowsActual) * tilePos);
	}

	/// <summary>
	/// Example: 30 rows of height 100 over bounds 500 give (3000 - 500) / 500 = 5, then 5 / 10 =
	/// 0.5, and Lerp(1, 0.1, 0.5) gives a size of 0.55.
	/// </summary>
	float DetermineSize() {
		// Found to be the smallest amount of virtual rows that dont need to be scrolled to
		// Internal elements get webbed into visibility if virtual count falls below this
		float contentMinCap = (tiler.VirtualRows * tiler.PanelHeight - tiler.scroller.BoundsHeight) / (tiler.scroller.BoundsHeight);

		// Clamp and scale 10 to [0,1] for linerisation
		float normalisedLinearisedSize = Mathf.Clamp(contentMinCap, 0f, contentHeightAtMax);
		normalisedLinearisedSize /= contentHeightAtMax;

		// Scale height down from inverse of powered contentMinCap
		return Mathf.Lerp(1, minHeight, normalisedLinearisedSize);
	}

	#endregion
}
