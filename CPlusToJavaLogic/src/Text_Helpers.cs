/// <summary>Text helper used by Rule_Checks.Java.</summary>
internal static class Text_Helpers
{
    /// <summary>The first length characters of text; "" for a negative length, all of text when it is shorter.</summary>
    public static string SafeLeft(string text, int length)
    {
        if (string.IsNullOrEmpty(text) || length <= 0)
            return "";
        return length >= text.Length ? text : text.Substring(0, length);
    }
}
