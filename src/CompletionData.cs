/*
 * One level's result: score, stars, time, moves, tiles filled against required, and the previous
 * star total.
 */
using UnityEngine;

public struct CompletionData {
	public float score;
	public int stars;
	public float timeTaken;
	public int usedMoves;
	public int tilesFilled;
	public int tilesRequired;
	public int previousStarTotal;
}
