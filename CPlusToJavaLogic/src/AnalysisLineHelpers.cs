using System.Collections.Generic;
using System.Text;

/// <summary>Collects the import lines of generated Globals code, to be placed above the class.</summary>
internal sealed class ImportCollector
{
    private readonly List<string> imports = new List<string>();

    /// <summary>An import line is taken out of the code (the line becomes empty) and kept once.</summary>
    public void CollectImportLine(ref string line)
    {
        string trimmed = line.Trim();
        if (trimmed.StartsWith("import ") && trimmed.EndsWith(';'))
        {
            if (!imports.Contains(trimmed))
            {
                imports.Add(trimmed);
            }
            line = "";
        }
    }

    /// <summary>
    /// The collected imports, one a line; the empty lines the imports left at the start of the
    /// code are removed.
    /// </summary>
    public string GetCollectedImports(StringBuilder code)
    {
        if (imports.Count == 0)
        {
            return "";
        }
        while (code.Length > 0 && (code[0] == '\r' || code[0] == '\n'))
        {
            code.Remove(0, 1);
        }
        return string.Join("\r\n", imports);
    }
}

/// <summary>Reads the scope qualifier written before a name ("A::B::name").</summary>
internal static class ScopeQualifierReader
{
    /// <summary>
    /// The qualifier before the name starting at nameIndex, in "::" form: for "A::B::f" and the
    /// index of "f" it gives "A::B"; "" when the name is not qualified.
    /// </summary>
    public static string GetScopeQualifierBefore(string code, int nameIndex)
    {
        List<string> parts = new List<string>();
        int i = nameIndex - 1;
        while (i >= 1 && code[i] == ':' && code[i - 1] == ':')
        {
            int end = i - 1;
            int start = end;
            while (start > 0 && (char.IsLetterOrDigit(code[start - 1]) || code[start - 1] == '_'))
            {
                start--;
            }
            if (start == end)
            {
                break;
            }
            parts.Insert(0, code.Substring(start, end - start));
            i = start - 1;
        }
        return string.Join("::", parts);
    }
}

/// <summary>Follows a block over several lines until its braces balance.</summary>
internal sealed class BraceBlockTracker
{
    private int depth;
    private bool braceSeen;

    /// <summary>
    /// Reads one more line. Returns true once the block has started (a brace, or a one-line
    /// declaration ending in ";"); complete tells whether the block has ended.
    /// </summary>
    public bool ReadLine(string line, out bool complete)
    {
        depth += MethodHeaderReader.Depth(line, '{', '}');
        if (!braceSeen && (MethodHeaderReader.Depth(line, '{', '{') > 0 || MethodHeaderReader.Depth(line, '}', '}') > 0))
            braceSeen = true;
        if (braceSeen)
        {
            complete = depth <= 0;
            return true;
        }
        complete = line.TrimEnd().EndsWith(';');
        return complete;
    }
}

/// <summary>Reads "using" declarations.</summary>
internal static class UsingAliasConverter
{
    /// <summary>
    /// An alias declaration ("using Name = Type;") of a function type is rewritten as the
    /// matching typedef, so it is read like one, and true is returned. Other using lines (plain
    /// aliases, using-declarations) are done with: false.
    /// </summary>
    public static bool TryConvertFunctionAliasToTypedef(ref string line, string usingTarget)
    {
        int equals = usingTarget.IndexOf('=');
        if (equals <= 0 || (equals + 1 < usingTarget.Length && usingTarget[equals + 1] == '='))
        {
            return false;
        }
        string name = usingTarget.Substring(0, equals).Trim();
        string type = usingTarget.Substring(equals + 1).Trim();
        if (name.Length == 0 || type.Length == 0 || name.IndexOf(' ') > -1 || type.IndexOf('(') == -1)
        {
            return false;
        }
        string indentation = line.Substring(0, line.Length - line.TrimStart().Length);
        int pointer = type.IndexOf("(*)");
        if (pointer > -1)
        {
            // "void(*)(int)" becomes "void(*Name)(int)".
            line = indentation + "typedef " + type.Substring(0, pointer) + "(*" + name + ")" + type.Substring(pointer + 3) + ";";
            return true;
        }
        if (type.StartsWith("std::function<") || type.StartsWith("function<"))
        {
            line = indentation + "typedef " + type + " " + name + ";";
            return true;
        }
        int openParen = type.IndexOf('(');
        if (openParen > 0 && type.EndsWith(")"))
        {
            // A plain function type "int(char)" becomes a pointer to it.
            line = indentation + "typedef " + type.Substring(0, openParen).TrimEnd() + "(*" + name + ")" + type.Substring(openParen) + ";";
            return true;
        }
        return false;
    }
}

/// <summary>Removes platform words that do not change what a declaration is.</summary>
internal static class PlatformSpecifiers
{
    private static readonly string[] callingConventions = { "__cdecl", "__stdcall", "__fastcall", "__thiscall", "__vectorcall", "__clrcall", "WINAPI", "CALLBACK", "APIENTRY", "WINAPIV" };
    private static readonly string[] declarationWords = { "__declspec(dllexport)", "__declspec(dllimport)", "__declspec(noinline)", "__declspec(noreturn)", "__forceinline", "__inline" };

    /// <summary>
    /// Removes calling conventions everywhere, and export/inline markers outside method bodies,
    /// so "int __stdcall f(int)" reads as "int f(int)".
    /// </summary>
    public static void RemovePlatformSpecifiers(ref string line, bool insideMethod)
    {
        foreach (string word in callingConventions)
        {
            RemoveWord(ref line, word);
        }
        if (!insideMethod)
        {
            foreach (string word in declarationWords)
            {
                RemoveWord(ref line, word);
            }
        }
    }

    private static void RemoveWord(ref string line, string word)
    {
        int index;
        int start = 0;
        while ((index = line.IndexOf(word, start, System.StringComparison.Ordinal)) > -1)
        {
            bool startOk = index == 0 || !(char.IsLetterOrDigit(line[index - 1]) || line[index - 1] == '_');
            int end = index + word.Length;
            bool endOk = end >= line.Length || !(char.IsLetterOrDigit(line[end]) || line[end] == '_') || word.EndsWith(")");
            if (startOk && endOk)
            {
                int removeEnd = end;
                while (removeEnd < line.Length && line[removeEnd] == ' ')
                {
                    removeEnd++;
                }
                line = line.Remove(index, removeEnd - index);
                start = index;
            }
            else
            {
                start = index + word.Length;
            }
        }
    }
}

/// <summary>Splits a method header that carries its whole body on the same line.</summary>
internal static class OneLineMethodSplitter
{
    /// <summary>
    /// "int get() const { return x; }" becomes the lines "int get() const", "{", "return x;"
    /// and "}" (keeping the indentation), so the body is read line by line. Returns true when
    /// the line was split; the caller then reads the same index again.
    /// </summary>
    public static bool SplitOneLineMethod(List<string> lines, int lineIndex, bool isStatic, string className, string methodName, string access)
    {
        if (lineIndex < 0 || lineIndex >= lines.Count)
        {
            return false;
        }
        string line = lines[lineIndex];
        string trimmed = line.Trim();
        int openParen = trimmed.IndexOf('(');
        if (openParen == -1)
        {
            return false;
        }
        int closeParen = MethodHeaderReader.MatchingClose(trimmed, openParen, '(', ')');
        if (closeParen == -1)
        {
            return false;
        }
        int openBrace = trimmed.IndexOf('{', closeParen);
        if (openBrace == -1 || trimmed.Length == openBrace + 1 && trimmed.Substring(0, openBrace).Trim().Length == 0)
        {
            return false;
        }
        string header = trimmed.Substring(0, openBrace).TrimEnd();
        string rest = trimmed.Substring(openBrace + 1).Trim();
        if (header.Length == 0 || header.EndsWith("=") || header.EndsWith(","))
        {
            // A brace initializer, not a body.
            return false;
        }
        string indentation = line.Substring(0, line.Length - line.TrimStart().Length);
        List<string> replacement = new List<string> { indentation + header, indentation + "{" };
        if (rest.Length > 0)
        {
            int closeBrace = rest.LastIndexOf('}');
            if (closeBrace > -1 && rest.Substring(0, closeBrace).IndexOf('{') == -1)
            {
                string body = rest.Substring(0, closeBrace).Trim();
                string after = rest.Substring(closeBrace + 1).Trim();
                foreach (string statement in SplitStatements(body))
                {
                    replacement.Add(indentation + "\t" + statement);
                }
                replacement.Add(indentation + "}" + after);
            }
            else
            {
                replacement.Add(indentation + "\t" + rest);
            }
        }
        lines.RemoveAt(lineIndex);
        lines.InsertRange(lineIndex, replacement);
        return true;
    }

    private static List<string> SplitStatements(string body)
    {
        List<string> statements = new List<string>();
        int depth = 0;
        int start = 0;
        for (int i = 0; i < body.Length; i++)
        {
            char c = body[i];
            if (c == '"' || c == '\'')
            {
                i = StatementScan.SkipLiteral(body, i);
            }
            else if (c == '(')
            {
                depth++;
            }
            else if (c == ')')
            {
                depth--;
            }
            else if (c == ';' && depth == 0)
            {
                statements.Add(body.Substring(start, i + 1 - start).Trim());
                start = i + 1;
            }
        }
        if (start < body.Length && body.Substring(start).Trim().Length > 0)
        {
            statements.Add(body.Substring(start).Trim());
        }
        return statements;
    }
}
