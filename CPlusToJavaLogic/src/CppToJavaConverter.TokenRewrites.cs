/*
 * Rewrites lines of C++ source ahead of target-language output. It expands COM method macros and
 * Win32 pointer typedefs, turns MFC exception macros into try, catch and throw lines, strips
 * string and character literal prefixes, replaces alternative operator words, adds missing
 * parentheses after new, and deletes marked process-only regions. It also holds heuristics that
 * find function declarations and definitions and that classify a statement for BraceStartsBlock.
 * The single-line rewrites take the line by ref, and each of their scanning loops returns as soon
 * as AppCore.IsCancelled is set, which can leave a line partly rewritten. RemoveProcessOnlyCode
 * and ConvertPropertyAccessors work on the shared line list in place.
 */
using System;
using System.Collections.Generic;

public static partial class CppToJavaConverter
{
    /// <summary>
    /// Returns true unless the statement's shape matches one of the rejected forms below.
    /// isUncertain is set on only two false results: an identifier-ending call followed by ':', and
    /// an identifier-ending statement with no parenthesis that none of the keyword checks accept.
    /// The statement must be non-empty, because its last character is read unguarded.
    /// </summary>
    private static bool BraceStartsBlock(string line, string statement, List<string> lines, int lineIndex, out bool isUncertain)
    {
        isUncertain = false;

        // avoid this: "= n =="
        char lastChar = statement[statement.Length - 1];
        if (lastChar == '=')
        {
            return false;
        }

        // used to process this: "std::cout << "count = " << count << '\n';"
        if (ConversionHelperMethods.StartsWithAtIndex(statement, 0, KeywordReplacements.ReturnKeyword, true, true))
        {
            // When the statement begins with the return keyword, the checks continue only if '['
            // follows it, as in "return [&]"; every other return statement is rejected.
            int opIndex = StringSplicer.OrdinalIndexOf(statement, KeywordReplacements.ReturnKeyword);
            if (ConversionHelperMethods.NextNonWhitespaceCharacter(statement, opIndex + KeywordReplacements.ReturnKeyword.Length) != '[')
            {
                return false;
            }
        }

        // avoid this:  "n >  = 5"
        if (lastChar == '>' && statement.IndexOf('=') > -1)
        {
            // A trailing '>' is rejected when an '=' appears anywhere in the statement. Without an
            // '=', control passes on and ends at the final true.
            return false;
        }

        if (lastChar == ']')  // to avoid this: "std::cout << "\n\n    First: [" << first << "]    Second: [" << second << "]\n\n";"
        {
            // The final ']' is paired with its '['. A result of 0 or below skips these checks and
            // falls through to the final true, because the else-if below is not taken for ']'.
            int openBracketIndex = Brackets.FindOpeningSquareBracket(statement, statement.Length - 1);
            if (openBracketIndex > 0)
            {
                // A ')' just before the '[', as in "f()[i]", gives true.
                if (ConversionHelperMethods.PreviousNonWhitespaceCharacter(statement, openBracketIndex - 1) == ')')
                {
                    return true;
                }
                // If IndexOfLambda reports a lambda at exactly this '[', the result is also true.
                // Any other bracketed tail is rejected by the return below.
                if (LambdaUtilities.IndexOfLambda(line, openBracketIndex, lines, lineIndex, out bool prevStmtUncertain) == openBracketIndex)  // arr[i];
                {
                    return true;
                }

                return false;
            }
        }
        else if (Identifiers.IsLetterChar(lastChar) || char.IsDigit(lastChar) || lastChar == '_')  // to avoid this: "this->str_property->set = delegate(string value) {"
        {
            // Only the first '(' in the statement is considered. If it has no matching ')',
            // control skips this block and the next one and reaches the final true.
            int openParenIndex = statement.IndexOf('(', 0);
            if (openParenIndex > -1)
            {
                int matchingCloseParen = Brackets.FindClosing(statement, openParenIndex);
                if (matchingCloseParen > -1)
                {
                    // A ':' after the closing parenthesis leaves the case undecided, so the method
                    // returns false with isUncertain set.
                    if (ConversionHelperMethods.NextNonWhitespaceCharacter(statement, matchingCloseParen + 1) == ':')  // used to process this: "WXUNUSED(third)  // should be excluded"
                    {
                        isUncertain = true;
                        return false;
                    }

                    return true;  // a method call: used to process this counter.set(49);
                }
            }

            if (openParenIndex == -1)
            {
                // The trailing qualified identifier is taken from the statement. An empty result
                // falls through to the final true.
                string lastWord = Identifiers.GetQualifiedIdentifierAtEnd(statement, -1);

                // check for data type with no variable name: unsigned int;
                if (lastWord.Length > 0)
                {
                    // When the identifier spans the whole trimmed statement, the statement is a
                    // bare name. For example, a statement that is only "Foo" gives lastWord "Foo",
                    // and both lengths are 3.
                    if (lastWord.Length == statement.AsSpan().Trim().Length)
                    {
                        return true;
                    }

                    // with modifier: unsigned const int;
                    if (lastWord == "asm" || lastWord == "const" || lastWord == "volatile" || lastWord == "override" || lastWord == "final" || lastWord == "sealed")
                    {
                        return true;
                    }

                    if (lastWord == TargetKeywords.New)  // avoid this: "typedef std::vector<std::string> string_vector;"
                    {
                        return true;
                    }

                    // to avoid this: ": BaseClass;"
                    if (ConversionHelperMethods.IndexOfWordOutsideLiterals(statement, "class", 0, true) > -1
                        || ConversionHelperMethods.IndexOfWordOutsideLiterals(statement, "struct", 0, true) > -1
                        || ConversionHelperMethods.IndexOfWordOutsideLiterals(statement, "enum", 0, true) > -1
                        || ConversionHelperMethods.IndexOfWordOutsideLiterals(statement, "union", 0, true) > -1
                        || ConversionHelperMethods.IndexOfWordOutsideLiterals(statement, "namespace", 0, true) > -1)
                    {
                        // A type-introducing word anywhere outside literals, as in "class Derived
                        // : Base", makes the statement count as a declaration head.
                        return true;
                    }

                    // Every other identifier-ending statement without parentheses, for example "x
                    // = y", is rejected and marked uncertain.
                    isUncertain = true;
                    return false;
                }
            }
        }

        // Statements ending in a character not tested above, such as ')', reach this line, as do
        // the fall-through cases noted above.
        return true;
    }

    /// <summary>
    /// Each converter in PropertyAccessors receives the same list instance, in enumeration order.
    /// </summary>
    internal static void ConvertPropertyAccessors(List<string> lines)
    {
        foreach (PropertyAccessorConverter item in PropertyAccessors)
        {
            item.ConvertAccessors(lines);
        }
    }

    /// <summary>
    /// Returns the first line at or after startIndex that holds name as a word outside literals and
    /// parses as a method header. A block-opening header counts as a definition, and a header
    /// ending in ';' after comment stripping counts as a forward declaration. Lines under two
    /// characters or starting with a line comment are skipped. A block-opening line that is not a
    /// header is passed over rather than tried as a declaration. With no match, foundIndex is -1
    /// and isForwardDeclaration is false.
    /// </summary>
    private static bool FindFunctionDeclaration(List<string> lines, string name, int startIndex, out int foundIndex, out bool isForwardDeclaration)
    {
        isForwardDeclaration = false;
        for (int i = startIndex; i < lines.Count; i++)
        {
            string trimmed = lines[i].Trim();
            if (trimmed.Length >= 2 && !StringSplicer.OrdinalStartsWith(trimmed, CommentWriter.LineCommentPrefix) && ConversionHelperMethods.IndexOfWordOutsideLiterals(trimmed, name, 0, true) > -1)
            {
                if (BlockOperations.OpensBlock(trimmed, lines, i))
                {
                    if (CPlusCodeAnalysis.IsMethodHeader(trimmed, "", true, out _))
                    {
                        foundIndex = i;
                        return true;
                    }
                }
                else
                {
                    CommentWriter.StripComment(ref trimmed, out _);  // to cover: /** @brief Some brief info */ int f(int x);

                    if (trimmed.EndsWith(';') && CPlusCodeAnalysis.IsMethodHeader(trimmed, "", false, out _))
                    {
                        foundIndex = i;
                        isForwardDeclaration = true;
                        return true;
                    }
                }
            }
        }

        foundIndex = -1;
        return false;
    }

    /// <summary>
    /// Works like FindFunctionDeclaration, but accepts only block-opening headers, and it locates
    /// name with IndexOfOutsideLiterals rather than the word search. Only the first occurrence on
    /// each line is tested for a preceding member access, so a line where name first appears
    /// without that prefix is skipped.
    /// </summary>
    private static bool FindFunctionDefinition(List<string> lines, string name, int startIndex, out int foundIndex)
    {
        for (int i = startIndex; i < lines.Count; i++)
        {
            string trimmed = lines[i].Trim();
            if (trimmed.Length >= 2 && !StringSplicer.OrdinalStartsWith(trimmed, CommentWriter.LineCommentPrefix))
            {
                int idx = ConversionHelperMethods.IndexOfOutsideLiterals(trimmed, name, 0, true);
                if (idx > -1 && Identifiers.IsPrecededByMemberAccess(trimmed, idx) && BlockOperations.OpensBlock(trimmed, lines, i))
                {
                    if (CPlusCodeAnalysis.IsMethodHeader(trimmed, "", true, out _))  // hi-level entity declaration
                    {
                        foundIndex = i;
                        return true;
                    }
                }
            }
        }

        foundIndex = -1;
        return false;
    }

    /// <summary>
    /// Inserts one space before each op found outside literals when op sits between word
    /// characters. With op '*', "int*p" becomes "int *p". Only the left side gets a space.
    /// </summary>
    private static void FormatPointer(ref string line, char op)
    {
        int i = 0;
        while ((i = ConversionHelperMethods.IndexOfOutsideLiterals(line, op, i)) > -1)
        {
            if (AppCore.IsCancelled)
                return;

            // This bounds check leaves an op at either end of the line untouched.
            if (i - 1 >= 0 && i + 1 < line.Length)
            {
                if (Identifiers.IsLetterChar(line[i - 1]) || char.IsDigit(line[i - 1]) || line[i - 1] == '_')
                {
                    // currently a digit/letter before and after
                    if (Identifiers.IsIdentifierStartChar(line[i + 1]) || char.IsDigit(line[i + 1]))
                    {
                        // After the insert, i points at the new space. The i++ below moves i onto
                        // op, and the next search finds op again, but the space before it now
                        // fails the test, so only one space is added.
                        line = line.Insert(i, " ");
                    }
                }
            }

            i++;
        }
    }

    /// <summary>
    /// Rewrites each Win32 pointer typedef name into a base type followed by " *", so "LPDWORD p"
    /// becomes "DWORD * p". Some names map to other spellings: LPCOLORREF goes to DWORD *, PSTR to
    /// CHAR *, and LPINT, PINT, LPLONG, LPVOID and PVOID to lowercase built-in types.
    /// </summary>
    private static void ConvertWin32PointerTypedefs(ref string line)
    {
        // Win32 pointers

        line = ConversionHelperMethods.ReplaceInCode(line, "LPBOOL", "BOOL *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "LPBYTE", "BYTE *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "LPCOLORREF", "DWORD *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "LPDWORD", "DWORD *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "LPINT", "int *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "LPLONG", "long *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "LPVOID", "void *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "LPWORD", "WORD *", true, true);

        // The P-prefixed group runs after the LP group, so names such as LPINT, which contain
        // PINT, have already been rewritten before these replacements run.
        line = ConversionHelperMethods.ReplaceInCode(line, "PBOOL", "BOOL *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PBOOLEAN", "BOOLEAN *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PBYTE", "BYTE *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PCHAR", "CHAR *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PDWORD", "DWORD *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PDWORDLONG", "DWORDLONG *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PDWORD_PTR", "DWORD_PTR *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PDWORD32", "DWORD32 *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PDWORD64", "DWORD64 *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PFLOAT", "FLOAT *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PHANDLE", "HANDLE *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PHKEY", "HKEY *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PINT", "int *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PINT_PTR", "INT_PTR *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PINT32", "INT32 *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PINT64", "INT64 *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PLONG", "LONG *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PLONGLONG", "LONGLONG *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PLONG_PTR", "LONG_PTR *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PLONG32", "LONG32 *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PLONG64", "LONG64 *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PSHORT", "SHORT *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PSIZE_T", "SIZE_T *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PSSIZE_T", "SSIZE_T *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PSTR", "CHAR *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PTBYTE", "TBYTE *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PTCHAR", "TCHAR *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PUCHAR", "UCHAR *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PUINT", "UINT *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PUINT_PTR", "UINT_PTR *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PUINT32", "UINT32 *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PUINT64", "UINT64 *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PULONG", "ULONG *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PULONGLONG", "ULONGLONG *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PULONG_PTR", "ULONG_PTR *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PULONG32", "ULONG32 *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PULONG64", "ULONG64 *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PUSHORT", "USHORT *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PVOID", "void *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PWCHAR", "WCHAR *", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "PWORD", "WORD *", true, true);
    }

    /// <summary>
    /// For each key of AlternativeOperatorTokens, an occurrence found outside literals is replaced
    /// with the mapped text only when the characters around it show the word is used as an
    /// operator. Occurrences that read as an operand, a call or a leading word are left as they
    /// are.
    /// </summary>
    private static void ReplaceAlternativeOperatorTokens(ref string line)
    {
        foreach (string findStr in AlternativeOperatorTokens.Keys)
        {
            int idx = -1;
            // Each search resumes at idx + 1, so a skipped occurrence is not found again.
            while ((idx = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, findStr, idx + 1, true)) > -1)
            {
                if (AppCore.IsCancelled)
                    return;

                int afterMatchIdx = idx + findStr.Length;
                if (afterMatchIdx < line.Length)
                {
                    char c = ConversionHelperMethods.NextNonWhitespaceCharacter(line, afterMatchIdx);
                    // A following operator or punctuation character means the word stands where an
                    // operand belongs, as in "and(" or "or;", so the word is kept. A word at the
                    // very end of the line skips this test.
                    if (c == '(' || c == '?' || c == ':' || c == ')' || c == ',' || c == ';' || c == ']' || c == '=' || c == '!' || c == '+' || c == '-' || c == '*' || c == '/' || c == '<' || c == '>' || c == '~' || c == '|' || c == '&' || c == '^')
                    {
                        continue;
                    }
                }

                if (idx > 0)
                {
                    char c = ConversionHelperMethods.PreviousNonWhitespaceCharacter(line, idx - 1);
                    // A preceding opening bracket, comma or operator also rules out a binary use.
                    // "not" and "compl" stay eligible after '?', ':', '=', '|', '&' and '^'. So "x
                    // = not y" is still rewritten, while "x = and" is not.
                    if (c == '(' || c == ',' || c == '[' || c == '+' || c == '-' || c == '*' || c == '/' || c == '<' || c == '>' || c == '!' || c == '~' || (findStr != "not" && findStr != "compl" && (c == '?' || c == ':' || c == '=' || c == '|' || c == '&' || c == '^')))
                    {
                        continue;
                    }
                }

                // The word needs non-blank text before it, so a token that opens the line is never
                // replaced. For example, in "if (a and b)" the next character 'b' and the previous
                // character 'a' pass both tests, and "and" is spliced with its mapped value.
                if (idx != 0 && !string.IsNullOrWhiteSpace(line.Substring(0, idx)))
                {
                    line = StringSplicer.SpliceRange(line, idx, findStr.Length, AlternativeOperatorTokens[findStr]);
                }
            }
        }
    }

    /// <summary>
    /// Expands three COM method macros at the start of the line. The text from the macro name
    /// through its closing parenthesis is replaced, and the rest of the line is kept. A line
    /// without '(' returns at once.
    /// </summary>
    private static void ExpandStdMethodMacros(ref string line)
    {
        if (line.IndexOf('(') == -1)
            return;

        if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "STDMETHOD(", true, true))
        {
            // openParenIndex is the first '(' on the line, which is the macro's own because the
            // line begins with the macro. For example, "STDMETHOD(Read)(void *pv) PURE;" becomes
            // "virtual HRESULT STDMETHODCALLTYPE Read(void *pv) PURE;".
            int occurrenceIndex = StringSplicer.OrdinalIndexOf(line, "STDMETHOD(");
            int openParenIndex = line.IndexOf('(');
            int closeParenIndex = Brackets.FindClosing(line, openParenIndex);

            if (closeParenIndex > -1)
            {
                string methodName = Brackets.GetContents(line, openParenIndex, closeParenIndex);
                if (methodName.Length > 0)
                {
                    // The length 1 + closeParenIndex - occurrenceIndex covers the macro name
                    // through its ')' inclusive.
                    line = StringSplicer.SpliceRange(line, occurrenceIndex, 1 + closeParenIndex - occurrenceIndex, @"virtual HRESULT STDMETHODCALLTYPE " + methodName);
                }
            }
        }
        else if (line.IndexOf('_') > -1 && ConversionHelperMethods.StartsWithAtIndex(line, 0, "STDMETHOD_(", true, true))
        {
            int occurrenceIndex = StringSplicer.OrdinalIndexOf(line, "STDMETHOD_(");
            int openParenIndex = line.IndexOf('(');
            int closeParenIndex = Brackets.FindClosing(line, openParenIndex);

            if (closeParenIndex > -1)
            {
                // STDMETHOD_ needs exactly two top-level pieces. "STDMETHOD_(ULONG, AddRef)()"
                // becomes "virtual ULONG STDMETHODCALLTYPE AddRef()", and any other piece count
                // leaves the line unchanged.
                string methodNameAndReturnType = Brackets.RawContents(line, openParenIndex, closeParenIndex);
                if (methodNameAndReturnType.Length > 0)
                {
                    List<string> pieces = ConversionHelperMethods.SplitAtTopLevel(methodNameAndReturnType, ',');
                    if (pieces.Count == 2)
                    {
                        string returnType = pieces[0].Trim();
                        string methodName = pieces[1].Trim();

                        line = StringSplicer.SpliceRange(line, occurrenceIndex, 1 + closeParenIndex - occurrenceIndex, @"virtual " + returnType + @" STDMETHODCALLTYPE " + methodName);
                    }
                }
            }
        }
        else if (line.IndexOf('_') > -1 && ConversionHelperMethods.StartsWithAtIndex(line, 0, "STDMETHODIMP_(", true, true))
        {
            int occurrenceIndex = StringSplicer.OrdinalIndexOf(line, "STDMETHODIMP_(");
            int openParenIndex = line.IndexOf('(');
            int closeParenIndex = Brackets.FindClosing(line, openParenIndex);

            if (closeParenIndex > -1)
            {
                // STDMETHODIMP_ takes one piece and adds no virtual keyword. "STDMETHODIMP_(ULONG)
                // CFoo::Release()" becomes "ULONG STDMETHODCALLTYPE CFoo::Release()".
                string typeStr = Brackets.RawContents(line, openParenIndex, closeParenIndex);
                if (typeStr.Length > 0)
                {
                    List<string> pieces = ConversionHelperMethods.SplitAtTopLevel(typeStr, ',');
                    if (pieces.Count == 1)
                    {
                        string returnType = pieces[0].Trim();
                        line = StringSplicer.SpliceRange(line, occurrenceIndex, 1 + closeParenIndex - occurrenceIndex, returnType + @" STDMETHODCALLTYPE");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps MFC exception macros on one line to the target's try, catch and throw keywords and
    /// keeps the original indentation; lines matching no form are left unchanged. TRY and END_CATCH
    /// are compared with the whole trimmed line, so one followed by other text, such as a trailing
    /// comment, is not recognised.
    /// </summary>
    private static void ConvertMfcExceptionMacros(ref string line)
    {
        string trimmed = line.Trim();

        if (trimmed == "TRY")
        {
            line = ConversionHelperMethods.LeadingWhitespaceOf(line) + KeywordReplacements.TryKeyword;
        }
        else if (trimmed == "END_CATCH" || trimmed == "END_CATCH_ALL")
        {
            // END_CATCH and END_CATCH_ALL lines become the bare text "ignore", with no
            // indentation, unlike the other branches.
            line = "ignore";
        }
        else if (StringSplicer.OrdinalStartsWith(trimmed, "CATCH(") || StringSplicer.OrdinalStartsWith(trimmed, "AND_CATCH("))
        {
            int openParenIndex = line.IndexOf('(');
            int closeParenIndex = Brackets.FindClosing(line, openParenIndex);

            if (closeParenIndex > -1)
            {
                string typeAndName = Brackets.RawContents(line, openParenIndex, closeParenIndex);
                if (typeAndName.Length > 0)
                {
                    // CATCH and AND_CATCH need exactly two pieces. "CATCH(CFileException, e)"
                    // becomes the catch keyword followed by " (CFileException e)".
                    List<string> pieces = ConversionHelperMethods.SplitAtTopLevel(typeAndName, ',');
                    if (pieces.Count == 2)
                    {
                        string exType = pieces[0].Trim();
                        string exName = pieces[1].Trim();

                        line = ConversionHelperMethods.LeadingWhitespaceOf(line) + KeywordReplacements.CatchKeyword + @" (" + exType + @" " + exName + @")";
                    }
                }
            }
        }
        else if (StringSplicer.OrdinalStartsWith(trimmed, "CATCH_ALL(") || StringSplicer.OrdinalStartsWith(trimmed, "AND_CATCH_ALL("))
        {
            int openParenIndex = line.IndexOf('(');
            string exceptionName = Brackets.RawContents(line, openParenIndex);

            // CATCH_ALL takes one name and gets a generic exception type chosen by target. For a
            // target that is none of Java, Python or C#, the line stays unchanged.
            if (exceptionName.Length > 0 && ConversionHelperMethods.SplitAtTopLevel(exceptionName, ',').Count == 1)
            {
                if (TargetLanguage.IsJava || TargetLanguage.IsPython)
                {
                    line = ConversionHelperMethods.LeadingWhitespaceOf(line) + KeywordReplacements.CatchKeyword + @" (Exception " + exceptionName + @")";
                }
                else if (TargetLanguage.IsCSharp)
                {
                    line = ConversionHelperMethods.LeadingWhitespaceOf(line) + KeywordReplacements.CatchKeyword + @" (System.Exception " + exceptionName + @")";
                }
            }
        }
        else
        {
            // Whitespace is removed before the comparison, so "THROW_LAST ( ) ;" also becomes the
            // throw keyword and ';'.
            if (StringSplicer.RemoveAllWhitespace(trimmed) == "THROW_LAST();")
            {
                line = ConversionHelperMethods.LeadingWhitespaceOf(line) + KeywordReplacements.ThrowKeyword + ";";
            }
            else if (StringSplicer.OrdinalStartsWith(trimmed, "THROW("))
            {
                int openParenIndex = line.IndexOf('(');
                string exceptionName = Brackets.RawContents(line, openParenIndex);

                // THROW with a single argument becomes the throw keyword, the argument and ';', so
                // "THROW(pEx);" ends as the keyword plus " pEx;". The line is rebuilt from these
                // parts, so text after the closing parenthesis is not kept.
                if (exceptionName.Length > 0 && ConversionHelperMethods.SplitAtTopLevel(exceptionName, ',').Count == 1)
                {
                    line = ConversionHelperMethods.LeadingWhitespaceOf(line) + KeywordReplacements.ThrowKeyword + " " + exceptionName + ";";
                }
            }
        }
    }

    /// <summary>
    /// Strips encoding prefixes and the s suffix from string literals, then unwraps _T, TEXT and
    /// _TEXT calls whose argument is a single string literal. Adjacent literals are joined first.
    /// Prefixes are removed before the macro pass, so _T(L"x") ends up as "x".
    /// </summary>
    private static void RemoveStringLiteralPrefixes(ref string line)
    {
        CodeParsing.JoinAdjacentStringLiterals(ref line);

        int idx = -1;
        while ((idx = ConversionHelperMethods.IndexOfOutsideLiterals(line, "\"", idx + 1, true)) > -1)
        {
            if (AppCore.IsCancelled)
                return;

            // Only the text just before the opening quote is examined. A single 'L' or 'u' is
            // removed; otherwise a preceding "u8" is removed. idx moves back so it still points at
            // the quote.
            if (idx > 0)
            {
                if (line[idx - 1] == 'L')
                {
                    line = line.Remove(idx - 1, 1);
                    idx--;
                }
                else if (line[idx - 1] == 'u')
                {
                    line = line.Remove(idx - 1, 1);
                    idx--;
                }
                else if (ConversionHelperMethods.EndsWithAtIndex(line, idx - 1, "u8", false, true))
                {
                    line = line.Remove(idx - 2, 2);
                    idx -= 2;
                }
            }

            // An unterminated literal ends the whole method, so the macro pass below does not run
            // for that line.
            int closeQuoteIndex = ConversionHelperMethods.StringLiteralEnd(line, idx);
            if (closeQuoteIndex == -1)
            {
                return;
            }

            // A trailing 's', the std::string literal suffix in "abc"s, is dropped.
            if (closeQuoteIndex + 1 < line.Length && line[closeQuoteIndex + 1] == 's')
            {
                line = line.Remove(closeQuoteIndex + 1, 1);
            }

            // Resuming at the closing quote keeps the next search from treating that quote as a
            // new opening.
            idx = closeQuoteIndex;
        }

        // The search text includes "(" so only call forms match. The argument must start and end
        // with '"': _T("abc") becomes "abc", while _T(name) is left alone and the search moves on
        // from the next character.
        foreach (string macroName in new[] { "_T", "TEXT", "_TEXT" })
        {
            int macroIndex = -1;
            while ((macroIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, macroName + "(", macroIndex + 1, true)) > -1)
            {
                if (AppCore.IsCancelled)
                    return;

                int openParenIndex = line.IndexOf('(', macroIndex);
                int closeParenIndex = Brackets.FindClosing(line, openParenIndex);

                if (closeParenIndex > -1)
                {
                    string argument = Brackets.RawContents(line, openParenIndex, closeParenIndex);
                    if (StringSplicer.OrdinalStartsWith(argument, @"""") && StringSplicer.OrdinalEndsWith(argument, @""""))
                    {
                        line = StringSplicer.SpliceRange(line, macroIndex, 1 + closeParenIndex - macroIndex, argument);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes the L, u and u8 prefixes from character literals in three separate passes. Each
    /// prefix is removed only when a character literal end is found from its quote, so L'a' becomes
    /// 'a' and u8'x' becomes 'x'.
    /// </summary>
    private static void RemoveCharLiteralPrefixes(ref string line)
    {
        int idx = -1;
        while ((idx = ConversionHelperMethods.IndexOfOutsideLiterals(line, "L'", idx + 1, true)) > -1)
        {
            if (AppCore.IsCancelled)
                return;

            // idx + 1 is the position of the quote after the one-character prefix.
            if (ConversionHelperMethods.CharacterLiteralEnd(line, idx + 1) > -1)
            {
                line = line.Remove(idx, 1);
            }
        }

        idx = -1;
        while ((idx = ConversionHelperMethods.IndexOfOutsideLiterals(line, "u'", idx + 1, true)) > -1)
        {
            if (AppCore.IsCancelled)
                return;

            if (ConversionHelperMethods.CharacterLiteralEnd(line, idx + 1) > -1)
            {
                line = line.Remove(idx, 1);
            }
        }

        idx = -1;
        while ((idx = ConversionHelperMethods.IndexOfOutsideLiterals(line, "u8'", idx + 1, true)) > -1)
        {
            if (AppCore.IsCancelled)
                return;

            // The u8 prefix is two characters long, so the quote sits at idx + 2 and two
            // characters are removed.
            if (ConversionHelperMethods.CharacterLiteralEnd(line, idx + "u8".Length) > -1)
            {
                line = line.Remove(idx, "u8".Length);
            }
        }
    }

    /// <summary>
    /// Deletes marked regions from the list in place, using two flags. A line ending with the start
    /// marker begins removal. Lines are then removed up to and including one ending with the end
    /// marker, and a suspend start marker pauses removal until a suspend end marker resumes it. The
    /// marker lines that change state are removed too, and a start marker with no end marker
    /// removes everything to the end of the list.
    /// </summary>
    internal static void RemoveProcessOnlyCode(List<string> lines)
    {
        bool ignoreFromHere = false;
        bool ignoringSuspended = false;

        int i = -1;
        // i advances at the top of the loop and steps back after a removal, so the line that
        // shifts into the removed slot is examined next. For example, [A, B+start, C,
        // D+suspendStart, E, F+suspendEnd, G, H+end, I] leaves [A, E, I].
        while (i < lines.Count - 1)
        {
            if (AppCore.IsCancelled)
                return;

            i++;
            string line = lines[i];
            bool removeLine;

            if (!ignoreFromHere && StringSplicer.OrdinalEndsWith(line, ProcessOnlyStartMarker))
            {
                ignoreFromHere = true;
                removeLine = true;
            }
            else if (ignoringSuspended && StringSplicer.OrdinalEndsWith(line, ProcessOnlySuspendEndMarker))
            {
                ignoringSuspended = false;
                ignoreFromHere = true;
                removeLine = true;
            }
            else if (ignoreFromHere)
            {
                removeLine = true;

                if (StringSplicer.OrdinalEndsWith(line, ProcessOnlyEndMarker))
                {
                    ignoreFromHere = false;
                }
                else if (line.EndsWith(ProcessOnlySuspendStartMarker))
                {
                    ignoreFromHere = false;
                    ignoringSuspended = true;
                }
                else if (TargetLanguage.IsCSharp && ConversionHelperMethods.StartsWithAtIndex(line, 0, "#define", true, true))
                {
                    // For a C# target, #define lines inside a removed region are kept while
                    // removal continues.
                    removeLine = false;
                }
            }
            else
            {
                // Lines outside a region are kept here, and so are lines inside a suspended
                // stretch.
                removeLine = false;
            }

            if (removeLine)
            {
                lines.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Appends "()" after the type in each new expression that has no argument list. "new Foo;"
    /// becomes "new Foo();" and "new vector&lt;int&gt;;" becomes "new vector&lt;int&gt;();", while
    /// "new Foo(1)" and "new int[n]" are unchanged.
    /// </summary>
    private static void AddMissingNewParentheses(ref string line)
    {
        int idx = -1;
        while ((idx = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, TargetKeywords.New + " ", idx + 1, true)) > -1)  // to avoid using this: using typename
        {
            if (AppCore.IsCancelled)
                return;

            int afterNewKeyword = idx + TargetKeywords.New.Length;
            string typeName = Identifiers.GetQualifiedIdentifierAtStart(line, afterNewKeyword);
            // afterTypeName finds the type name's text from the keyword onward and points just
            // past it.
            int afterTypeName = StringSplicer.OrdinalIndexOf(line, typeName, afterNewKeyword) + typeName.Length;

            int insertIndex;

            if (ConversionHelperMethods.NextNonWhitespaceCharacter(line, afterTypeName) == '<')  // variable like vector<string>
            {
                int openAngle = line.IndexOf('<', afterTypeName);
                int closeAngle = Brackets.FindClosingAngleBracket(line, openAngle);

                // An unclosed '<' ends processing of the whole line.
                if (closeAngle == -1)
                {
                    return;
                }

                // A "::" after the template arguments moves the insertion point past the following
                // member name. A trailing "()" on that name is dropped from its length, so the
                // existing parentheses then block a second pair.
                if (closeAngle + 1 < line.Length && ConversionHelperMethods.StartsWithAtIndex(line, closeAngle + 1, "::", false, true))
                {
                    int afterScopeOperator = closeAngle + 1 + "::".Length;
                    string memberName = CodeParsing.GetExpressionAfter(line, afterScopeOperator - 1, ExpressionOptions.UnaryOps);
                    if (memberName.Length == 0)
                    {
                        return;
                    }

                    if (StringSplicer.OrdinalEndsWith(memberName, "()"))
                    {
                        memberName = memberName.Substring(0, memberName.Length - "()".Length);
                    }

                    insertIndex = afterScopeOperator + memberName.Length;
                }
                else
                {
                    insertIndex = closeAngle + 1;
                }
            }
            else
            {
                insertIndex = afterTypeName;
            }

            bool needsParens = false;

            // avoid e.g.: (work) using job::name;
            if (idx > 0)
            {
                // A ')' or ']' before the keyword ends processing of the whole line, not just this
                // occurrence.
                char previousChar = ConversionHelperMethods.PreviousNonWhitespaceCharacter(line, idx - 1);
                if (previousChar == ')' || previousChar == ']')
                {
                    return;
                }
            }

            if (insertIndex == line.Length)
            {
                needsParens = true;
            }
            else
            {
                char c = ConversionHelperMethods.NextNonWhitespaceCharacter(line, insertIndex);
                // A '(', '[', '&', '*', letter or digit after the type leaves it alone. Any other
                // character, such as ';', ',' or ')', gets "()".
                if (c != '&' && c != '(' && c != '*' && c != '[' && !Identifiers.IsLetterChar(c) && !char.IsDigit(c))
                {
                    needsParens = true;
                }
            }

            if (needsParens)
            {
                // The next search starts at idx + 1, so the inserted text does not hide later
                // occurrences.
                line = line.Insert(insertIndex, "()");
            }
        }
    }

    /// <summary>
    /// Replaces the whole line with the string literal inside a trailing parenthesised call when
    /// IsStdStringType accepts the text before it, then returns true. Otherwise the line is
    /// unchanged and false is returned. The ')' must be the last character of the line, and the
    /// entire text before the matching '(', not just the last word, is what gets checked.
    /// </summary>
    private static bool UnwrapStringConstructorLiteral(ref string line)
    {
        if (line.EndsWith(')'))
        {
            int matchingOpenParen = Brackets.FindOpening(line, line.Length - 1);
            if (matchingOpenParen > -1)
            {
                string newCast = Brackets.RawContents(line, matchingOpenParen);

                if (ConversionHelperMethods.IsSingleStringLiteral(newCast) && IsStdStringType(line[..matchingOpenParen].TrimEnd()))
                {
                    line = newCast;
                    return true;
                }
            }
        }

        return false;
    }
}
