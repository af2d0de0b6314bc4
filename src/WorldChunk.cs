/*
 * One chunk of the world map. SpawnNodes puts a quest icon at every position marker except the
 * last, which gets a roadblock icon. It tags each icon with its map and index and sets up the
 * goblin path. Cloud chunks are only moved to their map's depth. SpawnDailyChest picks one chest
 * marker from the day of the month, and the chest starts open if today was stored as the day the
 * last chest was opened.
 */
using System;
using ParseModule;
using UnityEngine;
using UserInterface;

public class WorldChunk : MonoBehaviour
{
    /// <summary>
    /// roadblock is always the last one
    /// </summary>
    public Transform[] positionMarkers;
    public UserInterface.Icon[] icons;
    public GoblinPath goblinPath;
    public Transform[] chestMarkers;

    public bool cloudChunk;

    public RoadBlockIcon Roadblock
    {
        get
        {
            if (icons.Length > 0)
            {
                // Returns null when the last icon is not a RoadBlockIcon.
                return icons[icons.Length - 1] as RoadBlockIcon;
            }
            return null;
        }
    }

    public void SpawnNodes(int map, GameObject questNode, GameObject roadblockNode)
    {
        if (cloudChunk)
        {
            // Example: map 2 with a ChunkHeight of 10 puts the chunk at z = 20.
            transform.position = new Vector3(0, 0, map * WorldMapTiler.Instance.ChunkHeight);
            return;
        }

        icons = new Icon[positionMarkers.Length];
        for (int i = 0; i < positionMarkers.Length; i++)
        {
            var icon = Instantiate(i < positionMarkers.Length - 1 ? questNode : roadblockNode);
            icon.transform.position = positionMarkers[i].position;
            icon.transform.parent = this.transform;

            icons[i] = icon.GetComponent<Icon>();
            icons[i].SetLevelData(map, i);
        }
        if (goblinPath)
        {
            goblinPath.Init(map);
        }
    }

    public BezierSpline GetBezier(int i)
    {
        return positionMarkers[i].gameObject.GetComponent<BezierSpline>();
    }

    public void SpawnDailyChest()
    {
        if (chestMarkers.Length == 0)
        {
            return;
        }

        // The local calendar day picks the marker; for example, day 17 with 3 markers gives index
        // 2.
        var chestIndex = DateTime.Now.Day % chestMarkers.Length;
        // Days since the calendar's start, so that the chest opens again on each new day.
        var today = (int)(DateTime.Now.Date.Ticks / TimeSpan.TicksPerDay);
        var chestResource = Resources.Load<GameObject>("Chest");

        var marker = chestMarkers[chestIndex];
        var chest = Instantiate(chestResource, marker.position, marker.rotation) as GameObject;
        var treasureChest = chest.GetComponent<TreasureChest>();
        if (treasureChest == null)
        {
            Debug.LogError("Chest in resources doesn't have script TreasureChest attached");
            return;
        }

        if (today == GameStateController.GameState.LastDailyChestIndex)
        {
            treasureChest.SetOpen();
        }
        else
        {
            // The day is stored only when the player actually opens the chest.
            treasureChest.SetOnOpen(() => GameStateController.SetLastDailyChestIndex(today));
        }
    }
}
