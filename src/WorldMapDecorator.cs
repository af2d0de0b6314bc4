/*
 * Decorates the loaded world map with the player's avatar, friends' markers, crowns on quests
 * where the player has the best average score, and a pulse on the current quest. Init spawns the
 * avatar and the pulse. When logged in and the server is reachable, it then fetches friends'
 * scores for the given maps, places friends and crowns, and fetches scores for any maps loaded in
 * the meantime. UpdateScores repeats this for each newly loaded map once friends have loaded.
 * Markers are grouped by global quest number so stacked ones can be offset. The avatar bounces in
 * LateUpdate or is walked along a quest spline by MoveRunner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ParseModule;
using SocialModule;
using UnityEngine;
using UserInterface;
using Object = UnityEngine.Object;

public class WorldMapDecorator : MonoBehaviour
{
    /// <summary>
    /// Amplitude in world units applied to the avatarBounce curve value.
    /// </summary>
    private const float BounceHeight = 0.25f;
    /// <summary>
    /// Markers beyond the third on one quest reuse the third offset step.
    /// </summary>
    private const int MaxStack = 3;

    private List<ISocialPlayer> _friends;
    private Dictionary<ISocialPlayer, Transform> _friendMarkers;
    private WorldMapTiler mapTiler;
    public GameObject friendMarker;
    /// <summary>
    /// Maps each map index to the quest indices crowned for the player; it is filled once per map.
    /// </summary>
    private Dictionary<int, List<int>> _crownedQuests;
    private Transform _avatar;
    private Transform _avatarFrame;
    private float _initAvatarFrameHeight;
    private bool _loadedFriends;
    /// <summary>
    /// Maps each global quest number to the markers standing on it, in spawn order; the first
    /// marker hosts the MarkerGroup.
    /// </summary>
    private Dictionary<int, List<Transform>> _markersPerQuest;
    public AnimationCurve avatarBounce;
    /// <summary>
    /// Extra offset for a marker on a roadblock, whose quest index equals the map's quest count.
    /// </summary>
    readonly Vector3 roadblockOffset = new Vector3(0.9f, 0.7f, -1.5f);
    private GameObject _iconPulse;
    /// <summary>
    /// True while MoveRunner animates the avatar, which pauses the bounce.
    /// </summary>
    private bool _moving;
    private static WorldMapDecorator _instance;
    /// <summary>
    /// Highest map index with loaded scores; ShouldSpawnFriend uses its last puzzle to decide which
    /// friends to hide.
    /// </summary>
    private int _maxLoadedMap;

    void Awake()
    {
        _instance = this;
    }

    public void Init(List<int> maps)
    {
        if (UserInterface.System.StateMachine.State == null)
            return; // sometimes the game has not booted up completely when this starts

        _friendMarkers = new Dictionary<ISocialPlayer, Transform>();
        _markersPerQuest = new Dictionary<int, List<Transform>>();

        mapTiler = WorldMapTiler.Instance;
        _avatar = SpawnAvatar();
        // The first child is the frame the bounce moves, and its starting height is the base of
        // the bounce.
        _avatarFrame = _avatar.GetChild(0);
        _initAvatarFrameHeight = _avatarFrame.localPosition.y;
        SetUpAvatar();
        _iconPulse = SpawnQuestPulse();

        // Takes the last entry of maps, so an empty list throws here.
        _maxLoadedMap = maps[maps.Count - 1];
        if (SocialNetwork.Service.IsLoggedIn && Reachability.IsServerReachable)
        {
            SocialConduit.RetrieveMapScores(maps,
                (List<ISocialPlayer> friends) =>
                {
                    if (this == null) // if the object has been destroyed
                        return;
                    OnFriendsRetrieved(friends, maps);
                });
        }
    }

    private void OnFriendsRetrieved(List<ISocialPlayer> friends, List<int> maps)
    {
        _friends = friends.Clone();
        PlaceFriends();
        _crownedQuests = new Dictionary<int, List<int>>();

        for (var i = 0; i < maps.Count; i++)
        {
            FindCrownedQuests(maps[i]);
            PlaceCrowns(maps[i]);
        }
        _loadedFriends = true;
        // Maps loaded while the request was in flight were not part of it, so their scores are
        // fetched now.
        CheckForNewMaps(maps);
    }

    GameObject SpawnQuestPulse()
    {
        var progress = StorageMediator.UnlockedProgress;
        Vector3 pos = mapTiler.GetIconPosition(progress.map, progress.quest);
        var resource = Resources.Load<GameObject>("NodePulse");
        // Returns null when no NodePulse resource exists; MoveRunner checks for that before moving
        // it.
        return resource != null ? Instantiate(resource, pos, new Quaternion()) as GameObject : null;
    }

    void LateUpdate()
    {
        if (!_avatar || _moving)
            return;

        var pos = _avatarFrame.localPosition;
        // Example: a curve value of 0.5 raises the frame 0.125 above its starting height.
        pos.y = avatarBounce.Evaluate(Time.timeSinceLevelLoad) * BounceHeight + _initAvatarFrameHeight;
        _avatarFrame.localPosition = pos;
    }

    private void CheckForNewMaps(List<int> maps)
    {
        var loaded = mapTiler.MapsLoaded;
        for (var i = 0; i < loaded.Count; i++)
        {
            if (!maps.Contains(loaded[i]))
                UpdateScores(loaded[i]);
        }
    }

    Transform SpawnMarker()
    {
        var marker = Instantiate(friendMarker);
        return marker.transform;
    }

    Transform SpawnAvatar()
    {
        var marker = SpawnMarker();
        if (SocialNetwork.Service.IsLoggedIn)
        {
            // The avatar joins the per-quest stacks only when logged in, so offline it does not
            // count toward friend offsets.
            RecordMarker(StorageMediator.UnlockedProgress, marker);
            // The profile picture renderer sits two levels down in the marker prefab.
            SpriteRenderer sRenderer = marker.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
            SocialNetwork.Service.RetrieveProfilePicture(SocialNetwork.Service.UserId, (result, texture) =>
            {
                // The renderer check skips the picture if the marker was destroyed before the
                // download finished.
                if (sRenderer && result.Succeeded)
                {
                    sRenderer.sprite = texture.SpriteFromTexture();
                }
            });
        }
        return marker;
    }

    void RecordMarker(LevelData progress, Transform marker)
    {
        var quest = GlobalQuest(progress);
        if (_markersPerQuest.ContainsKey(quest))
        {
            _markersPerQuest[quest].Add(marker);

            // When a second marker joins a quest, a MarkerGroup is added to the first. From then
            // on every new marker, including that second one, is passed to the group.
            if (_markersPerQuest[quest].Count == 2)
            {
                var icon = _markersPerQuest[quest][0].gameObject;
                icon.AddComponent<MarkerGroup>();
            }

            MarkerGroup group = _markersPerQuest[quest][0].GetComponent<MarkerGroup>();
            if (group != null)
            {
                group.AddMarkers(marker);
            }
        }
        else
        {
            _markersPerQuest.Add(quest, new List<Transform> { marker });
        }
    }

    int MarkersAtPos(LevelData progress)
    {
        var quest = GlobalQuest(progress);
        if (_markersPerQuest.ContainsKey(quest))
        {
            return _markersPerQuest[quest].Count;
        }
        return 0;
    }

    Transform SpawnFriend(ISocialPlayer player)
    {
        var marker = SpawnMarker();
        SpriteRenderer sRenderer = marker.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();

        // The marker is recorded before placement so that OffsetMarker can find its stack index.
        RecordMarker(player.Progress, marker);
        SocialNetwork.Service.RetrieveProfilePicture(player.User.Id, (result, texture) =>
        {
            if (sRenderer && result.Succeeded)
            {
                sRenderer.sprite = texture.SpriteFromTexture();
            }
        });
        return marker;
    }

    public void UpdateScores(int mapLoaded)
    {
        MapState currentState = UserInterface.System.StateMachine.State as MapState;
        if (currentState == null)
            return;

        if (SocialNetwork.Service.IsLoggedIn)
        {
            // Maps loaded before the first retrieval finishes are skipped here; CheckForNewMaps
            // covers them afterwards.
            if (_loadedFriends && Reachability.IsServerReachable)
            {
                SocialConduit.RetrieveMapScores(new List<int> { mapLoaded },
                    (List<ISocialPlayer> friends) =>
                    {
                        if (this == null) // if the object has been destroyed
                            return;
                        // The friends passed to this callback are not read; SetUpMap works from
                        // the _friends list stored by the first retrieval.
                        SetUpMap(mapLoaded);
                    });
            }
        }
        else
        {
            // When not logged in, only the avatar is repositioned for the newly loaded map.
            PlaceAvatar();
        }
    }

    void SetUpMap(int mapLoaded)
    {
        _maxLoadedMap = Mathf.Max(_maxLoadedMap, mapLoaded);
        PlaceFriends();
        FindCrownedQuests(mapLoaded);
        PlaceCrowns(mapLoaded);
    }

    void FindCrownedQuests(int map)
    {
        // Crowns are computed once per map, and later calls keep the first result.
        if (_crownedQuests.ContainsKey(map))
            return;

        ISocialPlayer player = SocialConduit.Player;
        List<int> crowns = new List<int>();
        // A player with no scores for this map gets an empty crown list.
        if (player.Scores.Count > map)
        {
            // The loop stops at the first uncompleted quest, so only a leading run of completed
            // quests can be crowned. For example, if quests 0 and 1 are done and quest 2 is not,
            // only 0 and 1 are checked.
            for (int i = 0; i < player.Scores[map].Count && GameStateController.CompletedQuest(map, i); i++)
            {
                if (UserHighestScore(player, map, i))
                    crowns.Add(i);
            }
        }

        _crownedQuests.Add(map, crowns);
    }

    /// <summary>
    /// Ties count as highest, because only a strictly higher friend average returns false. With no
    /// friends, every checked quest is crowned.
    /// </summary>
    bool UserHighestScore(ISocialPlayer user, int map, int quest)
    {
        for (int j = 0; j < _friends.Count; j++)
        {
            if (user.GetLevelAverage(map, quest) < _friends[j].GetLevelAverage(map, quest))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Find friends with quest in view but are not yet mapped to marker, spawn friend marker and map
    /// </summary>
    public void PlaceFriends()
    {
        for (int i = 0; i < _friends.Count; i++)
        {
            var friendProgress = _friends[i].Progress;
            bool dontHaveMarker = !_friendMarkers.ContainsKey(_friends[i]);
            // Friends who already have a marker are never moved or respawned here.
            bool shouldSpawn = dontHaveMarker && ShouldSpawnFriend(friendProgress);

            if (dontHaveMarker && shouldSpawn)
            {
                _friendMarkers.Add(_friends[i], SpawnFriend(_friends[i]));
                PlaceMarker(friendProgress, _friendMarkers[_friends[i]]);
                OffsetMarker(_friendMarkers[_friends[i]], _friends[i].Progress);
            }
        }
    }

    /// <summary>
    /// Friends outside the loaded chunks are skipped. A friend sitting exactly on the last puzzle
    /// of the highest loaded map's last quest is shown only if that map is the final map.
    /// </summary>
    bool ShouldSpawnFriend(LevelData friendProgress)
    {
        if (!MapLoaded(friendProgress.map))
            return false;

        var map = _maxLoadedMap;
        var lastQuest = MapConstants.QuestAmount(map) - 1;
        var lastPuzzle = MapConstants.PuzzleAmount(map, lastQuest) - 1;
        var levelData = new LevelData(map, lastQuest, lastPuzzle, string.Empty);

        bool playerProgressAttached = levelData.CompareTo(friendProgress) == 0;
        if (!playerProgressAttached)
            return true;

        // Make sure we don't stack to many icons on finished quests
        return friendProgress.map == MapConstants.MapAmount() - 1;
    }

    void OffsetMarker(Transform marker, LevelData progress)
    {
        var index = FindIndexOfMarker(marker, progress);
        // Example: the third marker on a quest (index 2) shifts 0.16 in x and 0.2 in z, and a
        // fourth marker gets the same shift.
        marker.position += new Vector3(0.08f, 0, 0.1f) * Mathf.Min(index, MaxStack - 1);
    }

    private int FindIndexOfMarker(Transform marker, LevelData progress)
    {
        var quest = GlobalQuest(progress);
        return !_markersPerQuest.ContainsKey(quest) ? 0 : _markersPerQuest[quest].IndexOf(marker);
    }

    private int GlobalQuest(LevelData progress)
    {
        return MapConstants.GlobalQuestNumber(progress.map, progress.quest);
    }

    void SetUpAvatar()
    {
        MapState mapState = UserInterface.System.StateMachine.State as MapState;
        // With OverrideComplete set, the avatar starts at the spline's end point and walks to the
        // unlocked quest. If the player has passed the maximum level, the finished popup is queued
        // instead and the avatar is placed directly.
        if (mapState != null && mapState.OverrideComplete)
        {
            if (!FinishedAvailableQuests())
            {
                var p = StorageMediator.UnlockedProgress;
                var spline = mapTiler.GetSpline(p.map, p.quest);
                _avatar.position = spline.GetPoint(1);
                MoveAvatar();
            }
            else
            {
                StartCoroutine(ShowFinishedPopup());
                PlaceAvatar();
            }
        }
        else
        {
            PlaceAvatar();
        }
    }

    public void PlaceAvatar()
    {
        // Past the maximum level, the avatar stays on the last available level.
        var position = FinishedAvailableQuests() ? MapConstants.MaximumLevel : StorageMediator.UnlockedProgress;
        PlaceMarker(position, _avatar);
    }

    bool FinishedAvailableQuests()
    {
        return StorageMediator.UnlockedProgress.CompareTo(MapConstants.MaximumLevel) > 0;
    }

    void PlaceMarker(LevelData position, Transform marker)
    {
        if (MapLoaded(position.map))
        {
            marker.gameObject.SetActive(true);

            // Icons are looked up by chunk slot; for example, with 3 chunks, map 4 uses slot 1.
            var loadedMap = position.map % mapTiler.ChunkAmount;
            var offset = new Vector3(0f, 0f, 0.3f);
            // A quest index equal to the quest count means the roadblock that follows the map's
            // quests.
            if (position.quest == MapConstants.QuestAmount(position.map))
                offset += roadblockOffset;

            marker.position = mapTiler.GetIconPosition(loadedMap, position.quest);
            marker.position += offset;
        }
        else
        {
            marker.gameObject.SetActive(false);
        }
    }

    public bool MapLoaded(int map)
    {
        // Example: an Index of 2 and a ChunkAmount of 3 accept maps 2, 3 and 4.
        return map >= mapTiler.Index && map < mapTiler.Index + mapTiler.ChunkAmount;
    }

    void PlaceCrowns(int loadedMap)
    {
        // FindCrownedQuests must already have run for this map, otherwise the dictionary lookup
        // throws.
        for (int i = 0; i < _crownedQuests[loadedMap].Count; i++)
        {
            SetCrownState(loadedMap, _crownedQuests[loadedMap][i], true);
        }
    }

    void SetCrownState(int map, int quest, bool state)
    {
        // The map is reduced to its chunk slot before the icon lookup, as in PlaceMarker.
        map = map % mapTiler.ChunkAmount;
        var icon = mapTiler.GetIcon(map, quest) as QuestIcon;
        if (icon == null)
            return;
        icon.SetCrown(state);
    }

    public void MoveAvatar()
    {
        StartCoroutine(MoveRunner());
    }

    IEnumerator MoveRunner()
    {
        _moving = true;
        var position = StorageMediator.UnlockedProgress;
        var spline = mapTiler.GetSpline(position.map, position.quest);
        var roadblock = position.quest == MapConstants.QuestAmount(position.map);
        QuestIcon icon = null;

        if (!roadblock)
        {
            icon = mapTiler.GetIcon(position.map, position.quest) as QuestIcon;
            // The target quest icon is shown locked first, and FadeUnlock plays only after popups
            // close.
            icon.SetLocked(true);
        }

        if (_iconPulse)
        {
            _iconPulse.transform.position = mapTiler.GetIconPosition(position.map, position.quest);
        }

        while (UserInterface.System.PopupMachine.IsPopupActive)
            yield return null;

        var t = 0f;
        var initialTime = Time.time;
        if (!roadblock)
        {
            icon.FadeUnlock();
        }

        const float duration = 1.75f;

        while (t < 1)
        {
            // Over 1.75 seconds the spline parameter falls from 1 toward 0, so the avatar travels
            // the spline backwards.
            t = (Time.time - initialTime) / duration;

            var p = 1 - t;
            var offset = Vector3.zero;
            if (roadblock)
            {
                // On a roadblock, the avatar drifts gradually into roadblockOffset as it walks.
                offset = Vector3.Lerp(Vector3.zero, roadblockOffset, t);
            }

            _avatar.position = spline.GetPoint(p) + offset;
            yield return null;
        }

        var finishPos = _avatar.position;
        if (!roadblock)
        {
            // On a quest, the avatar then rises 0.3 over 0.2 seconds and stays at that height.
            var hoverPos = finishPos + new Vector3(0, 0.3f, 0f);
            initialTime = Time.time;
            t = 0;
            const float time = 0.2f;
            while (t < 1)
            {
                t = (Time.time - initialTime) / time;
                _avatar.position = Vector3.Lerp(finishPos, hoverPos, t);
                yield return null;
            }
        }

        // Clearing the flag hands the avatar frame back to the bounce in LateUpdate.
        _moving = false;
    }

    IEnumerator ShowFinishedPopup()
    {
        // The finished popup waits until any active popup has closed.
        while (UserInterface.System.PopupMachine.IsPopupActive)
            yield return null;

        UserInterface.System.PopupMachine.Spawn(new FinishedAllPopup());
    }
}
