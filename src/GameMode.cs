/// <summary>
/// The two ways to play.
/// </summary>
public enum GameMode
{
    STAGE,
    INFINITE
}
