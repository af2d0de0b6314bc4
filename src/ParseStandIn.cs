/*
 * Produces fixed messages and random scores in the shapes the social layer consumes. Messages come
 * back as UTF-8 byte arrays. Friend and level scores come back as flat lists with one entry per
 * friend. Map scores are nested lists written onto ISocialPlayer objects. All numbers come from
 * UnityEngine.Random, so they differ on every call.
 */
using System;
using System.Collections.Generic;
using SocialModule;
using UnityEngine;


public static class ParseStandIn
{
    /// <summary>
    /// Each entry starts with a type name that is a key in MessageTypes, followed by fields
    /// separated by '|'.
    /// </summary>
    public static List<string> messagesString = new List<string>()
    {
        "LifeRequest|100000000000001|",
        "Moves|100000000000002|",
        "Challenge|100000000000001|32",
        "LifeRequest|100000000000001|",
        "Life|100000000000002|",
    };

    public static List<byte[]> GetMessages()
    {
        var ret = new List<byte[]>();
        foreach (var str in messagesString)
        {
            ret.Add(System.Text.Encoding.UTF8.GetBytes(str));
        }
        return ret;
    }

    public static List<int> GetScores(List<string> friends)
    {
        var ret = new List<int>();
        // The integer Range excludes its upper bound, so each score falls between 1 and 29.
        for (int i = 0; i < friends.Count; i++)
        {
            ret.Add(UnityEngine.Random.Range(1, 30));
        }
        return ret;
    }

    public static List<ISocialPlayer> GetMapScores(List<int> maps, List<ISocialPlayer> friends)
    {
        // For each friend this fills up to 12 maps of 10 quests, each with 5 level scores. The
        // stop flag is reset for every friend.
        for (int i = 0; i < friends.Count; i++)
        {
            var scores = new List<List<List<float>>>();
            bool isNotCompleted = false;
            for (int j = 0; j < 12; j++)
            {
                var miniMap = new List<List<float>>();
                for (int k = 0; k < 10; k++)
                {
                    var quest = new List<float>();
                    for (int l = 0; l < 5; l++)
                    {
                        // Once a 1-in-100 roll sets the flag, it stays set, but it is cleared
                        // while j < 4, so the first four maps always hold all 200 scores. After
                        // that, a hit ends the current quest, its map and that friend's scores,
                        // and the partial lists already built are kept.
                        isNotCompleted = isNotCompleted || UnityEngine.Random.Range(0, 100) == 0;
                        if (j < 4)
                            isNotCompleted = false;

                        if (isNotCompleted)
                            break;
                        quest.Add(LvlScore());
                    }
                    miniMap.Add(quest);
                    if (isNotCompleted)
                        break;
                }
                scores.Add(miniMap);
                if (isNotCompleted)
                    break;
            }
            // This overwrites Scores on the passed objects, and the same list is returned.
            friends[i].Scores = scores;
        }
        return friends;
    }

    private static float LvlScore()
    {
        // Integer range from 1000 to 149999, widened to float.
        return UnityEngine.Random.Range(1000, 150000);
    }

    public static List<int> GetLevelScores(List<string> friends)
    {
        var ret = new List<int>();
        for (int i = 0; i < friends.Count; i++)
        {
            // One integer per friend, from 20 to 349.
            ret.Add(UnityEngine.Random.Range(20, 350));
        }
        return ret;
    }
}
