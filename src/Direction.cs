/// <summary>
/// Strum or arpeggio direction of a chord note; NoDirection (0) when the score gives none.
/// </summary>
public enum Direction
{
    NoDirection,
    up,
    down
}
