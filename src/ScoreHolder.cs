/// <summary>
/// Holds a level's map, quest and level indices with its score and stars, using -1 for whichever
/// part a constructor leaves unset. The three-index form has no result yet, and the score-only form
/// names no level.
/// </summary>
public struct ScoreHolder
{
    public int map;
    public int quest;
    public int level;
    public float score;
    public int stars;

    public ScoreHolder(int map, int quest, int level)
    {
        this.map = map;
        this.quest = quest;
        this.level = level;
        score = -1f;
        stars = -1;
    }

    public ScoreHolder(int map, int quest, int level, float score, int stars)
    {
        this.map = map;
        this.quest = quest;
        this.level = level;
        this.score = score;
        this.stars = stars;
    }

    public ScoreHolder(int score, int stars)
    {
        this.score = score;
        this.stars = stars;
        map = -1;
        quest = -1;
        level = -1;
    }
}
