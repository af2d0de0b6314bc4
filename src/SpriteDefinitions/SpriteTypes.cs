/*
 * Numbers each tile sprite of the connecting board: source and end pieces, straight and corner
 * segments, progress fills, collection items, directional start and end caps, and bridge pieces.
 */
using UnityEngine;

namespace SpriteDefinitions
{
	public enum SpriteTypes
	{
		Source = 0,
		End = 1,
		Horizontal = 2,
		Vertical = 3,
		BottomRight = 4,
		BottomLeft = 5,
		TopLeft = 6,
		TopRight = 7,
		BlankTile = 8,
		ProgressAbove = 9,
		ProgressBelow = 10,
		ProgressLeft = 11,
		ProgressRight = 12,
		CollectionItem = 13,
		StartRight = 14,
		StartLeft = 15,
		StartUp = 16,
		StartDown = 17,
		EndRight = 18,
		EndLeft = 19,
		EndUp = 20,
		EndDown = 21,
		EndRightLeft = 22,
		EndUpDown = 23,
		EndUpRight = 24,
		EndUpLeft = 25,
		EndDownRight = 26,
		EndDownLeft = 27,
		BridgeProgressLeft = 28,
		BridgeProgressRight = 29,
		BridgeHorizontalComplete = 30
	}
}
