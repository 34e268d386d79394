/// <summary>
/// State of the current battle. Left comes first, so the state before any battle is Left.
/// </summary>
public enum MatchState
{
    Left,
    Created,
    Connected,
    Finished,
    Aborted
}
