/// <summary>
/// Data transfer over so we can send an array over from LevelFinished. We'll send an array
/// of this object whenever enemies are used in a mission
/// </summary>
public class EnemiesUsedDTO  {

    /// <summary>
    /// One entry per enemy type and level; the counts are plain ints with no range checks.
    /// </summary>
    public string type;
    public int level;
    public int numLoaded;
    public int numDestroyed;

}
