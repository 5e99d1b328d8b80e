/// <summary>
/// Match modes; GameManager.StartGame stores the chosen one in Mode.
/// </summary>
public enum GameMode
{
    Classic,
    ClosingBorder
}
