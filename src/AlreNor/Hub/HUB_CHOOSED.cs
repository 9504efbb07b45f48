namespace AlreNor.Hub
{
    /// <summary>
    /// Which hub scene HubAccessBehaviour opens.
    /// </summary>
    public enum HUB_CHOOSED
    {
        LANDSCAPE,
        PORTRAIT
    }
}
