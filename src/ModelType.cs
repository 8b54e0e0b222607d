/// <summary>
/// Play-along mode: Practice waits on each note, Performance plays straight through.
/// </summary>
public enum ModelType
{
    Practice,
    Performance
}
