/*
 * Keeps one shared find setup in static properties set by Initialize. FindNext searches text with
 * that setup, using either a regex or plain or whole-word matching, with or without case.
 */
using System.Text.RegularExpressions;

internal class TextFinder
{
    protected static bool UseRegex { get; private set; }

    protected static Regex FindRegex { get; private set; }

    protected static bool MatchCase { get; private set; }

    protected static bool MatchWholeWord { get; private set; }

    protected static void Initialize(string findText, bool matchCase, bool matchWholeWord, bool useRegex)
    {
        FindText = findText;
        MatchCase = matchCase;
        MatchWholeWord = matchWholeWord;
        UseRegex = useRegex;
        if (useRegex)
        {
            // The regex is built by the next FindNext, so that a pattern that does not parse is
            // reported there.
            FindRegex = null;
        }
    }

    public static bool HasFindText
    {
        get
        {
            return FindText.Length > 0;
        }
    }

    /// <summary>
    /// Returns the index of the next hit at or after startIndex, or -1 when there is none. In regex
    /// mode the regex is built on first use from FindText, ignoring case unless MatchCase is set,
    /// and MatchWholeWord has no effect. Any exception while building or matching sets regexFailed
    /// and returns -1. Outside regex mode, each of the four combinations of MatchCase and
    /// MatchWholeWord picks its own search.
    /// </summary>
    protected static int FindNext(string text, int startIndex, out Match match, out bool regexFailed)
    {
        match = null;
        regexFailed = false;
        if (UseRegex)
        {
            try
            {
                FindRegex ??= new Regex(FindText, MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
                match = FindRegex.Match(text, startIndex);
                if (match.Success)
                {
                    return match.Index;
                }
                return -1;
            }
            catch
            {
                regexFailed = true;
                return -1;
            }
        }
        if (MatchCase && MatchWholeWord)
        {
            return StringHelper.WholeWordIndexOf(text, FindText, startIndex, false, true);
        }
        if (MatchCase)
        {
            return text.IndexOf(FindText, startIndex);
        }
        if (MatchWholeWord)
        {
            return StringHelper.WholeWordIndexOf(text, FindText, startIndex, false, false);
        }
        return TextUtility.IndexOfIgnoreCase(text, FindText, startIndex);
    }

    protected static string FindText { get; private set; } = "";
}
