/*
 * One reward of gold, life, spin or hint, given as from and to integer values.
 */
using UnityEngine;

public struct TotemRewardPacket {
    public enum Type
    {
	    Gold,
	    Life,
        Spin,
	    Hint
    }

	public Type type;
	public int from;
	public int to;
}
