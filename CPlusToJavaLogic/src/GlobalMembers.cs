/*
 * Keeps one StringBuilder of generated globals code per package, plus a list of global names whose
 * uses in converted code get prefixed with their Globals class path. GetMainNamespaceCode hands
 * callers the buffer for the current package, creating it on first use. IsGlobalsCode tells
 * whether a buffer is one of these, and GetGlobalsClass wraps a package's buffer as Java or Python
 * class text. Replacements are registered with AddReplacement and run in registration order over
 * each code fragment by ApplyReplacements. Both stores are static, live across calls, and are
 * cleared separately by ClearGlobalsCode and Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public static class GlobalMembers
{
    public const string GlobalsClassName = "Globals";
    public const string GlobalsFileName = "Globals";

    public static void ClearGlobalsCode()
    {
        // Only the code buffers go; registered replacements stay until Reset.
        globalsCode.Clear();
    }

    internal static void Reset()
    {
        // Only the replacement list is cleared; buffers from GetMainNamespaceCode survive.
        replacements.Clear();
    }

    internal static void AddReplacement(string name, string namespaceName, bool isMethod, int minParameterCount, int maxParameterCount)
    {
        // Duplicates are not checked, so a name added twice is applied twice, in insertion order.
        replacements.Add(new GlobalReplacement(name, namespaceName, isMethod, minParameterCount, maxParameterCount));
    }

    public static IReadOnlyList<string> Namespaces
    {
        get
        {
            // A new list is built on each read, so later packages added to globalsCode do not show
            // up in a list already returned.
            List<string> results = new List<string>();
            foreach (string key in globalsCode.Keys)
            {
                results.Add(key);
            }
            return results;
        }
    }

    internal static void GetMainNamespaceCode(ref StringBuilder builder)
    {
        // The caller's builder is swapped for the shared buffer through ref, so whatever the
        // caller then appends lands in the globals code for the current package. TryAdd keeps an
        // existing buffer on repeat calls.
        string mainNamespace = ScopeTracker.Instance.CurrentPackage;
        globalsCode.TryAdd(mainNamespace, new StringBuilder());
        builder = globalsCode[mainNamespace];
    }

    internal static bool IsGlobalsCode(StringBuilder builder)
    {
        foreach (string key in globalsCode.Keys)
        {
            // StringBuilder does not override ==, so this is a reference test: only the exact
            // buffer object matches, not one with equal text.
            if (globalsCode[key] == builder)
            {
                return true;
            }
        }
        return false;
    }

    public static bool HasGlobalsCode
    {
        get
        {
            // True as soon as any buffer exists, even if nothing was appended to it.
            return globalsCode.Count > 0;
        }
    }

    internal static void ApplyReplacements(ref string code, string currentName)
    {
        foreach (GlobalReplacement replacement in replacements)
        {
            replacement.Apply(ref code, currentName);
        }
    }

    public static string GetGlobalsClass(string namespaceName)
    {
        if (globalsCode.ContainsKey(namespaceName))
        {
            if (TargetCore.IsJava)
            {
                // The empty key stands for no package, so no package line is written. For example,
                // "a.b" yields "package a.b;", a blank line, then the class in braces.
                if (namespaceName.Length > 0)
                {
                    return "package " + namespaceName + ";\r\n\r\npublic class Globals\r\n{\r\n" + globalsCode[namespaceName].ToString() + "\r\n}";
                }
                else
                {
                    return "public class Globals\r\n{\r\n" + globalsCode[namespaceName].ToString() + "\r\n}";
                }
            }
            else if (TargetCore.IsPython)
            {
                // The buffer is appended without adding indentation, so its lines must already be
                // indented under the class header.
                return "class Globals:\r\n" + globalsCode[namespaceName].ToString();
            }
            else
            {
                // Targets other than Java and Python get no Globals class text.
                return "";
            }
        }
        return "";
    }

    /// <summary>
    /// Splits the code into lines and lets the import collector see, and possibly rewrite through
    /// ref, each non-empty line that is not a line comment. It rejoins the lines with CRLF and no
    /// trailing break, then puts any collected imports in front.
    /// </summary>
    public static StringBuilder FormatGlobalsCode(string code)
    {
        ImportCollector importCollector = new ImportCollector();

        List<string> lines = ConversionHelperMethods.BreakIntoLines(code);
        StringBuilder formattedCode = new StringBuilder();

        for (int i = 0; i < lines.Count; i++)
        {
            string line = lines[i];

            // Comment lines are skipped so that import-like text inside a comment is not
            // collected.
            if (line.Length > 0 && !ConversionHelperMethods.StartsWithAtIndex(line, 0, CommentWriter.OutputLineComment, true, true))
            {
                importCollector.CollectImportLine(ref line);
            }
            if (i > 0)
            {
                formattedCode.Append("\r\n" + line);
            }
            else
            {
                formattedCode.Append(line);
            }
        }

        string globalsImports = importCollector.GetCollectedImports(formattedCode);
        if (globalsImports.Length > 0)
        {
            // Imports come first, separated from the code by one blank line; nothing is inserted
            // when none were collected.
            formattedCode.Insert(0, globalsImports + "\r\n\r\n");
        }

        return formattedCode;
    }

    /// <summary>
    /// Applied in list order by ApplyReplacements.
    /// </summary>
    private static readonly List<GlobalReplacement> replacements = new List<GlobalReplacement>();

    private static readonly Dictionary<string, StringBuilder> globalsCode = new Dictionary<string, StringBuilder>();

    /// <summary>
    /// One global name to qualify. A method entry qualifies only calls whose argument count lies in
    /// [minParameterCount, maxParameterCount].
    /// </summary>
    private sealed class GlobalReplacement
    {
        private readonly string name;
        private readonly string namespaceName;
        private readonly bool isMethod;
        private readonly int minParameterCount;
        private readonly int maxParameterCount;

        public GlobalReplacement(string name, string namespaceName, bool isMethod, int minParameterCount, int maxParameterCount)
        {
            this.name = name;
            this.namespaceName = namespaceName;
            this.isMethod = isMethod;
            this.minParameterCount = minParameterCount;
            this.maxParameterCount = maxParameterCount;
        }

        public void Apply(ref string code, string currentName)
        {
            // Code whose current name equals this name is left alone. Non-method names that are
            // registered type names are skipped entirely.
            if (name != currentName)
            {
                if (!isMethod && ClassMembers.Instance.IsRegisteredTypeName(name))
                {
                    return;
                }

                // At file scope in the current package, bare uses are left unqualified; qualified
                // uses are still rewritten below.
                bool hasNoMainNamespace = ScopeTracker.Instance.GetInnermostTypeName().Length == 0 && namespaceName == ScopeTracker.Instance.CurrentPackage;

                int i = -1;
                // Each search resumes one past i. After an insertion, i is moved onto the name, so
                // the same occurrence is never matched again.
                while ((i = ConversionHelperMethods.IndexOfOutsideLiterals(code, name, i + 1, true)) > -1)
                {
                    if (AppCore.IsCancelled)
                    {
                        return;
                    }

                    bool precededByDoubleColon = Identifiers.IsPrecededByMemberAccess(code, i);

                    int qualifierStart;
                    bool qualifyMatch;

                    if (precededByDoubleColon)
                    {
                        // A qualified use cannot refer to a global that has no namespace.
                        if (namespaceName.Length == 0)
                        {
                            continue;
                        }

                        string qualifier = ScopeQualifierReader.GetScopeQualifierBefore(code, i);

                        string scopedNamespaceName = namespaceName.Replace(".", "::");

                        // The qualifier must be the whole "::" form of the namespace or its
                        // trailing part. For namespace "a.b" ("a::b"), the qualifiers "a::b" and
                        // "b" pass and "c" does not.
                        if (qualifier != scopedNamespaceName && !ConversionHelperMethods.EndsWithAtIndex(scopedNamespaceName, scopedNamespaceName.Length - 1, qualifier, false, true))
                        {
                            continue;
                        }

                        // Finds where the qualifier starts by searching backward from just before
                        // the name; failure ends the whole pass for this name.
                        qualifierStart = StringSplicer.OrdinalLastIndexOf(code, qualifier, i - 1);
                        if (qualifierStart == -1)
                        {
                            return;
                        }

                        // "new Q::name" is a constructor call, so it is not qualified.
                        if (ConversionHelperMethods.EndsWithAtIndex(code, qualifierStart - 1, TargetKeywords.New + " ", false, true))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        qualifierStart = -1;

                        bool precededByNew = ConversionHelperMethods.EndsWithAtIndex(code, i - 1, TargetKeywords.New + " ", false, true);
                        if (precededByNew)
                        {
                            continue;
                        }

                        // For a non-method in a named fragment, a match with only whitespace
                        // before it is the first token of the fragment and is not rewritten.
                        if (!isMethod && currentName.Length > 0 && (i == 0 || string.IsNullOrWhiteSpace(code.Substring(0, i))))
                        {
                            continue;
                        }
                    }

                    qualifyMatch = false;

                    if (isMethod)
                    {
                        // When the name is followed by "(", the top-level arguments are counted.
                        // With min 1 and max 2, "f()" is skipped, and "f(a, g(b, c))" splits into
                        // 2 arguments and qualifies. A method name not followed by "(" is
                        // qualified whatever the limits.
                        if (ConversionHelperMethods.NextNonWhitespaceCharacter(code, i + name.Length) == '(')
                        {
                            int openParenIndex = code.IndexOf('(', i + name.Length);
                            string argumentText = Brackets.RawContents(code, openParenIndex);
                            if (argumentText.Length == 0)
                            {
                                if (minParameterCount == 0)
                                {
                                    qualifyMatch = true;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                List<string> arguments = ConversionHelperMethods.SplitAtTopLevel(argumentText, ',', false);
                                if (arguments.Count <= maxParameterCount && arguments.Count >= minParameterCount)
                                {
                                    qualifyMatch = true;
                                }
                                else
                                {
                                    continue; // don't replace this instance
                                }
                            }
                        }
                        else
                        {
                            qualifyMatch = true;
                        }
                    }
                    else
                    {
                        qualifyMatch = true;
                    }

                    if (qualifyMatch)
                    {
                        if (precededByDoubleColon)
                        {
                            // Replaces the "A::B::" qualifier with "A.B.Globals." and moves i to
                            // the name, which now follows it.
                            code = StringSplicer.SpliceRange(code, qualifierStart, i - qualifierStart, namespaceName + ".Globals.");
                            i = qualifierStart + namespaceName.Length + GlobalsClassName.Length + 2;
                        }
                        else if (!hasNoMainNamespace)
                        {
                            if (namespaceName.Length == 0)
                            {
                                // Inserts "Globals." (8 characters) and advances i by 8 so it
                                // stays on the name.
                                code = code.Insert(i, GlobalsClassName + ".");
                                i += GlobalsClassName.Length + 1;
                            }
                            else
                            {
                                code = code.Insert(i, namespaceName + "." + GlobalsClassName + ".");
                                // Example: for "a.b", "a.b.Globals." is 3 + 7 + 2 = 12 characters,
                                // so i moves by 12 onto the name.
                                i += namespaceName.Length + GlobalsClassName.Length + 2;
                            }
                        }
                    }
                }
            }
        }
    }
}
