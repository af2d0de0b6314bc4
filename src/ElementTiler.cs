/*
 * Recycles a fixed set of panel objects so they can show a longer list of data rows. SetUp clones
 * panelTemplate just often enough to cover the Scroller's visible height plus one. Every
 * LateUpdate the tiler compares the content's anchored y with two trigger values. When the content
 * crosses one, the panel at one end is moved to the other end by sibling index, _currentPos shifts
 * by one, the layout is rebuilt, the scroll is pulled back one panel and the ContentUpdater
 * refills the moved panel. Child order in scrollingWindow must match _currentPos, so UpdatePanels
 * and JumpToPage reorder the children before changing it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ElementTiler : MonoBehaviour {
	/// <summary>
	/// Number of panel objects created; SetUp caps it at the data length, so a short list gets one
	/// panel per row.
	/// </summary>
	private int _panelAmount;
	public int PanelAmount { get { return _panelAmount; } }
	/// <summary>
	/// Total data rows the panels stand for; CanTile stops forward tiling at _virtualRows -
	/// _panelAmount.
	/// </summary>
	private int _virtualRows;
	public GameObject panelTemplate;
	public RectTransform scrollingWindow;
	public LayoutGroup layout;
	public Scroller scroller;
	public bool panelDimensionsFromLayout = true;

	/// <summary>
	/// Receives a panel index and the data row that panel should now show; UpdateChild derives the
	/// panel index as row % _panelAmount.
	/// </summary>
	public delegate void ContentUpdater(int child, int data);

	/// <summary>
	/// x is the lower and y the upper anchored-y limit, and y - x is always _panelHeight; crossing
	/// either limit tiles one panel.
	/// </summary>
	private Vector2 _panelTileTriggers;
	/// <summary>
	/// Data row shown by the first visible panel.
	/// </summary>
	private int _currentPos;
	public int CurrentPos { get { return _currentPos; } }
	public int VirtualRows { get { return _virtualRows; } }

	private float _panelHeight;
	public float PanelHeight { get { return _panelHeight; } }
	public Vector2 PanelTileTriggers { get { return _panelTileTriggers; } }
	/// <summary>
	/// Gives 0 at trigger x and 1 at trigger y, clamped by InverseLerp; ScrollBar uses it as the
	/// fraction of the way to the next tiling step.
	/// </summary>
	public float NormalisedTilePos { get { return Mathf.InverseLerp(_panelTileTriggers.x, _panelTileTriggers.y, scrollingWindow.anchoredPosition.y); } }

	
	/// <summary>
	/// True when the content pivot y is 1, meaning the content is anchored at the top and children
	/// run top to bottom.
	/// </summary>
	private bool _topDownList;
	// Update function that is called when a panel is looped
	private ContentUpdater _contentUpdater;

	/// <summary>
	/// Returns the panels in creation order, and the caller indexes them with the same numbers the
	/// ContentUpdater later receives; scrolling is only fully ready when callback runs, a frame
	/// later.
	/// </summary>
	public GameObject[] SetUp(int dataLength, ContentUpdater contentUpdater, Action callback = null) {
		_virtualRows = dataLength;
		_contentUpdater = contentUpdater;

		_panelHeight = FindPanelHeight();
		_topDownList = Mathf.Approximately(scrollingWindow.pivot.y, 1);

		// Example: bounds 500 and panel height 120 give ceil(4.17) + 1 = 6 panels; with only 4
		// data rows, 4 panels are made.
		_panelAmount = Mathf.Min((Mathf.CeilToInt(scroller.BoundsHeight/_panelHeight) + 1), _virtualRows);
		Debug.Log(string.Format("{0} = {1} / {2} + 1", _panelAmount, scroller.BoundsHeight, _panelHeight));
		// Computed after _panelAmount because the trigger margin depends on the total panel
		// height.
		_panelTileTriggers = FindPanelTriggers();
		
		GameObject[] panels = new GameObject[_panelAmount];

		for (int i = 0; i < _panelAmount; ++i) {
			GameObject panel = Instantiate(panelTemplate);
			panel.name = "Panel" + i;
			panel.transform.SetParent(scrollingWindow, false);
			panel.transform.localScale = new Vector3(1f, 1f, 1f);
			panel.SetActive(true);
			// Correct layout hierarchy
			if (!_topDownList) { panel.transform.SetAsFirstSibling(); }
			panels[i] = panel;
		}
		// Destroy template after setup
		if (panelTemplate.activeInHierarchy) {
			// Only a template that is active in the scene hierarchy is destroyed; an inactive one
			// is left in place.
			DestroyImmediate(panelTemplate);
		}
		// Wait until we can trust the bounds height and set up default values
		StartCoroutine(WaitFrameAndSetUp(callback));

		// Returned before WaitFrameAndSetUp has run, so Scroller heights and infiniteScroll are
		// not set yet.
		return panels;
	}

	/// <summary>
	/// A null check makes the Scroller always allow scrolling.
	/// </summary>
	public void SetCanScrollCheck(Scroller.CanScrollCheck check) {
		scroller.canScrollCheck = check;
	}

	#region Setup

	/// <summary>
	/// Determine the height of each panel
	/// </summary>
	private float FindPanelHeight() {
		// With layout-driven sizes, only an exact GridLayoutGroup type gives a height, e.g. cell
		// 100 + spacing 20 = 120; with any other layout the template's own height is used.
		if (panelDimensionsFromLayout && layout.GetType() == typeof(GridLayoutGroup)) {
			GridLayoutGroup gridLayout = (GridLayoutGroup) layout;
			return gridLayout.cellSize.y + gridLayout.spacing.y;
		} else {
			LayoutElement element = panelTemplate.GetComponent<LayoutElement>();
			if (element != null) {
				// Uses the larger of the min and preferred heights.
				return Mathf.Max(element.minHeight, element.preferredHeight);
			} else {
				return panelTemplate.GetComponent<RectTransform>().rect.height;
			}
		}
	}

	/// <summary>
	/// Figure out the trigger points for tiling panels
	/// </summary>
	private Vector2 FindPanelTriggers() {
		// Margin is the extra gap at the end of the content bounds
		float margin = (_panelHeight * _panelAmount) - scroller.BoundsHeight;
		// We consider only a proportion of the total gap because the triggers could obstruct interation with objects
		// in edges of panels
		margin = (margin % _panelHeight) / 2 * .95f;

		// Layout can control panel padding - takes effect at content bounds
		float layoutBoundsEffect = layout.padding.top;
		// Example: 6 panels of 120 over bounds 500 leave a margin of 220; 220 % 120 = 100, /2 *
		// 0.95 = 47.5, and with top padding 10 this gives 57.5, so a top-down list gets triggers
		// (57.5, 177.5).
		float extensionDistance = margin + layoutBoundsEffect;

		// Top-pivot content scrolls through positive y, so the triggers sit above zero;
		// bottom-pivot content scrolls through negative y and gets the mirrored range.
		if (Mathf.Approximately(scrollingWindow.pivot.y, 1)) {
			return new Vector2(0 + extensionDistance, _panelHeight + extensionDistance);
		} else {
			return new Vector2(-_panelHeight - extensionDistance, 0 - extensionDistance);
		}
	}

	#endregion

	/// <summary>
	/// Changes the data length. It restores creation order, hides or re-shows panels, resets the
	/// scroll to 0 and sets _currentPos, and the Scroller re-reads the content height a frame
	/// later. It never calls the ContentUpdater, so the caller refills the panels.
	/// </summary>
	public void UpdatePanels(int dataLength, int currentPos) {
		RestoreInitialChildOrder();
		// Example: 6 panels showing 10 rows, changed to 3 rows: children 3 to 5 are hidden.
		if (dataLength < _panelAmount && dataLength < _virtualRows) {
			for (int i = dataLength; i < scrollingWindow.childCount; ++i) {
				scrollingWindow.GetChild(i).gameObject.SetActive(false);
			}
		} else if (_virtualRows < _panelAmount && dataLength > _virtualRows) {
			// Reactivate panels that are needed for new data
			for (int i = _virtualRows; i < Mathf.Min(dataLength, _panelAmount); ++i) {
				// Example: 6 panels with 3 rows, changed to 8 rows: children 3, 4 and 5 are shown
				// again.
				scrollingWindow.GetChild(i).gameObject.SetActive(true);
			}
		}
		scroller.NormalisedScroll = 0;

		_virtualRows = dataLength;
		_currentPos = currentPos;
		scroller.UpdateContentHeight();
	}

	/// <summary>
	/// Array is a displayed 0-5, then loop around to where it left in the last position
	/// </summary>
	/// <param name="page"></param>
	public void JumpToPage(int page) {
		// Lists the current children in creation order: after _currentPos forward tiles, panel i
		// sits at sibling (i - _currentPos) modulo the child count. It then places panel
		// (i + page) % panels at sibling i and asks the updater to show row i + page in that
		// panel. Example: 6 panels and page 8 put panel 2 first, showing row 8.
		int panels = scrollingWindow.childCount;
		List<Transform> children = new List<Transform>();

		// Record siblings to swap with according to diff
		for (int i = 0; i < panels; ++i) {
			int child = (i + panels - _currentPos % panels) % panels;
			children.Add(scrollingWindow.GetChild(child));
		}

		// Move current siblings to new positions
		// Delegate to updater function to reset container object (so that they can share containers when looping around)
		_currentPos = page;
		for (int i = 0; i < panels; ++i) {
			int child = (i + page) % panels;
			children[child].SetSiblingIndex(i);
			_contentUpdater(child, i + page);
		}
		// Scale the scroll positions up to avoid bouncing
		scroller.NormalisedScroll = 0.2f;
	}

	/// <summary>
	/// Each forward tile in a top-down list moves the first child to the end, and in a bottom-pivot
	/// list the last child to the front. Moving the other way _currentPos % _panelAmount times
	/// undoes those moves; for example, position 8 with 6 panels takes 2 moves. A list set up
	/// without rows has no panels to move.
	/// </summary>
	private void RestoreInitialChildOrder() {
		int tiled = _panelAmount > 0 ? _currentPos % _panelAmount : 0;
		for (int i = 0; i < tiled; ++i) {
			if (_topDownList) scrollingWindow.GetChild(_panelAmount - 1).SetAsFirstSibling();
			else scrollingWindow.GetChild(0).SetAsLastSibling();
		}
	}

	/// <summary>
	/// Waits until the layout has sized the content before the Scroller reads its heights. Setting
	/// infiniteScroll stops inertia from being cut off at the content edges.
	/// </summary>
	private IEnumerator WaitFrameAndSetUp(Action callback) {
		// Test height after layout source has been initialized
		yield return new WaitForEndOfFrame();
		scroller.SetUp();
		scroller.infiniteScroll = true;
		if (callback != null) {
			callback();
		}
	}

	/// <summary>
	/// tilingTop means a panel moves to the top to show an earlier row, which is allowed only while
	/// _currentPos &gt; 0. Bottom-pivot lists swap the meaning. Example: 20 rows and 6 panels stop
	/// forward tiling at position 14.
	/// </summary>
	private bool CanTile(bool tilingTop) {
		if (!_topDownList) tilingTop = !tilingTop;
		return tilingTop ? _currentPos > 0 : _currentPos < _virtualRows - _panelAmount;
	}

	// Use LateUpdate() since we want up to date values of the position of the panels
	// to be used in calculating which end of the spectrum to tile
	void LateUpdate() {
		UpdateTiler();
	}

	#region Inherited Actions
	/// <summary>
	/// The position is read once and x &lt; y, so at most one branch fires per frame; a fling past
	/// several panels is caught up one panel per frame.
	/// </summary>
	public void UpdateTiler() {
		// Normal default order is from top to bottom, otherwise bottom to top.
		// This determines the order that we remove panels.
		float position = scrollingWindow.anchoredPosition.y;
		bool tiled = false;
		
		// The content has moved past the upper trigger, so the list advances one row.
		if (position > _panelTileTriggers.y && CanTile(false)) {
			if (_topDownList) TileElement(false);
			else TileElementReverse(true);
			tiled = true;
		}
			

		if (position < _panelTileTriggers.x && CanTile(true)) {
			if (_topDownList) TileElement(true);
			else TileElementReverse(false);
			tiled = true;
		}



		// Fixes edgecases where panel retiles unnecessarily when we attempt to manually scroll beyond boundaries.
		bool underscrolling = scroller.NormalisedScroll < 0;
		bool overscrolling = scroller.NormalisedScroll > 1;
		// When nothing tiled and inertia is still carrying the content past the normalised 0..1
		// range, movement is stopped. With the button up, the Scroller then eases the content back
		// inside its bounds.
		if (!tiled && Mathf.Abs(scroller.Inertia) > 0) {
			if (underscrolling || overscrolling) scroller.StopMovement();
		}
	}

	/// <summary>
	/// Updates the value of the layout element at the source (the bottom)
	/// Dependent on physical ordering of sourceContent - current source is .. FirstSibling, and actual source the first visible sibling
	/// </summary>
	/// <param name="updateTop"></param>
	private void TileElement(bool updateTop) {
		// Top-down case. Moving to the top rotates the last child to index 0 and shows
		// _currentPos. Moving to the bottom rotates the first child to the end and shows
		// _currentPos + last index; for example, 6 panels with position 3 going to 4 show row 9.
		if (updateTop) {
			scrollingWindow.GetChild(LastChildNum()).SetSiblingIndex(0);
			_currentPos--;
			RefreshLayout(false);
			UpdateChild(_currentPos);
		} else {
			scrollingWindow.GetChild(0).SetSiblingIndex(LastChildNum());
			_currentPos++;
			RefreshLayout(true);
			UpdateChild(_currentPos + LastChildNum());
		}
	}

	/// <summary>
	/// Mirror of TileElement for bottom-pivot lists, whose children SetUp placed in reverse order,
	/// so moving the last child to the front advances the row.
	/// </summary>
	private void TileElementReverse(bool updateTop) {
		if (!updateTop) {
			scrollingWindow.GetChild(LastChildNum()).SetSiblingIndex(0);
			_currentPos++;
			RefreshLayout(false);
			UpdateChild(_currentPos + LastChildNum());
		} else {
			scrollingWindow.GetChild(0).SetSiblingIndex(LastChildNum());
			_currentPos--;
			RefreshLayout(true);
			UpdateChild(_currentPos);
		}
	}

	// Call the update action if provided
	private void UpdateChild(int position) {
		if (_contentUpdater != null) {
			// Each panel only ever shows rows congruent to its index modulo the panel count; for
			// example, row 9 with 6 panels goes to panel 3.
			_contentUpdater(position % _panelAmount, position);
		}
	}

	/// <summary>
	/// Counts inactive children too.
	/// </summary>
	private int LastChildNum() {
		return scrollingWindow.childCount - 1;
	}

	private void RefreshLayout(bool cycledTop) {
		// Scroll the calculated distance to take effect from the cycled panel height
		float scrollDistance = cycledTop ? 
			scroller.ScrollDistanceFromPanelHeight(_panelTileTriggers.x) : 
			scroller.ScrollDistanceFromPanelHeight(_panelTileTriggers.y);
		
		// Note - don't set above panel height, not using ContentScale method to avoid the settings
		if (layout != null) {
			// Disabling and re-enabling marks the LayoutGroup for rebuild, so panel positions
			// follow the new sibling order.
			layout.enabled = false;	
			layout.enabled = true;
		}
		// For top-pivot content this places the anchored y at |trigger|. After a forward tile the
		// content jumps from past trigger y back to trigger x, exactly one panel height, which
		// offsets the moved panel so the rows stay in place on screen.
		scroller.NormalisedScroll = scrollDistance;
	}

	#endregion

}
