/// <summary>
/// Holds a single shared space string constant used in text building.
/// </summary>
internal static class TextConstants
{
    public const string Space = " ";
}
