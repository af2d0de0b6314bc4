/*
 * Moves a camera along world z from pointer drags, adds eased inertia after a fling, and asks
 * WorldMapTiler to recycle chunks as the view nears the edge of the loaded window. Awake derives
 * several values from the camera geometry and the scroll layer: the camera's base z, the visible
 * screen height, the scroll bounds and the tile cutoffs. They are derived again whenever
 * FitMapToScreen reports a screen change. Each Update applies the drag delta to MovedDistane and
 * records a velocity sample. It starts inertia on a release that moved far enough, eases any
 * active inertia, and then calls CheckForTile. The tile thresholds are offsets inside the loaded
 * window, so they move with world.Index.
 */
using UnityEngine;

public class WorldScroller : MonoBehaviour {

  public delegate bool CanScrollCheck();

  const float _TAP_THRESHOLD = 0.01f;

  public WorldMapTiler world;

  public static WorldScroller instance;

  /// <summary>
  /// Scales the weighted drag velocity into a distance; the inertia target lies velocity * -7.5
  /// units from the release point.
  /// </summary>
  float inertiaMultiplier = 7.5f;
  public AnimationCurve inertiaCurve = AnimationCurve.EaseInOut(0, 1, 1, 1);

  float screenBoxHeight;
  public float ScreenBoxHeight { get { return screenBoxHeight; } }

  /// <summary>
  /// Scroll range inside the loaded window. With 30-unit chunks and a 40-unit screen it is 90 - 40
  /// = 50.
  /// </summary>
  float _screenScrollHeight;
  float initialCamPos;

  float _contentBoundsBase;
  float _contentBoundsRoof;


  Transform mover;
  Camera cam;
  public LayerMask scrollLayer;


  /// <summary>
  /// Camera offset from initialCamPos along z. Setting it moves the camera transform and keeps x
  /// and y.
  /// </summary>
  public float MovedDistane {
    get { return mover.position.z - initialCamPos; }
    private set {
      mover.position = new Vector3(mover.position.x, mover.position.y, value + initialCamPos);
    }
  }

  float _lastPosition;
  float _mouseDownPos;

  public CanScrollCheck canScrollCheck;

  float _inertia;
  float _inertiaDuration;
  bool _lerping;
  float _startTime;
  float _progression;
  float _targetPos;
  float _initalPos;

  float _chunkTileBaseCutoff;
  public float ChunkTileBaseCutoff { get { return _chunkTileBaseCutoff; } }
  float _chunkTileRoofCutoff;

  float[] _velocitySamples = new float[5];

  /// <summary>
  /// World z below which scrolling asks for a lower chunk. With Index 4 and 30-unit chunks it is
  /// 120 + _chunkTileBaseCutoff.
  /// </summary>
  float TileBaseThreshold {
    get { return world.Index * world.ChunkHeight + _chunkTileBaseCutoff; }
  }

  float TileRoofThreshold {
    get { return world.Index * world.ChunkHeight + _chunkTileRoofCutoff; }
  }

  float LoadedChunkStartPos {
    get {
      return world.Index * world.ChunkHeight;
    }
  }
    
  bool CanScroll {
    get {
      if(canScrollCheck == null) return true;
      else return canScrollCheck();
    }
  }

  public float NormalisedScroll {
    get {
      // Position within the loaded window from 0 to 1: 0 when the view's bottom meets the window's
      // bottom, 1 when its top meets the window's top.
      return (MovedDistane - LoadedChunkStartPos) / _screenScrollHeight;
    }
    set {
      SetNormalisedScroll(value);
    }
  }

  void Awake() {
    instance = this;
    cam = GetComponent<Camera>();
    mover = cam.transform;
    initialCamPos = DetermineCamZ();
    FindScreenBoxHeight();
    FindBounds();
    FindTilePoints();
    FitMapToScreen.OnScreenChanged += OnScreenChanged;
  }

  float DetermineCamZ()
  {
    // theta is the angle between the vertical and the bottom viewport ray. Height times its
    // tangent is how far ahead of the camera that ray meets y = 0, and the sign is flipped. With
    // pitch 45, field of view 30 and height 20, theta is 30 and the result is about -11.5.
    float theta = 90 - cam.transform.localEulerAngles.x - cam.fieldOfView / 2;
    return Mathf.Tan(-theta * Mathf.Deg2Rad) * cam.transform.position.y;
  }

  void OnScreenChanged(){
    initialCamPos = DetermineCamZ();
    FindScreenBoxHeight();
    FindBounds();
    FindTilePoints();
    // Only an out-of-range value is clamped, so a screen change keeps the position when it still
    // lies inside the window.
    if(NormalisedScroll < 0 || NormalisedScroll > 1)
      NormalisedScroll = Mathf.Clamp(NormalisedScroll, 0, 1);
  }

  void FindBounds() {
    _contentBoundsBase = 0;
    // The roof lets the view end 10 units past the top of the world.
    _contentBoundsRoof = world.WorldHeight - screenBoxHeight + 10;
    _screenScrollHeight = world.ChunkHeight * world.ChunkAmount - screenBoxHeight;
  }

  void FindScreenBoxHeight() {
    Vector3 min = WorldPoint(new Vector3(0.5f, 0f));
    Vector3 max = WorldPoint(new Vector3(0.5f, 1f));
    screenBoxHeight = max.z - min.z;
  }

  Vector3 WorldPoint(Vector3 viewportPos) {
    Ray ray = cam.ViewportPointToRay(viewportPos);
    Debug.DrawRay(ray.origin, ray.direction * 100, Color.blue, 5f);
    RaycastHit hit;
    Physics.Raycast(ray, out hit, 100, scrollLayer);
    return hit.point;
  }

  void FindTilePoints() {
    // The excess is the window height, less one chunk and one screen; half of it, adjusted by a 5%
    // buffer, sets each cutoff. With 30-unit chunks and a 40-unit screen, the excess is 20, the
    // half is 10 and the buffer is 0.5. That gives a base cutoff of 9.5 and a roof cutoff of 90 -
    // 10 - 40 + 0.5 = 40.5.
    float excessMapAmount = world.ChunkHeight * (world.ChunkAmount - 1) - screenBoxHeight;
    float portionToIgnore = excessMapAmount / 2f;
    float buffer = portionToIgnore * 0.05f;

    float fullWorldHeight = world.ChunkHeight * world.ChunkAmount;

    _chunkTileBaseCutoff = _contentBoundsBase + portionToIgnore - buffer;
    _chunkTileRoofCutoff = fullWorldHeight - portionToIgnore - screenBoxHeight + buffer;
  }

  void OnDrawGizmos() {
    if (!Application.isPlaying)
      return;

    Gizmos.color = Color.cyan;
    Gizmos.DrawLine(new Vector3(-8f, 0.2f, TileBaseThreshold), new Vector3(8f, 0.2f, TileBaseThreshold));

    Gizmos.color = Color.green;
    Gizmos.DrawLine(new Vector3(-8f, 0.2f, TileRoofThreshold), new Vector3(8f, 0.2f, TileRoofThreshold));

    Gizmos.color = Color.white;
    Gizmos.DrawLine(new Vector3(-8f, 0.2f, MovedDistane), new Vector3(8f, 0.2f, MovedDistane));
    Gizmos.DrawLine(new Vector3(-8f, 0.2f, MovedDistane + screenBoxHeight), new Vector3(8f, 0.2f, MovedDistane + screenBoxHeight));
  }

  void Update () {
    // While the pointer is in the rightmost 2% of the screen, the whole update is skipped, inertia
    // and tiling included.
    if(Input.mousePosition.x / Screen.width > 0.98f)
      return;

    if(!CanScroll) return;

    if (Input.GetMouseButtonDown(0)) {
      _lastPosition = MouseWorldPos().z;
      _mouseDownPos = Input.mousePosition.y;
      _inertia = 0f;
      _lerping = false;
    }

    if (Input.GetMouseButton(0)) {
      float position = MouseWorldPos().z;
      float delta = position - _lastPosition;
      // Dragging the content up moves the camera down, so the delta is subtracted before clamping
      // to the content bounds.
      MovedDistane = Mathf.Clamp(MovedDistane - delta, _contentBoundsBase, _contentBoundsRoof);
      UpdateVelocitySamples(delta);
      _lastPosition = position - delta;
    }

    if (Input.GetMouseButtonUp(0)) {
      // A release counts as a fling only if the pointer moved more than 1% of the screen height
      // since the press. Taps leave inertia at zero.
      if (Mathf.Abs(_mouseDownPos - Input.mousePosition.y) > _TAP_THRESHOLD * Screen.height) {
        CalculateInertia();
      }
    }

    if(Mathf.Abs(_inertia) > 0f){
      ApplyInertia();
    }

    CheckForTile();
  }

  void CheckForTile() {
    // Going up requires the window's top map to stay inside the world. With 10 maps, Index stops
    // at 7.
    if(MovedDistane > TileRoofThreshold && WorldMapTiler.Instance.Index + WorldMapTiler._LOADED_CHUNKS < MapConstants.MapAmount()){
      world.TileChunk(true);
    }
    else if(MovedDistane < TileBaseThreshold && WorldMapTiler.Instance.Index > 0){
      world.TileChunk(false);
    }
  }

  void UpdateVelocitySamples(float sample) {
    // Scales the delta to a 60-frames-per-second frame, then pushes it to the front of the
    // five-slot history and drops the oldest.
    sample /= Time.deltaTime * 60f;
    for(int i = _velocitySamples.Length-2; i >= 0; i--) {
      _velocitySamples[i+1] = _velocitySamples[i];
    }
    _velocitySamples[0] = sample;
  }

  void CalculateInertia() {
    _inertia = CalculateVelocity() * -inertiaMultiplier;
  }

  float CalculateVelocity() {
    float value = 0f;
    for (int i = 0; i < _velocitySamples.Length; i++) {
      // Weights fall from 0.8 for the newest sample to 0.2 for the oldest. The sum is divided by
      // 5, so five samples of 2 give 2 * 2.5 / 5 = 1.
      float weight = Mathf.Lerp(0.8f, 0.2f, (float)i / (_velocitySamples.Length - 1));
      value += _velocitySamples[i] * weight;
    }
    return value / _velocitySamples.Length;
  }

  void ApplyInertia() {
    // The first call fixes start, target and duration. The duration is |inertia| / 5 seconds, so
    // an inertia of 15 eases over 3 seconds.
    if (!_lerping) {
      _lerping = true;
      _initalPos = MovedDistane;
      _targetPos = _initalPos + _inertia;
      _startTime = Time.time;
      _inertiaDuration = Mathf.Abs(_inertia / 5f);
    }

    _progression = Mathf.Clamp((Time.time - _startTime) / _inertiaDuration, 0f, 1f);
    float position = Mathf.Lerp(_initalPos, _targetPos, inertiaCurve.Evaluate(_progression));

    // Leaving the content ends the ease on this frame, after the position is clamped.
    if (position < 0f || position > _contentBoundsRoof)
      _progression = 1f;

    MovedDistane = Mathf.Clamp(position, _contentBoundsBase, _contentBoundsRoof);

    if (_progression == 1f) {
      _inertia = 0f;
      _lerping = false;
    }
  }

  public void CenterCamToZPos(float z){
    // Puts z a third of a screen above the view's bottom edge. With a 45-unit screen, z 72 scrolls
    // to 57.
    float toScroll = z - ScreenBoxHeight / 3;
    MovedDistane = Mathf.Clamp(toScroll, 0, _contentBoundsRoof);
  }

  void SetNormalisedScroll(float position){
    float lastValue = MovedDistane;
    // Maps 0 to 1 onto the window's scroll range. The same shift is applied to the drag and
    // inertia anchors, so an active drag or ease continues from the new position.
    float value = LoadedChunkStartPos + position * (world.ChunkAmount * world.ChunkHeight - ScreenBoxHeight);
    MovedDistane = value;
    float diff = lastValue - MovedDistane;
    _lastPosition -= diff;
    _initalPos   -= diff;
    _targetPos   -= diff;
  }

  bool OutsideBounds() {
    return !cam.pixelRect.Contains(Input.mousePosition);
  }

  Vector3 MouseWorldPos() {
    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
    RaycastHit hit;
    Physics.Raycast(ray, out hit, 100, scrollLayer);
    return hit.point;
  }
}
