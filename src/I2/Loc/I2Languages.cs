/*
 * Spreadsheet update modes and the kinds of asset a localization term holds.
 */
namespace I2.Loc
{
	public enum eSpreadsheetUpdateMode { None, Replace, Merge, AddNewTerms }

	public enum eTermType { Text, Font, Texture, AudioClip, GameObject, Sprite, Object }
}
