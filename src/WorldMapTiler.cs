/*
 * Keeps a window of _LOADED_CHUNKS consecutive map chunks under this object and recycles them as
 * the camera scrolls. Map n is kept in slot n % _LOADED_CHUNKS of _chunks, and Index is the lowest
 * map in the window. Start loads the node prefabs and waits one frame. It then builds the window
 * around the player's progress, centres the camera, and places the cloud box and wall.
 * WorldScroller calls TileChunk when the view crosses a threshold; TileChunk shifts Index by one
 * and asynchronously refills the slot that left the window. Maps beyond CloudEdge load a shared
 * clouded prefab instead of their own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldMapTiler : MonoBehaviour {
  
  /// <summary>
  /// Height of one chunk along z in world units; map n starts at z = n * 30.
  /// </summary>
  const float _CHUNK_HEIGHT = 30f;
  public const int _LOADED_CHUNKS = 3;

  const bool usingCloudCover = true;

  const float initialCloudBuffer = 4.25f;
  const float rollingCloudBuffer = 2.25f;
  /// <summary>
  /// Maps up to this value show their own prefab. With UnlockedProgress.map = 5 it is max(4.25,
  /// 7.25) = 7.25. For map 0 or 1, the 4.25 floor applies.
  /// </summary>
  public float CloudEdge { get { return Mathf.Max(initialCloudBuffer, UnlockedProgress.map + rollingCloudBuffer); } }

  public static WorldMapTiler Instance;

  [HideInInspector]
  public   int Index { get; private set; }

  WorldScroller scroller;
  WorldChunk[] _chunks = new WorldChunk[_LOADED_CHUNKS];
  GameObject questNodePrefab, roadblockNodePrefab, completedRoadblockNodePrefab;

  // The map each chunk slot waits for; a load finished for a map its slot no longer waits for is dropped.
  int[] _mapToLoad = new int[_LOADED_CHUNKS];

  public WorldMapDecorator decorator;

  LevelData Progress {
    get {
      return UserInterface.System.StateMachine.State != null ? StorageMediator.UnlockedProgress : default(LevelData);
    }
  }
  LevelData UnlockedProgress {
    get {
      return UserInterface.System.StateMachine.State != null ? StorageMediator.UnlockedProgress : default(LevelData);
    }
  }
  
  public int TopMap {
    get {
      // Slot of the highest loaded map, Index + 2. With Index 4 this is slot 0, which holds map 6.
      return (Index + _LOADED_CHUNKS - 1) % _LOADED_CHUNKS;
    }
  }

  public int BottomMap {
    get {
      // Slot of the lowest loaded map. With Index 4 this is slot 1, which holds map 4.
      return Index % _LOADED_CHUNKS;
    }
  }

  public List<int> MapsLoaded {
    get {
      List<int> mapsLoaded = new List<int>();
      for(int i = Index; i < Index + _LOADED_CHUNKS; i++){
        mapsLoaded.Add(i);
      }
      return mapsLoaded;
    }
  }

  void Awake() {
    Instance = this;
  }

  /// <summary>
  /// Building waits until the end of the frame. scroller is assigned first because NeedsMapBelow
  /// and CenterCameraOnPosition read it.
  /// </summary>
  IEnumerator Start() {
    scroller = WorldScroller.instance;
    scroller.canScrollCheck = () => !UserInterface.System.PopupMachine.IsPopupActive && !OptionsSpawn.RingOpen;
    questNodePrefab = Resources.Load<GameObject>("Node");
    roadblockNodePrefab = Resources.Load<GameObject>("Roadblock");
    completedRoadblockNodePrefab = Resources.Load<GameObject>("CompletedRoadblockNode");
    yield return new WaitForEndOfFrame ();
    Init(UnlockedProgress);
  }

  void Init(LevelData progress) {
    CenterMapOnPosition(progress);
    decorator.Init(MapsLoaded);
    SetUpClouds();
  }

  public void SetUpClouds()
  {
    CloudBox.Instance.SetUp(CloudEdge * ChunkHeight);
    // Rounds the edge up to a whole chunk and caps it 20 units above the top of the world. A
    // CloudEdge of 7.25 gives 8 * 30 = 240.
    float wallPosition = Mathf.Min(Mathf.CeilToInt(CloudEdge) * ChunkHeight, MapConstants.MapAmount() * ChunkHeight + 20);
    CloudWall.Instance.Position(wallPosition);
  }

  /// <summary>
  /// Re-centres on current progress while a window already exists. The focus chunk is reused if its
  /// map is loaded. Only slots whose new map was not in the old window are destroyed and refilled.
  /// MapsLoaded still reflects the old Index inside the loop, because Index changes only
  /// afterwards.
  /// </summary>
  public void CenterMapOnPosition() {
    LevelData progress = Progress;
    bool isQuestAlreadyLoaded = MapsLoaded.Contains(progress.map);
    WorldChunk focusChunk = isQuestAlreadyLoaded ? _chunks[progress.map % _LOADED_CHUNKS] : SpawnNewChunk(progress.map);
    float questZ = focusChunk.positionMarkers[progress.quest].localPosition.z;
    bool needsMapBelow = NeedsMapBelow(progress.map, questZ);
    int map = StartMap(progress.map, needsMapBelow);

    for(int i = 0; i < _LOADED_CHUNKS; i++){
      int newMap = map + i;
      if(!MapsLoaded.Contains(newMap)){
        int indexInsideLoaded = newMap % _LOADED_CHUNKS;
        Destroy(_chunks[indexInsideLoaded].gameObject);
        _chunks[indexInsideLoaded] = (newMap != progress.map) ? SpawnNewChunk(newMap) : focusChunk;
      }
    }
    Index = map;
    CenterCameraOnPosition(questZ, progress.map);
  }

  /// <summary>
  /// Lowest map of the new window: one below the focus map if needed, one lower again if the window
  /// would reach past the last map, and not below 0. With 10 maps and focus map 8 without
  /// needsBelow, 8 + 3 &gt;= 10, so the window is maps 7 to 9.
  /// </summary>
  int StartMap(int map, bool needsBelow){
    int mapNeeded = map;
    if(needsBelow) --mapNeeded;
    if(mapNeeded + ChunkAmount >= MapConstants.MapAmount())
      --mapNeeded;
    return Mathf.Max(mapNeeded, 0);
  }

  void CenterCameraOnPosition(float questZ, int map){
    // Turns the marker's local z into world z by adding the map's offset. Quest z 12 on map 2
    // gives 12 + 60 = 72.
    questZ += map * ChunkHeight;
    scroller.CenterCamToZPos(questZ);
  }
  /// <summary>
  /// First build, used by Init. It fills every slot with a new chunk without destroying anything,
  /// and skips the focus map, which already has its slot.
  /// </summary>
  void CenterMapOnPosition(LevelData progress) {
    WorldChunk focusChunk = SpawnNewChunk(progress.map);
    float questZ = focusChunk.positionMarkers[progress.quest].localPosition.z;
    bool needsMapBelow = NeedsMapBelow(progress.map, questZ);
    _chunks[progress.map % ChunkAmount] = focusChunk;
    int map = StartMap(progress.map, needsMapBelow);

    for(var i = 0; i < ChunkAmount; i++){
      var newMap = map + i;
      if(newMap == progress.map)
        continue;
      var indexInsideLoaded = newMap % ChunkAmount;
      _chunks[indexInsideLoaded] = SpawnNewChunk(newMap);
    }
    Index = map;
    CenterCameraOnPosition(questZ, progress.map);
  }

  bool NeedsMapBelow(int map, float questZ){
    // && binds tighter than ||. The last map always asks for the map below. Any other map above 0
    // asks for it when the quest lies less than a quarter screen above the base tile cutoff.
    return (questZ - scroller.ScreenBoxHeight / 4) < scroller.ChunkTileBaseCutoff && map > 0 || map == MapConstants.MapAmount() - 1;
  }

  public float ChunkHeight {
    get {
      return _CHUNK_HEIGHT;
    }
  }
  public int ChunkAmount {
    get {
      return _chunks.Length;
    }
  }
  public float WorldHeight {
    get {
      return ChunkHeight * MapConstants.MapAmount();
    }
  }
  /// <summary>
  /// Going up reuses the bottom slot for map Index + ChunkAmount; going down reuses the top slot
  /// for map Index - 1. With Index 4 going up, slot 1 (map 4) is refilled with map 7 and Index
  /// becomes 5. Index changes at once, while the chunk arrives later.
  /// </summary>
  public void TileChunk(bool addToTop) {
    int indexInsideLoaded = addToTop ? BottomMap : TopMap;
    int mapToLoad = addToTop ? Index + ChunkAmount : Index - 1;
    Index += addToTop ? 1 : -1;
    AsyncLoadChunk(mapToLoad, indexInsideLoaded);
  }

  WorldChunk SpawnNewChunk(int chunkIndex){
    // Uncovered maps load "Chunk" plus the map number from Resources; covered maps share
    // ChunkClouded.
    GameObject chunkFile = ChunkUncovered(chunkIndex) ? Resources.Load<GameObject>("Chunk" + chunkIndex) :
                                                        Resources.Load<GameObject>("ChunkClouded");
    GameObject newChunk = Instantiate(chunkFile);
    newChunk.transform.parent = transform;
    return SetupChunk(newChunk, chunkIndex);
  }

  void AsyncLoadChunk(int chunkIndex, int indexInLoaded) {
    _mapToLoad[indexInLoaded] = chunkIndex;
    string chunkFile = ChunkUncovered(chunkIndex) ? "Chunk" + chunkIndex : "ChunkClouded";
    AsyncLoadAsset<GameObject>(chunkFile, chunk => {
      if (chunkIndex != _mapToLoad[indexInLoaded])
        return;
      // The slot keeps its old chunk until the replacement has loaded.
      Destroy(_chunks[indexInLoaded].gameObject);
      GameObject newChunk = Instantiate(chunk);
      WorldChunk chunkScript = newChunk.GetComponent<WorldChunk>();
      _chunks[indexInLoaded] = chunkScript;
      newChunk.transform.parent = transform;
      // The delay is null, so node setup and the score update run one frame after instantiation.
      StartCoroutine(YieldThenAction(new System.Action(() =>
      {
        SetupChunk(newChunk, chunkIndex);
        decorator.UpdateScores(chunkIndex);
      })));
    });
  }

  /// <summary>
  /// A null delay still yields once, so the action runs on a later frame.
  /// </summary>
  IEnumerator YieldThenAction(System.Action action, WaitForSeconds delay = null)
  {
    yield return delay;
    if(action != null)
      action.Invoke();
  }

  bool ChunkUncovered(int chunk)
  {
    // Compares the map number with the fractional edge. With CloudEdge 7.25, map 7 is uncovered
    // and map 8 is clouded.
    return chunk <= CloudEdge;
  }

  WorldChunk SetupChunk(GameObject chunk, int chunkIndex) {
    WorldChunk chunkScript = chunk.GetComponent<WorldChunk>();
    // Maps below RoadblocksCompleted use the completed roadblock prefab. With 3 completed, maps 0
    // to 2 use it.
    GameObject roadblockPrefab = ParseModule.GameStateController.GameState.RoadblocksCompleted > chunkIndex ? completedRoadblockNodePrefab : roadblockNodePrefab;
    chunkScript.SpawnNodes(chunkIndex, questNodePrefab, roadblockPrefab);
    return chunkScript;
  }

  void AsyncLoadAsset<T>(string asset, System.Action<T> callback) where T : UnityEngine.Object {
    StartCoroutine(AsyncLoad(asset, callback));
  }

  IEnumerator AsyncLoad<T>(string asset, System.Action<T> callback) where T : UnityEngine.Object {
    ResourceRequest req = Resources.LoadAsync<T>(asset);
    yield return req;
    if (callback != null)
      callback((T)req.asset);
    yield break;
  }

  public void RefreshQuests() {
    for (int chunk = 0; chunk < _chunks.Length; chunk++) {
      for (int quest = 0; quest < _chunks[chunk].icons.Length; quest++) {
        _chunks[chunk].icons[quest].Refresh();
      }
    }
  }

  /// <summary>
  /// Checks slots in index order and returns the first roadblock that reports itself current, or
  /// null if none does.
  /// </summary>
  public UserInterface.RoadBlockIcon FindActiveRoadblock() {
    for (int chunk = 0; chunk < _chunks.Length; chunk++) {
      UserInterface.RoadBlockIcon roadblockIcon = _chunks[chunk].Roadblock;
      if (roadblockIcon == null)
        continue;
      if (roadblockIcon.IsCurrent())
        return roadblockIcon;
    }
    return null;
  }

  /// <summary>
  /// Map reduces the map number to a slot, so a map outside the window returns data for whichever
  /// map now shares that slot.
  /// </summary>
  public Vector3 GetIconPosition(int map, int quest) {
    return _chunks[Map(map)].positionMarkers[quest].position;
  }

  public UserInterface.Icon GetIcon(int map, int quest) {
    return _chunks[Map(map)].icons[quest];
  }

  public BezierSpline GetSpline(int map, int quest) {
    return _chunks[Map(map)].GetBezier(quest);
  }

  public int Map(int map) {
    return map % _LOADED_CHUNKS;
  }
}
