/// <summary>
/// Recognizes the name part of a macro call, the text before its '('.
/// </summary>
internal static class Macro_Parser
{
    /// <summary>
    /// True when text (leading and trailing whitespace aside) is a macro name: an identifier, or
    /// with allowQualifiedName a "::"-qualified one whose qualifier goes to qualifier. With
    /// allowPrecedingText the name may follow other text, which goes to precedingText.
    /// </summary>
    public static bool IsMacroCall(string text, out string macroName, out string qualifier, out string precedingText, bool allowQualifiedName, bool allowPrecedingText)
    {
        macroName = "";
        qualifier = "";
        precedingText = "";
        string trimmed = (text ?? "").Trim();
        int nameStart = trimmed.Length;
        while (nameStart > 0 && (char.IsLetterOrDigit(trimmed[nameStart - 1]) || trimmed[nameStart - 1] == '_'))
            nameStart--;
        if (nameStart == trimmed.Length || char.IsDigit(trimmed[nameStart]))
            return false;

        int qualifierStart = nameStart;
        while (allowQualifiedName && qualifierStart >= 2 && trimmed[qualifierStart - 1] == ':' && trimmed[qualifierStart - 2] == ':')
        {
            int partStart = qualifierStart - 2;
            while (partStart > 0 && (char.IsLetterOrDigit(trimmed[partStart - 1]) || trimmed[partStart - 1] == '_'))
                partStart--;
            qualifierStart = partStart;
        }

        string before = trimmed.Substring(0, qualifierStart).TrimEnd();
        if (before.Length > 0 && !allowPrecedingText)
            return false;

        macroName = trimmed.Substring(nameStart);
        qualifier = qualifierStart < nameStart ? trimmed.Substring(qualifierStart, nameStart - 2 - qualifierStart) : "";
        precedingText = before;
        return true;
    }
}
