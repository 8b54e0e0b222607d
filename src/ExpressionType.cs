/// <summary>
/// How a played note's timing is judged, shown as a face over the string.
/// </summary>
public enum ExpressionType
{
    perfect,
    a_bit_early,
    a_bit_late,
    early,
    late,
    miss
}
