/// <summary>
/// Whether a floating feedback message reports a hit or a miss.
/// </summary>
public enum FakeType
{
    Success,
    Fail
}
