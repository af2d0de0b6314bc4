/*
 * Generic helpers for copying, shuffling, reshaping nested lists, printing and sampling
 * collections, plus mapping platform user profiles to ISocialUser and setting single Vector3
 * components in place. None keep state between calls.
 */
using System;
using System.Collections.Generic;
using SocialModule;
using UnityEngine;
using UnityEngine.SocialPlatforms;

static class Extensions
{
    /// <summary>
    /// Shallow copy: both lists share the same element references.
    /// </summary>
    public static List<T> Clone<T>(this List<T> listToClone)
    {
        var list = new List<T>();
        for (var i = 0; i < listToClone.Count; i++)
            list.Add(listToClone[i]);

        return list;
    }

	/// <summary>
	/// Fisher–Yates in place: as n counts down, slot n swaps with a random slot in 0..n, and lists
	/// of 0 or 1 items are untouched. Each call makes a new time-seeded Random.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)  
	{  
	    var rng = new System.Random();  
	    var n = list.Count;  
	    while (n > 1) {  
	        n--;  
	        int k = rng.Next(n + 1);  
	        var value = list[k];  
	        list[k] = list[n];  
	        list[n] = value;  
	    }  
	}  

    /// <summary>
    /// Calls on a List&lt;T&gt; bind to this overload instead of the IList one.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)  
	{  
	    System.Random rng = new System.Random();  
	    int n = list.Count;  
	    while (n > 1) {  
	        n--;  
	        int k = rng.Next(n + 1);  
	        T value = list[k];  
	        list[k] = list[n];  
	        list[n] = value;  
	    }  
	}  

    /// <summary>
    /// Only the two outer levels are new lists. The innermost lists are shared, so edits through
    /// the result reach the source.
    /// </summary>
    public static IList<IList<IList<T>>> CastNestedLists<T>(this List<List<List<T>>> nest)
    {
        var castedNest = new List<IList<IList<T>>>();

        for (var i = 0; i < nest.Count; i++)
        {
            var block = nest[i];

            IList<IList<T>> castedBlock = new List<IList<T>>();

            for (var j = 0; j < block.Count; j++)
            {
                castedBlock.Add(block[j]);
            }

            castedNest.Add(castedBlock);
        }

        return castedNest;
    }

    /// <summary>
    /// Here every innermost list is copied, so the result is independent of the source.
    /// </summary>
    public static List<List<List<T>>> CastNestedILists<T>(IList<IList<IList<T>>> nest)
    {
        var castedNest = new List<List<List<T>>>();

        for (var i = 0; i < nest.Count; i++)
        {
            var block = nest[i];

            var castedBlock = new List<List<T>>();

            for (var j = 0; j < block.Count; j++)
            {
                castedBlock.Add(new List<T>(block[j]));
            }

            castedNest.Add(castedBlock);
        }

        return castedNest;
    }

    public static List<List<List<List<T>>>> CastNestedILists<T>(IList<IList<IList<IList<T>>>> nest)
    {
        var castedNest = new List<List<List<List<T>>>>();

        for (var i = 0; i < nest.Count; i++)
            castedNest.Add(CastNestedILists(nest[i]));

        return castedNest;
    }

	public static String ContentsToString<T>(this List<T> list)
	{
		string result = "[";
		for (int i = 0; i < list.Count; i++ )
		{
			// For example, 1, 2, 3 gives "[1, 2, 3]" and an empty list gives "[]".
			result += list[i] + ((i == list.Count - 1) ? string.Empty : ", ");
		}
		result += "]";
		return result;
	}

    public static ISocialUser[] ToISocialUser(this IUserProfile[] friends)
    {
        // Null input yields an empty array, so callers can loop without a null check.
        if (friends == null)
            return new ISocialUser[0];

        var user = new ISocialUser[friends.Length];
        for (int i = 0; i < friends.Length; i++)
        {
            var friend = friends[i];
            user[i] = new SocialUser(friend.id, friend.userName, friend.image);
        }
        return user;
    }

	/// <summary>
	/// Draws indices until numItems distinct ones exist, so nothing repeats. numItems is capped at
	/// the array length, and zero or less gives an empty array. Items come out in the set's
	/// enumeration order.
	/// </summary>
	public static T[] GetRandom<T>(this T[] list, int numItems) {
		System.Random random = new System.Random();
	    HashSet<int> generated = new HashSet<int>();
		numItems = Math.Min(numItems, list.Length);
		
		while (numItems > 0)
    		if (generated.Add(random.Next(list.Length))) 
				numItems--;
		
		T[] res = new T[generated.Count];
		int j = 0;
		foreach (int i in generated) {
			res[j] = list[i];
			j++;
		}
		return res;
	}
	
	//Quick extension for setting vector.x
	public static void X(this ref Vector3 v, float x)
	{
		v.x = x;
	}
	
	//Quick extension for setting vector.y
	public static void Y(this ref Vector3 v, float y)
	{
		v.y = y;
	}
	
	//Quick extension for setting vector.z
	public static void Z(this ref Vector3 v, float z)
	{
		v.z = z;
	}
}
