using System.Collections.Generic;

/// <summary>
/// Tidies comment lines before the multi-line comment pass.
/// </summary>
internal static class CommentCleaner
{
    /// <summary>
    /// Removes trailing whitespace from every line, so block comment ends ("*/") are the last
    /// characters of their lines.
    /// </summary>
    public static void Clean(List<string> lines)
    {
        for (int i = 0; i < lines.Count; i++)
        {
            lines[i] = lines[i].TrimEnd();
        }
    }
}
