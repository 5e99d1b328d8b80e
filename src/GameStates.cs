/// <summary>
/// Game state values; CAMPAIGN is the only one declared.
/// </summary>
public enum GameStates
{
    CAMPAIGN
}
