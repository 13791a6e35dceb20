using System;

/// <summary>
/// Doxygen trailing member comments ("///&lt;" and "//!&lt;") document the member before them; in
/// the final pass they become plain line comments.
/// </summary>
internal static class TrailingDocumentationCommentManager
{
    /// <summary>
    /// Rewrites a "///&lt; text" or "//!&lt; text" comment line as "// text". Nothing further is
    /// appended to a comment line, so the pending comment text is cleared.
    /// </summary>
    public static void ConvertTrailingDocumentationComment(ref string line, ref string comments)
    {
        string trimmed = line.TrimStart();
        string indentation = line.Substring(0, line.Length - trimmed.Length);
        foreach (string marker in new[] { "///<", "//!<" })
        {
            if (trimmed.StartsWith(marker, StringComparison.Ordinal))
            {
                line = indentation + CommentWriter.OutputLineComment + trimmed.Substring(marker.Length);
                break;
            }
        }
        comments = "";
    }
}
