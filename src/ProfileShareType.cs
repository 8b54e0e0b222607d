/// <summary>
/// Which practice time the profile share card shows. ProfilePanel sets ThisWeek and ProfileSharePanel
/// tests PracticeTimeThisWeek: both name the same choice.
/// </summary>
public enum ProfileShareType
{
    ThisWeek,
    Total,
    PracticeTimeThisWeek = ThisWeek
}
