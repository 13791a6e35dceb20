using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads method and constructor headers (and declarations spread over several lines) for the
/// analysis: joins continuation lines, tells declarations from definitions and reads the return
/// type and the specifiers.
/// </summary>
internal static class MethodHeaderReader
{
    /// <summary>
    /// Reads a declaration that continues on the next lines (until a ";" outside brackets): the
    /// lines are joined into line and marked "ignore"; lastLineIndex is the last line used.
    /// </summary>
    public static void JoinDeclarationLines(ref string line, List<string> lines, ref int lastLineIndex, bool insideMethod, bool keepLineBreaks, bool isStatement, string access)
    {
        int index = lastLineIndex;
        while (!EndsDeclaration(line) && index + 1 < lines.Count)
        {
            string next = lines[index + 1];
            if (next == "ignore")
            {
                index++;
                continue;
            }
            string nextTrimmed = next.Trim();
            if (nextTrimmed.StartsWith('#') || nextTrimmed == "{" || nextTrimmed.StartsWith('}'))
            {
                break;
            }
            line = keepLineBreaks ? line + "\r\n" + next : line.TrimEnd() + " " + nextTrimmed;
            lines[index + 1] = "ignore";
            index++;
        }
        lastLineIndex = index;
    }

    /// <summary>
    /// Reads a constructor header. A defaulted or deleted constructor ("= default", "= delete")
    /// needs nothing more (skipLine); the member initializer list after ":" is returned apart.
    /// </summary>
    public static void ReadConstructorHeader(ref string line, LineType lineType, bool convert, List<string> lines, ref int lineIndex, out string initializerList, List<string> requiredImports, string className, string namespaceName, string attributes, out bool isExplicit, out bool skipLine, out string returnType, StringBuilder comments, out int parameterCount, List<string> outerClasses)
    {
        returnType = "";
        isExplicit = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "explicit", 0, true) > -1;
        skipLine = IsDefaultedOrDeleted(line);
        initializerList = "";
        int openParen = line.IndexOf('(');
        int closeParen = openParen > -1 ? MatchingClose(line, openParen, '(', ')') : -1;
        if (closeParen > -1)
        {
            int colon = IndexOfTopLevel(line, ':', closeParen + 1);
            if (colon > -1 && (colon + 1 >= line.Length || line[colon + 1] != ':'))
            {
                int bodyStart = line.LastIndexOf('{');
                initializerList = (bodyStart > colon ? line.Substring(colon + 1, bodyStart - colon - 1) : line.Substring(colon + 1)).Trim();
            }
        }
        CPlusCodeAnalysis.GetParameterCounts(line, out parameterCount, out _);
    }

    /// <summary>
    /// Reads a method header. handled: nothing more is to be read for it (a deleted or defaulted
    /// function, or a line that is no header); declarationOnly: it has no body here (it ends with
    /// ";"). The return type and whether the method is virtual are returned.
    /// </summary>
    public static void ReadMethodHeader(ref string line, ref LineType lineType, bool convert, List<string> lines, ref int lineIndex, List<string> outputLines, ref int lastLineIndex, bool isStatement, string className, string pendingDeclaratorType, string attributes, string namespaceName, out bool handled, out bool declarationOnly, out string returnType, out bool isVirtual, out string trailingText, StringBuilder comments, out int parameterCount, List<string> requiredImports)
    {
        handled = false;
        declarationOnly = false;
        returnType = "";
        isVirtual = false;
        trailingText = "";
        parameterCount = 0;
        if (lineType == LineType.MethodLogic || lineType == LineType.FieldDeclaration || lineType == LineType.NoCodeConversion)
        {
            return;
        }
        if (IsDefaultedOrDeleted(line))
        {
            handled = true;
            return;
        }
        string header = line.Trim();
        isVirtual = ConversionHelperMethods.IndexOfWordOutsideLiterals(header, "virtual", 0, true) > -1;
        returnType = CPlusCodeAnalysis.GetReturnType(StripLeadingSpecifiers(header), out _);
        CPlusCodeAnalysis.GetParameterCounts(header, out parameterCount, out _);
        int closeParen = header.LastIndexOf(')');
        if (closeParen > -1)
        {
            trailingText = header.Substring(closeParen + 1).Trim();
        }
        declarationOnly = header.EndsWith(';');
    }

    /// <summary>
    /// Reads what follows the parameter list: a pure virtual "= 0" or a ";" means no body
    /// follows (stopProcessing); constMethod tells a "const" method; a virtual method reports
    /// whether it is pure (isPureVirtual, set when isVirtualMember).
    /// </summary>
    public static void ReadTrailingSpecifiers(ref string line, LineType lineType, bool convert, List<string> lines, int lineIndex, string className, out bool stopProcessing, ref string returnType, out bool constMethod, bool isVirtual, out bool isOverride, out bool isPureVirtual, out bool isVirtualMember)
    {
        string header = line.Trim();
        int closeParen = header.LastIndexOf(')');
        string trailing = closeParen > -1 ? header.Substring(closeParen + 1) : "";
        constMethod = MemberWord(trailing, "const");
        isOverride = MemberWord(trailing, "override") || MemberWord(trailing, "final");
        bool isPure = CPlusCodeAnalysis.IsPureVirtualDeclaration(header);
        stopProcessing = isPure || header.EndsWith(';');
        isVirtualMember = isVirtual || isOverride;
        isPureVirtual = isVirtualMember && isPure;
        if (returnType == null)
        {
            returnType = "";
        }
    }

    /// <summary>
    /// Joins a header whose parameter list goes on over the next lines (those lines become
    /// "ignore"); a header that then ends with ";" is a declaration.
    /// </summary>
    public static void JoinParameterListLines(ref string line, ref LineType lineType, List<string> lines, int lineIndex)
    {
        int index = lineIndex;
        while (Depth(line, '(', ')') > 0 && index + 1 < lines.Count)
        {
            index++;
            if (lines[index] == "ignore")
            {
                continue;
            }
            line = line.TrimEnd() + " " + lines[index].Trim();
            lines[index] = "ignore";
        }
        if (line.TrimEnd().EndsWith(';'))
        {
            if (lineType == LineType.StandardMethodHeader)
            {
                lineType = LineType.StandardMethodHeaderDeclaration;
            }
            else if (lineType == LineType.ConstructorMethodHeader)
            {
                lineType = LineType.ConstructorMethodHeaderDeclaration;
            }
        }
        if (lineIndex >= 0 && lineIndex < lines.Count)
        {
            lines[lineIndex] = line;
        }
    }

    /// <summary>
    /// Puts the "{" that ends a method header on a line of its own, so the body's braces are
    /// counted like every other block ("void f() {" becomes "void f()" and "{").
    /// </summary>
    public static void MoveOpeningBraceToOwnLine(List<string> lines, int lineIndex)
    {
        if (lineIndex < 0 || lineIndex >= lines.Count)
        {
            return;
        }
        string line = lines[lineIndex];
        string trimmed = line.TrimEnd();
        if (trimmed.EndsWith('{') && trimmed.Trim().Length > 1 && Depth(trimmed, '{', '}') == 1)
        {
            string indentation = line.Substring(0, line.Length - line.TrimStart().Length);
            lines[lineIndex] = trimmed.Substring(0, trimmed.Length - 1).TrimEnd();
            lines.Insert(lineIndex + 1, indentation + "{");
        }
    }

    internal static bool IsDefaultedOrDeleted(string line)
    {
        string text = line.Trim().TrimEnd(';').TrimEnd();
        return text.EndsWith("= default") || text.EndsWith("=default") || text.EndsWith("= delete") || text.EndsWith("=delete");
    }

    internal static string StripLeadingSpecifiers(string header)
    {
        string text = header;
        bool changed = true;
        while (changed)
        {
            changed = false;
            foreach (string word in new[] { "virtual ", "static ", "inline ", "explicit ", "constexpr ", "consteval ", "friend ", "extern " })
            {
                if (text.StartsWith(word))
                {
                    text = text.Substring(word.Length).TrimStart();
                    changed = true;
                }
            }
        }
        return text;
    }

    private static bool MemberWord(string text, string word) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, word, 0, true) > -1;

    internal static bool EndsDeclaration(string line)
    {
        string trimmed = line.TrimEnd();
        return trimmed.EndsWith(';') && Depth(trimmed, '(', ')') <= 0 && Depth(trimmed, '{', '}') <= 0;
    }

    internal static int Depth(string text, char open, char close)
    {
        int depth = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
            {
                i = StatementScan.SkipLiteral(text, i);
            }
            else if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
            {
                break;
            }
            else if (c == open)
            {
                depth++;
            }
            else if (c == close)
            {
                depth--;
            }
        }
        return depth;
    }

    internal static int MatchingClose(string text, int openIndex, char open, char close)
    {
        int depth = 0;
        for (int i = openIndex; i < text.Length; i++)
        {
            if (text[i] == open)
            {
                depth++;
            }
            else if (text[i] == close)
            {
                depth--;
                if (depth == 0)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    internal static int IndexOfTopLevel(string text, char wanted, int start)
    {
        int depth = 0;
        for (int i = start; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '(' || c == '<' || c == '[' || c == '{')
            {
                depth++;
            }
            else if (c == ')' || c == '>' || c == ']' || c == '}')
            {
                depth--;
            }
            else if (c == wanted && depth == 0)
            {
                return i;
            }
        }
        return -1;
    }
}

/// <summary>Reads method bodies and headers that return function pointers, for the analysis.</summary>
internal static class MethodBodyReader
{
    /// <summary>
    /// Collects a method's header and body lines (up to the "}" that balances the body) into
    /// methodLines. When reading only (analysisOnly), lineIndex stays at the header; otherwise it
    /// moves to the last line of the body.
    /// </summary>
    public static void CollectMethodLines(ref string headerLine, StringBuilder output, List<string> lines, ref int lineIndex, List<string> requiredImports, string returnType, out string header, List<string> methodLines, string className, List<string> outerClasses, bool isConstMethod, bool isStatic, string templateText, out bool hasBody, bool isConstructor, bool analysisOnly, LineType lineType, string access, bool isOperator, out int lastBodyLine, string propertyComment)
    {
        header = (templateText.Length > 0 ? templateText + " " : "") + headerLine.Trim();
        methodLines.Add(headerLine);
        hasBody = false;
        lastBodyLine = lineIndex;
        if (headerLine.TrimEnd().EndsWith(';'))
        {
            return;
        }
        int depth = MethodHeaderReader.Depth(headerLine, '{', '}');
        bool started = depth > 0;
        int index = lineIndex;
        while (index + 1 < lines.Count && (!started || depth > 0))
        {
            index++;
            string line = lines[index];
            if (line == "ignore")
            {
                continue;
            }
            string trimmed = line.Trim();
            if (!started && trimmed.Length > 0 && !trimmed.StartsWith('{') && !trimmed.StartsWith(':') && !trimmed.StartsWith("//"))
            {
                // Something other than the body follows: the header had no body here.
                index--;
                break;
            }
            methodLines.Add(line);
            depth += MethodHeaderReader.Depth(line, '{', '}');
            if (trimmed.IndexOf('{') > -1)
            {
                started = true;
            }
        }
        hasBody = started;
        lastBodyLine = index;
        if (!analysisOnly)
        {
            lineIndex = index;
        }
    }

    /// <summary>
    /// A header returning a function pointer ("int (*getHandler(char c))(double)") is rewritten
    /// as a plain header of the method ("int (*)(double) getHandler(char c)"), and pointerText
    /// receives the function pointer type ("int (*)(double)").
    /// </summary>
    public static void ConvertFunctionPointerReturnHeader(ref string line, ref string pointerText, StringBuilder comments, List<string> lines, int lineIndex, ref int lastLineIndex, List<string> requiredImports, string access)
    {
        int outerOpen = line.IndexOf('(');
        if (outerOpen == -1)
        {
            return;
        }
        int outerClose = MethodHeaderReader.MatchingClose(line, outerOpen, '(', ')');
        if (outerClose == -1)
        {
            return;
        }
        string inner = line.Substring(outerOpen + 1, outerClose - outerOpen - 1).Trim();
        if (!inner.StartsWith('*') && !inner.StartsWith('&'))
        {
            return;
        }
        inner = inner.Substring(1).Trim();
        int innerParen = inner.IndexOf('(');
        if (innerParen <= 0)
        {
            return;
        }
        int pointerParamsOpen = line.IndexOf('(', outerClose + 1);
        if (pointerParamsOpen == -1 || line.Substring(outerClose + 1, pointerParamsOpen - outerClose - 1).Trim().Length > 0)
        {
            return;
        }
        int pointerParamsClose = MethodHeaderReader.MatchingClose(line, pointerParamsOpen, '(', ')');
        if (pointerParamsClose == -1)
        {
            return;
        }
        string returnPart = line.Substring(0, outerOpen).Trim();
        string pointerParameters = line.Substring(pointerParamsOpen, pointerParamsClose - pointerParamsOpen + 1);
        string rest = line.Substring(pointerParamsClose + 1);
        string indentation = line.Substring(0, line.Length - line.TrimStart().Length);
        pointerText = returnPart + " (*)" + pointerParameters;
        line = indentation + pointerText + " " + inner + rest;
    }
}

/// <summary>Reads field (variable) declarations for the analysis.</summary>
internal static class FieldDeclarationReader
{
    /// <summary>
    /// Reads the first name a declaration declares ("static int count = 0;" gives "count"); a
    /// declaration continuing on the next lines is joined first. A name qualified with a
    /// namespace ("ns::x = 1;") gives that namespace (dotted) as fieldScope; a name qualified with
    /// a class defines a static member, not a variable, and gives no name. A line holding only a
    /// declarator after a type's closing brace declares a variable of that type.
    /// </summary>
    public static void ReadFieldName(ref string line, List<string> lines, int lineIndex, ref int lastLineIndex, string className, string pendingDeclaratorType, out string fieldName, string access, bool readOnly, out string fieldScope)
    {
        fieldName = "";
        fieldScope = "";
        MethodHeaderReader.JoinDeclarationLines(ref line, lines, ref lastLineIndex, false, false, false, access);
        string text = line.Trim().TrimEnd(';').Trim();
        if (text.Length == 0 || text.StartsWith("typedef ") || text.StartsWith("using ") || text.StartsWith("return ") || text.StartsWith("friend "))
        {
            return;
        }
        int end = DeclaratorEnd(text);
        string declarator = text.Substring(0, end).TrimEnd();
        while (declarator.EndsWith(']'))
        {
            int open = declarator.LastIndexOf('[');
            if (open == -1)
            {
                break;
            }
            declarator = declarator.Substring(0, open).TrimEnd();
        }
        int nameEnd = declarator.Length;
        int nameStart = nameEnd;
        while (nameStart > 0 && (char.IsLetterOrDigit(declarator[nameStart - 1]) || declarator[nameStart - 1] == '_' || declarator[nameStart - 1] == ':'))
        {
            nameStart--;
        }
        string qualifiedName = declarator.Substring(nameStart, nameEnd - nameStart).Trim(':');
        if (qualifiedName.Length == 0 || char.IsDigit(qualifiedName[0]))
        {
            return;
        }
        if (nameStart == 0 && pendingDeclaratorType.Length == 0)
        {
            // Only a name: an expression statement, not a declaration.
            return;
        }
        int scopeSeparator = qualifiedName.LastIndexOf("::");
        if (scopeSeparator > -1)
        {
            string qualifier = qualifiedName.Substring(0, scopeSeparator);
            string name = qualifiedName.Substring(scopeSeparator + 2);
            if (CPlusToJavaLogic.ClassMembers.Instance.GetUserType(qualifier, -1) != null)
            {
                return;
            }
            fieldScope = qualifier.Replace("::", ".");
            fieldName = name;
            return;
        }
        fieldName = qualifiedName;
        if (className.Length > 0)
        {
            // The fields of a type are filed in the member registry under that type, one entry per
            // declarator ("int width, height;" declares two).
            string typeText = nameStart == 0 ? pendingDeclaratorType : declarator.Substring(0, nameStart).Trim();
            bool isStatic = ConversionHelperMethods.IndexOfWordOutsideLiterals(typeText, "static", 0, true) > -1;
            bool isFinal = ConversionHelperMethods.IndexOfWordOutsideLiterals(typeText, "const", 0, true) > -1;
            bool isConstant = ConversionHelperMethods.IndexOfWordOutsideLiterals(typeText, "constexpr", 0, true) > -1 || isStatic && isFinal;
            List<string> declarators = ConversionHelperMethods.SplitAtTopLevel(text.Substring(nameStart), ',', true);
            for (int i = 0; i < declarators.Count; i++)
            {
                string part = declarators[i];
                int partEnd = DeclaratorEnd(part);
                string name = part.Substring(0, partEnd).Trim();
                bool isArray = name.EndsWith(']');
                if (isArray)
                {
                    name = name.Substring(0, name.IndexOf('[')).TrimEnd();
                }
                bool isPointer = typeText.EndsWith('*') || name.StartsWith('*');
                bool isReference = typeText.EndsWith('&') || name.StartsWith('&');
                name = name.TrimStart('*', '&', ' ');
                string initializer = partEnd < part.Length && part[partEnd] == '=' ? part.Substring(partEnd + 1).Trim() : "";
                CPlusToJavaLogic.ClassMembers.Instance.AddField(name, className, isConstant, isFinal, isStatic, lineIndex, lastLineIndex, null, isArray, typeText, typeText,
                    initializer, isPointer, false, isReference, access == "public", UserDefinedTypeKind.None, "", false, false, false);
            }
        }
    }

    /// <summary>The end of the first declarator: before its initializer or the next declarator.</summary>
    private static int DeclaratorEnd(string text)
    {
        int depth = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '<' || c == '[')
            {
                depth++;
            }
            else if (c == '>' || c == ']')
            {
                depth--;
            }
            else if (depth <= 0 && (c == '=' || c == ',' || c == '{' || c == ';'))
            {
                return i;
            }
            else if (depth <= 0 && c == '(' && i > 0)
            {
                // "Type name(args)" constructs the variable; "(" right after the name ends it.
                int k = i - 1;
                while (k >= 0 && text[k] == ' ')
                {
                    k--;
                }
                if (k >= 0 && (char.IsLetterOrDigit(text[k]) || text[k] == '_'))
                {
                    return i;
                }
            }
        }
        return text.Length;
    }
}
