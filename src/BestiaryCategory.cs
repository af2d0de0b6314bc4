/*
 * A named group of bestiary entries; copies share the entries array.
 */
using UnityEngine;

public struct BestiaryCategory {
	public string name;
	public BestiaryEntry[] entries;
}
