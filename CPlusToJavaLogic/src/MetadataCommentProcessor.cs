using System;
using System.Collections.Generic;

/// <summary>
/// Handles the marker comments the earlier passes leave in the code for the final pass.
/// </summary>
internal static class MetadataCommentProcessor
{
    private const string MultilinePreserveMarker = "//Dorbevo multiline preserve";

    /// <summary>
    /// True for a marker comment line written by the converter itself ("//Dorbevo ..."), which
    /// is not part of the output.
    /// </summary>
    public static bool IsConverterMarkerComment(IReadOnlyList<string> lines, string line, int index)
    {
        string trimmed = line.TrimStart();
        if (!trimmed.StartsWith(CommentWriter.OutputLineComment, StringComparison.Ordinal))
            return false;
        string text = trimmed.Substring(CommentWriter.OutputLineComment.Length).TrimStart();
        return text.StartsWith("Dorbevo Original File Option ", StringComparison.Ordinal)
            || text.StartsWith("Dorbevo Process Only ", StringComparison.Ordinal)
            || text.StartsWith(CppToJavaConverter.HeaderFileEndMarker, StringComparison.Ordinal);
    }

    /// <summary>
    /// A line of a preserved multi-line comment loses its marker and is written as it is
    /// (skipComments). Otherwise a block comment closed at the end of a code line is moved to
    /// metadataText to be appended unchanged, and a trailing '\' continuation is removed so the
    /// next line is joined to this one (joinNextLine).
    /// </summary>
    public static void ProcessMetadataComment(ref string line, out string metadataText, out bool skipComments, out bool joinNextLine)
    {
        metadataText = "";
        skipComments = false;
        joinNextLine = false;

        int marker = line.IndexOf(MultilinePreserveMarker, StringComparison.Ordinal);
        if (marker > -1 && line.Substring(0, marker).Trim().Length == 0)
        {
            line = line.Substring(0, marker) + line.Substring(marker + MultilinePreserveMarker.Length);
            skipComments = true;
            return;
        }

        string trimmedEnd = line.TrimEnd();
        if (trimmedEnd.EndsWith('\\') && !trimmedEnd.TrimStart().StartsWith(CommentWriter.OutputLineComment, StringComparison.Ordinal))
        {
            line = trimmedEnd.Substring(0, trimmedEnd.Length - 1).TrimEnd();
            joinNextLine = true;
            trimmedEnd = line;
        }

        if (trimmedEnd.EndsWith(CommentWriter.BlockCommentEnd, StringComparison.Ordinal) && !trimmedEnd.TrimStart().StartsWith(CommentWriter.BlockComment, StringComparison.Ordinal))
        {
            int open = trimmedEnd.LastIndexOf(CommentWriter.BlockComment, StringComparison.Ordinal);
            if (open > 0 && Brackets.IsWithin(trimmedEnd, open, BracketType.Round) == false && QuoteCount(trimmedEnd, open) % 2 == 0)
            {
                metadataText = trimmedEnd.Substring(open);
                line = trimmedEnd.Substring(0, open).TrimEnd();
            }
        }
    }

    private static int QuoteCount(string text, int end)
    {
        int count = 0;
        for (int i = 0; i < end; i++)
        {
            if (text[i] == '\\')
                i++;
            else if (text[i] == '"')
                count++;
        }
        return count;
    }
}
