/// <summary>Integer literal helpers used by CPlusHelperMethods; they forward to _g1384.</summary>
internal static class IntegerText
{
    public static bool IsInteger(string text) => _g1384._g1387(text);

    public static int ToInt(string text) => _g1384._g1411(text);
}
