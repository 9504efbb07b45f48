namespace AlreNor.Services.GameTools.PatternSpawner
{
    /// <summary>
    /// How PatternSpawnerManager picks the next pattern: the patterns of a level in order, or a
    /// random one among those allowed at a score.
    /// </summary>
    public enum LAW_TYPE
    {
        LEVEL,
        RANDOM_PROBA
    }
}
