using System.Text.RegularExpressions;

/// <summary>
/// Finds a FindRequest's text in the code of one editor, from a position on and then from the
/// start, and gives the text that replaces a match.
/// </summary>
internal sealed class CodeFinder : TextFinder
{
    private readonly FindRequest request;
    private Match lastMatch;

    public CodeFinder(FindRequest request, bool matchCase, bool matchWholeWord, bool useRegex)
    {
        this.request = request;
        Initialize(request.FindText, matchCase, matchWholeWord, useRegex);
    }

    /// <summary>
    /// The index of the next match, or -1; length is the match's length.
    /// </summary>
    public int Find(string text, int startIndex, out int length, out bool regexFailed)
    {
        int index = FindNext(text, startIndex, out Match match, out regexFailed);
        if (index == -1 && !regexFailed && startIndex > 0)
            index = FindNext(text, 0, out match, out regexFailed);
        lastMatch = match;
        length = match?.Length ?? FindText.Length;
        return index;
    }

    /// <summary>
    /// The replace text for the last match found; with a regex, "$1" and the like stand for its
    /// groups.
    /// </summary>
    public string Replacement => lastMatch?.Result(request.ReplaceText) ?? request.ReplaceText;
}
