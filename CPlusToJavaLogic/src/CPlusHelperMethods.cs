/*
 * Converts C++ statement text into Java, C# or Python by finding known calls and rewriting them in
 * place. Each public Process method takes the text by ref and works the same way: locate a callee,
 * match its parentheses, split the arguments at top-level commas, then rewrite that span. Most
 * loops stop early once AppCore.HasConversionErrors is set. Two static lists are shared state:
 * constructor-like names that can get "new", and replacement entries that the static constructor
 * seeds and ResetInfo reseeds. ProcessStdFormat relies on ConvertToStdFormatSpecifier to turn
 * std::format replacement fields into C# composite fields or Java '%' conversions.
 */
using System;
using System.Collections.Generic;

public static class CPlusHelperMethods
{
    /// <summary>
    /// Names that ProcessMangleCandidateInvocations treats as constructor calls, alongside the
    /// symbol table's declared class names. Only the static constructor fills this list, and
    /// ResetInfo leaves it unchanged.
    /// </summary>
    private static readonly List<string> _mangleCandidateFunctions = new List<string>();

    /// <summary>
    /// Internal so that a CPlusReplacementFunctionInfo constructor can append follow-up entries to
    /// it. The list therefore grows while its own entries are being built.
    /// ProcessUndefinedEnumeratedReplacementFunctionNames walks it in insertion order.
    /// </summary>
    internal static readonly List<CPlusReplacementFunctionInfo> _cPlusReplacementFunctions = new List<CPlusReplacementFunctionInfo>();

    /// <summary>
    /// After the malloc/calloc rewrites, any call still present to one of these names (with std::
    /// stripped) is recorded as a memory-management conversion error, not translated.
    /// </summary>
    private static readonly IReadOnlyList<string> _returnsVoidStarFunctions = new string[] { "alloca", "brk", "calloc",
        "farcalloc", "farmalloc", "halloc", "heapcheck", "heapcheckfree", "heapchecknode", "heapfillfree", "heapwalk",
        "malloc", "memccpy", "memchr", "memcmp", "memcpy", "memcpy_s", "memicmp", "memmove", "memset", "peek", "peekb",
        "poke", "pokeb", "realloc", "swab", "wmemchr", "wmemcmp", "wmemcpy", "wmemmove", "wmemset" };

    /// <summary>
    /// Only these two functions get the "allocate sizeof(T)" to "new T()" rewrite in
    /// ProcessMemoryFunctions.
    /// </summary>
    private static readonly IReadOnlyList<string> _sizeofAllocationFunctions = new string[] { "malloc", "calloc" };

    /// <summary>
    /// Runs once and reads ProgramInfo's target language, so the target must be set before this
    /// class is first used. Order: seed the replacement entries, pass the candidate list to the
    /// user-defined declaration step, then add the target string type and the target-specific
    /// exception and library type names.
    /// </summary>
    static CPlusHelperMethods()
    {
        PopulateCandidateFunctions();

        CPlusMethodHelpers.PopulateCPlusUserDefinedReplacementFunctionDeclarations(_mangleCandidateFunctions);

        string stringTypeName = TypeHelper.TypeName(BasicType.String);
        // With the target string type listed as a candidate, a call such as "string(5, 'x')" can
        // reach the string branch of ProcessMangleCandidateInvocations and get "new" inserted in
        // front.
        _mangleCandidateFunctions.Add(stringTypeName);

        // Java names are added unqualified and C# names fully qualified, matching how each appears
        // in converted text. For example, "throw RuntimeException(msg)" becomes "throw new
        // RuntimeException(msg)" once the name is a candidate.
        if (ProgramInfo.IsJava)
        {
            _mangleCandidateFunctions.Add("RuntimeException");
            _mangleCandidateFunctions.Add("IllegalArgumentException");
            _mangleCandidateFunctions.Add("ArrayIndexOutOfBoundsException");
        }
        else if (ProgramInfo.IsCS)
        {
            _mangleCandidateFunctions.Add("System.Exception");
            _mangleCandidateFunctions.Add("System.ArgumentException");
            _mangleCandidateFunctions.Add("System.OverflowException");
            _mangleCandidateFunctions.Add("System.IndexOutOfRangeException");
            _mangleCandidateFunctions.Add("System.Numerics.Complex");
            _mangleCandidateFunctions.Add("System.Tuple");
            _mangleCandidateFunctions.Add("System.CharEnumerator");
        }
    }

    /// <summary>
    /// Clears and reseeds only the replacement entries. Any entries that
    /// CPlusReplacementFunctionInfo constructors appended after startup are dropped, and the
    /// candidate name list keeps what the static constructor gave it.
    /// </summary>
    public static void ResetInfo()
    {
        _cPlusReplacementFunctions.Clear();
        PopulateCandidateFunctions();
    }

    /// <summary>
    /// Seeds four entries: erase and insert with two arguments, and substr with one and with two.
    /// All use "std::string" as the replacement name and the target string type name as the call
    /// style. Each passes false for exact matching, so none of these constructors appends anything
    /// further.
    /// </summary>
    private static void PopulateCandidateFunctions()
    {
        string stringTypeName = TypeHelper.TypeName(BasicType.String);
        _cPlusReplacementFunctions.Add(new CPlusReplacementFunctionInfo("erase", "std::string", false, 2, stringTypeName));
        _cPlusReplacementFunctions.Add(new CPlusReplacementFunctionInfo("insert", "std::string", false, 2, stringTypeName));
        _cPlusReplacementFunctions.Add(new CPlusReplacementFunctionInfo("substr", "std::string", false, 1, stringTypeName));
        _cPlusReplacementFunctions.Add(new CPlusReplacementFunctionInfo("substr", "std::string", false, 2, stringTypeName));
    }

    public static void ProcessUndefinedEnumeratedReplacementFunctionNames(ref string outerBlockText, bool inStaticMethod)
    {
        // Every entry rewrites its own matches in turn, so later entries see the text that earlier
        // entries have already rewritten.
        string currentTypeName = ConversionContext.Current.GetCurrentTypeName();
        foreach (CPlusReplacementFunctionInfo cPlusReplacementFunctionInfo in _cPlusReplacementFunctions)
            cPlusReplacementFunctionInfo.DetectModifyInvocation(ref outerBlockText, currentTypeName, inStaticMethod);
    }

    /// <summary>
    /// Turns a statement that begins with a scanf-style call into read statements. They are
    /// inserted into addStatementStrings, and the index is incremented before each insert so the
    /// statements stay in order. For scanf("%d %s", &amp;n, name) the first specifier yields a temp
    /// read with no separator, then "if (temp != null)" and a parsed assignment to n. The second
    /// passes the separator " " and assigns name. A false return after some specifiers were handled
    /// leaves their inserted statements in place.
    /// </summary>
    public static bool ProcessScanfOrSscanf(ref string assignmentWithCalleeText, string calleeName, List<string> addStatementStrings, ref int addStatementIndex)
    {
        // The call must start the statement, which is why the first '(' found below is the
        // callee's own parenthesis.
        if (StringEx.StartsWithAt(assignmentWithCalleeText, 0, calleeName + "(", true, true) == false)
            return false;

        int openParenIndex = assignmentWithCalleeText.IndexOf('(');
        // A second "callee(" after the first parenthesis means more than one such call in the
        // statement, which this rewrite does not split.
        if (StringEx.IndexOfToken(assignmentWithCalleeText, calleeName + "(", openParenIndex, true) > -1)
            return false;

        string argsInsideParens = RemoveCallParentheses.GetContents(assignmentWithCalleeText, openParenIndex);
        if (argsInsideParens.Length == 0)
            return false;

        List<string> arguments = StringEx.ParseArguments(argsInsideParens, ',', false);

        // A format string with no target arguments has nothing to assign.
        if (arguments.Count == 1)
            return false;

        //Format specifiers are required and thus this must be a string literal.
        if (StringEx.StartsWithAt(arguments[0], 0, "\"", true, true) == false)
            return false;

        // Scan sets (bracket conversions) are not handled, so any '[' in the format rejects the
        // whole call.
        if (arguments[0].IndexOf('[') > -1) //such as "%[^\n]"
            return false;
        // %n and %p conversions are not translated.
        if (TextEx.IndexOfText(arguments[0], "%n") > -1 || TextEx.IndexOfText(arguments[0], "%p") > -1)
            return false;

        //NOTE: Assuming that the format string is provided as a literal and there is 
        //no mention of extended escape characters etc. 

        string formatSpecifier = arguments[0].Trim();
        // Drops the surrounding quotes so that indexes refer to the format characters themselves.
        // "\"%d,%d\"" becomes "%d,%d".
        string expanded = formatSpecifier.Substring(1, formatSpecifier.Length - 2);

        // Index into arguments. Position 0 is the format string, and the index is incremented
        // before each non-suppressed conversion, so the first one takes arguments[1].
        int currentArg = 0;

        // Inserted statements reuse the original statement's indentation.
        string statementIndent = StringEx.LeadingWhitespace(assignmentWithCalleeText);

        int firstPercentIndex = expanded.IndexOf('%');
        if (firstPercentIndex == -1)
            return false;

        // Marks where scanning resumes, which is just past the last consumed conversion character.
        // The literal text between this index and the next '%' becomes that conversion's
        // separator.
        int previousFormatSpecifierLastIndex = 0;
        int nextPercentIndex = -1;
        // Each pass handles one conversion: separator, width, '*', length modifier, then
        // conversion letter, moving the index forward over each part.
        while ((nextPercentIndex = expanded.IndexOf('%', previousFormatSpecifierLastIndex)) > -1)
        {
            if (AppCore.HasConversionErrors)
                return false;

            //Check for escaped percent signs
            if (expanded[nextPercentIndex + 1] == '%')
            {
                // For "%%", scanning jumps to the next '%'. The "%%" stays inside the separator
                // text and is collapsed to a single '%' below.
                nextPercentIndex = expanded.IndexOf('%', nextPercentIndex + 2);
                if (nextPercentIndex == -1)
                    return false;
            }

            // The separator is the quoted literal text the read call must match before the value.
            // When the conversion directly follows the previous one, the null keyword is passed
            // instead. For "%d,%d" the second conversion gets "\",\"".
            string separatingText;
            if (nextPercentIndex == previousFormatSpecifierLastIndex)
                separatingText = Keywords.Null;
            else
            {
                separatingText = "\"" + expanded.Substring(previousFormatSpecifierLastIndex, nextPercentIndex - previousFormatSpecifierLastIndex) + "\"";
                separatingText = separatingText.Replace("%%", "%");
            }

            previousFormatSpecifierLastIndex = nextPercentIndex;

            string characterLength = "";
            int j;
            // Collects the decimal width digits right after '%' and leaves the index on the last
            // digit. "%10s" gives characterLength "10".
            for (j = previousFormatSpecifierLastIndex + 1; j < expanded.Length; j++)
            {
                if (char.IsDigit(expanded[j]) == false)
                    break;
                characterLength += expanded[j];
                previousFormatSpecifierLastIndex = j;
            }

            // "-1" means "no width". It is kept as text because it is pasted straight into the
            // generated call.
            if (characterLength.Length == 0)
                characterLength = "-1";

            bool assignmentSuppressed = false;
            string capturedArgument;
            // A '*' is only recognized right after the '%' or the width digits. A suppressed
            // conversion consumes no argument and produces a read whose result is discarded.
            if (expanded[previousFormatSpecifierLastIndex + 1] == '*')
            {
                assignmentSuppressed = true;
                previousFormatSpecifierLastIndex++;
                capturedArgument = "";
            }
            else
            {
                ++currentArg;
                // Leading '&' and spaces are stripped because the target assigns to the variable
                // directly: "&count" becomes "count".
                capturedArgument = arguments[currentArg].Trim().TrimStart(new char[] { '&', ' ' });
            }

            // Length modifiers (h, hh, l, ll, j, z, t, L) are skipped. The parse applied later
            // depends on the captured argument's type, not on the modifier.
            if (expanded[previousFormatSpecifierLastIndex + 1] == 'h')
            {
                previousFormatSpecifierLastIndex++;
                if (expanded[previousFormatSpecifierLastIndex + 1] == 'h')
                    previousFormatSpecifierLastIndex++;
            }
            else if (expanded[previousFormatSpecifierLastIndex + 1] == 'l')
            {
                previousFormatSpecifierLastIndex++;
                if (expanded[previousFormatSpecifierLastIndex + 1] == 'l')
                    previousFormatSpecifierLastIndex++;
            }
            else if (expanded[previousFormatSpecifierLastIndex + 1] == 'j')
                previousFormatSpecifierLastIndex++;
            else if (expanded[previousFormatSpecifierLastIndex + 1] == 'z')
                previousFormatSpecifierLastIndex++;
            else if (expanded[previousFormatSpecifierLastIndex + 1] == 't')
                previousFormatSpecifierLastIndex++;
            else if (expanded[previousFormatSpecifierLastIndex + 1] == 'L')
                previousFormatSpecifierLastIndex++;

            // Moves onto the conversion letter.
            previousFormatSpecifierLastIndex++;

            //a single character is read when no width is given for %c
            if (expanded[previousFormatSpecifierLastIndex] == 'c' && characterLength == "-1")
                characterLength = "1";

            // Only the listed conversion letters are translated. Any other letter, or a digit left
            // after '*', returns false.
            switch (expanded[previousFormatSpecifierLastIndex])
            {
                case 'A':
                case 'E':
                case 'F':
                case 'G':
                case 'O':
                case 'X':
                case 'a':
                case 'c':
                case 'd':
                case 'e':
                case 'f':
                case 'g':
                case 'i':
                case 'o':
                case 's':
                case 'u':
                case 'x':
                    string methodName;
                    // The read method name differs only in case between Java and C#. Other targets
                    // get an empty name.
                    if (ProgramInfo.IsJava)
                        methodName = "scanfRead";
                    else if (ProgramInfo.IsCS)
                        methodName = "ScanfRead";
                    else
                        methodName = string.Empty;
                    if (assignmentSuppressed)
                    {
                        ++addStatementIndex;

                        // With a width, the separator is always passed (possibly as the null
                        // keyword) followed by the width. Without one, the separator is passed
                        // only when present.
                        if (characterLength != "-1")
                            addStatementStrings.Insert(addStatementIndex, statementIndent + HelperClasses.ConsoleInputClassName + "." + methodName + "(" + separatingText + ", " + characterLength + ");");
                        else if (separatingText != Keywords.Null)
                            addStatementStrings.Insert(addStatementIndex, statementIndent + HelperClasses.ConsoleInputClassName + "." + methodName + "(" + separatingText + ");");
                        else
                            addStatementStrings.Insert(addStatementIndex, statementIndent + HelperClasses.ConsoleInputClassName + "." + methodName + "();");
                    }
                    else
                    {
                        // The non-suppressed read goes into a temp of the target string type. The
                        // variable is assigned only when the read returned non-null.
                        string tempVariableName = CodeFormatting.TempVariableName;
                        string returnType = TypeHelper.TypeName(BasicType.String);

                        ++addStatementIndex;
                        if (characterLength != "-1")
                            addStatementStrings.Insert(addStatementIndex, statementIndent + returnType + " " + tempVariableName + " = " + HelperClasses.ConsoleInputClassName + "." + methodName + "(" + separatingText + ", " + characterLength + ");");
                        else if (separatingText != Keywords.Null)
                            addStatementStrings.Insert(addStatementIndex, statementIndent + returnType + " " + tempVariableName + " = " + HelperClasses.ConsoleInputClassName + "." + methodName + "(" + separatingText + ");");
                        else
                            addStatementStrings.Insert(addStatementIndex, statementIndent + returnType + " " + tempVariableName + " = " + HelperClasses.ConsoleInputClassName + "." + methodName + "();");

                        ++addStatementIndex;

                        // The guarded assignment has no braces, so exactly one statement may
                        // follow it.
                        addStatementStrings.Insert(addStatementIndex, statementIndent + "if (" + tempVariableName + " != " + Keywords.Null + ")");

                        // The captured expression's type picks the conversion: char takes the
                        // first character, string and unknown types take the text as is, and every
                        // other type goes through the target parse method.
                        BasicType argumentType = TypeHelper.ExpressionType(capturedArgument);

                        ++addStatementIndex;
                        // Only Java and C# get a char assignment statement.
                        if (argumentType == BasicType.Char)
                        {
                            if (ProgramInfo.IsJava)
                                addStatementStrings.Insert(addStatementIndex, statementIndent + CodeFormatting.Indent + capturedArgument + " = " + tempVariableName + ".charAt(0);");
                            else if (ProgramInfo.IsCS)
                                addStatementStrings.Insert(addStatementIndex, statementIndent + CodeFormatting.Indent + capturedArgument + " = " + tempVariableName + "[0];");
                        }
                        else
                        {
                            string convert = string.Empty;
                            // BasicType.None (type unknown) and String leave convert empty, so the
                            // temp is assigned directly.
                            switch (argumentType)
                            {
                                case BasicType.None:
                                case BasicType.String:
                                    break;
                                default:
                                    convert = TypeConversion.ParseMethodName(argumentType);
                                    break;
                            }

                            if (convert.Length > 0)
                                addStatementStrings.Insert(addStatementIndex, statementIndent + CodeFormatting.Indent + capturedArgument + " = " + convert + "(" + tempVariableName + ");");
                            else
                                addStatementStrings.Insert(addStatementIndex, statementIndent + CodeFormatting.Indent + capturedArgument + " = " + tempVariableName + ";");
                        }

                    }
                    // Moves past the conversion letter so the next '%' search begins after it.
                    previousFormatSpecifierLastIndex++;
                    break;
                default:
                    return false;
            }
        }

        // Reached only when every specifier was translated. The caller decides what happens to the
        // original statement.
        return true;
    }

    /// <summary>
    /// Rewrites a statement that begins with the callee and has exactly one argument into an
    /// assignment from one line of console input. gets(buf) becomes "buf = Console.ReadLine()" in
    /// C#. Other argument counts are left alone and false is returned.
    /// </summary>
    public static bool ProcessGetsOrFgets(ref string outerBlockText, string calleeName)
    {
        bool processedOne = false;
        if (StringEx.StartsWithAt(outerBlockText, 0, calleeName, true, true))
        {
            // IndexOfToken from 0 finds the name's actual position, past any leading whitespace,
            // and the replaced span runs from there to the closing parenthesis.
            int calleeNameLoc = StringEx.IndexOfToken(outerBlockText, calleeName, 0, true);
            int calleeNameOpenParenLoc = StringEx.IndexOfCode(outerBlockText, '(', calleeNameLoc);

            int closingParenLoc = RemoveCallParentheses.Find(outerBlockText, calleeNameOpenParenLoc);
            if (closingParenLoc > -1)
            {
                string argsInsideCalleeParens = RemoveCallParentheses.GetContents(outerBlockText, calleeNameOpenParenLoc, closingParenLoc);
                if (argsInsideCalleeParens.Length > 0)
                {
                    List<string> argsList = StringEx.ParseArguments(argsInsideCalleeParens, ',', false);
                    if (argsList.Count == 1)
                    {
                        // Java reads through a new Scanner on System.in, C# through
                        // Console.ReadLine and Python through input(). Only the call span is
                        // replaced, so any text around it remains.
                        if (ProgramInfo.IsJava)
                            outerBlockText = TextEx.ReplaceAt(outerBlockText, calleeNameLoc, closingParenLoc + 1 - calleeNameLoc, argsList[0].Trim() + " = new Scanner(System.in).nextLine()");
                        else if (ProgramInfo.IsCS)
                            outerBlockText = TextEx.ReplaceAt(outerBlockText, calleeNameLoc, closingParenLoc + 1 - calleeNameLoc, argsList[0].Trim() + " = Console.ReadLine()");
                        else if (ProgramInfo.IsPython)
                            outerBlockText = TextEx.ReplaceAt(outerBlockText, calleeNameLoc, closingParenLoc + 1 - calleeNameLoc, argsList[0].Trim() + " = input()");

                        processedOne = true;
                    }
                }
            }
        }
        return processedOne;
    }

    /// <summary>
    /// Same single-argument rule and replacements as ProcessGetsOrFgets. getline(line) becomes
    /// "line = input()" for Python, and any other argument count returns false with the text
    /// unchanged.
    /// </summary>
    public static bool ProcessGetline(ref string outerBlockText, string calleeName)
    {
        bool processedOne = false;
        if (StringEx.StartsWithAt(outerBlockText, 0, calleeName, true, true))
        {
            int calleeNameLoc = StringEx.IndexOfToken(outerBlockText, calleeName, 0, true);
            int calleeNameOpenParenLoc = StringEx.IndexOfCode(outerBlockText, '(', calleeNameLoc);

            int closingParenLoc = RemoveCallParentheses.Find(outerBlockText, calleeNameOpenParenLoc);
            if (closingParenLoc > -1)
            {
                string argsInsideCalleeParens = RemoveCallParentheses.GetContents(outerBlockText, calleeNameOpenParenLoc, closingParenLoc);
                if (argsInsideCalleeParens.Length > 0)
                {
                    List<string> argsList = StringEx.ParseArguments(argsInsideCalleeParens, ',', false);
                    if (argsList.Count == 1)
                    {
                        if (ProgramInfo.IsJava)
                            outerBlockText = TextEx.ReplaceAt(outerBlockText, calleeNameLoc, closingParenLoc + 1 - calleeNameLoc, argsList[0].Trim() + " = new Scanner(System.in).nextLine()");
                        else if (ProgramInfo.IsCS)
                            outerBlockText = TextEx.ReplaceAt(outerBlockText, calleeNameLoc, closingParenLoc + 1 - calleeNameLoc, argsList[0].Trim() + " = Console.ReadLine()");
                        else if (ProgramInfo.IsPython)
                            outerBlockText = TextEx.ReplaceAt(outerBlockText, calleeNameLoc, closingParenLoc + 1 - calleeNameLoc, argsList[0].Trim() + " = input()");

                        processedOne = true;
                    }
                }
            }
        }
        return processedOne;
    }

    /// <summary>
    /// Every occurrence of the callee followed by '(' with exactly three arguments keeps its name
    /// but loses the third argument. name(a, b, c) becomes name(a, b). Other argument counts are
    /// left alone.
    /// </summary>
    public static void ProcessPuttenv(ref string outerBlockText, string calleeName)
    {
        int searchIndex = -1;
        while ((searchIndex = StringEx.IndexOfToken(outerBlockText, calleeName, searchIndex + 1, true)) > -1)
        {
            if (AppCore.HasConversionErrors)
                return;

            if (StringEx.NextNonWhitespaceChar(outerBlockText, searchIndex + calleeName.Length) == '(')
            {
                // Since the next non-whitespace character after the name is '(', this search lands
                // on the callee's own parenthesis.
                int calleeOpenParenIndex = outerBlockText.IndexOf('(', searchIndex);
                int calleeCloseParenIndex = RemoveCallParentheses.Find(outerBlockText, calleeOpenParenIndex);
                if (calleeCloseParenIndex > -1)
                {
                    string argsInsideParens = RemoveCallParentheses.GetContents(outerBlockText, calleeOpenParenIndex, calleeCloseParenIndex);
                    if (argsInsideParens.Length > 0)
                    {
                        List<string> arguments = StringEx.ParseArguments(argsInsideParens, ',', false);
                        if (arguments.Count == 3)
                        {
                            string replacementText = "(";
                            // Rebuilds the list from the first two trimmed arguments only.
                            for (int i = 0; i < 2; i++)
                            {
                                if (i > 0)
                                    replacementText += ", ";
                                replacementText += arguments[i].Trim();
                            }
                            replacementText += ")";

                            outerBlockText = TextEx.ReplaceAt(outerBlockText, calleeOpenParenIndex, calleeCloseParenIndex + 1 - calleeOpenParenIndex, replacementText);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the string copy rewrites in a fixed order. First come plain copies (unqualified only
    /// when std is in scope, then std::-qualified). Next come strncpy, strncpy_s and strdup,
    /// skipped when the user defines std versions with those argument counts. Concatenations
    /// follow, and the char-array helper pass runs last with the same std-scope flag.
    /// </summary>
    public static void ProcessStringCopyFunctions(ref string outerBlockText)
    {
        bool stdNamespaceInScope = UsingDirectives.IsStdNamespaceInScope("");

        string[] copyFunctions = { "strcpy", "strcpy_s", "wcscpy", "wcscpy_s", "_tcscpy", "_tcscpy_s", "_mbscpy", "_mbscpy_s" };
        if (stdNamespaceInScope)
        {
            foreach (string copyFunction in copyFunctions)
                ProcessStrcpy(ref outerBlockText, copyFunction);
        }
        foreach (string copyFunction in copyFunctions)
            ProcessStrcpy(ref outerBlockText, "std::" + copyFunction);

        // A user-defined std strncpy taking three parameters keeps its own calls.
        if (UserFunctions.IsDefined("strncpy", "std", 3) == false)
        {
            if (stdNamespaceInScope)
                ProcessStrncpy(ref outerBlockText, "strncpy");
            ProcessStrncpy(ref outerBlockText, "std::strncpy");
        }

        if (UserFunctions.IsDefined("strncpy_s", "std", 3) == false)
        {
            if (stdNamespaceInScope)
                ProcessStrncpy(ref outerBlockText, "strncpy_s");
            ProcessStrncpy(ref outerBlockText, "std::strncpy_s");
        }

        if (UserFunctions.IsDefined("strdup", "std", 1) == false)
        {
            if (stdNamespaceInScope)
                ProcessStrdup(ref outerBlockText, "strdup");
            ProcessStrdup(ref outerBlockText, "std::strdup");
        }

        string[] concatenationFunctions = { "strcat", "wcscat", "strcat_s", "wcsncat_s" };
        if (stdNamespaceInScope)
        {
            foreach (string concatenationFunction in concatenationFunctions)
                ProcessStrcat(ref outerBlockText, concatenationFunction);
        }
        foreach (string concatenationFunction in concatenationFunctions)
            ProcessStrcat(ref outerBlockText, "std::" + concatenationFunction);

        CPlusCharArrayHelperMethods.ProcessStringCopyFunctions(ref outerBlockText, stdNamespaceInScope);
    }

    /// <summary>
    /// Adds "new" to calls of constructor-like names and rewrites some vector and string
    /// constructions. For each candidate and each code occurrence, it needs a following '(' or a
    /// closed template argument list followed by '('. Then come the vector-specific or
    /// string-specific rewrites, and finally "new" goes in front of the type unless a rewrite
    /// turned that off. "x = Foo(1)" becomes "x = new Foo(1)".
    /// </summary>
    public static void ProcessMangleCandidateInvocations(ref string outerBlockText)
    {
        // Text with no '(' or '<' cannot hold a call or template call, so every candidate is
        // skipped.
        if (outerBlockText.IndexOf('(') == -1 && outerBlockText.IndexOf('<') == -1)
            return;

        bool stdNamespaceInScope = UsingDirectives.IsStdNamespaceInScope("");
        foreach (string candidate in System.Linq.Enumerable.Concat(_mangleCandidateFunctions, SymbolTable.Instance.DeclaredClassNames))
        {
            int candidateIndex = -1;
            while ((candidateIndex = StringEx.IndexOfCode(outerBlockText, candidate, candidateIndex + 1, true)) > -1)
            {
                if (AppCore.HasConversionErrors)
                    return;

                int typeStartIndex;
                // When the name is qualified, for example "A::Name", the type is taken to start at
                // the qualifier's word. "new" is then inserted before "A", not between the
                // qualifier and the name.
                if (Tokens.IsPrecededByQualifier(outerBlockText, candidateIndex, out int qualifierEndIndex))
                {
                    string previousWord = Tokens.PreviousWord(outerBlockText, qualifierEndIndex - 1);
                    typeStartIndex = TextEx.LastIndexOfBefore(outerBlockText, previousWord, qualifierEndIndex);
                }
                else
                    typeStartIndex = candidateIndex;

                int afterNameIndex = candidateIndex + candidate.Length;
                // A name at the very end of the text cannot be followed by a call, and it is the
                // last possible occurrence, so this candidate's scan ends.
                if (afterNameIndex == outerBlockText.Length)
                    break;

                //skip template arguments
                if (typeStartIndex > 0 && StringEx.PreviousNonWhitespaceChar(outerBlockText, typeStartIndex - 1) == '<')
                    continue;

                char nextChar = StringEx.NextNonWhitespaceChar(outerBlockText, afterNameIndex);
                if (nextChar != '(' && nextChar != '<')
                    continue;

                // The Python rewrites replace the whole construction with a list expression, and
                // the helper rewrites include any "new", so both turn this off.
                bool insertNew = true;
                if (nextChar == '<')
                {
                    int openAngleIndex = outerBlockText.IndexOf('<', afterNameIndex);
                    int closeAngleIndex = RemoveCallParentheses.FindClosingAngleBracket(outerBlockText, openAngleIndex);
                    // The template argument list must close and be followed by '('. Otherwise the
                    // occurrence is skipped.
                    if (closeAngleIndex == -1 || closeAngleIndex + 1 == outerBlockText.Length || StringEx.NextNonWhitespaceChar(outerBlockText, closeAngleIndex + 1) != '(')
                        continue;

                    string templateArguments = outerBlockText.Substring(openAngleIndex, 1 + closeAngleIndex - openAngleIndex);
                    int openParenIndex = outerBlockText.IndexOf('(', closeAngleIndex + 1);
                    int closeParenIndex = RemoveCallParentheses.Find(outerBlockText, openParenIndex);
                    // Only the vector candidate gets argument rewrites. Other templated names fall
                    // through to the "new" insertion.
                    if (closeParenIndex > -1 && candidate == CPlusMethodHelpers.StlTypeName(StlType.STLVector))
                    {
                        string argsInsideParens = RemoveCallParentheses.GetContents(outerBlockText, openParenIndex, closeParenIndex);
                        if (argsInsideParens.Length > 0)
                        {
                            List<string> constructorArgs = StringEx.ParseArguments(argsInsideParens, ',', false);
                            if (constructorArgs.Count == 1)
                            {
                                // A single argument counts as a size only when it is a declared
                                // variable of numeric, non-pointer, non-array type.
                                if (TypeHelper.TryGetDeclaredType(constructorArgs[0].Trim(), out string declaredType, out string pointerText, out string arrayText, false, false)
                                    && pointerText.Length == 0 && arrayText.Length == 0 && TypeHelper.IsNumericType(declaredType))
                                {
                                    string elementType = TemplateArgs.GetTemplateArgsSection(templateArguments);
                                    string sizeText = constructorArgs[0].Trim();
                                    // For vector<T>(n), C# gets "new T[n]" as the argument and
                                    // Java gets "Arrays.asList(new T[n])". The outer "new" is
                                    // still inserted for both.
                                    if (ProgramInfo.IsCS)
                                    {
                                        string replacement = "new " + elementType + "[" + sizeText + "]";
                                        outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, replacement);
                                    }
                                    else if (ProgramInfo.IsJava)
                                    {
                                        string replacement = "Arrays.asList(new " + elementType + "[" + sizeText + "])";
                                        outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, replacement);
                                    }
                                    else if (ProgramInfo.IsPython)
                                    {
                                        insertNew = false;
                                        BasicType elementBasicType;
                                        // An element type that is itself templated has no basic
                                        // type, so its Python default is None.
                                        if (elementType.EndsWith('>'))
                                            elementBasicType = BasicType.None;
                                        else
                                            elementBasicType = TypeHelper.TypeFromName(elementType);

                                        string defaultValue;
                                        // Python fills the list with the element type's default: 0
                                        // for numeric, False for boolean, '\0' for char and None
                                        // otherwise. vector<int>(n) becomes "[0 for _ in
                                        // range(n)]".
                                        if (TypeHelper.IsNumericType(elementBasicType))
                                            defaultValue = "0";
                                        else if (elementBasicType == BasicType.Boolean)
                                            defaultValue = "False";
                                        else if (elementBasicType == BasicType.Char)
                                            defaultValue = "'\\0'";
                                        else
                                            defaultValue = "None";

                                        outerBlockText = TextEx.ReplaceAt(outerBlockText, candidateIndex, 1 + closeParenIndex - candidateIndex, "[" + defaultValue + " for _ in range(" + sizeText + ")]");
                                        // The result is a list expression, so a "new " directly
                                        // before it is removed.
                                        if (StringEx.EndsWithAt(outerBlockText, candidateIndex - 1, "new ", false, true))
                                        {
                                            int newIndex = TextEx.LastIndexOfBefore(outerBlockText, "new ", candidateIndex);
                                            outerBlockText = outerBlockText.Remove(newIndex, "new ".Length);
                                        }
                                    }
                                }
                            }
                            else if (constructorArgs.Count == 2)
                            {
                                string firstArg = constructorArgs[0].Trim();
                                string secondArg = constructorArgs[1].Trim();
                                // (c.begin(), c.end()) is a copy of the whole container. Java and
                                // C# pass c to the constructor, and Python uses c[:]. Both
                                // arguments must name the same container text.
                                if (TextEx.EndsWithText(firstArg, ".begin()") || TextEx.EndsWithText(firstArg, ".cbegin()"))
                                {
                                    int firstDotIndex = firstArg.LastIndexOf('.');
                                    string container = firstArg.Substring(0, firstDotIndex);
                                    if (TextEx.EndsWithText(secondArg, ".end()") || TextEx.EndsWithText(secondArg, ".cend()"))
                                    {
                                        int secondDotIndex = secondArg.LastIndexOf('.');
                                        string endContainer = secondArg.Substring(0, secondDotIndex);
                                        if (container == endContainer)
                                        {
                                            if (ProgramInfo.IsPython)
                                            {
                                                insertNew = false;
                                                outerBlockText = TextEx.ReplaceAt(outerBlockText, candidateIndex, 1 + closeParenIndex - candidateIndex, container + "[:]");
                                            }
                                            else
                                                outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container);
                                        }
                                    }
                                    else if (TextEx.StartsWithText(secondArg, container + ".begin()") || TextEx.StartsWithText(secondArg, container + ".cbegin()"))
                                    {
                                        // Handles (c.begin(), c.begin() + k), the first k
                                        // elements. Java uses c.subList(0, k), C# c.GetRange(0, k)
                                        // and Python c[:k]. The offset is whatever follows the '+'
                                        // after begin()'s closing parenthesis.
                                        int beginCloseParenIndex = secondArg.IndexOf(')', container.Length);
                                        if (beginCloseParenIndex < secondArg.Length - 1)
                                        {
                                            string offsetText = secondArg.Substring(beginCloseParenIndex + 1).TrimStart();
                                            if (offsetText.StartsWith('+'))
                                            {
                                                string endOffset = offsetText.TrimStart(new char[] { '+', ' ' });
                                                if (ProgramInfo.IsJava)
                                                    outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".subList(0, " + endOffset + ")");
                                                else if (ProgramInfo.IsCS)
                                                    outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".GetRange(0, " + endOffset + ")");
                                                else if (ProgramInfo.IsPython)
                                                {
                                                    insertNew = false;
                                                    outerBlockText = TextEx.ReplaceAt(outerBlockText, candidateIndex, 1 + closeParenIndex - candidateIndex, container + "[:" + endOffset + "]");
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (StringEx.IndexOfCode(firstArg, ".begin() + ", 0, true) > -1 || StringEx.IndexOfCode(firstArg, ".cbegin() + ", 0, true) > -1)
                                {
                                    // Handles (c.begin() + a, ...). The container is the text
                                    // before ".begin() + " (or ".cbegin() + ") and the start
                                    // offset is everything after the '+'.
                                    int beginIndex = StringEx.IndexOfCode(firstArg, ".begin() + ", 0, true);
                                    if (beginIndex == -1)
                                        beginIndex = StringEx.IndexOfCode(firstArg, ".cbegin() + ", 0, true);
                                    string container = firstArg.Substring(0, beginIndex);
                                    int plusIndex = firstArg.IndexOf('+', beginIndex);
                                    string startOffset = firstArg.Substring(plusIndex + 1).TrimStart();
                                    if (secondArg == container + ".end()" || secondArg == container + ".cend()")
                                    {
                                        // (c.begin() + a, c.end()) takes a to the end. Java gets
                                        // c.subList(a, c.size()), C# c.GetRange(a, c.Count - (a))
                                        // and Python c[a:].
                                        if (ProgramInfo.IsJava)
                                            outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".subList(" + startOffset + ", " + container + ".size())");
                                        else if (ProgramInfo.IsCS)
                                            outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".GetRange(" + startOffset + ", " + container + ".Count - (" + startOffset + "))");
                                        else if (ProgramInfo.IsPython)
                                        {
                                            insertNew = false;
                                            outerBlockText = TextEx.ReplaceAt(outerBlockText, candidateIndex, 1 + closeParenIndex - candidateIndex, container + "[" + startOffset + ":]");
                                        }
                                    }
                                    else if (TextEx.StartsWithText(secondArg, container + ".begin() + ") || TextEx.StartsWithText(secondArg, container + ".cbegin() + "))
                                    {
                                        // (c.begin() + a, c.begin() + b) takes a up to b. Java's
                                        // subList takes an end index, while C#'s GetRange takes a
                                        // count.
                                        int endBeginIndex = StringEx.IndexOfCode(secondArg, ".begin() + ", 0, true);
                                        if (endBeginIndex == -1)
                                            endBeginIndex = StringEx.IndexOfCode(secondArg, ".cbegin() + ", 0, true);
                                        int endPlusIndex = secondArg.IndexOf('+', endBeginIndex);
                                        string endOffset = secondArg.Substring(endPlusIndex + 1).TrimStart();
                                        if (ProgramInfo.IsJava)
                                            outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".subList(" + startOffset + ", " + endOffset + ")");
                                        else if (ProgramInfo.IsCS)
                                        {
                                            // Integer offsets are folded into a literal count.
                                            // begin() + 2 and begin() + 5 become GetRange(2, 3).
                                            // Otherwise the count is written as "b - a".
                                            if (IntegerText.IsInteger(startOffset) && IntegerText.IsInteger(endOffset))
                                            {
                                                int rangeLength = IntegerText.ToInt(endOffset) - IntegerText.ToInt(startOffset);
                                                outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".GetRange(" + startOffset + ", " + rangeLength.ToString() + ")");
                                            }
                                            else
                                                outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".GetRange(" + startOffset + ", " + endOffset + " - " + startOffset + ")");
                                        }
                                        else if (ProgramInfo.IsPython)
                                        {
                                            insertNew = false;
                                            outerBlockText = TextEx.ReplaceAt(outerBlockText, candidateIndex, 1 + closeParenIndex - candidateIndex, container + "[" + startOffset + ":" + endOffset + "]");
                                        }
                                    }
                                }
                                else if (TextEx.StartsWithText(firstArg, "std::begin(") || TextEx.StartsWithText(firstArg, "std::cbegin(")
                                    || (stdNamespaceInScope && TextEx.StartsWithText(firstArg, "begin(")) || (stdNamespaceInScope && TextEx.StartsWithText(firstArg, "cbegin(")))
                                {
                                    // The free-function forms std::begin(c) and std::cbegin(c) are
                                    // also accepted, and the unqualified ones when std is in
                                    // scope. The container is the text inside begin's parentheses.
                                    int beginOpenParenIndex = firstArg.IndexOf('(');
                                    int beginCloseParenIndex = RemoveCallParentheses.Find(firstArg, beginOpenParenIndex);
                                    if (beginCloseParenIndex > -1)
                                    {
                                        string container = RemoveCallParentheses.GetContents(firstArg, beginOpenParenIndex, beginCloseParenIndex);
                                        if (TextEx.StartsWithText(secondArg, "std::end(") || TextEx.StartsWithText(secondArg, "std::cend(")
                                            || (stdNamespaceInScope && TextEx.StartsWithText(secondArg, "end(")) || (stdNamespaceInScope && TextEx.StartsWithText(secondArg, "cend(")))
                                        {
                                            int endOpenParenIndex = secondArg.IndexOf('(');
                                            int endCloseParenIndex = RemoveCallParentheses.Find(secondArg, endOpenParenIndex);
                                            // The end(...) call must be the whole second argument,
                                            // with no offset after it.
                                            if (endCloseParenIndex == secondArg.Length - 1)
                                            {
                                                string endContainer = RemoveCallParentheses.GetContents(secondArg, endOpenParenIndex, endCloseParenIndex);
                                                if (container == endContainer)
                                                {
                                                    // A bare begin(c) means the whole container.
                                                    // Anything after it must be "+ a", which gives a
                                                    // range from a to the end.
                                                    if (beginCloseParenIndex == firstArg.Length - 1)
                                                    {
                                                        if (ProgramInfo.IsPython)
                                                        {
                                                            insertNew = false;
                                                            outerBlockText = TextEx.ReplaceAt(outerBlockText, candidateIndex, 1 + closeParenIndex - candidateIndex, container + "[:]");
                                                        }
                                                        else
                                                            outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container);
                                                    }
                                                    else
                                                    {
                                                        string startText = firstArg.Substring(beginCloseParenIndex + 1).TrimStart();
                                                        if (startText.StartsWith('+'))
                                                        {
                                                            string startOffset = startText.TrimStart(new char[] { '+', ' ' });
                                                            if (ProgramInfo.IsJava)
                                                                outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".subList(" + startOffset + ", " + container + ".size())");
                                                            else if (ProgramInfo.IsCS)
                                                                outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".GetRange(" + startOffset + ", " + container + ".Count - (" + startOffset + "))");
                                                            else if (ProgramInfo.IsPython)
                                                            {
                                                                insertNew = false;
                                                                outerBlockText = TextEx.ReplaceAt(outerBlockText, candidateIndex, 1 + closeParenIndex - candidateIndex, container + "[" + startOffset + ":]");
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (TextEx.StartsWithText(secondArg, "std::begin(") || TextEx.StartsWithText(secondArg, "std::cbegin(")
                                            || (stdNamespaceInScope && TextEx.StartsWithText(secondArg, "begin(")) || (stdNamespaceInScope && TextEx.StartsWithText(secondArg, "cbegin(")))
                                        {
                                            int secondOpenParenIndex = secondArg.IndexOf('(');
                                            int secondCloseParenIndex = RemoveCallParentheses.Find(secondArg, secondOpenParenIndex);
                                            // Here the second argument is begin(c) + b, so text
                                            // must follow begin's closing parenthesis.
                                            if (secondCloseParenIndex < secondArg.Length - 1)
                                            {
                                                string secondContainer = RemoveCallParentheses.GetContents(secondArg, secondOpenParenIndex, secondCloseParenIndex);
                                                if (container == secondContainer)
                                                {
                                                    string endText = secondArg.Substring(secondCloseParenIndex + 1).TrimStart();
                                                    if (endText.StartsWith('+'))
                                                    {
                                                        string endOffset = endText.TrimStart(new char[] { '+', ' ' });
                                                        // With a bare begin(c) as the first argument, the
                                                        // range is the first b elements. Otherwise it runs
                                                        // from a to b, as in the member-call forms above.
                                                        if (beginCloseParenIndex == firstArg.Length - 1)
                                                        {
                                                            if (ProgramInfo.IsJava)
                                                                outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".subList(0, " + endOffset + ")");
                                                            else if (ProgramInfo.IsCS)
                                                                outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".GetRange(0, " + endOffset + ")");
                                                            else if (ProgramInfo.IsPython)
                                                            {
                                                                insertNew = false;
                                                                outerBlockText = TextEx.ReplaceAt(outerBlockText, candidateIndex, 1 + closeParenIndex - candidateIndex, container + "[:" + endOffset + "]");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            string startText = firstArg.Substring(beginCloseParenIndex + 1).TrimStart();
                                                            if (startText.StartsWith('+'))
                                                            {
                                                                string startOffset = startText.TrimStart(new char[] { '+', ' ' });
                                                                if (ProgramInfo.IsJava)
                                                                    outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".subList(" + startOffset + ", " + endOffset + ")");
                                                                else if (ProgramInfo.IsCS)
                                                                {
                                                                    if (IntegerText.IsInteger(startOffset) && IntegerText.IsInteger(endOffset))
                                                                    {
                                                                        int rangeLength = IntegerText.ToInt(endOffset) - IntegerText.ToInt(startOffset);
                                                                        outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".GetRange(" + startOffset + ", " + rangeLength.ToString() + ")");
                                                                    }
                                                                    else
                                                                        outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, container + ".GetRange(" + startOffset + ", " + endOffset + " - " + startOffset + ")");
                                                                }
                                                                else if (ProgramInfo.IsPython)
                                                                {
                                                                    insertNew = false;
                                                                    outerBlockText = TextEx.ReplaceAt(outerBlockText, candidateIndex, 1 + closeParenIndex - candidateIndex, container + "[" + startOffset + ":" + endOffset + "]");
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Remaining two-argument case, the fill constructor
                                    // vector<T>(n, v). The first argument must be an integer
                                    // expression.
                                    string sizeExpression = constructorArgs[0].Trim();
                                    if (TypeHelper.IsIntegerExpression(sizeExpression))
                                    {
                                        string elementType = TemplateArgs.GetTemplateArgsSection(templateArguments);
                                        if (elementType.Length > 0)
                                        {
                                            bool isNestedVector = false;
                                            string vectorTypeName = CPlusMethodHelpers.StlTypeName(StlType.STLVector);
                                            if (TextEx.StartsWithText(elementType, vectorTypeName))
                                            {
                                                // The element type counts as a nested vector only
                                                // when the vector name is directly followed by '<'.
                                                isNestedVector = StringEx.StartsWithAt(elementType, vectorTypeName.Length, '<', true);
                                                if (isNestedVector)
                                                {
                                                    int innerOpenAngleIndex = elementType.IndexOf('<');
                                                    int innerCloseAngleIndex = RemoveCallParentheses.FindClosingAngleBracket(elementType, innerOpenAngleIndex);
                                                    // The inner vector's template list must close
                                                    // exactly at the end of the element type.
                                                    if (innerCloseAngleIndex == elementType.Length - 1)
                                                    {
                                                        string innerType = TemplateArgs.GetTemplateArgsSection(elementType.Substring(innerOpenAngleIndex, 1 + innerCloseAngleIndex - innerOpenAngleIndex));
                                                        // Only two levels are handled: the inner type must
                                                        // not mention vector, and the second argument must
                                                        // end with the inner construction's ')'.
                                                        if (TextEx.IndexOfText(innerType, vectorTypeName) == -1 && secondArg.EndsWith(')'))
                                                        {
                                                            int innerCloseParenIndex = secondArg.Length - 1;
                                                            // Walks back from the final ')' to its '(' to get
                                                            // the inner constructor's arguments: (m) or (m, v).
                                                            int innerOpenParenIndex = RemoveCallParentheses.FindOpening(secondArg, innerCloseParenIndex);
                                                            if (innerOpenParenIndex > -1)
                                                            {
                                                                string innerArgsText = RemoveCallParentheses.GetContents(secondArg, innerOpenParenIndex, innerCloseParenIndex);
                                                                if (innerArgsText.Length > 0)
                                                                {
                                                                    List<string> innerArgs = StringEx.ParseArguments(innerArgsText, ',', false);
                                                                    if (innerArgs.Count == 1 || innerArgs.Count == 2)
                                                                    {
                                                                        string innerSize = innerArgs[0].Trim();
                                                                        string innerValue;
                                                                        if (innerArgs.Count == 2)
                                                                            innerValue = innerArgs[1].Trim();
                                                                        else
                                                                            innerValue = "";

                                                                        int replaceStartIndex;
                                                                        // The replacement covers a preceding "new" as well,
                                                                        // so the helper call is not left behind a "new".
                                                                        if (Tokens.PreviousWord(outerBlockText, typeStartIndex - 1) == Keywords.New)
                                                                            replaceStartIndex = TextEx.LastIndexOfBefore(outerBlockText, Keywords.New, typeStartIndex);
                                                                        else
                                                                            replaceStartIndex = typeStartIndex;

                                                                        // Builds the nested helper call: nestedArrayList(n,
                                                                        // m) or nestedArrayList(n, m, v). With no inner
                                                                        // value, the inner type is passed as an explicit
                                                                        // type argument, placed after the dot as "<U>".
                                                                        outerBlockText = TextEx.ReplaceAt(outerBlockText, replaceStartIndex, 1 + closeParenIndex - replaceStartIndex,
                                                                            HelperClasses.VectorHelperClassNamePackageQualified + "." + (innerValue.Length == 0 ? "<" + innerType + ">" : "")
                                                                            + "nestedArrayList(" + sizeExpression + ", " + innerSize + (innerValue.Length > 0 ? ", " + innerValue : "") + ")");
                                                                        // Marks the vector helper class as used.
                                                                        HelperClassUsage.MarkUsed(HelperClassKind.VectorHelper);
                                                                        insertNew = false;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // Flat fill constructor: vector<T>(n, v) becomes
                                            // initializedArrayList(n, v) on the helper class,
                                            // again absorbing any "new". A nested vector whose
                                            // inner argument did not match is left to the "new"
                                            // insertion alone.
                                            if (isNestedVector == false)
                                            {
                                                string initialValue = constructorArgs[1].Trim();
                                                int replaceStartIndex;
                                                if (Tokens.PreviousWord(outerBlockText, typeStartIndex - 1) == Keywords.New)
                                                    replaceStartIndex = TextEx.LastIndexOfBefore(outerBlockText, Keywords.New, typeStartIndex);
                                                else
                                                    replaceStartIndex = typeStartIndex;

                                                outerBlockText = TextEx.ReplaceAt(outerBlockText, replaceStartIndex, 1 + closeParenIndex - replaceStartIndex,
                                                    HelperClasses.VectorHelperClassNamePackageQualified + ".initializedArrayList(" + sizeExpression + ", " + initialValue + ")");
                                                HelperClassUsage.MarkUsed(HelperClassKind.VectorHelper);
                                                insertNew = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (candidate == TypeHelper.TypeName(BasicType.String))
                {
                    // Reached only when the string type name is followed directly by '(' (the '<'
                    // case is handled above).
                    int openParenIndex = outerBlockText.IndexOf('(', candidateIndex);
                    int closeParenIndex = RemoveCallParentheses.Find(outerBlockText, openParenIndex);
                    if (closeParenIndex > -1)
                    {
                        string argsInsideParens = RemoveCallParentheses.GetContents(outerBlockText, openParenIndex, closeParenIndex);
                        if (argsInsideParens.Length > 0)
                        {
                            List<string> constructorArgs = StringEx.ParseArguments(argsInsideParens, ',', false);
                            if (constructorArgs.Count == 2)
                            {
                                string countArg = constructorArgs[0].Trim();
                                // string(count, ch) reverses its arguments to (ch, count), which
                                // is the target string constructor's order; "new" is then
                                // inserted as for any other construction.
                                if (TypeHelper.IsIntegralType(TypeHelper.ExpressionType(countArg)))
                                {
                                    string characterArg = constructorArgs[1].Trim();
                                    outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1, characterArg + ", " + countArg);
                                }
                            }
                        }
                    }
                }

                if (insertNew)
                {
                    // "new" is inserted only when the type does not start the text (ignoring
                    // indentation) and is not already preceded by "new". A statement that begins
                    // with "Foo(1);" is left unchanged.
                    if (typeStartIndex > outerBlockText.Length - outerBlockText.TrimStart().Length
                        && Tokens.PreviousWord(outerBlockText, typeStartIndex - 1) != Keywords.New)
                    {
                        outerBlockText = outerBlockText.Insert(typeStartIndex, Keywords.New + " ");
                        // Moves the index along by the inserted text so that the next search,
                        // starting one past it, does not find this same occurrence again.
                        candidateIndex += Keywords.New.Length + 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rewrites a whole-statement sort(c.rbegin(), c.rend()), or std::sort, into sort(c.begin(),
    /// c.end(), std::greater&lt;int&gt;()). The caller supplies the container name and its span in
    /// the text. The result is still C++ text, and the comparator written is always
    /// std::greater&lt;int&gt;().
    /// </summary>
    public static void ProcessReverseSort(ref string outerBlockText, string containerName, int nameStartIndex, int nameEndIndex)
    {
        // The container must be followed by ".rbegin()" and preceded by '(', meaning it is the
        // first argument of some call.
        if (nameEndIndex < outerBlockText.Length && StringEx.StartsWithAt(outerBlockText, nameEndIndex, ".rbegin()", false, true)
            && nameStartIndex - 1 > 0 && StringEx.PreviousNonWhitespaceChar(outerBlockText, nameStartIndex - 1) == '(')
        {
            // Searches back from the name to the '(' that opens the call.
            int openParenIndex = outerBlockText.LastIndexOf('(', nameStartIndex);
            int closeParenIndex = RemoveCallParentheses.Find(outerBlockText, openParenIndex);
            if (closeParenIndex > -1)
            {
                // Everything before the parenthesis must be exactly the sort name, so the call has
                // to start the statement.
                string calleeName = outerBlockText.Substring(0, openParenIndex).Trim();
                if (calleeName == "std::sort" || calleeName == "sort")
                {
                    if (StringEx.StartsWithAt(outerBlockText, 0, "std::sort", true, true) || StringEx.StartsWithAt(outerBlockText, 0, "sort", true, true))
                    {
                        string argsInsideParens = RemoveCallParentheses.GetContents(outerBlockText, openParenIndex, closeParenIndex);
                        if (argsInsideParens.Length > 0)
                        {
                            List<string> sortArgs = StringEx.ParseArguments(argsInsideParens, ',', false);
                            if (sortArgs.Count == 2 && sortArgs[0].Trim() == containerName + ".rbegin()" && sortArgs[1].Trim() == containerName + ".rend()")
                                outerBlockText = TextEx.ReplaceAt(outerBlockText, openParenIndex + 1, closeParenIndex - openParenIndex - 1,
                                    containerName + ".begin(), " + containerName + ".end(), std::greater<int>()");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns begin(c), end(c), cbegin(c) or cend(c), with or without std::, into c.begin() or
    /// c.end(). The const forms map to the plain members. The name span is updated to the
    /// container's new position. std::begin(v) becomes v.begin(), and nameStartIndex moves to where
    /// "std" stood.
    /// </summary>
    public static void ProcessBeginEndFunctions(ref string outerBlockText, string containerName, ref int nameStartIndex, ref int nameEndIndex)
    {
        // The container must sit alone inside the parentheses: ')' must be the next non-whitespace
        // character after it.
        if (nameStartIndex > 0 && nameEndIndex < outerBlockText.Length && StringEx.NextNonWhitespaceChar(outerBlockText, nameEndIndex) == ')')
        {
            (string, string)[] beginEndFunctions =
            {
                ("std::begin", ".begin()"), ("std::cbegin", ".begin()"), ("begin", ".begin()"), ("cbegin", ".begin()"),
                ("std::end", ".end()"), ("std::cend", ".end()"), ("end", ".end()"), ("cend", ".end()")
            };

            // Qualified names are tried before unqualified ones, so "std::begin(" is replaced
            // whole and no "std::" is left in front of the result.
            foreach ((string functionName, string memberCall) in beginEndFunctions)
            {
                if (StringEx.EndsWithAt(outerBlockText, nameStartIndex - 1, functionName + "(", false, true))
                {
                    int functionIndex = TextEx.LastIndexOfBefore(outerBlockText, functionName, nameStartIndex);
                    // The first ')' after the name is the call's own, as checked above.
                    int closeParenIndex = outerBlockText.IndexOf(')', nameEndIndex);
                    outerBlockText = TextEx.ReplaceAt(outerBlockText, functionIndex, 1 + closeParenIndex - functionIndex, containerName + memberCall);
                    nameStartIndex = functionIndex;
                    nameEndIndex = nameStartIndex + containerName.Length;
                    // Only one wrapper can enclose the name, so the search stops at the first
                    // match.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Turns every single-argument strdup-style call into its bare argument: "p = strdup(s);"
    /// becomes "p = s;".
    /// </summary>
    private static void ProcessStrdup(ref string outerBlockText, string calleeName)
    {
        int searchIndex = -1;
        while ((searchIndex = StringEx.IndexOfToken(outerBlockText, calleeName, searchIndex + 1, true)) > -1)
        {
            if (AppCore.HasConversionErrors)
                return;

            if (StringEx.NextNonWhitespaceChar(outerBlockText, searchIndex + calleeName.Length) == '(')
            {
                int openParenIndex = outerBlockText.IndexOf('(', searchIndex);
                int closeParenIndex = RemoveCallParentheses.Find(outerBlockText, openParenIndex);
                if (closeParenIndex > -1)
                {
                    string argsInsideParens = RemoveCallParentheses.GetContents(outerBlockText, openParenIndex, closeParenIndex);
                    if (argsInsideParens.Length > 0 && StringEx.ParseArguments(argsInsideParens, ',', false).Count == 1)
                    {
                        // The pieces are removed back to front (closing paren, opening paren, then
                        // the name) so the earlier indexes stay valid after each removal.
                        outerBlockText = outerBlockText.Remove(closeParenIndex, 1);
                        outerBlockText = outerBlockText.Remove(openParenIndex, 1);
                        outerBlockText = outerBlockText.Remove(searchIndex, calleeName.Length);
                    }
                }
            }
        }
    }

    /// <summary>
    /// strcat(a, b) becomes "a += b".
    /// </summary>
    private static void ProcessStrcat(ref string outerBlockText, string calleeName)
    {
        ReplaceWithAssignment(ref outerBlockText, calleeName, " += ");
    }

    /// <summary>
    /// strcpy(a, b) becomes "a = b".
    /// </summary>
    private static void ProcessStrcpy(ref string outerBlockText, string calleeName)
    {
        ReplaceWithAssignment(ref outerBlockText, calleeName, " = ");
    }

    /// <summary>
    /// The call must start the statement. Two arguments give "dest op src". Three arguments are
    /// accepted only for names ending in "_s", where the middle size argument is dropped:
    /// strcpy_s(buf, 10, src) becomes "buf = src". Calls to a user-defined function with the same
    /// name and argument count are left alone.
    /// </summary>
    private static void ReplaceWithAssignment(ref string outerBlockText, string calleeName, string assignmentOperator)
    {
        if (StringEx.StartsWithAt(outerBlockText, 0, calleeName, true, true))
        {
            int calleeIndex = StringEx.IndexOfToken(outerBlockText, calleeName, 0, true);
            int openParenIndex = StringEx.IndexOfCode(outerBlockText, '(', calleeIndex);
            int closeParenIndex = RemoveCallParentheses.Find(outerBlockText, openParenIndex);
            if (closeParenIndex > -1)
            {
                string argsInsideParens = RemoveCallParentheses.GetContents(outerBlockText, openParenIndex, closeParenIndex);
                if (argsInsideParens.Length > 0)
                {
                    List<string> arguments = StringEx.ParseArguments(argsInsideParens, ',', false);
                    if (arguments.Count == 2)
                    {
                        if (UserFunctions.IsDefined(calleeName, 2) == false)
                            outerBlockText = TextEx.ReplaceAt(outerBlockText, calleeIndex, 1 + closeParenIndex - calleeIndex,
                                arguments[0].Trim() + assignmentOperator + arguments[1].Trim().TrimStart(new char[] { '&', ' ' }));
                    }
                    else if (arguments.Count == 3 && TextEx.EndsWithText(calleeName, "_s") && UserFunctions.IsDefined(calleeName, 3) == false)
                    {
                        outerBlockText = TextEx.ReplaceAt(outerBlockText, calleeIndex, 1 + closeParenIndex - calleeIndex,
                            arguments[0].Trim() + assignmentOperator + arguments[2].Trim().TrimStart(new char[] { '&', ' ' }));
                    }
                }
            }
        }
    }

    /// <summary>
    /// strncpy(d, s + k, n) becomes d = s.substring(k, k + n). A non-identifier, non-literal source is
    /// first converted to a string. For example, strncpy(d, s + 2, 3) becomes d = s.Substring(2, 3)
    /// in C#. Python gets no rewrite here.
    /// </summary>
    private static void ProcessStrncpy(ref string outerBlockText, string calleeName)
    {
        if (StringEx.StartsWithAt(outerBlockText, 0, calleeName, true, true))
        {
            int calleeIndex = StringEx.IndexOfToken(outerBlockText, calleeName, 0, true);
            int openParenIndex = StringEx.IndexOfCode(outerBlockText, '(', calleeIndex);
            int closeParenIndex = RemoveCallParentheses.Find(outerBlockText, openParenIndex);
            if (closeParenIndex > -1)
            {
                string argsInsideParens = RemoveCallParentheses.GetContents(outerBlockText, openParenIndex, closeParenIndex);
                if (argsInsideParens.Length > 0)
                {
                    List<string> arguments = StringEx.ParseArguments(argsInsideParens, ',', false);
                    if (arguments.Count == 3)
                    {
                        // Strips a leading '&' and outer parentheses, so "(s + 2)" becomes "s + 2"
                        // and can be split.
                        arguments[1] = arguments[1].Trim().TrimStart(new char[] { '&', ' ' });
                        arguments[1] = ExpressionText.RemoveOuterParentheses(arguments[1].Trim());

                        // Without a '+', the copy starts at the beginning of the source.
                        if (TrySplitAddition(arguments[1], out string source, out string startIndex) == false)
                        {
                            source = arguments[1];
                            startIndex = "0";
                        }

                        // Any source other than a plain identifier or string literal is first
                        // converted to string text, so the substring call applies to a string.
                        if (Tokens.IsIdentifier(source) == false && StringEx.IsStringLiteral(source) == false)
                        {
                            if (ProgramInfo.IsJava)
                                source = "String.valueOf(" + source + ")";
                            else if (ProgramInfo.IsCS)
                                source = "System.Convert.ToString(" + source + ")";
                            else if (ProgramInfo.IsPython)
                                source = "str(" + source + ")";
                        }

                        // Java's substring takes an end index, so the end becomes start + n, or
                        // just n when starting at "0": strncpy(d, s, 3) becomes d = s.substring(0,
                        // 3).
                        if (ProgramInfo.IsJava)
                            outerBlockText = TextEx.ReplaceAt(outerBlockText, calleeIndex, 1 + closeParenIndex - calleeIndex,
                                arguments[0].Trim() + " = " + source + ".substring(" + startIndex + ", " + (startIndex == "0" ? "" : startIndex + " + ") + arguments[2].Trim() + ")");
                        else if (ProgramInfo.IsCS)
                            outerBlockText = TextEx.ReplaceAt(outerBlockText, calleeIndex, 1 + closeParenIndex - calleeIndex,
                                arguments[0].Trim() + " = " + source + ".Substring(" + startIndex + ", " + arguments[2].Trim() + ")");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Splits at the first '+', giving both sides trimmed: "s + i + 1" yields base "s" and offset
    /// "i + 1". Without a '+', both outputs are empty and the result is false.
    /// </summary>
    public static bool TrySplitAddition(string expression, out string baseExpression, out string offset)
    {
        int plusIndex = expression.IndexOf('+');
        if (plusIndex > -1)
        {
            offset = expression.Substring(plusIndex + 1).Trim();
            baseExpression = expression.Substring(0, plusIndex).Trim();
            return true;
        }

        offset = "";
        baseExpression = "";
        return false;
    }

    /// <summary>
    /// Three stages on one statement. malloc or calloc of exactly sizeof(T) becomes "new T()". A
    /// statement starting with free(x) becomes "x = null;", or records an error. Any remaining call
    /// to a void-pointer-returning function records an error.
    /// </summary>
    public static void ProcessMemoryFunctions(ref string outerBlockText)
    {
        foreach (string functionName in _sizeofAllocationFunctions)
        {
            int callIndex = -1;
            while ((callIndex = StringEx.IndexOfToken(outerBlockText, functionName + "(", callIndex + 1, true)) > -1)
            {
                if (AppCore.HasConversionErrors)
                    return;

                int openParenIndex = outerBlockText.IndexOf('(', callIndex);
                int closeParenIndex = RemoveCallParentheses.Find(outerBlockText, openParenIndex);
                if (closeParenIndex > -1)
                {
                    string argsInsideParens = RemoveCallParentheses.GetContents(outerBlockText, openParenIndex, closeParenIndex);
                    // The whole argument list must be a single sizeof(...), so calloc(n,
                    // sizeof(T)) is not rewritten.
                    if (TextEx.StartsWithText(argsInsideParens, "sizeof("))
                    {
                        int sizeofOpenParenIndex = argsInsideParens.IndexOf('(');
                        int sizeofCloseParenIndex = RemoveCallParentheses.Find(argsInsideParens, sizeofOpenParenIndex);
                        if (sizeofCloseParenIndex == argsInsideParens.Length - 1)
                        {
                            string typeName = RemoveCallParentheses.GetContents(argsInsideParens, sizeofOpenParenIndex, sizeofCloseParenIndex);
                            // T must be a plain identifier, so sizeof(int*) is not rewritten.
                            if (typeName.Length > 0 && Tokens.IsIdentifier(typeName))
                            {
                                outerBlockText = TextEx.ReplaceAt(outerBlockText, callIndex, 1 + closeParenIndex - callIndex, Keywords.New + " " + typeName + "()");
                                string castText = "(" + typeName + ")";
                                // A cast to the same type directly before the call is removed: "p
                                // = (Node)malloc(sizeof(Node));" becomes "p = new Node();".
                                if (StringEx.EndsWithAt(outerBlockText, callIndex - 1, castText, true, true))
                                {
                                    int castIndex = TextEx.LastIndexOfBefore(outerBlockText, castText, callIndex);
                                    outerBlockText = outerBlockText.Remove(castIndex, castText.Length);
                                }
                            }
                        }
                    }
                }
            }
        }

        // std::free is reduced to free so that one check covers both spellings.
        outerBlockText = StringEx.ReplaceWholeWord(outerBlockText, "std::free", "free", true, true);
        if (StringEx.StartsWithAt(outerBlockText, 0, "free(", true, true))
        {
            bool converted = false;
            int openParenIndex = outerBlockText.IndexOf('(');
            int closeParenIndex = RemoveCallParentheses.Find(outerBlockText, openParenIndex);
            if (closeParenIndex > -1)
            {
                string freedVariable = RemoveCallParentheses.GetContents(outerBlockText, openParenIndex, closeParenIndex);
                // Only an identifier whose expression type is BasicType.None, meaning not a basic
                // type, is nulled. Anything else records a conversion error.
                if (freedVariable.Length > 0 && Tokens.IsIdentifier(freedVariable) && TypeHelper.ExpressionType(freedVariable) == BasicType.None)
                {
                    converted = true;
                    // The whole text becomes "x = null;" with the original indentation, so
                    // anything else in the statement is dropped.
                    outerBlockText = StringEx.LeadingWhitespace(outerBlockText) + freedVariable + " = " + Keywords.Null;
                    outerBlockText = outerBlockText + ";";
                }
            }

            if (converted == false)
                ConversionErrors.Add(ErrorKind.MemoryMgtFunction, "free");
            // A free statement ends processing here, so the later checks do not also flag it.
            return;
        }

        if (StringEx.StartsWithAt(outerBlockText, 0, "hfree(", true, true))
        {
            ConversionErrors.Add(ErrorKind.MemoryMgtFunction, "hfree");
            return;
        }

        // Runs after the malloc/calloc rewrite, so only calls that were not converted remain to be
        // reported.
        foreach (string functionName in _returnsVoidStarFunctions)
        {
            outerBlockText = StringEx.ReplaceWholeWord(outerBlockText, "std::" + functionName, functionName, true, true);
            if (StringEx.IndexOfToken(outerBlockText, functionName + "(", 0, true) > -1)
                ConversionErrors.Add(ErrorKind.MemoryMgtFunction, functionName);
        }
    }

    /// <summary>
    /// Converts std::format calls whose first argument is a string literal containing braces.
    /// Python gets "literal".format(args). Java and C# get the target string type's format method
    /// with the literal translated by ConvertToStdFormatSpecifier. A call is left unchanged when
    /// the literal cannot be translated.
    /// </summary>
    public static void ProcessStdFormat(ref string outerBlockText)
    {
        if (UsingDirectives.IsStdNamespaceInScope(""))
        {
            // Unqualifying everything before requalifying everything turns both spellings into
            // "std::format" without producing "std::std::format".
            outerBlockText = StringEx.ReplaceWholeWord(outerBlockText, "std::format", "format", true, true);
            outerBlockText = StringEx.ReplaceWholeWord(outerBlockText, "format", "std::format", true, true);
        }

        int formatStringPosition = -1;
        while ((formatStringPosition = StringEx.IndexOfToken(outerBlockText, "std::format", formatStringPosition + 1, true)) > -1)
        {
            if (AppCore.HasConversionErrors)
                return;

            if (StringEx.NextNonWhitespaceChar(outerBlockText, formatStringPosition + "std::format".Length) == '(')
            {
                int openParenIndex = outerBlockText.IndexOf('(', formatStringPosition);
                int closeParenIndex = RemoveCallParentheses.Find(outerBlockText, openParenIndex);
                // An unmatched parenthesis ends the whole pass.
                if (closeParenIndex == -1)
                    return;

                string argsInsideParens = RemoveCallParentheses.GetContents(outerBlockText, openParenIndex, closeParenIndex);
                if (argsInsideParens.Length == 0)
                    continue;

                List<string> argumentsList = StringEx.ParseArguments(argsInsideParens, ',', false);
                // A call with only a format string and no arguments is left unchanged.
                if (argumentsList.Count < 2)
                    continue;

                string formatSpecifier = argumentsList[0].Trim();
                if (TextEx.StartsWithText(formatSpecifier, "\"") == false
                    || TextEx.EndsWithText(formatSpecifier, "\"") == false)
                {
                    continue;
                }

                if (formatSpecifier.IndexOf('{') == -1 || formatSpecifier.IndexOf('}') == -1) //can't be a composite format specifier 
                    continue;

                if (ProgramInfo.IsPython)
                {
                    string formatArgsText = "";
                    for (int i = 1; i < argumentsList.Count; i++)
                    {
                        if (i > 1)
                            formatArgsText += ", ";
                        formatArgsText += argumentsList[i].Trim();
                    }

                    // Python keeps the literal as is and passes the remaining arguments to
                    // .format.
                    outerBlockText = TextEx.ReplaceAt(outerBlockText, formatStringPosition, closeParenIndex + 1 - formatStringPosition, formatSpecifier + ".format(" + formatArgsText + ")");
                    continue;
                }

                string equivalentStdFormatSpecifier = ConvertToStdFormatSpecifier(formatSpecifier);
                if (equivalentStdFormatSpecifier.Length == 0)
                    continue;

                // The literal is replaced before the name. The name sits before the literal, so
                // formatStringPosition stays valid after a length change.
                outerBlockText = StringEx.Replace(outerBlockText, formatSpecifier, equivalentStdFormatSpecifier, false, true);

                // std::format("{} {}", a, b) becomes the target string type's Format with "{0}
                // {1}" in C#, and its format with "%1$s %2$s" in Java.
                outerBlockText = TextEx.ReplaceAt(outerBlockText, formatStringPosition, "std::format".Length, TypeHelper.TypeName(BasicType.String) + (ProgramInfo.IsJava ? ".format" : ".Format"));
            }
        }
    }

    /// <summary>
    /// Rewrites each replacement field in a quoted std::format string. An empty result means the
    /// string cannot be translated, and some causes also record a conversion error. For
    /// "{:&gt;8.2f}", C# gets "{0,8:f2}" and Java gets "%1$8.2f". For "{0:05d}", C# gets "{0,5:d5}"
    /// and Java gets "%1$05d".
    /// </summary>
    private static string ConvertToStdFormatSpecifier(string formatSpecifier)
    {
        string expandedFormatSpecifier = formatSpecifier;

        if (TextEx.StartsWithText(expandedFormatSpecifier, "\"")
            && TextEx.EndsWithText(expandedFormatSpecifier, "\""))
        {
            expandedFormatSpecifier = expandedFormatSpecifier.Substring(1, expandedFormatSpecifier.Length - 2);
        }
        else
            return string.Empty;

        // Java reads every '%' as the start of a conversion.
        if (ProgramInfo.IsJava)
            expandedFormatSpecifier = expandedFormatSpecifier.Replace("%", "%%");

        // The first field decides the mode. An empty index before any ':' means automatic
        // numbering, and a later field with an explicit index is then rejected.
        bool useAutomaticIndexing = false;
        bool isFirstArgument = true;

        int nextOpenBracePos = -1;
        // Starts at -1 because it is incremented before use, so the first automatic field gets
        // index 0.
        int argumentIndex = -1;
        // Each field is replaced in place. The replacement has no '{' after its first character,
        // so the search resumes past it.
        while ((nextOpenBracePos = expandedFormatSpecifier.IndexOf('{', nextOpenBracePos + 1)) > -1)
        {
            if (AppCore.HasConversionErrors)
                return string.Empty;

            // "{{" is a literal brace; skipping one extra position steps over the pair. Java has
            // no brace escape, so one brace of the pair is removed instead.
            if (expandedFormatSpecifier[nextOpenBracePos + 1] == '{') //escaped '{' character
            {
                if (ProgramInfo.IsJava)
                    expandedFormatSpecifier = expandedFormatSpecifier.Remove(nextOpenBracePos, 1);
                else
                    nextOpenBracePos++;
                continue;
            }

            // An unmatched '{' rejects the whole string.
            int closeBracePos = RemoveCallParentheses.Find(expandedFormatSpecifier, nextOpenBracePos);
            if (closeBracePos == -1)
                return string.Empty;

            string fieldText = expandedFormatSpecifier.Substring(nextOpenBracePos, 1 + closeBracePos - nextOpenBracePos);
            string contentsInsideBraces = RemoveCallParentheses.GetContents(expandedFormatSpecifier, nextOpenBracePos, closeBracePos);
            int nextColonPos = contentsInsideBraces.IndexOf(':');
            if (isFirstArgument)
            {
                if (nextColonPos == -1) //there is no format spec
                {
                    if (string.IsNullOrWhiteSpace(contentsInsideBraces))
                        useAutomaticIndexing = true;
                }
                else if (string.IsNullOrWhiteSpace(contentsInsideBraces.Substring(0, nextColonPos)))
                    useAutomaticIndexing = true;
                isFirstArgument = false;
            }

            if (useAutomaticIndexing)
            {
                // In automatic mode, any text before the ':' or inside a colon-less field rejects
                // the string.
                ++argumentIndex;

                if (nextColonPos > -1)
                {
                    string before = contentsInsideBraces.Substring(0, nextColonPos);
                    if (before.Trim().Length > 0)
                        return string.Empty;

                    contentsInsideBraces = contentsInsideBraces.Substring(nextColonPos + 1);
                }
                else if (contentsInsideBraces.Trim().Length > 0)
                    return string.Empty;
            }
            else
            {
                if (nextColonPos > -1)
                {
                    // In explicit mode a number sets the index. An empty index before ':'
                    // continues from the previous one, and an empty field with no ':' is rejected.
                    string before = contentsInsideBraces.Substring(0, nextColonPos).Trim();
                    if (before.Length > 0)
                        argumentIndex = IntegerText.ToInt(before);
                    else //empty
                        ++argumentIndex;
                    contentsInsideBraces = contentsInsideBraces.Substring(nextColonPos + 1);
                }
                else if (contentsInsideBraces.Trim().Length > 0)
                {
                    argumentIndex = IntegerText.ToInt(contentsInsideBraces.Trim());
                    contentsInsideBraces = string.Empty;
                }
                else
                    return string.Empty;
            }

            // '\0' means no fill character was given.
            char fillChar = '\0';
            Alignment alignment = Alignment.DefaultAligned;

            if (contentsInsideBraces.Length > 1) //both fill and align
            {
                // A two-character fill-and-align prefix supports only space or '0' as the fill.
                // Any other fill records an error, and center alignment ('^') is rejected.
                if (contentsInsideBraces[1] == '<' || contentsInsideBraces[1] == '>')
                {
                    if (contentsInsideBraces[0] == ' ' || contentsInsideBraces[0] == '0')
                        fillChar = contentsInsideBraces[0];
                    else
                    {
                        ConversionErrors.Add(ErrorKind.NoEquivalentToStdFormatFillChar);
                        return string.Empty;
                    }

                    if (contentsInsideBraces[1] == '<')
                        alignment = Alignment.LeftAligned;
                    else if (contentsInsideBraces[1] == '>')
                        alignment = Alignment.RightAligned;

                    contentsInsideBraces = contentsInsideBraces.Substring(2);
                }
                else if (contentsInsideBraces[1] == '^')
                {
                    ConversionErrors.Add(ErrorKind.NoEquivalentToStdFormatCenterAlignment);
                    return string.Empty;
                }
            }

            // An alignment without a fill character pads with spaces.
            if (alignment == Alignment.DefaultAligned && contentsInsideBraces.Length > 0)
            {
                if (contentsInsideBraces[0] == '<')
                    alignment = Alignment.LeftAligned;
                else if (contentsInsideBraces[0] == '>')
                    alignment = Alignment.RightAligned;
                else if (contentsInsideBraces[0] == '^')
                {
                    ConversionErrors.Add(ErrorKind.NoEquivalentToStdFormatCenterAlignment);
                    return string.Empty;
                }

                if (alignment != Alignment.DefaultAligned)
                    contentsInsideBraces = contentsInsideBraces.Substring(1);
            }

            // The '-' sign option is dropped. '+' and space sign options record an error.
            if (contentsInsideBraces.StartsWith('-'))
                contentsInsideBraces = contentsInsideBraces.Substring(1).Trim();
            else if (contentsInsideBraces.StartsWith('+') || contentsInsideBraces.StartsWith(' '))
            {
                ConversionErrors.Add(ErrorKind.NoEquivalentToStdFormatSignOption);
                return string.Empty;
            }

            // The '#' alternate form records an error.
            if (contentsInsideBraces.StartsWith('#'))
            {
                ConversionErrors.Add(ErrorKind.NoEquivalentToStdFormatAlternateForm);
                return string.Empty;
            }

            // A leading 0 means zero padding; it becomes the fill character only when no alignment
            // was given (an explicit alignment overrides it).
            if (contentsInsideBraces.StartsWith('0'))
            {
                if (alignment == Alignment.DefaultAligned)
                    fillChar = '0';

                contentsInsideBraces = contentsInsideBraces.Substring(1).Trim();
            }

            string width = string.Empty;
            string precision = string.Empty;

            // Digits before '.' form the width and digits after it the precision. Collection stops
            // at the first non-digit, which leaves only the type text. "8.2f" gives width "8",
            // precision "2" and remainder "f".
            int decimalPointPos = contentsInsideBraces.IndexOf('.');
            int i;
            if (decimalPointPos > -1)
            {
                width = contentsInsideBraces.Substring(0, decimalPointPos);

                contentsInsideBraces = contentsInsideBraces.Substring(decimalPointPos + 1);
                for (i = 0; i < contentsInsideBraces.Length; i++)
                {
                    if (char.IsDigit(contentsInsideBraces[i]))
                    {
                        precision += contentsInsideBraces[i];
                        if (i == contentsInsideBraces.Length - 1)
                        {
                            // Clearing the text when digits reach its end means the type check
                            // below sees no type character.
                            contentsInsideBraces = string.Empty; //do this to cause the default case to be handled correctly below
                            break;
                        }
                        continue;
                    }
                    else
                    {
                        contentsInsideBraces = contentsInsideBraces.Substring(i).Trim();
                        break;
                    }
                }
            }
            else
            {
                for (i = 0; i < contentsInsideBraces.Length; i++)
                {
                    if (char.IsDigit(contentsInsideBraces[i]))
                    {
                        width += contentsInsideBraces[i];

                        if (i == contentsInsideBraces.Length - 1)
                        {
                            contentsInsideBraces = string.Empty; //do this to cause the default case to be handled correctly below
                            break;
                        }

                        continue;
                    }
                    else
                    {
                        contentsInsideBraces = contentsInsideBraces.Substring(i).Trim();
                        break;
                    }
                }
            }

            string type;
            // At most one type letter may remain. b and B record an error everywhere. In C#, o, a
            // and A also record an error, while s and c become no type specifier.
            if (contentsInsideBraces.Trim().Length == 1)
            {
                type = (contentsInsideBraces.Trim());
                if (Tokens.IsLetterChar(type[0]) == false)
                    return string.Empty; //given this far of content, the only valid option is a single formatting type character after the optional precision 

                if (type == "b" || type == "B")
                {
                    ConversionErrors.Add(ErrorKind.NoEquivalentToStdFormatType);
                    return string.Empty;
                }

                if (ProgramInfo.IsCS)
                {
                    switch (type)
                    {
                        case "o":
                        case "a":
                        case "A":
                            ConversionErrors.Add(ErrorKind.NoEquivalentToStdFormatType);
                            return string.Empty;
                        case "s":
                        case "c":
                            type = string.Empty;
                            break;
                        default:
                            break;
                    }
                }
            }
            else if (contentsInsideBraces.Trim().Length > 1)
                return string.Empty; //given this far of content, the only valid option is a single formatting type character after the optional precision
            else if (ProgramInfo.IsJava)
                type = "s";
            else
                type = string.Empty;


            if (fillChar != '\0')
            {
                // For integer types a zero fill becomes precision, so a zero-filled width of 5
                // becomes a precision of 5 in C# (D5-style); Java writes the 0 flag instead.
                if (IsZeroPaddableIntegerType(type))
                {
                    if (fillChar == '0')
                    {
                        // An explicit precision is kept rather than replaced by the width.
                        if (precision.Length == 0 && ProgramInfo.IsCS)
                            precision = width;
                    }
                    else if (fillChar == ' ')
                        return string.Empty;
                }
                else
                {
                    // A zero fill on strings and characters in Java, or with no type in C#, is
                    // rejected.
                    if (ProgramInfo.IsJava && (type == "s" || type == "c") && fillChar == '0')
                        return string.Empty;
                    if (ProgramInfo.IsCS && type.Length == 0 && fillChar == '0')
                        return string.Empty;
                }
            }

            // C# field form is {index[,[-]width][:type precision]}. Positive widths already
            // right-align, so only left alignment adds '-'.
            if (ProgramInfo.IsCS)
            {
                string replacementString = "{";
                replacementString += argumentIndex.ToString();

                if (width.Length > 0)
                {
                    replacementString += ",";
                    if (alignment == Alignment.LeftAligned)
                        replacementString += "-";
                    replacementString += width;
                }

                if (type.Length > 0 || precision.Length > 0)
                {
                    replacementString += ":";
                    replacementString += type;
                    replacementString += precision;
                }

                replacementString += "}";

                expandedFormatSpecifier = TextEx.ReplaceAt(expandedFormatSpecifier, nextOpenBracePos, fieldText.Length, replacementString);
            }
            else if (ProgramInfo.IsJava)
            {
                // Java uses 1-based explicit argument indexes, so index 0 is written as "%1$". A
                // width gets either the '-' flag (left) or the '0' flag (zero fill), followed by
                // ".precision" and the type.
                string replacementString = "%";
                replacementString += (argumentIndex + 1).ToString();
                replacementString += "$"; //<-- the number after the percent is the argument index
                if (width.Length > 0)
                {
                    if (alignment == Alignment.LeftAligned)
                        replacementString += "-";
                    else if (fillChar == '0')
                        replacementString += "0";
                    replacementString += width;
                }
                if (precision.Length > 0)
                    replacementString = replacementString + "." + precision;

                replacementString += type;

                expandedFormatSpecifier = TextEx.ReplaceAt(expandedFormatSpecifier, nextOpenBracePos, fieldText.Length, replacementString);
            }
        }

        // Java has no brace escaping, so "}}" becomes "}", matching the removal of one '{' from
        // each "{{" above.
        if (ProgramInfo.IsJava)
            expandedFormatSpecifier = expandedFormatSpecifier.Replace("}}", "}");

        // The surrounding quotes are added back so the caller can swap this text for the original
        // literal.
        return "\"" + expandedFormatSpecifier + "\"";
    }

    /// <summary>
    /// Only the single letters o, x, X, d and D qualify. Their zero fill becomes precision in C# or
    /// the '0' flag in Java.
    /// </summary>
    private static bool IsZeroPaddableIntegerType(string typeSpecifier)
    {
        if (typeSpecifier.Length == 1)
        {
            if (typeSpecifier == "o" || typeSpecifier == "x" || typeSpecifier == "X" || typeSpecifier == "d" || typeSpecifier == "D")
                return true;
        }

        return false;
    }

    /// <summary>
    /// DefaultAligned means the field specified no alignment.
    /// </summary>
    private enum Alignment
    {
        LeftAligned = 0,
        RightAligned = 1,
        DefaultAligned = 2
    }
}
