/// <summary>
/// The two ways to play. LEVEL_MODE is the stage mode under the name SpawnerOverlay uses.
/// </summary>
public enum GameMode
{
    STAGE,
    INFINITE,
    LEVEL_MODE = STAGE
}
