/*
 * Rewrites a statement that is a call to one of the listed string copy or append functions into a
 * Java assignment or "+=" on its first argument. ProcessStringCopyFunctions tries each name in
 * turn against the same text. TryGetStatementCall accepts a call only when the text, after leading
 * whitespace, starts with that exact name and a parenthesised list of exactly the expected number
 * of arguments. The rewrite is skipped when UserFunctions reports a function with that name and
 * arity. Only the call itself is replaced, so anything after its ')' (such as ';') is kept.
 */
using System.Collections.Generic;

/// <summary>
/// Rewrites the remaining character-array copy and append functions (Windows string functions
/// and the counted concatenations) once char arrays have become Java strings.
/// </summary>
internal static class CPlusCharArrayHelperMethods
{
    // dest, src: "f(d, s)" becomes "d = s" or "d += s".
    private static readonly string[] CopyFunctions = { "lstrcpy", "lstrcpyA", "lstrcpyW", "StrCpy", "StrCpyA", "StrCpyW" };
    private static readonly string[] AppendFunctions = { "lstrcat", "lstrcatA", "lstrcatW", "StrCat", "StrCatA", "StrCatW", "_tcscat", "_mbscat" };
    // dest, size, src: the size is dropped.
    private static readonly string[] SizedCopyFunctions = { "StringCchCopy", "StringCchCopyA", "StringCchCopyW", "StringCbCopy", "StringCbCopyA", "StringCbCopyW" };
    private static readonly string[] SizedAppendFunctions = { "StringCchCat", "StringCchCatA", "StringCchCatW", "StringCbCat", "StringCbCatA", "StringCbCatW" };
    // dest, src, count (std functions): "d += s.substring(0, n)".
    private static readonly string[] CountedAppendFunctions = { "strncat", "wcsncat", "_tcsncat" };

    public static void ProcessStringCopyFunctions(ref string outerBlockText, bool stdNamespaceInScope)
    {
        foreach (string name in CopyFunctions)
            ReplaceStatement(ref outerBlockText, name, " = ", 2, 1);
        foreach (string name in AppendFunctions)
            ReplaceStatement(ref outerBlockText, name, " += ", 2, 1);
        // The sized forms take three arguments with the source at index 2, so "StringCchCopy(d, n,
        // s)" becomes "d = s" and the size argument at index 1 is dropped.
        foreach (string name in SizedCopyFunctions)
            ReplaceStatement(ref outerBlockText, name, " = ", 3, 2);
        foreach (string name in SizedAppendFunctions)
            ReplaceStatement(ref outerBlockText, name, " += ", 3, 2);

        foreach (string name in CountedAppendFunctions)
        {
            // The bare name is rewritten only when the std namespace is in scope or the name
            // starts with '_' (as "_tcsncat" does); the "std::" form is tried on every pass.
            if (stdNamespaceInScope || name.StartsWith("_"))
                ReplaceCountedAppend(ref outerBlockText, name);
            ReplaceCountedAppend(ref outerBlockText, "std::" + name);
        }
    }

    /// <summary>
    /// "name(dest, ..., src);" as a whole statement becomes "dest op src;". The source is the
    /// argument at sourceIndex; a leading '&amp;' is dropped.
    /// </summary>
    private static void ReplaceStatement(ref string text, string name, string assignmentOperator, int argumentCount, int sourceIndex)
    {
        if (!TryGetStatementCall(text, name, argumentCount, out int calleeIndex, out int closeParenIndex, out List<string> arguments))
            return;
        if (UserFunctions.IsDefined(name, argumentCount))
            return;

        // Example: "lstrcpy(buf, &name)" gives "buf = name", because leading '&' and spaces are
        // trimmed off the source.
        string replacement = arguments[0].Trim() + assignmentOperator + arguments[sourceIndex].Trim().TrimStart('&', ' ');
        text = text.Substring(0, calleeIndex) + replacement + text.Substring(closeParenIndex + 1);
    }

    /// <summary>"strncat(d, s, n);" becomes "d += s.substring(0, n);".</summary>
    private static void ReplaceCountedAppend(ref string text, string name)
    {
        if (!TryGetStatementCall(text, name, 3, out int calleeIndex, out int closeParenIndex, out List<string> arguments))
            return;
        if (UserFunctions.IsDefined(name, 3))
            return;

        string source = arguments[1].Trim().TrimStart('&', ' ');
        // The parentheses keep ".substring" applied to the whole source: "strncat(d, a + b, 4)"
        // gives "d += (a + b).substring(0, 4)", while "s.name" stays unwrapped.
        if (!IsSimpleOperand(source))
            source = "(" + source + ")";
        string replacement = arguments[0].Trim() + " += " + source + ".substring(0, " + arguments[2].Trim() + ")";
        text = text.Substring(0, calleeIndex) + replacement + text.Substring(closeParenIndex + 1);
    }

    private static bool TryGetStatementCall(string text, string name, int argumentCount, out int calleeIndex, out int closeParenIndex, out List<string> arguments)
    {
        calleeIndex = -1;
        closeParenIndex = -1;
        arguments = null;

        string trimmed = text.TrimStart();
        if (!trimmed.StartsWith(name))
            return false;
        // calleeIndex is the length of the leading whitespace, so the replacement starts after the
        // indentation and keeps it.
        calleeIndex = text.Length - trimmed.Length;
        int afterName = calleeIndex + name.Length;
        // A longer identifier that begins with the name, such as "lstrcpyA" when looking for
        // "lstrcpy", is rejected here and matched on its own turn.
        if (afterName < text.Length && (char.IsLetterOrDigit(text[afterName]) || text[afterName] == '_'))
            return false;

        int openParenIndex = afterName;
        while (openParenIndex < text.Length && text[openParenIndex] == ' ')
            openParenIndex++;
        if (openParenIndex >= text.Length || text[openParenIndex] != '(')
            return false;

        closeParenIndex = RemoveCallParentheses.Find(text, openParenIndex);
        if (closeParenIndex == -1)
            return false;
        string argsText = RemoveCallParentheses.GetContents(text, openParenIndex, closeParenIndex);
        if (argsText.Trim().Length == 0)
            return false;
        arguments = StringEx.ParseArguments(argsText, ',', false);
        // A call with more or fewer arguments than expected is left unchanged.
        return arguments.Count == argumentCount;
    }

    private static bool IsSimpleOperand(string text)
    {
        foreach (char c in text)
        {
            if (!(char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '"' || c == '[' || c == ']'))
                return false;
        }
        return true;
    }
}
