/// <summary>
/// Map names by level, for the old single guitar map; they are PlaygroundManager map names.
/// </summary>
public static class MapType
{
    public const string Beginner = MapName.GuitarStudyMap;
}
