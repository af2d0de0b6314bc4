/*
 * Declares Score as an empty class with no members.
 */
namespace ParseModule.ServerData
{
    public class Score
    {
    }
}
