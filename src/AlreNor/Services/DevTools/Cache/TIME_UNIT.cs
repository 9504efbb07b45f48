namespace AlreNor.Services.DevTools.Cache
{
    /// <summary>Each unit's length in milliseconds (a cache duration is time * unit).</summary>
    public enum TIME_UNIT : long
    {
        Milliseconds = 1,
        Seconds = 1000,
        Minutes = 60 * 1000,
        Hours = 60 * 60 * 1000,
        Days = 24 * 60 * 60 * 1000
    }
}
