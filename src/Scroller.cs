/*
 * Drags a content RectTransform vertically inside a bounds rect with the primary pointer. Past the
 * ends the drag is either elastic or clamped, a flick leaves inertia and the content eases back to
 * its bounds. Update drives everything: a press inside the bounds stops motion, a held button
 * moves the content and records velocity samples, a release turns the samples into _inertia, and
 * later frames play the inertia lerp or the return lerp. _contentBounds holds the allowed
 * anchored-y range, and ElementTiler may set NormalisedScroll while a lerp is running.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Scroller : MonoBehaviour {
	#region Properties
	/// <summary>
	/// Index 0 holds the newest sample; the array shifts once per frame while the button is held.
	/// </summary>
	private float[]			_velocitySamples	= new float[5];
	public  CanScrollCheck	canScrollCheck;
	public  ScrollType		scrollType;
	public  RectTransform	content;
	public  RectTransform	bounds;
	/// <summary>
	/// When true, Start skips SetUp and inertia is not cut off at the content edges.
	/// </summary>
	public	bool			infiniteScroll;

	/// <summary>
	/// A positive inspector value is used by BoundsHeight until UpdateHeights overwrites it.
	/// </summary>
	[SerializeField]
	private float _boundsHeight;
	private float _contentHeight;
	/// <summary>
	/// x is the lowest and y the highest allowed anchored y; one of the two is always 0.
	/// </summary>
	private Vector2 _contentBounds;

	private float _lastPosition;
	private float _mouseDownPos;
	private float _inertia;
	private float _inertiaDuration;

	/// <summary>
	/// Shared by the inertia and return lerps, which also share _startTime, _progression,
	/// _targetPos and _initalPos.
	/// </summary>
	private bool _lerping;
	private float _startTime;
	private float _progression;
	private float _targetPos;
	private float _initalPos;

	public delegate bool CanScrollCheck();

	private bool CanScroll { 
		get { 
			if (canScrollCheck == null) return true;
			return canScrollCheck();
		} 
	}
	/// <summary>
	/// Fraction of the screen height; on a 1920-pixel screen a flick must travel more than 19.2
	/// pixels.
	/// </summary>
	private const float		_TAP_THRESHOLD		= .01f;
	
	/// <summary>
	/// Seconds for the return lerp; also the weight given to the oldest velocity sample.
	/// </summary>
	const float				_RETURN_DURATION	= .2f;
	
	/// <summary>
	/// Clamped drags stop this far past the edge, so a release still sees the content out of bounds
	/// and the return lerp settles it.
	/// </summary>
	const float				_CLAMP_OVERLAP		= 0.01f;

	private AnimationCurve returnCurve  = AnimationCurve.EaseInOut(0, 0, 1, 1);
	public AnimationCurve inertiaCurve = AnimationCurve.EaseInOut(0, 1, 1, 1);

	// The force multiplier to the velocity for the final inertia force 
	public float         inertiaMultiplier = 500;

	public enum ScrollType { 
		Elastic, 
		Clamped 
	}
	#endregion
	#region Accessors
	/// <summary>
	/// Divides by the signed range length. With content 1000 and bounds 400, a top pivot gives
	/// range (0, 600), so y 300 reads 0.5; a bottom pivot gives (-600, 0), so y -300 also reads
	/// 0.5.
	/// </summary>
	public	float	NormalisedScroll	{	
		get	{ return content.anchoredPosition.y / (_contentBounds.y + _contentBounds.x);	}
		set	{ SetScrollPosition(value);	}
	}
	public float Inertia { get { return _inertia; } }

	/// <summary>
	/// Filled lazily from a LayoutElement's preferred height or the bounds rect and cached once
	/// positive, so ElementTiler can read it before SetUp.
	/// </summary>
	public float BoundsHeight { 
		get {
			if (_boundsHeight <= 0) {
				LayoutElement element = GetComponent<LayoutElement>();
				if (element != null) {
					_boundsHeight = element.preferredHeight;
				} else {
					_boundsHeight = bounds.rect.height;
				}
			}
			return _boundsHeight;
		}
	}
	#endregion

	#region Functional
	/// <summary>
	/// During a lerp, the start and target move by the same jump, so the lerp carries on from the
	/// new position.
	/// </summary>
	private void     SetScrollPosition(float normalizedPos) {
		if (!_lerping) {
			content.anchoredPosition = new Vector2(0, normalizedPos * (_contentBounds.y + _contentBounds.x));
		} else {
			float offset = content.anchoredPosition.y - (normalizedPos * (_contentBounds.y + _contentBounds.x));
			content.anchoredPosition = new Vector2(0, normalizedPos * (_contentBounds.y + _contentBounds.x));

			_initalPos	-= offset;
			_targetPos	-= offset;
		}
	}
	#endregion
	#region Main Code

	private void CalculateInertia() {
		_inertia = CalculateVelocity() * inertiaMultiplier;
	}

	/// <summary>
	/// The weights run 0.8, 0.65, 0.5, 0.35 and 0.2 from newest to oldest; the weighted sum is
	/// divided by 5.
	/// </summary>
	private float CalculateVelocity() {
		float velocity = 0;
		for (int i = 0; i < _velocitySamples.Length; ++i) {
			float sampleLerp = Mathf.Lerp(.8f, _RETURN_DURATION, ((float) i / (_velocitySamples.Length - 1)));
			velocity += _velocitySamples[i] * sampleLerp;
		}
		return velocity / _velocitySamples.Length;
	}

	/// <summary>
	/// The first call sets the target to start + inertia·|inertia|·1.6, keeping the sign, and a
	/// duration of |inertia|/10 seconds. Example: inertia 5 moves 40 units over 0.5 seconds.
	/// </summary>
	private void ApplyInertia() {
		if (!_lerping) {
			_lerping		= true;
			_initalPos		= content.anchoredPosition.y;
			_targetPos		=_initalPos + (_inertia * Mathf.Abs(_inertia) * 0.8f * 2);
			_startTime		= Time.time;
			_inertiaDuration= Mathf.Abs(_inertia / 10);
		}

		_progression	= Mathf.Clamp((Time.time - _startTime) / _inertiaDuration, 0f, 1f);
		float newPos	= Mathf.Lerp(_initalPos, _targetPos, inertiaCurve.Evaluate(_progression));
		
		// Android and PC edge of scroller bounces
		if (!infiniteScroll) {
			// For finite scrollers, leaving the allowed range ends the lerp at once.
			if (newPos < _contentBounds.x || newPos > _contentBounds.y) { 
				_progression = 1; 
			}
		}
		content.anchoredPosition = new Vector3(content.anchoredPosition.x, newPos, 0 );

		// Reaching the end clears the inertia, so Update stops calling ApplyInertia.
		if (_progression == 1) { 
			_inertia = 0; 
			_lerping = false; 
		}
	}

	private void UpdateVelocitySamples(float sample) {
		// The sample is divided by Screen.height and multiplied by deltaTime × 60, so at 30 fps
		// one frame's movement counts double.
		sample = sample / Screen.height * (Time.deltaTime * 60);

		for (int i = _velocitySamples.Length - 2; i >= 0; --i) {
			_velocitySamples[i + 1] = _velocitySamples[i];
		}
		_velocitySamples[0] = sample;
	}

	/// <summary>
	/// Eases from the current y to the nearest bound over _RETURN_DURATION, then resets
	/// _progression.
	/// </summary>
	private void LerpToBounds() {
		if (!_lerping) {
			_initalPos		= content.anchoredPosition.y;
			_targetPos		= Mathf.Clamp(_initalPos, _contentBounds.x, _contentBounds.y);
			_startTime		= Time.time;
			_lerping		= true;
		}

		_progression		= Mathf.Clamp((Time.time - _startTime) / _RETURN_DURATION, 0f, 1f);
		float newPos		= Mathf.Lerp(_initalPos, _targetPos, returnCurve.Evaluate(_progression));

		content.anchoredPosition = new Vector3(content.anchoredPosition.x, newPos, 0 );

		if (_progression == 1) { 
			_progression		= 0;
			_lerping			= false;
		}
	}

	/// <summary>
	/// The factor is 0.5 at the edge and falls to 0 one view height out. Example: view 400 and 100
	/// out give 0.375.
	/// </summary>
	private float NurfDrag(float movementOffset, float viewSize) {
		// invert - scale down the drag according to how far outside bounds we have gone
		float nurf = (viewSize - OutsideBoundDistance()) / viewSize / 2;
		// apply
		return movementOffset * nurf;
	}

	#endregion

	#region Utilities

	private bool OutsideBounds(float offset = 0) {
		float contentPos = content.anchoredPosition.y + offset;
		return (contentPos < _contentBounds.x || contentPos > _contentBounds.y);
	}

	/// <summary>
	/// Returns the distance past the nearer edge; inside the bounds the result is zero or negative.
	/// </summary>
	private float OutsideBoundDistance(float offset = 0) {
		float contentPos = content.anchoredPosition.y + offset;
		if (contentPos < _contentBounds.x) {
			return _contentBounds.x - contentPos;
		} else {
			return contentPos - _contentBounds.y;
		}
	}

	private bool PointInsideScrollArea(Vector2 mousePos) {
		return (RectTransformUtility.RectangleContainsScreenPoint(bounds, mousePos, UiCamera.Camera));
	}

	/// <summary>
	/// Used to determine how far outside of bounds we want to drag the scroller
	/// </summary>
	public Rect FindScreenRect(RectTransform t) {
		Rect r = t.rect;

		Vector3 topLeft		= t.TransformPoint(new Vector3(r.x, r.y, 0f));
		Vector3 bottomRight	= t.TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));

		Rect screenSpaceRect = new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
		return screenSpaceRect;
	}

	/// <summary>
	/// Example: content 1000 and bounds 400 give (0, 600) for a top pivot, otherwise (-600, 0).
	/// </summary>
	private Vector2	FindContentBounds	() {
		// Rect determines the initial height and offset from the pivot
		if (Mathf.Approximately(content.pivot.y, 1)) {
			return new Vector2(0, _contentHeight - _boundsHeight);
		} else {
			return new Vector2(-(_contentHeight - _boundsHeight), 0);
		}
	}

	/// <summary>
	/// Converts pixels to world units. Example: orthographic size 5 on a 1000-pixel screen makes
	/// 100 pixels equal 1 unit.
	/// </summary>
	private float		WorldToLocalY		(float height) {
		// screenHeight/screenHeightSpace * velocityInWorldSpace
		float cameraHeightSpace = UiCamera.Camera.orthographicSize * 2;
		float conversion		= Screen.height / cameraHeightSpace;
		return height / conversion;
	}

	#endregion

	#region Inherited Actions

	/// <summary>
	/// Scrollers not set to infinite in the inspector set themselves up a frame later; infinite
	/// ones wait for ElementTiler.
	/// </summary>
	private IEnumerator Start() {
		if (!infiniteScroll) {
			// Test height after layout source has been initialized
			yield return new WaitForEndOfFrame();
			SetUp();
		}
	}

	public void SetUp() {
		UpdateHeights();
	}

	/// <summary>
	/// Heights must be read before FindContentBounds uses them.
	/// </summary>
	private void UpdateHeights() {
		_boundsHeight		= bounds.rect.height;
		_contentHeight		= content.rect.height;


		_contentBounds		= FindContentBounds();
	}

	/// <summary>
	/// Re-reads the content height a frame later and the allowed range with it.
	/// </summary>
	public void UpdateContentHeight() {
		StartCoroutine(WaitFrameThenAction(() => {
			_contentHeight		= content.rect.height;
			_contentBounds		= FindContentBounds();
		}));
	}
	
	private IEnumerator WaitFrameThenAction(Action action) {
		// Test height after layout source has been initialized
		yield return new WaitForEndOfFrame();
		if (action != null) { action(); }
	}

	public void StopMovement() {
		_inertia			= 0;
		_lerping			= false;
		_progression		= 1;
	}

	/// <summary>
	/// What normalised scroll distance one panel will take
	/// </summary>
	public float ScrollDistanceFromPanelHeight(float panelHeight) {
		float normalisedHeight = Mathf.Abs(panelHeight) / (_contentHeight - _boundsHeight);
		return normalisedHeight;
	}

	// On Mouse Down, Up, Hold

	private void Update() {
		// Content that fits inside the bounds gets no drag, inertia or return.
		if (!CanScroll || _contentHeight < _boundsHeight) { return; }

		float mouseMovement = 0;
		bool dragged = false;

		// On mouse down, notice location and stop any movement
		if (Input.GetMouseButtonDown(0) && PointInsideScrollArea(Input.mousePosition)) {
			_lastPosition	= Input.mousePosition.y;
			_lerping		= false;
			_inertia		= 0;
			_mouseDownPos	= Input.mousePosition.y;
		}
		
		// Handle scrolling inertia
		if (Input.GetMouseButtonUp(0) && !OutsideBounds()) {
			// A release counts as a flick only past the tap threshold; releasing out of bounds
			// leaves no inertia, so the return lerp takes over.
			if (Mathf.Abs(_mouseDownPos - Input.mousePosition.y) > (_TAP_THRESHOLD * Screen.height)) { 
				CalculateInertia();
			}
		}
		
		
		// Handle player click - move the panel to that location.
		if (Input.GetMouseButton(0)) {
			// The content moves only while the pointer stays inside the bounds and has moved since
			// the last frame.
			if (Input.mousePosition.y != _lastPosition && PointInsideScrollArea(Input.mousePosition)) {
				
				// Calculate translation offset in world space, and convert this to local transform space
				float worldOffset		= WorldToLocalY(Input.mousePosition.y) - WorldToLocalY(_lastPosition);

				// Tests where the move would end, not where the content is now.
				if (OutsideBounds(worldOffset)) {
					
					// Manipulate movement if we're scrolling past
					if (scrollType == ScrollType.Elastic) {		// Scale against measurements
						worldOffset = NurfDrag(worldOffset, _boundsHeight);
					} 
					if (scrollType == ScrollType.Clamped) {		// Clamp at borders
						// Moves exactly to the crossed edge, plus the overlap.
						if (content.anchoredPosition.y + worldOffset < _contentBounds.x) {
							worldOffset = _contentBounds.x - content.anchoredPosition.y - _CLAMP_OVERLAP;
						} else {
							worldOffset = _contentBounds.y - content.anchoredPosition.y + _CLAMP_OVERLAP;
						}
					}
				}
				mouseMovement					= worldOffset;
				
				// worldOffset is in world units, so it moves content.position rather than
				// anchoredPosition.
				float position			= worldOffset + content.position.y;
				content.position		= new Vector3(content.position.x, position, content.position.z);
				
				
				// record new position
				_lastPosition			= Input.mousePosition.y;
				dragged					= true;
			}
		} 
		
		// Handle inertia if we have any velocity
		if (!dragged && Mathf.Abs(_inertia) > 0) {
			// Inertia takes precedence over the return lerp; both run only in frames without a
			// drag.
			ApplyInertia();

		// Handle physical boundaries
		} else if (!dragged && !Input.GetMouseButton(0) && OutsideBounds()) {
			// The return lerp runs only with the button released.
			LerpToBounds();

		}

		// Update sample array of velocity
		if(Input.GetMouseButton(0)) {
			// A sample is pushed every held frame, including zero when the pointer is still, so
			// pausing before release drains the velocity.
			UpdateVelocitySamples(mouseMovement);
		}
	}
	#endregion
}
