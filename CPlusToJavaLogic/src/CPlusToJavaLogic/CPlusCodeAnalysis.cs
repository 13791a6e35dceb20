/*
 * Classifies single lines of C++ source by string inspection and extracts names, types, parameter
 * lists and iterator types from them, for a converter whose output is Java, C# or Python depending
 * on the TargetLanguage flags. GetLineType is the central classifier: it runs the header tests in
 * a fixed order for block headers, and the method, assignment and field tests for lines ending in
 * ';'. The parameter helpers all find the list through IndexOfParameterList and split it at commas
 * outside brackets, so nested commas stay inside one parameter. Many methods read shared global
 * state: the SymbolTable singleton, TargetLanguage, Options.Settings, ConversionState and
 * SourceFileInfo. Several append to ConversionNotes, and a few edit the passed line list in place.
 */
namespace CPlusToJavaLogic;

using System;
using System.Collections.Generic;

internal static partial class CPlusCodeAnalysis
{
    /// <summary>
    /// Dots become '::' so that a name already in dotted form, as IsNullableType passes it, is
    /// still compared as a C++ scope. "std::optional" matches outright. A bare "optional" matches
    /// only when IsStdType finds the std namespace assumed for that name.
    /// </summary>
    public static bool IsStdOptional(string typeName)
    {
        typeName = typeName.Replace(".", "::");
        if (IsStdType(typeName, "optional"))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Sorts a line into brace, bare keyword or other, reporting through out flags. Every flag is
    /// reset first, so callers can read all of them after any return. isKeywordLine stays true for
    /// braces and for a bare else, return, try, do, throw, break or continue, and is false
    /// otherwise.
    /// </summary>
    public static void ClassifyKeywordLine(string line, bool skip, out bool isKeywordLine, out bool isTry, out bool isElse, out bool isDo, out bool isBreak, out bool isContinue, out bool isOpeningBrace, out bool isClosingBrace)
    {
        // Trailing semicolons and spaces are removed before the comparisons, so "break;", "break
        // ;" and "  else" all reduce to the bare word. Only whole-line matches count: "return x;"
        // reduces to "return x", matches nothing and is not a keyword line.
        string trimmed = line.TrimEnd(new char[] { ';', ' ' }).Trim();
        isKeywordLine = true;
        isOpeningBrace = false;
        isClosingBrace = false;
        isTry = false;
        isElse = false;
        isDo = false;
        isBreak = false;
        isContinue = false;
        if (trimmed == "{")
        {
            isOpeningBrace = true;
            return;
        }
        if (trimmed == "}")
        {
            isClosingBrace = true;
            return;
        }
        // The brace tests come before the skip test, so a line made only of "{" or "}" is reported
        // as a brace even when skip is set. skip makes every other line a non-keyword line with
        // all flags false.
        if (skip)
        {
            isKeywordLine = false;
            return;
        }
        if (trimmed == Keywords.Else)
        {
            isElse = true;
            return;
        }
        // A bare "return;" here, or a rethrowing "throw;" below, is reported only through
        // isKeywordLine; every specific flag stays false.
        if (trimmed == Keywords.Return)
        {
            return;
        }
        if (trimmed == Keywords.Try)
        {
            isTry = true;
            return;
        }
        if (trimmed == Keywords.Do)
        {
            isDo = true;
            return;
        }
        if (trimmed == Keywords.Throw)
        {
            return;
        }
        if (trimmed == Keywords.Break)
        {
            isBreak = true;
            return;
        }
        if (trimmed == Keywords.Continue)
        {
            isContinue = true;
            return;
        }
        isKeywordLine = false;
    }
    /// <summary>
    /// Gives a line its LineType from its text alone. With isBlockHeader set, the line is tried
    /// against the enum, class, struct, namespace, union and method tests in that order. Otherwise
    /// it is examined only when it ends in ';'. A line that matches none of the tests, including a
    /// block header that fits no test, is MethodLogic.
    /// </summary>
    public static LineType GetLineType(string line, bool isBlockHeader, string className, System.Collections.Generic.IReadOnlyList<string> lines, int index, bool isClassLevel, string precedingAttribute)
    {
        // Normalize works through ref on the local parameter, so the caller's string variable is
        // untouched while every later test sees the normalized text.
        TypeAdjuster.Normalize(ref line);
        if (isBlockHeader)
        {
            // Order matters here: "enum class Color" also contains the class keyword, so the enum
            // test must run before IsClassHeader, or scoped enums would be reported as
            // ClassHeader.
            if (IsEnumHeader(line))
            {
                return LineType.EnumHeader;
            }
            if (IsClassHeader(line))
            {
                return LineType.ClassHeader;
            }
            if (IsStructHeader(line))
            {
                return LineType.StructureHeader;
            }
            if (StringSearch.StartsWithAt(line, 0, "namespace ", true, true) || line.Trim() == "namespace")
            {
                return LineType.NamespaceStatement;
            }
            if (IsUnionHeader(line))
            {
                return LineType.UnionHeader;
            }
            bool isConstructor;
            // The method tests come last, so type and namespace headers, which carry no
            // parentheses, are settled first. isDefinition is true here. The declaration branch
            // below passes false, which makes IsMethodHeader reject a line with no space before
            // its '(' unless that line is a constructor.
            if (IsMethodHeader(line, className, true, out isConstructor))
            {
                if (isConstructor)
                {
                    return LineType.ConstructorMethodHeader;
                }
                if (IsDeclspecProperty(line))
                {
                    return LineType.DeclspecProperty;
                }
                return LineType.StandardMethodHeader;
            }
        }
        else if (line.EndsWith(';'))
        {
            bool isConstructorDeclaration;
            if (IsMethodHeader(line, className, false, out isConstructorDeclaration))
            {
                if (isConstructorDeclaration)
                {
                    return LineType.ConstructorMethodHeaderDeclaration;
                }
                // A pure virtual declaration such as "virtual void draw() = 0;" is reported as a
                // method header rather than a declaration. This test runs before the DllImport
                // test, so such a line is never an APIDeclaration.
                if (IsPureVirtualDeclaration(line))
                {
                    return LineType.StandardMethodHeader;
                }
                if (IsApiDeclaration(line, precedingAttribute))
                {
                    return LineType.APIDeclaration;
                }
                return LineType.StandardMethodHeaderDeclaration;
            }
            // Assignment shape: when the text before the first '=' outside quotes is a qualified
            // name and nothing else, as in "total = 0;" or "Widget::count = 0;", the line sets an
            // existing variable. "int total = 0;" fails this test because "int total" is longer
            // than its trailing name "total", so it is left to the '(' tests below.
            int equalsIndex = StringSearch.IndexOfOutsideQuotes(line, '=', 0);
            if (equalsIndex > -1 && Identifiers.GetQualifiedIdentifierAtEnd(line.Substring(0, equalsIndex).Trim(), -1) == line.Substring(0, equalsIndex).Trim())
            {
                if (isClassLevel)
                {
                    return LineType.FieldDeclaration;
                }
                return LineType.MethodLogic;
            }
            // Without a '(' the line is a declaration of some kind. Trace for "int total = 0;":
            // there is no '(', and the bare-name test compares "int total = 0" with "int". Neither
            // the redeclaration case nor the namespace case applies, so the result is
            // FieldDeclaration.
            int openParen = StringSearch.IndexOfOutsideQuotes(line, '(', 0);
            if (openParen == -1)
            {
                // A bare qualified name on its own, such as "Base::member;" in a class body, is a
                // using-style redeclaration. Right after a type's closing brace (isClassLevel, as
                // SourceInfoPass passes it) the same shape declares a variable of that type.
                if (!isClassLevel && line.Trim().TrimEnd(';') == Identifiers.GetQualifiedIdentifierAtStart(line, 0))
                {
                    return LineType.AccessRedeclaration;
                }
                // A namespace alias such as "namespace fs = std::filesystem;" reaches this test
                // because its text before '=' is "namespace fs", not a bare name.
                if (StringSearch.StartsWithAt(line, 0, "namespace ", true, true))
                {
                    return LineType.NamespaceAlias;
                }
                return LineType.FieldDeclaration;
            }
            // An '=' ahead of the first '(' means a variable initialized by a call, as in "int n =
            // count(v);". A '(' followed by '{' is brace initialization, as in "Widget w({1,
            // 2});". Both are field declarations; any other parenthesized statement falls through
            // to MethodLogic.
            if (equalsIndex > -1 && equalsIndex < openParen)
            {
                return LineType.FieldDeclaration;
            }
            if (StringSearch.NextNonSpaceChar(line, openParen + 1) == '{')
            {
                return LineType.FieldDeclaration;
            }
        }
        return LineType.MethodLogic;
    }
    /// <summary>
    /// Returns the name after the first occurrence of keyword, skipping any '*', '&amp;', '[', ']',
    /// ',' or spaces in between, and splits off its scope. With keyword "struct", "struct
    /// ns::inner::Node* next" reads "ns::inner::Node", sets qualifier to "ns::inner" and returns
    /// "Node". An unscoped name leaves qualifier empty. The keyword search is a plain substring
    /// search.
    /// </summary>
    public static string GetNameAfterKeyword(string line, string keyword, out string qualifier)
    {
        qualifier = "";
        int keywordIndex = TextUtils.IndexOfOrdinal(line, keyword);
        string name = Identifiers.GetQualifiedIdentifierAtStart(line.Substring(keywordIndex + keyword.Length).TrimStart(new char[] { '*', ' ', '&', '[', ']', ',' }), 0);
        if (name.Contains("::"))
        {
            int scopeIndex = TextUtils.LastIndexOfOrdinal(name, "::");
            qualifier = name.Substring(0, scopeIndex);
            return name.Substring(scopeIndex + 2);
        }
        return name;
    }
    /// <summary>
    /// An enum keyword together with no '(' anywhere in the line marks an enum header. The
    /// parenthesis test keeps a function returning an enum, such as "enum Color pick(int i)", from
    /// counting.
    /// </summary>
    public static bool IsEnumHeader(string line)
    {
        if (StringSearch.IndexOfKeyword(line, Keywords.Enum, 0, true) > -1 && line.IndexOf('(') == -1)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Whitespace is removed after the trailing ';' is dropped, so "= 0;", "=0;" and "= 0 ;" all
    /// end in "=0". A line that contains the class keyword is excluded.
    /// </summary>
    public static bool IsPureVirtualDeclaration(string line)
    {
        if (TextUtils.EndsWithOrdinal(TextUtils.RemoveWhitespace(line.Trim().TrimEnd(';')), "=0") && StringSearch.IndexOfKeyword(line, Keywords.Class, 0, true) == -1)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// An API declaration needs two things: a DllImport mention in the attribute that preceded the
    /// line, and a '(' outside quotes in the line itself. The DllImport search runs on the
    /// attribute string, not on the line.
    /// </summary>
    public static bool IsApiDeclaration(string line, string precedingAttribute)
    {
        if (StringSearch.IndexOfOutsideQuotes(precedingAttribute, "DllImport", 0, true) > -1 && StringSearch.IndexOfOutsideQuotes(line, '(', 0) > -1)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Finds the declared name inside the first parenthesized group, which for a function pointer
    /// holds "*name". For "void (*handler)(int)" the group closes right after "handler", so that
    /// name is returned and nameEnd is the index just past it. An unclosed group returns "" and
    /// leaves nameEnd at -1.
    /// </summary>
    public static string GetFunctionPointerName(string line, out int nameEnd)
    {
        nameEnd = -1;
        int openParen = StringSearch.IndexOfOutsideQuotes(line, '(', 0);
        int closeParen = Brackets.FindClosing(line, openParen);
        if (closeParen == -1)
        {
            return "";
        }
        int squareClose, squareOpen;
        string arrayName;
        // For an array of pointers, "void (*table[4])(int)", the ']' before ')' leads back to its
        // '[', and "table" is read just before that bracket. A ']' whose '[' cannot be found gives
        // "".
        if (StringSearch.PreviousNonSpaceChar(line, closeParen - 1) == ']')
        {
            squareClose = line.LastIndexOf(']', closeParen - 1);
            squareOpen = Brackets.FindOpeningSquareBracket(line, squareClose);
            if (squareOpen > -1)
            {
                arrayName = Identifiers.GetQualifiedIdentifierAtEnd(line.Substring(0, squareOpen), -1);
                // LastIndexOfOrdinal searches backward from the bracket, so nameEnd points just
                // past this occurrence even when the same name appears earlier in the line.
                nameEnd = TextUtils.LastIndexOfOrdinal(line, arrayName, squareOpen) + arrayName.Length;
                return arrayName;
            }
            return "";
        }
        string name = Identifiers.GetQualifiedIdentifierAtEnd(line.Substring(0, closeParen), -1);
        nameEnd = TextUtils.LastIndexOfOrdinal(line, name, closeParen) + name.Length;
        return name;
    }
    public static bool IsFunctionPointerDeclaration(string line)
    {
        string fixedLine;
        return IsFunctionPointerDeclaration(line, false, out fixedLine);
    }
    /// <summary>
    /// Recognizes "Type (*name)(params)". With addMissingParentheses, it also rewrites a form whose
    /// pointer parentheses are missing and returns the result in fixedLine. Before any parenthesis
    /// is examined, lines are rejected when they start with '(' or '*', end in ']', start with the
    /// return keyword, or have no leading name.
    /// </summary>
    public static bool IsFunctionPointerDeclaration(string line, bool addMissingParentheses, out string fixedLine)
    {
        fixedLine = "";
        if (StringSearch.StartsWithAt(line, 0, '(', true))
        {
            return false;
        }
        if (StringSearch.StartsWithAt(line, 0, '*', true))
        {
            return false;
        }
        if (StringSearch.EndsWithAt(line, line.Length - 1, ']', true))
        {
            return false;
        }
        string typeName = Identifiers.GetQualifiedIdentifierAtStart(line.TrimStart(), 0);
        if (typeName.Length == 0)
        {
            return false;
        }
        if (StringSearch.StartsWithAt(line, 0, TargetKeywords.Return, true, true))
        {
            return false;
        }
        int openParen = StringSearch.IndexOfOutsideQuotes(line, '(', 0);
        if (openParen > -1)
        {
            // Operator overloads and initialized variables both have a '(' that is not a pointer
            // group. So the operator keyword before the first '(', or an '=' ahead of it, rules
            // the line out.
            if (StringSearch.IndexOfOutsideQuotes(line.Substring(0, openParen), Keywords.Operator, 0, true) > -1)
            {
                return false;
            }
            int equalsIndex = line.IndexOf('=');
            if (equalsIndex > -1 && equalsIndex < openParen)
            {
                return false;
            }
            int closeParen = Brackets.FindClosing(line, openParen);
            // The '*' must lie between the first '(' and its matching ')'. "int (*fp)(int)"
            // passes. "int *make(int)" fails because its only '*' comes before the parenthesis.
            int starIndex = StringSearch.IndexOfOutsideQuotes(line, '*', openParen);
            if (starIndex == -1 || starIndex > closeParen)
            {
                return false;
            }
            int parameterOpen;
            // A second parenthesized group after the first marks a complete pointer declaration.
            // It counts only when that group is closed, so a declaration whose parameter list is
            // cut off is rejected.
            if (line.Length > closeParen + 1 && StringSearch.NextNonSpaceChar(line, closeParen + 1) == '(')
            {
                parameterOpen = line.IndexOf('(', closeParen);
                if (Brackets.FindClosing(line, parameterOpen) == -1)
                {
                    return false;
                }
                return true;
            }
            // Repair case, used when the type is not followed by '(' or '['. Trace for "void
            // fn(char*)": typeEnd is 4. ")" is inserted at the '(' (index 7) first, then "(*" at
            // index 4, giving "void(* fn)(char*)". Inserting at the higher index first keeps the
            // lower index valid.
            int typeEnd = TextUtils.IndexOfOrdinal(line, typeName) + typeName.Length;
            char following = StringSearch.NextNonSpaceChar(line, typeEnd);
            if (addMissingParentheses && following != '(' && following != '[')
            {
                string corrected = line;
                corrected = corrected.Insert(openParen, ")");
                corrected = corrected.Insert(typeEnd, "(*");
                fixedLine = corrected;
                return true;
            }
            return false;
        }
        return false;
    }
    /// <summary>
    /// Picks a method name that does not clash with an existing member of className. The name is
    /// kept when HasMethod finds no match, becomes "op_" + name when it does, and becomes
    /// "operator_" + name when "op_" + name is taken as well. Example: with "add" and "op_add" both
    /// present, "add" becomes "operator_add".
    /// </summary>
    public static string GetUniqueOperatorMethodName(string methodName, string className)
    {
        if (SymbolTable.Instance.HasMethod(methodName, 1, className))
        {
            if (SymbolTable.Instance.HasMethod("op_" + methodName, 1, className))
            {
                methodName = "operator_" + methodName;
            }
            else
            {
                methodName = "op_" + methodName;
            }
        }
        return methodName;
    }
    /// <summary>
    /// Whitespace is removed first, so "template &lt;typename T&gt;" and "template&lt;class T&gt;"
    /// both start with "template&lt;".
    /// </summary>
    public static bool IsTemplateHeader(string line)
    {
        if (TextUtils.StartsWithOrdinal(TextUtils.RemoveWhitespace(line), "template<"))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Drops trailing spaces, '*' and '&amp;' from the text before index, then asks CodeParsing for
    /// the expression that ends there. For "const Widget&amp; w", with index at "w", the search
    /// starts from the end of "const Widget".
    /// </summary>
    public static string GetTypeBefore(string line, int index)
    {
        string text = line.Substring(0, index).TrimEnd(new char[] { ' ', '*', '&' });
        return CodeParsing.GetExpressionBefore(text, text.Length, ExpressionOptions.None).Trim();
    }
    /// <summary>
    /// Detects a member defined outside its class, which is possible only at nesting depth 0. A
    /// "::~" destructor, or a line starting "Name::Name" as a constructor does, is accepted at
    /// once. Otherwise the name before the last parenthesized group must be preceded by "::" or by
    /// "::operator".
    /// </summary>
    public static bool IsOutOfClassMemberDefinition(string line, int nestingDepth)
    {
        if (nestingDepth > 0)
        {
            return false;
        }
        if (line.Contains("::~"))
        {
            return true;
        }
        if (line.Contains("::"))
        {
            string firstName = Identifiers.GetIdentifierAtStart(line, 0);
            if (StringSearch.StartsWithAt(line, 0, firstName + "::" + firstName, true, true))
            {
                return true;
            }
            // Trace for "int Widget::size() const": the last ')' pairs with the '(' after "size",
            // and the prefix before "size" is "int Widget::", which ends in "::". A conversion
            // operator such as "Widget::operator bool()" reads the name "bool" with a prefix
            // ending in "::operator ", and the second test accepts it.
            int closeParen = line.LastIndexOf(')');
            if (closeParen > -1)
            {
                int openParen = Brackets.FindOpening(line, closeParen);
                if (openParen > -1)
                {
                    string methodName = Identifiers.GetIdentifierAtEnd(line.Substring(0, openParen), -1);
                    if (methodName.Length > 0)
                    {
                        int nameIndex = TextUtils.LastIndexOfOrdinal(line, methodName, openParen);
                        string prefix = line.Substring(0, nameIndex);
                        if (TextUtils.EndsWithOrdinal(prefix, "::"))
                        {
                            return true;
                        }
                        if (TextUtils.EndsWithOrdinal(prefix.TrimEnd(), "::operator"))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Only the exact text before the first '(' is compared, so "if(" and "if (" both match while a
    /// call such as "print(x)" does not. Lines that fail this test are then checked for do, else or
    /// try at the start. Anything shorter than two characters after trimming is never a control
    /// statement.
    /// </summary>
    public static bool IsControlStatement(string line)
    {
        int openParen = line.IndexOf('(');
        string trimmed;
        if (openParen > -1)
        {
            string keyword = line.Substring(0, openParen).Trim();
            if (keyword == "if" || keyword == "else if" || keyword == "for" || keyword == "while" || keyword == "switch" || keyword == "catch")
            {
                return true;
            }
        }
        trimmed = line.Trim();
        if (trimmed.Length < 2)
        {
            return false;
        }
        if (StringHelper.StartsWithToken(trimmed, 0, Keywords.Do) || StringHelper.StartsWithToken(trimmed, 0, Keywords.Else) || StringHelper.StartsWithToken(trimmed, 0, Keywords.Try))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// A line that starts with one of five keywords, break, throw, continue, return or goto, as a
    /// token counts as a jump statement.
    /// </summary>
    public static bool IsJumpStatement(string line)
    {
        if (StringHelper.StartsWithToken(line, 0, Keywords.Break) || StringHelper.StartsWithToken(line, 0, Keywords.Throw) || StringHelper.StartsWithToken(line, 0, Keywords.Continue) || StringHelper.StartsWithToken(line, 0, Keywords.Return) || StringHelper.StartsWithToken(line, 0, Keywords.Goto))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Whitespace is removed, so "T&amp; operator [] (size_t i)" becomes text containing
    /// "operator[](" and matches.
    /// </summary>
    public static bool IsIndexerOperator(string line)
    {
        return TextUtils.IndexOfOrdinal(TextUtils.RemoveWhitespace(line), Keywords.Operator + "[](") > -1;
    }
    /// <summary>
    /// The field name is the identifier ending just before the first '=' outside quotes. With no
    /// '=', it is the last identifier once trailing ';' are dropped. "int count = 0;" and "int
    /// count;" both give "count".
    /// </summary>
    public static string GetFieldName(string line)
    {
        int equalsIndex = StringSearch.IndexOfOutsideQuotes(line, '=', 0);
        if (equalsIndex > -1)
        {
            return Identifiers.GetIdentifierAtEnd(line, equalsIndex - 1);
        }
        return Identifiers.GetIdentifierAtEnd(line.TrimEnd(';'), -1);
    }
    /// <summary>
    /// A bare "namespace" opens an anonymous namespace and yields "". Otherwise the last qualified
    /// name is returned, so "namespace app::core" gives "app::core".
    /// </summary>
    public static string GetNamespaceName(string line)
    {
        if (line.Trim() == "namespace")
        {
            return "";
        }
        return Identifiers.GetQualifiedIdentifierAtEnd(line, -1);
    }
    /// <summary>
    /// The name is the identifier just before the first ':' outside quotes, the colon that
    /// introduces the underlying type: "enum class Color : int" gives "Color". The enum is unnamed,
    /// and "" is returned, when that identifier is the enum keyword itself, as in "enum : int", or
    /// when a colon-free line ends with the keyword.
    /// </summary>
    public static string GetEnumName(string line)
    {
        int colonIndex = StringSearch.IndexOfOutsideQuotes(line, ':', 0);
        if (colonIndex > -1)
        {
            if (Identifiers.GetIdentifierAtEnd(line, colonIndex - 1) == Keywords.Enum)
            {
                return "";
            }
            return Identifiers.GetIdentifierAtEnd(line, colonIndex - 1);
        }
        if (StringSearch.EndsWithAt(line, line.Length - 1, Keywords.Enum, false, true))
        {
            return "";
        }
        return Identifiers.GetIdentifierAtEnd(line, -1);
    }
    /// <summary>
    /// A line counts as a declspec property when "__property " occurs as a keyword anywhere in it.
    /// IsMethodHeader falls back to this test for lines that have no '(' outside quotes.
    /// </summary>
    public static bool IsDeclspecProperty(string line)
    {
        if (StringSearch.IndexOfKeyword(line, "__property ", 0, true) > -1)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Python accessors take an underscore, as in "get_width"; the other targets use the bare
    /// prefix, as in "getwidth".
    /// </summary>
    public static string GetterPrefix
    {
        get
        {
            if (TargetLanguage.IsPython)
            {
                return "get_";
            }
            return "get";
        }
    }
    public static string SetterPrefix
    {
        get
        {
            if (TargetLanguage.IsPython)
            {
                return "set_";
            }
            return "set";
        }
    }
    public static string GetGetterName(string propertyName)
    {
        return GetterPrefix + propertyName.TrimStart('@');
    }
    public static string GetSetterName(string propertyName)
    {
        return SetterPrefix + propertyName.TrimStart('@');
    }
    /// <summary>
    /// Enum, class, struct and union headers are type headers; namespace and method headers are
    /// not.
    /// </summary>
    public static bool IsTypeHeader(LineType lineType)
    {
        if (lineType == LineType.EnumHeader || lineType == LineType.ClassHeader || lineType == LineType.StructureHeader || lineType == LineType.UnionHeader)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the index of a dynamic exception specification: the first throw outside quotes, but
    /// only when '(' follows it. For "void f() throw(int)" that is the index of "throw"; a throw
    /// statement such as "throw err;" gives -1. Only the first throw in the line is examined.
    /// </summary>
    public static int IndexOfThrowSpecification(string line)
    {
        int throwIndex = StringSearch.IndexOfOutsideQuotes(line, Keywords.Throw, 0, true);
        if (throwIndex > -1)
        {
            if (StringSearch.NextNonSpaceChar(line, throwIndex + Keywords.Throw.Length) == '(')
            {
                return throwIndex;
            }
            return -1;
        }
        return -1;
    }
    /// <summary>
    /// A leading decltype(...) is returned whole, parentheses included; this sets isDecltype and
    /// records a conversion note. An unclosed decltype gives "". Any other line goes to
    /// CodeParsing.GetTypeBefore with trailing '*' and spaces removed, so pointer levels are not
    /// part of the result.
    /// </summary>
    public static string GetReturnType(string line, out bool isDecltype)
    {
        isDecltype = false;
        if (StringSearch.StartsWithAt(line, 0, "decltype(", true, true))
        {
            int openParen = line.IndexOf('(');
            int closeParen = Brackets.FindClosing(line, openParen);
            if (closeParen > -1)
            {
                isDecltype = true;
                ConversionNotes.Add(ConversionIssue.NoEquivalentToDecltype);
                return line.Substring(0, closeParen + 1).TrimStart();
            }
            return "";
        }
        return CodeParsing.GetTypeBefore(line, -1, ExpressionOptions.None).TrimEnd(new char[] { '*', ' ' }).TrimStart();
    }
    /// <summary>
    /// Strips an array suffix and then the type arguments. "Pair&lt;int, int&gt;[10]" loses "[10]"
    /// and then everything from the first '&lt;', giving "Pair". The array step runs only when the
    /// name ends in ']' and its '[' is found.
    /// </summary>
    public static string GetBaseTypeName(string typeName)
    {
        string result = typeName;
        int angleIndex;
        if (result.EndsWith(']'))
        {
            int squareOpen = Brackets.FindOpeningSquareBracket(result, result.Length - 1);
            if (squareOpen > -1)
            {
                result = result.Substring(0, squareOpen).TrimEnd();
            }
        }
        angleIndex = result.IndexOf('<');
        if (angleIndex > -1)
        {
            result = result.Substring(0, angleIndex).TrimEnd();
        }
        return result;
    }
    /// <summary>
    /// The class keyword counts only outside round and angle brackets, so the "class T" in
    /// "template&lt;class T&gt;" is ignored. A '(' anywhere in the line rules it out.
    /// </summary>
    public static bool IsClassHeader(string line)
    {
        int classIndex = StringSearch.IndexOfKeyword(line, Keywords.Class, 0, true);
        if (classIndex > -1 && !Brackets.IsWithin(line, classIndex, BracketType.Round) && !Brackets.IsWithin(line, classIndex, BracketType.Angle) && line.IndexOf('(') == -1)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// On top of the class-style tests, a struct header has no '}'. The text after struct, up to
    /// the first '&lt;' or ':', must be exactly one word, or a word followed by final or sealed.
    /// "struct Point : Base" gives "Point" and passes. "struct Point origin" has two words and is a
    /// variable declaration.
    /// </summary>
    public static bool IsStructHeader(string line)
    {
        int structIndex = StringSearch.IndexOfKeyword(line, Keywords.Struct, 0, true);
        if (structIndex > -1 && !Brackets.IsWithin(line, structIndex, BracketType.Round) && !Brackets.IsWithin(line, structIndex, BracketType.Angle) && line.IndexOf('(') == -1 && line.IndexOf('}') == -1)
        {
            string remainder = line.Substring(structIndex + Keywords.Struct.Length).Trim();
            int endIndex = remainder.IndexOfAny(new char[] { '<', ':' });
            if (endIndex > -1)
            {
                remainder = remainder.Substring(0, endIndex).TrimEnd();
            }
            string[] words = remainder.Split(' ');
            if (words.Length == 1)
            {
                return true;
            }
            if (words.Length == 2)
            {
                if (words[1] == Keywords.Final || words[1] == Keywords.Sealed)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the declared name in a class, struct or similar header, or "" when the header is
    /// unnamed. Every "::" is replaced by the same-length "xx", so that only a single ':'
    /// introducing base types is found while indices still line up with the original line.
    /// </summary>
    public static string GetTypeName(string line, string keyword)
    {
        string replaced = line.Replace("::", "xx");
        int colonIndex = StringSearch.IndexOfOutsideQuotes(replaced, ':', 0);
        int angleIndex = StringSearch.IndexOfOutsideQuotes(replaced, '<', 0);
        int endIndex;
        // The name ends at whichever comes first, the base ':' or the first '<'. Trace for "class
        // Derived final : public ns::Base": the colon wins and the word before it is "final", so
        // the identifier before "final" gives "Derived". For "class : Base" the word before the
        // colon is the keyword itself, so "" is returned.
        if (colonIndex > -1 && (angleIndex == -1 || colonIndex < angleIndex))
        {
            endIndex = colonIndex;
        }
        else if (angleIndex > -1 && (colonIndex == -1 || angleIndex < colonIndex))
        {
            endIndex = angleIndex;
        }
        else
        {
            endIndex = -1;
        }
        string lastWord, name;
        if (endIndex > -1)
        {
            if (Identifiers.GetIdentifierAtEnd(line, endIndex - 1) == keyword)
            {
                return "";
            }
            lastWord = Identifiers.GetIdentifierAtEnd(line, endIndex - 1);
            if (lastWord == Keywords.Final)
            {
                int finalIndex = TextUtils.LastIndexOfOrdinal(line, Keywords.Final, endIndex);
                name = Identifiers.GetIdentifierAtEnd(line, finalIndex - 1);
            }
            else
            {
                name = lastWord;
            }
        }
        else
        {
            // Without ':' or '<', the last word is used, stepping over a trailing final or sealed:
            // "class Widget sealed" gives "Widget". A line ending in the keyword, such as an
            // unnamed "struct", gives "".
            if (StringSearch.EndsWithAt(line, line.Length - 1, keyword, true, true))
            {
                return "";
            }
            lastWord = Identifiers.GetIdentifierAtEnd(line, -1);
            if (lastWord == Keywords.Final)
            {
                int finalIndex = TextUtils.LastIndexOfOrdinal(line, Keywords.Final);
                name = Identifiers.GetIdentifierAtEnd(line, finalIndex - 1);
            }
            else if (lastWord == Keywords.Sealed)
            {
                int sealedIndex = TextUtils.LastIndexOfOrdinal(line, Keywords.Sealed);
                name = Identifiers.GetIdentifierAtEnd(line, sealedIndex - 1);
            }
            else
            {
                name = lastWord;
            }
        }
        return name;
    }
    /// <summary>
    /// A forward declaration ends in ';' and starts with class, struct or enum. "class Widget;" has
    /// no second space and is accepted. A line with a second space is rejected when an identifier,
    /// '*' or '&amp;' follows that space, as in "struct Point origin;" or "struct Node *next;". A
    /// base colon before the second space skips this check.
    /// </summary>
    public static bool IsForwardDeclaration(string line)
    {
        if (line.EndsWith(';'))
        {
            if (TextUtils.IndexOfOrdinal(line, "class ") > -1 || TextUtils.IndexOfOrdinal(line, "struct ") > -1 || TextUtils.IndexOfOrdinal(line, "enum ") > -1)
            {
                if (StringSearch.StartsWithAt(line, 0, "class ", true, true) || StringSearch.StartsWithAt(line, 0, "struct ", true, true) || StringSearch.StartsWithAt(line, 0, "enum ", true, true))
                {
                    // A line starting with "enum class " does not enter the variable check below;
                    // it is accepted because it starts with enum, so "enum class Color;" is a
                    // forward declaration.
                    if (StringSearch.StartsWithAt(line, 0, "class ", true, true) || StringSearch.StartsWithAt(line, 0, "struct ", true, true) || StringSearch.StartsWithAt(line, 0, "enum ", true, true) && !StringSearch.StartsWithAt(line, 0, "enum class ", true, true))
                    {
                        string trimmed = line.Trim();
                        int firstSpace = trimmed.IndexOf(' ');
                        int secondSpace = StringSearch.IndexOfOutsideQuotes(trimmed, ' ', firstSpace + 1);
                        if (secondSpace > 0)
                        {
                            int colonIndex = trimmed.IndexOf(':');
                            if (colonIndex == -1 || colonIndex > secondSpace)
                            {
                                char following = StringSearch.NextNonSpaceChar(trimmed, secondSpace + 1);
                                if (Identifiers.IsIdentifierChar(following) || following == '*' || following == '&')
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// A union keyword outside quotes with no '(' makes a union header. This is the same
    /// parenthesis rule that keeps functions and calls out of the enum and class tests.
    /// </summary>
    public static bool IsUnionHeader(string line)
    {
        if (StringSearch.IndexOfOutsideQuotes(line, "union", 0, true) > -1 && line.IndexOf('(') == -1)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Decides whether a line with a '(' is a method or constructor header, rejecting calls,
    /// expressions and control statements step by step. isConstructor is set for constructors;
    /// destructors are accepted without it. A line with no '(' outside quotes, or only blank text
    /// before its '(', falls back to the __property test.
    /// </summary>
    public static bool IsMethodHeader(string line, string className, bool isDefinition, out bool isConstructor)
    {
        isConstructor = false;
        int openParen = StringSearch.IndexOfOutsideQuotes(line, '(', 0);
        if (openParen > -1 && !string.IsNullOrWhiteSpace(line.Substring(0, openParen)))
        {
            // A '{' right after '(' is brace initialization, "typedef" introduces a type alias,
            // and "decltype(" is a type expression, so none of them is a method header.
            if (StringSearch.NextNonSpaceChar(line, openParen + 1) == '{')
            {
                return false;
            }
            if (TextUtils.StartsWithOrdinal(line, "typedef "))
            {
                return false;
            }
            if (StringSearch.EndsWithAt(line, openParen - 1, "decltype", true, true))
            {
                return false;
            }
            int closeParen = Brackets.FindClosing(line, openParen);
            if (closeParen == -1)
            {
                return false;
            }
            string parameters;
            int equalsIndex;
            string beforeParen;
            // An operator character after the closing ')' shows that the parentheses belong to an
            // expression, as in "area(w, h) * 2" or "get().value".
            if (closeParen < line.Length - 1)
            {
                char following = StringSearch.NextNonSpaceChar(line, closeParen + 1);
                if (following == '.' || following == '+' || following == '*' || following == '/' || following == '<' || following == '>')
                {
                    return false;
                }
            }
            // A parameter that CodeParsing.IsExpression accepts marks the line as a call rather
            // than a header. "..." is exempt, so variadic headers survive.
            parameters = Brackets.GetContents(line, openParen, closeParen);
            if (parameters.Length > 0)
            {
                System.Collections.Generic.List<string> parameterList = StringSearch.SplitOutsideBrackets(parameters, ',', false);
                for (int parameterIndex = 0; parameterIndex < parameterList.Count; parameterIndex++)
                {
                    if (CodeParsing.IsExpression(parameterList[parameterIndex].Trim()) && parameterList[parameterIndex].Trim() != "...")
                    {
                        return false;
                    }
                }
            }
            // An '=' ahead of the '(' means an initialized variable unless the operator keyword
            // appears there, so "Widget& operator=(const Widget& o)" is still a header.
            equalsIndex = line.IndexOf('=');
            if (equalsIndex > -1 && equalsIndex < openParen && StringSearch.IndexOfOutsideQuotes(line.Substring(0, openParen), Keywords.Operator, 0, true) == -1)
            {
                return false;
            }
            if (StringSearch.StartsWithAt(line, 0, "case ", true, true))
            {
                return false;
            }
            beforeParen = line.Substring(0, openParen).Trim();
            if (beforeParen == Keywords.If || beforeParen == Keywords.Switch || beforeParen == Keywords.Catch || beforeParen == Keywords.While || beforeParen == Keywords.For)
            {
                return false;
            }
            // Destructor: with a known class name, the text must be "~Name" or "~ Name" (or
            // contain "::~"). With no class name, any leading '~' is accepted. isConstructor stays
            // false in both cases.
            if (beforeParen.StartsWith('~'))
            {
                if (className.Length > 0)
                {
                    if (beforeParen == "~" + className || beforeParen == "~ " + className || TextUtils.IndexOfOrdinal(beforeParen, "::~") > -1)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
            // No space before '(' means there is no return type, so the name alone decides. For a
            // scoped name, the qualifier is compared with the member name. "Box<T>::Box" takes its
            // qualifier from before the '<', giving "Box", so it is a constructor.
            if (beforeParen.IndexOf(' ') == -1)
            {
                int scopeIndex = StringSearch.LastIndexOfOutsideQuotes(beforeParen, "::", -1, true);
                if (scopeIndex > -1)
                {
                    string qualifierName = "";
                    string memberName;
                    if (StringSearch.PreviousNonSpaceChar(beforeParen, scopeIndex - 1) == '>')
                    {
                        int angleClose = beforeParen.LastIndexOf('>', scopeIndex - 1);
                        int angleOpen = Brackets.FindOpening(beforeParen, angleClose);
                        if (angleOpen > -1)
                        {
                            qualifierName = Identifiers.GetIdentifierAtEnd(beforeParen.Substring(0, angleOpen), -1);
                        }
                    }
                    if (qualifierName.Length == 0)
                    {
                        qualifierName = Identifiers.GetIdentifierAtEnd(beforeParen.Substring(0, scopeIndex), -1);
                    }
                    memberName = beforeParen.Substring(scopeIndex + 2).Trim();
                    if (qualifierName == memberName || qualifierName == memberName)
                    {
                        isConstructor = true;
                        return true;
                    }
                }
                // Inside a class, the bare class name is a constructor. With an empty className, a
                // bare name is marked as a constructor unless another '(' follows its list, but
                // the method then goes on to the control-statement and definition tests instead of
                // returning.
                if (className.Length > 0)
                {
                    if (beforeParen == className)
                    {
                        isConstructor = true;
                        return true;
                    }
                }
                else if (closeParen == line.Length - 1 || StringSearch.NextNonSpaceChar(line, closeParen + 1) != '(')
                {
                    isConstructor = true;
                }
                if (IsControlStatement(line))
                {
                    return false;
                }
                // Only definitions return true here. A declaration with no return type that is not
                // a constructor reaches the final false.
                if (isDefinition)
                {
                    return true;
                }
            }
            else
            {
                if (beforeParen == "constexpr " + className || beforeParen == "explicit " + className)
                {
                    isConstructor = true;
                    return true;
                }
                if (beforeParen == Keywords.ElseIf)
                {
                    return false;
                }
                return true;
            }
        }
        else
        {
            return IsDeclspecProperty(line);
        }
        return false;
    }
    /// <summary>
    /// Counts the pieces of the parameter list split at commas outside brackets. "()" counts 0,
    /// while "(void)" counts 1 because void is not treated specially.
    /// </summary>
    public static int GetParameterCount(string line)
    {
        int openParen = IndexOfParameterList(line);
        if (openParen > -1)
        {
            string parameters = Brackets.GetContents(line, openParen);
            if (parameters.Length > 0)
            {
                return StringSearch.SplitOutsideBrackets(parameters, ',', false).Count;
            }
        }
        return 0;
    }
    /// <summary>
    /// requiredCount is the index of the first parameter with an '=', since C++ defaults must
    /// trail. Trace for "f(int a, int b = 1, int c = 2)": totalCount is 3 and the first '=' is in
    /// parameter 1, so requiredCount is 1. With no defaults the two counts are equal; both stay 0
    /// for an empty list.
    /// </summary>
    public static void GetParameterCounts(string line, out int totalCount, out int requiredCount)
    {
        totalCount = 0;
        requiredCount = 0;
        int openParen = IndexOfParameterList(line);
        if (openParen > -1)
        {
            string parameters = Brackets.GetContents(line, openParen);
            if (parameters.Length > 0)
            {
                System.Collections.Generic.List<string> parameterList = StringSearch.SplitOutsideBrackets(parameters, ',', false);
                totalCount = parameterList.Count;
                requiredCount = totalCount;
                for (int parameterIndex = 0; parameterIndex < totalCount; parameterIndex++)
                {
                    if (parameterList[parameterIndex].IndexOf('=') > -1)
                    {
                        requiredCount = parameterIndex;
                        return;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Keeps only the type list; names and defaults are computed and dropped.
    /// </summary>
    public static void GetParameterTypes(string line, out System.Collections.Generic.List<string> types)
    {
        System.Collections.Generic.List<string> names, defaults;
        GetParameterTypes(line, out types, out names, out defaults);
    }
    /// <summary>
    /// Keeps the type and default lists and drops the names.
    /// </summary>
    public static void GetParameterTypes(string line, out System.Collections.Generic.List<string> types, out System.Collections.Generic.List<string> defaults)
    {
        System.Collections.Generic.List<string> names;
        GetParameterTypes(line, out types, out names, out defaults);
    }
    /// <summary>
    /// Fills three parallel lists with one entry per parameter: type, name and default. Each pass
    /// of the loop adds exactly one entry to each list, which lets types[parameterIndex] refer to
    /// the current parameter. All three lists are empty when the line has no parameter list or an
    /// empty one.
    /// </summary>
    public static void GetParameterTypes(string line, out System.Collections.Generic.List<string> types, out System.Collections.Generic.List<string> names, out System.Collections.Generic.List<string> defaults)
    {
        types = new System.Collections.Generic.List<string>();
        names = new System.Collections.Generic.List<string>();
        defaults = new System.Collections.Generic.List<string>();
        int openParen = IndexOfParameterList(line);
        if (openParen > -1)
        {
            string parameters = Brackets.GetContents(line, openParen);
            if (parameters.Length > 0)
            {
                System.Collections.Generic.List<string> parameterList = StringSearch.SplitOutsideBrackets(parameters, ',', false);
                for (int parameterIndex = 0; parameterIndex < parameterList.Count; parameterIndex++)
                {
                    string parameter = parameterList[parameterIndex].Trim();
                    // Source-annotation prefixes are removed so that they are not read as the type
                    // name. Only one prefix is removed per parameter; each _opt_ form is tested
                    // before the shorter prefix it starts with.
                    if (TextUtils.StartsWithOrdinal(parameter, "_In_opt_"))
                    {
                        parameter = parameter.Substring("_In_opt_".Length).TrimStart();
                    }
                    else if (TextUtils.StartsWithOrdinal(parameter, "_In_"))
                    {
                        parameter = parameter.Substring("_In_".Length).TrimStart();
                    }
                    else if (TextUtils.StartsWithOrdinal(parameter, "_Inout_opt_"))
                    {
                        parameter = parameter.Substring("_Inout_opt_".Length).TrimStart();
                    }
                    else if (TextUtils.StartsWithOrdinal(parameter, "_Inout_"))
                    {
                        parameter = parameter.Substring("_Inout_".Length).TrimStart();
                    }
                    else if (TextUtils.StartsWithOrdinal(parameter, "_Out_opt_"))
                    {
                        parameter = parameter.Substring("_Out_opt_".Length).TrimStart();
                    }
                    else if (TextUtils.StartsWithOrdinal(parameter, "_Out_"))
                    {
                        parameter = parameter.Substring("_Out_".Length).TrimStart();
                    }
                    else if (TextUtils.StartsWithOrdinal(parameter, "_Outptr_opt_"))
                    {
                        parameter = parameter.Substring("_Outptr_opt_".Length).TrimStart();
                    }
                    else if (TextUtils.StartsWithOrdinal(parameter, "_Outptr_"))
                    {
                        parameter = parameter.Substring("_Outptr_".Length).TrimStart();
                    }
                    int equalsIndex;
                    // A leading const is kept as part of the type: "const Widget& w" gives "const
                    // Widget". Other parameters take the qualified name at their start, such as
                    // "std::string" from "std::string name".
                    if (StringSearch.StartsWithAt(parameter, 0, Keywords.Const, false, true))
                    {
                        string afterConst = parameter.Substring(Keywords.Const.Length).TrimStart();
                        types.Add(Keywords.Const + " " + Identifiers.GetQualifiedIdentifierAtStart(afterConst, 0));
                    }
                    else
                    {
                        types.Add(Identifiers.GetQualifiedIdentifierAtStart(parameter, 0));
                    }
                    // A default is stored with its '=' and a leading space: "int n = 5" gives " =
                    // 5". Parameters without a default store "", so defaults stays aligned with
                    // types.
                    equalsIndex = parameter.IndexOf('=');
                    if (equalsIndex > -1)
                    {
                        defaults.Add(" " + parameter.Substring(equalsIndex));
                        // The unnamed test is applied to the text before '=': "int = 0" compacts
                        // to "int", equals its type and gets name "", while "int n = 0" gets "n".
                        if (TextUtils.RemoveWhitespace(parameter.Substring(0, equalsIndex).Trim().Replace("*", "").Replace("&", "")) == TextUtils.RemoveWhitespace(types[parameterIndex]))
                        {
                            names.Add("");
                        }
                        else
                        {
                            names.Add(Identifiers.GetIdentifierAtEnd(parameter.Substring(0, equalsIndex), -1));
                        }
                    }
                    else
                    {
                        defaults.Add("");
                        // A parameter is unnamed when, with '*', '&' and whitespace removed, it
                        // equals its compacted type. "const char*" becomes "constchar", which
                        // matches the type "const char" once compacted, so its name is "".
                        if (TextUtils.RemoveWhitespace(parameter.Trim().Replace("*", "").Replace("&", "")) == TextUtils.RemoveWhitespace(types[parameterIndex]))
                        {
                            names.Add("");
                        }
                        else
                        {
                            names.Add(Identifiers.GetIdentifierAtEnd(parameter, -1));
                        }
                    }
                }
                return;
            }
        }
    }
    /// <summary>
    /// Returns only the parameter names, reading each one as the last identifier before any
    /// default. An array suffix is cut first, so "int values[10]" gives "values", and "int n = 5"
    /// gives "n". An absent or empty list returns the shared empty array.
    /// </summary>
    public static System.Collections.Generic.IReadOnlyList<string> GetParameterNames(string line)
    {
        int openParen = IndexOfParameterList(line);
        if (openParen > -1)
        {
            string parameters = Brackets.GetContents(line, openParen);
            if (parameters.Length > 0)
            {
                System.Collections.Generic.List<string> parameterList = StringSearch.SplitOutsideBrackets(parameters, ',', false);
                System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
                for (int parameterIndex = 0; parameterIndex < parameterList.Count; parameterIndex++)
                {
                    string parameter = parameterList[parameterIndex].Trim();
                    int equalsIndex;
                    if (parameter.EndsWith(']'))
                    {
                        int squareOpen = parameter.IndexOf('[');
                        if (squareOpen > -1)
                        {
                            parameter = parameter.Substring(0, squareOpen);
                        }
                    }
                    equalsIndex = parameter.IndexOf('=');
                    if (equalsIndex > -1)
                    {
                        names.Add(Identifiers.GetIdentifierAtEnd(parameter.Substring(0, equalsIndex), -1));
                    }
                    else
                    {
                        names.Add(Identifiers.GetIdentifierAtEnd(parameter, -1));
                    }
                }
                return names;
            }
        }
        return System.Array.Empty<string>();
    }
    /// <summary>
    /// Turns a declarator with two or more leading '*' into bracket notation. One "[]" per star is
    /// used when the star count equals dimensions; otherwise ArrayNotation.JaggedBrackets supplies
    /// the form. A char type treated as a string gets a leading "*" on the result.
    /// </summary>
    public static string ConvertMultiplePointers(string declaration, string typeName, int dimensions)
    {
        declaration = declaration.TrimStart();
        if (TextUtils.StartsWithOrdinal(declaration, "**"))
        {
            int nameEnd = 0;
            // The scan stops at the first character that is neither '*' nor a space. If no name
            // starts there, nameEnd is set to that position.
            for (int position = 0; position < declaration.Length; position++)
            {
                if (declaration[position] != '*' && declaration[position] != ' ')
                {
                    string name = Identifiers.GetQualifiedIdentifierAtStart(declaration.Substring(position), 0);
                    if (name.Length > 0)
                    {
                        nameEnd = TextUtils.IndexOfOrdinal(declaration, name, position) + name.Length;
                        break;
                    }
                    nameEnd = position;
                    break;
                }
            }
            // nameEnd stays 0 only when nothing but stars and spaces was found, as for an abstract
            // declarator "**". Then pointerCount is 2 and, with dimensions 2, the result is
            // "[][]".
            if (nameEnd == 0)
            {
                bool isString = IsCharPointerString(typeName);
                int pointerCount = StringSearch.CountRun(declaration, '*', 0);
                string brackets;
                if (pointerCount == dimensions)
                {
                    brackets = StringSearch.Repeat(pointerCount, "[]");
                }
                else
                {
                    brackets = ArrayNotation.JaggedBrackets(pointerCount);
                }
                if (isString)
                {
                    return "*" + brackets;
                }
                return brackets;
            }
            // With a name and no '[' after it, the brackets go right after the name and the stars
            // are cut off. Trace for "**grid" with dimensions 2: nameEnd is 6, inserting "[][]"
            // gives "**grid[][]", and dropping the two stars returns "grid[][]". A declarator
            // already followed by '[', or with fewer than two leading stars, comes back trimmed
            // but otherwise unchanged.
            if (StringSearch.NextNonSpaceChar(declaration, nameEnd) != '[')
            {
                bool isStringDeclaration = IsCharPointerString(typeName);
                int starCount = StringSearch.CountRun(declaration, '*', 0);
                string arrayBrackets;
                if (starCount == dimensions)
                {
                    arrayBrackets = StringSearch.Repeat(starCount, "[]");
                }
                else
                {
                    arrayBrackets = ArrayNotation.JaggedBrackets(starCount);
                }
                declaration = declaration.Insert(nameEnd, arrayBrackets);
                if (isStringDeclaration)
                {
                    return "*" + declaration.Substring(starCount).TrimStart();
                }
                return declaration.Substring(starCount).TrimStart();
            }
        }
        return declaration;
    }
    /// <summary>
    /// The target language's char type name as TypeResolver gives it; the two string tests below
    /// compare type names against it.
    /// </summary>
    public static string CharTypeName
    {
        get
        {
            return TypeResolver.GetTypeName(TypeCategory.Char);
        }
    }
    /// <summary>
    /// A char pointer is treated as a string only when the CharPointersAsStrings option is on and
    /// the type is exactly CharTypeName. IsCharArrayString applies the same rule under its own
    /// option.
    /// </summary>
    public static bool IsCharPointerString(string typeName)
    {
        if (Options.Settings.CharPointersAsStrings && typeName == CharTypeName)
        {
            return true;
        }
        return false;
    }
    public static bool IsCharArrayString(string typeName)
    {
        if (Options.Settings.CharArraysAsStrings && typeName == CharTypeName)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Recognizes "= default" and "= delete" endings, with no space or one space after '=', once
    /// trailing ';' are removed, and records a note for the form found. Lines with no '=' are
    /// rejected at once.
    /// </summary>
    public static bool IsDefaultedOrDeleted(string line)
    {
        if (line.IndexOf('=') > -1)
        {
            if (TextUtils.EndsWithOrdinal(line.TrimEnd(';'), "=default") || TextUtils.EndsWithOrdinal(line.TrimEnd(';'), "= default"))
            {
                ConversionNotes.Add(ConversionIssue.NoEquivalentToEqualsDefault);
                return true;
            }
            if (TextUtils.EndsWithOrdinal(line.TrimEnd(';'), "=delete") || TextUtils.EndsWithOrdinal(line.TrimEnd(';'), "= delete"))
            {
                ConversionNotes.Add(ConversionIssue.NoEquivalentToEqualsDelete);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Only StructureHeader sets isStruct; every other line type, union included, sets isClass.
    /// keyword is the class keyword for class headers, "union" for unions and the struct keyword
    /// for everything else. Unions read their name with GetUnionName; all other headers go through
    /// GetTypeName with that keyword.
    /// </summary>
    public static void GetTypeHeaderInfo(string line, LineType lineType, out bool isClass, out bool isStruct, out string keyword, out string typeName)
    {
        isClass = false;
        isStruct = false;
        if (lineType == LineType.ClassHeader)
        {
            keyword = Keywords.Class;
        }
        else if (lineType == LineType.UnionHeader)
        {
            keyword = "union";
        }
        else
        {
            keyword = Keywords.Struct;
        }
        if (lineType == LineType.UnionHeader)
        {
            typeName = GetUnionName(line);
        }
        else
        {
            typeName = GetTypeName(line, keyword);
        }
        if (lineType == LineType.StructureHeader)
        {
            isStruct = true;
            return;
        }
        isClass = true;
    }
    /// <summary>
    /// Reports whether variableName changes through increments, decrements, or add or subtract
    /// assignments in lines from startIndex on, checked in three stages. The first stage covers
    /// postfix ++ and --, +=, -= and "x=x+" in a single search.
    /// </summary>
    public static bool IsVariableModified(string variableName, System.Collections.Generic.IReadOnlyList<string> lines, int startIndex, bool stopAtScopeEnd)
    {
        int foundIndex;
        System.Collections.Generic.List<string> patterns = new List<string>
            {
                variableName + "++",
                variableName + "+=",
                variableName + "=" + variableName + "+",
                variableName + "--",
                variableName + "-="
            };
        if (LineSearch.Find(lines, patterns, startIndex, false, false, out foundIndex, false))
        {
            return true;
        }
        string subtraction;
        string[] prefixPatterns = new string[]
            {
                "++" + variableName,
                "--" + variableName
            };
        // Prefix ++ and -- are checked at every occurrence in every matching line. An occurrence
        // counts when it ends the line or is followed by anything other than '.' or "->". So
        // "++count;" changes count, while "++it->hits" or "++obj.size" changes a member instead.
        for (int patternIndex = 0; patternIndex < prefixPatterns.Length; patternIndex++)
        {
            string pattern = prefixPatterns[patternIndex];
            System.Collections.Generic.List<string> matches = new System.Collections.Generic.List<string>();
            LineSearch.FindAll(lines, pattern, startIndex, false, false, matches);
            foreach (string match in matches)
            {
                int position = -1;
                while ((position = StringSearch
                    .IndexOfOutsideQuotes(
                        match,
                        pattern,
                        position + 1,
                        true)) > -1)
                {
                    int afterIndex = position + pattern.Length;
                    if (afterIndex == match.Length)
                    {
                        return true;
                    }
                    char following = StringSearch.NextNonSpaceChar(match, afterIndex);
                    if (following != '.')
                    {
                        if (following != '-'
                            || !StringSearch.StartsWithAt(
                                match,
                                afterIndex,
                                "->",
                                false,
                                true))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        // Subtraction written as "x=x-" counts only if the '-' does not start "->": the compact
        // form "p=p->next" walks a pointer rather than subtracting. stopAtScopeEnd is passed only
        // to this search.
        subtraction = variableName + "=" + variableName + "-";
        if (LineSearch.Find(lines, subtraction, startIndex, false, false, out foundIndex, "", stopAtScopeEnd))
        {
            string compact = TextUtils.RemoveWhitespace(lines[foundIndex]);
            int subtractionIndex = TextUtils.IndexOfOrdinal(compact, subtraction);
            if (compact[subtractionIndex + subtraction.Length] == '>')
            {
                return false;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// A friend declaration ends in ';' and either starts "friend class" or "friend struct", or has
    /// exactly one space in the trimmed line, as in "friend Helper;". "friend void log();" has two
    /// spaces and does not count.
    /// </summary>
    public static bool IsFriendDeclaration(string line)
    {
        if (line.EndsWith(';'))
        {
            if (StringSearch.StartsWithAt(line, 0, "friend class", true, true) || StringSearch.StartsWithAt(line, 0, "friend struct", true, true))
            {
                return true;
            }
            if (StringSearch.StartsWithAt(line, 0, "friend ", true, true) && StringSearch.CountOf(line.Trim(), ' ') == 1)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Each cast is checked separately, so a line that uses both records both notes.
    /// </summary>
    public static void WarnAboutUnsupportedCasts(string line)
    {
        if (StringSearch.IndexOfOutsideQuotes(line, "reinterpret_cast", 0, true) > -1)
        {
            ConversionNotes.Add(ConversionIssue.NoEquivalentToReinterpretCast);
        }
        if (StringSearch.IndexOfOutsideQuotes(line, "const_cast", 0, true) > -1)
        {
            ConversionNotes.Add(ConversionIssue.NoEquivalentToConstCast);
        }
    }
    /// <summary>
    /// An extern keyword outside quotes with no '(' marks an extern variable: "extern int count;"
    /// counts, "extern int total();" does not.
    /// </summary>
    public static bool IsExternDeclaration(string line)
    {
        if (StringSearch.IndexOfOutsideQuotes(line, Keywords.Extern, 0, true) > -1 && line.IndexOf('(') == -1)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Each parameter is reduced to the qualified name at its start, so "std::string name" gives
    /// "std::string". The list is copied before it is returned; an absent or empty list returns the
    /// shared empty array.
    /// </summary>
    public static System.Collections.Generic.IReadOnlyList<string> GetParameterTypeNames(string line)
    {
        int openParen = IndexOfParameterList(line);
        if (openParen > -1)
        {
            string parameters = Brackets.GetContents(line, openParen);
            if (parameters.Length > 0)
            {
                System.Collections.Generic.List<string> parameterList = StringSearch.SplitOutsideBrackets(parameters, ',', false);
                for (int parameterIndex = 0; parameterIndex < parameterList.Count; parameterIndex++)
                {
                    parameterList[parameterIndex] = Identifiers.GetQualifiedIdentifierAtStart(parameterList[parameterIndex], 0);
                }
                return System.Linq.Enumerable.ToList<string>(parameterList);
            }
        }
        return System.Array.Empty<string>();
    }
    /// <summary>
    /// Reads the identifier right after the first keyword match. GetUnionName below does the same
    /// for "union", so "union Value {" gives "Value".
    /// </summary>
    public static string GetNameAfter(string line, string keyword)
    {
        int keywordIndex = StringSearch.IndexOfKeyword(line, keyword, 0, true);
        return Identifiers.GetIdentifierAtStart(line, keywordIndex + keyword.Length);
    }
    public static string GetUnionName(string line)
    {
        int unionIndex = StringSearch.IndexOfKeyword(line, "union", 0, true);
        return Identifiers.GetIdentifierAtStart(line, unionIndex + "union".Length);
    }
    /// <summary>
    /// Finds the name of the method declared on a line that may also carry an initializer list, a
    /// throw specification or an operator. The backward colon scan skips each "::" pair and stops
    /// at the first single ':' outside round brackets. In "Widget::Widget(int v) : value(v)" that
    /// is the colon after ")", and the ')' before it closes the parameter list.
    /// </summary>
    public static string GetMethodName(string line)
    {
        int initializerColon = -1;
        int position = line.Length;
        while ((position = line.LastIndexOf(':', position - 1)) > -1)
        {
            if (position > 0 && line[position - 1] == ':')
            {
                position--;
            }
            else if (!Brackets.IsWithin(line, position, BracketType.Round))
            {
                initializerColon = position;
                break;
            }
        }
        int closeParen, openParen;
        if (initializerColon > -1)
        {
            closeParen = line.LastIndexOf(')', initializerColon);
        }
        else
        {
            int throwIndex = IndexOfThrowSpecification(line);
            if (throwIndex > -1)
            {
                closeParen = line.LastIndexOf(')', throwIndex);
            }
            else
            {
                closeParen = line.LastIndexOf(')');
            }
        }
        openParen = -1;
        if (closeParen > -1)
        {
            openParen = Brackets.FindOpening(line, closeParen);
        }
        // When the group found is a throw specification, the method steps back to the ')' before
        // throw. This happens with "Widget() throw() : value(0)", where the colon scan lands just
        // after "throw()".
        if (openParen > -1 && StringSearch.EndsWithAt(line, openParen - 1, Keywords.Throw, true, true))
        {
            int throwStart = TextUtils.LastIndexOfOrdinal(line, Keywords.Throw, openParen);
            if (throwStart > 0 && StringSearch.PreviousNonSpaceChar(line, throwStart - 1) == ')')
            {
                closeParen = line.LastIndexOf(')', throwStart);
                openParen = Brackets.FindOpening(line, closeParen);
            }
        }
        if (openParen > -1)
        {
            // ConvertOperatorName may rewrite the line, so '(' is located again in the new text.
            // An operator method returns the text from the operator keyword up to '('. A '~'
            // anywhere before '(' marks a destructor, named "~" plus the identifier.
            if (OperatorConversion.ConvertOperatorName(ref line, openParen))
            {
                openParen = line.IndexOf('(');
            }
            int operatorIndex = StringSearch.IndexOfOutsideQuotes(line, Keywords.Operator, 0, true);
            if (operatorIndex > -1)
            {
                return line.Substring(operatorIndex, openParen - operatorIndex).Trim();
            }
            if (line.LastIndexOf('~', openParen) > -1)
            {
                return "~" + Identifiers.GetIdentifierAtEnd(line, openParen - 1);
            }
            return Identifiers.GetIdentifierAtEnd(line, openParen - 1);
        }
        return "";
    }
    /// <summary>
    /// For Java the name is first checked against CollectionTypes. For every target, the
    /// symbol-table entry found for the name at lineIndex can also mark it as a collection.
    /// </summary>
    public static bool IsCollectionVariable(string variableName, int lineIndex)
    {
        if (TargetLanguage.IsJava && CollectionTypes.IsCollection(variableName))
        {
            return true;
        }
        TypeEntry entry = SymbolTable.Instance.FindType(variableName, lineIndex);
        if (entry != null && entry.IsCollection)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Removes an out-of-class destructor when its type is flagged OmitEmptyDestructor and its body
    /// is empty: the next code line must start with '{' and the one after that with '}'. At least
    /// two lines must follow index. true is returned after LineSearch.RemoveMethod is applied to
    /// the list at index.
    /// </summary>
    public static bool RemoveEmptyDestructor(string line, System.Collections.Generic.List<string> lines, int index)
    {
        int destructorIndex = TextUtils.IndexOfOrdinal(line, "::~");
        if (destructorIndex > -1 && index + 2 < lines.Count)
        {
            string typeName = Identifiers.GetQualifiedIdentifierAtEnd(line, destructorIndex - 1);
            TypeEntry entry = SymbolTable.Instance.FindType(typeName);
            if (entry != null && entry.OmitEmptyDestructor)
            {
                int openingIndex = CodeParsing.NextCodeLineIndex(lines, index + 1);
                if (openingIndex > -1 && StringSearch.StartsWithAt(lines[openingIndex], 0, '{', true))
                {
                    int closingIndex = CodeParsing.NextCodeLineIndex(lines, openingIndex + 1);
                    if (closingIndex > -1 && StringSearch.StartsWithAt(lines[closingIndex], 0, '}', true))
                    {
                        LineSearch.RemoveMethod(lines, index);
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Only a line that is exactly extern "C" or extern "C++", with either case of the letter C,
    /// counts; a line that also holds the opening brace does not match.
    /// </summary>
    public static bool IsExternCBlock(string line)
    {
        return StringSearch.StartsWithAt(line, 0, Keywords.Extern + " \"", true, true) && (line.Trim() == Keywords.Extern + " \"C\"" || line.Trim() == Keywords.Extern + " \"c\"" || line.Trim() == Keywords.Extern + " \"C++\"" || line.Trim() == Keywords.Extern + " \"c++\"");
    }
    /// <summary>
    /// For a call operator, "operator()" is followed by the real parameter list, so the first '('
    /// would be the wrong one. The list is found instead from the last ')' back to its '(': in
    /// "bool operator()(int x) const" that is the '(' before "int x". Other lines use the first
    /// '('.
    /// </summary>
    public static int IndexOfParameterList(string line)
    {
        if (TextUtils.IndexOfOrdinal(TextUtils.RemoveWhitespace(line), Keywords.Operator + "()") > -1)
        {
            int closeParen = line.LastIndexOf(')');
            if (closeParen > -1)
            {
                return Brackets.FindOpening(line, closeParen);
            }
            return -1;
        }
        return line.IndexOf('(');
    }
    /// <summary>
    /// '::' becomes '.' for TypeResolver and the symbol table, and IsStdOptional turns it back, so
    /// "std::optional" is recognized in either form. Any one of the three tests makes the type
    /// nullable.
    /// </summary>
    public static bool IsNullableType(string typeName)
    {
        typeName = typeName.Replace("::", ".");
        if (TypeResolver.IsOptionalType(typeName))
        {
            return true;
        }
        if (IsStdOptional(typeName))
        {
            return true;
        }
        TypeEntry entry = SymbolTable.Instance.FindType(typeName);
        if (entry != null && entry.IsNullable)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// True for std::conditional, for a bare "conditional&lt;" when the std namespace is assumed,
    /// or for a line containing "_Return_type_success_".
    /// </summary>
    public static bool HasConditionalType(string line)
    {
        if (TextUtils.IndexOfOrdinal(line, "std::conditional") <= -1)
        {
            if (!IsStdNamespaceAssumed("") || TextUtils.IndexOfOrdinal(line, "conditional<") <= -1)
            {
                return TextUtils.IndexOfOrdinal(line, "_Return_type_success_") > -1;
            }
        }
        return true;
    }
    /// <summary>
    /// A parameter that starts with the struct keyword and holds a '{' defines a struct inline. A
    /// note is recorded each time one is found.
    /// </summary>
    public static bool DefinesStructInParameterList(string parameter)
    {
        if (parameter.IndexOf('{') > -1 && TextUtils.StartsWithOrdinal(parameter, Keywords.Struct))
        {
            ConversionNotes.Add(ConversionIssue.NoEquivalentToDefiningStructInParameterList);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Takes the first parenthesized group with everything before it. When that group holds a
    /// nested '(', it is rewritten so the nested group follows a closing ')'. Trace for "f(g(x))
    /// rest": the group ends at index 6, result is "f(g(x))", the inner group is "(x)", and result
    /// becomes "f(g)(x)". Without a nested group, result keeps the first group and false is
    /// returned; an unclosed group gives "".
    /// </summary>
    public static bool TryExtractNestedParameterList(string line, out string result)
    {
        int openParen = line.IndexOf('(');
        int closeParen = Brackets.FindClosing(line, openParen);
        if (closeParen > -1)
        {
            result = line.Substring(0, closeParen + 1).Trim();
            int innerOpen = result.IndexOf('(', openParen + 1);
            if (innerOpen > -1 && innerOpen < closeParen)
            {
                int innerClose = Brackets.FindClosing(result, innerOpen);
                if (innerClose > -1)
                {
                    string inner = result.Substring(innerOpen, 1 + innerClose - innerOpen).Trim();
                    result = result.Substring(0, innerOpen) + ")" + inner;
                    return true;
                }
            }
        }
        else
        {
            result = "";
        }
        return false;
    }
    /// <summary>
    /// Produces a value for a declared variable that has no initializer. Pointers, references,
    /// arrays and already-initialized variables get none. Object types get TargetKeywords.New with
    /// the type, its arguments and "()", and strings get an empty string literal. Any category
    /// other than Object, String and None gets nothing.
    /// </summary>
    public static bool TryGetDefaultInitializer(string typeName, string typeArguments, bool isPointer, bool isArray, bool isReference, bool hasInitializer, out string initializer)
    {
        initializer = "";
        if (isPointer | isReference | isArray | hasInitializer)
        {
            return false;
        }
        TypeCategory category = TypeResolver.GetCategory(typeName);
        if (category == TypeCategory.Object)
        {
            initializer = TargetKeywords.New + " " + typeName + typeArguments + "()";
            return true;
        }
        if (category == TypeCategory.String)
        {
            initializer = "\"\"";
            return true;
        }
        // For user types (category None), a chain of exclusions applies: va_list, std::function
        // for Java and Python, Action and Func for C#, and collections and nullable types all get
        // no initializer.
        if (category == TypeCategory.None && typeName != "va_list")
        {
            if (!TargetLanguage.IsJava && !TargetLanguage.IsPython || !(typeName == "std::function"))
            {
                if (!TargetLanguage.IsCSharp || !(typeName == "System.Action") && !(typeName == "Action"))
                {
                    if (!TargetLanguage.IsCSharp || !(typeName == "System.Func") && !(typeName == "Func"))
                    {
                        if (!CollectionTypes.IsCollection(typeName) && !IsNullableType(typeName))
                        {
                            TypeKind kind = SymbolTable.Instance.GetTypeKind(typeName);
                            // A template type parameter cannot be constructed, so it gets
                            // default(T) in C#, null in Java and None in Python. Enum and
                            // function-pointer types get nothing.
                            if (kind == TypeKind.TemplateTypeParameter)
                            {
                                if (TargetLanguage.IsCSharp)
                                {
                                    initializer = "default(" + typeName + ")";
                                }
                                else if (TargetLanguage.IsJava)
                                {
                                    initializer = "null";
                                }
                                else if (TargetLanguage.IsPython)
                                {
                                    initializer = "None";
                                }
                                return true;
                            }
                            if (kind == TypeKind.EnumType || kind == TypeKind.FunctionPointerType)
                            {
                                return false;
                            }
                            // Python's list and dict get the literals [] and {}.
                            if (TargetLanguage.IsPython)
                            {
                                if (typeName == "list")
                                {
                                    initializer = "[]";
                                }
                                else if (typeName == "dict")
                                {
                                    initializer = "{}";
                                }
                                else
                                {
                                    initializer = "new " + typeName + "()";
                                }
                            }
                            else
                            {
                                // Java and C# construct the type with its type arguments appended,
                                // so "Box" with "<Integer>" gives TargetKeywords.New, a space,
                                // "Box<Integer>" and "()".
                                initializer = TargetKeywords.New + " " + typeName + typeArguments + "()";
                            }
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Whitespace is removed, then the line must start with lock_guard or scoped_lock, either
    /// std-qualified or bare when the std namespace is assumed. C# requires the argument
    /// &lt;object&gt; and Java requires &lt;Object&gt;; Python accepts any argument. Other targets
    /// never match.
    /// </summary>
    public static bool IsLockGuard(string line)
    {
        string compact = TextUtils.RemoveWhitespace(line);
        if (TargetLanguage.IsCSharp)
        {
            if (!TextUtils.StartsWithOrdinal(compact, "std::lock_guard<object>"))
            {
                if (!IsStdNamespaceAssumed("") || !TextUtils.StartsWithOrdinal(compact, "lock_guard<object>"))
                {
                    if (!TextUtils.StartsWithOrdinal(compact, "std::scoped_lock<object>"))
                    {
                        return IsStdNamespaceAssumed("") && TextUtils.StartsWithOrdinal(compact, "scoped_lock<object>");
                    }
                }
            }
            return true;
        }
        if (TargetLanguage.IsPython)
        {
            if (!TextUtils.StartsWithOrdinal(compact, "std::lock_guard<"))
            {
                if (!IsStdNamespaceAssumed("") || !TextUtils.StartsWithOrdinal(compact, "lock_guard<"))
                {
                    if (!TextUtils.StartsWithOrdinal(compact, "std::scoped_lock<"))
                    {
                        return IsStdNamespaceAssumed("") && TextUtils.StartsWithOrdinal(compact, "scoped_lock<");
                    }
                }
            }
            return true;
        }
        if (TargetLanguage.IsJava)
        {
            if (!TextUtils.StartsWithOrdinal(compact, "std::lock_guard<Object>"))
            {
                if (!IsStdNamespaceAssumed("") || !TextUtils.StartsWithOrdinal(compact, "lock_guard<Object>"))
                {
                    if (!TextUtils.StartsWithOrdinal(compact, "std::scoped_lock<Object>"))
                    {
                        return IsStdNamespaceAssumed("") && TextUtils.StartsWithOrdinal(compact, "scoped_lock<Object>");
                    }
                }
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Whitespace is removed, so "public :" matches. All three targets accept public, private and
    /// protected labels; only C# also accepts internal. access is "" when nothing matches.
    /// </summary>
    public static bool IsAccessLabel(string line, out string access)
    {
        string compact = TextUtils.RemoveWhitespace(line);
        if (TargetLanguage.IsCSharp)
        {
            if (compact == Keywords.Public + ":")
            {
                access = Keywords.Public;
                return true;
            }
            if (compact == Keywords.Private + ":")
            {
                access = Keywords.Private;
                return true;
            }
            if (compact == Keywords.Internal + ":")
            {
                access = Keywords.Internal;
                return true;
            }
            if (compact == Keywords.Protected + ":")
            {
                access = Keywords.Protected;
                return true;
            }
        }
        else if (TargetLanguage.IsJava)
        {
            if (compact == Keywords.Public + ":")
            {
                access = Keywords.Public;
                return true;
            }
            if (compact == Keywords.Private + ":")
            {
                access = Keywords.Private;
                return true;
            }
            if (compact == Keywords.Protected + ":")
            {
                access = Keywords.Protected;
                return true;
            }
        }
        else if (TargetLanguage.IsPython)
        {
            if (compact == Keywords.Public + ":")
            {
                access = Keywords.Public;
                return true;
            }
            if (compact == Keywords.Private + ":")
            {
                access = Keywords.Private;
                return true;
            }
            if (compact == Keywords.Protected + ":")
            {
                access = Keywords.Protected;
                return true;
            }
        }
        access = "";
        return false;
    }
    /// <summary>
    /// Records at most one note, because the search stops at the first base type that names a
    /// template parameter. A null list on either side skips the check.
    /// </summary>
    public static void WarnIfInheritingFromTypeParameter(System.Collections.Generic.IReadOnlyList<TemplateParameter> templateParameters, System.Collections.Generic.IReadOnlyList<string> baseTypes)
    {
        if (baseTypes != null && templateParameters != null)
        {
            foreach (string baseType in baseTypes)
            {
                foreach (TemplateParameter templateParameter in templateParameters)
                {
                    if (templateParameter.Name == baseType)
                    {
                        ConversionNotes.Add(ConversionIssue.ClassCannotInheritFromTypeParameter);
                        return;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Moves a declaration out of an if or else-if header so that the header holds only a
    /// condition. moved reports whether lines changed.
    /// </summary>
    public static void MoveInitStatement(string line, System.Collections.Generic.List<string> lines, int index, BlockType blockType, out bool moved)
    {
        moved = false;
        int openParen = line.IndexOf('(');
        if (openParen > -1)
        {
            int closeParen = Brackets.FindClosing(line, openParen);
            string condition = Brackets.GetContents(line, openParen, closeParen);
            // Init-statement form, split at a ';' outside brackets. "if (auto it = m.find(k); it
            // != m.end())" becomes the header "if (it != m.end())", with "auto it = m.find(k);"
            // inserted before it at the same indentation. This moves the header to index + 1. Only
            // exactly two parts are handled.
            System.Collections.Generic.List<string> parts = StringSearch.SplitOutsideBrackets(condition, ';', false);
            bool hasInitializer, isArray;
            if (parts.Count == 2)
            {
                string remainingCondition = parts[1].Trim();
                line = TextUtils.ReplaceRange(line, openParen + 1, closeParen - openParen - 1, remainingCondition);
                lines[index] = line;
                string initStatement = parts[0].Trim() + ";";
                // For an else-if, SplitElseIf restructures the lines first. The statement is then
                // inserted at index + 2, one indentation unit deeper than the header.
                if (blockType == BlockType.ElseIfBlock)
                {
                    CodeParsing.SplitElseIf(lines, index, StringSearch.GetIndentation(line));
                    lines.Insert(index + 2, StringSearch.GetIndentation(line) + Indentation.Unit + initStatement);
                }
                else
                {
                    lines.Insert(index, StringSearch.GetIndentation(line) + initStatement);
                }
                moved = true;
                return;
            }
            // "if (Type x = value)" with a known type is rewritten so that the declaration comes
            // first and the condition becomes the variable alone (the value is evaluated once).
            if (CodeParsing.IsVariableDeclaration(condition + ";", out hasInitializer, out isArray))
            {
                string typeName = Identifiers.GetQualifiedIdentifierAtStart(condition, 0);
                if (typeName.Length > 0)
                {
                    if (TypeResolver.GetCategory(typeName) != TypeCategory.None || SymbolTable.Instance.IsKnownType(typeName))
                    {
                        // Trace for "if (Node* n = find(key))": the type "Node" is known and the
                        // variable is "n". The header becomes "if (n)" and "Node* n = find(key);"
                        // is inserted. A condition without '=' leaves variable empty, and nothing
                        // is moved.
                        int equalsIndex = condition.IndexOf('=');
                        string variable = equalsIndex > -1 ? Identifiers.GetQualifiedIdentifierAtEnd(condition.Substring(0, equalsIndex), -1) : "";
                        if (variable.Length > 0)
                        {
                            string value = condition.Substring(equalsIndex + 1).TrimStart();
                            string declaration = condition.Substring(0, equalsIndex).TrimEnd() + " = " + value + ";";
                            line = TextUtils.ReplaceRange(line, openParen + 1, closeParen - openParen - 1, variable);
                            lines[index] = line;
                            if (blockType == BlockType.ElseIfBlock)
                            {
                                CodeParsing.SplitElseIf(lines, index, StringSearch.GetIndentation(line));
                                lines.Insert(index + 2, StringSearch.GetIndentation(line) + Indentation.Unit + declaration);
                            }
                            else
                            {
                                lines.Insert(index, StringSearch.GetIndentation(line) + declaration);
                            }
                            moved = true;
                            return;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Scans the lines after index for return statements and takes the type from the first one
    /// whose returned expression, with trailing ';' and spaces removed, yields a type through
    /// GetNewExpressionType.
    /// </summary>
    public static void FindReturnedNewType(System.Collections.Generic.List<string> lines, int index, out string typeName, out string typeArguments, out string arrayPart)
    {
        typeName = "";
        typeArguments = "";
        arrayPart = "";
        System.Collections.Generic.List<string> matches = new System.Collections.Generic.List<string>();
        LineSearch.FindAll(lines, TargetKeywords.Return + " ", index + 1, false, true, matches);
        if (matches.Count > 0)
        {
            foreach (string match in matches)
            {
                int expressionStart = TextUtils.IndexOfOrdinal(match, TargetKeywords.Return) + TargetKeywords.Return.Length;
                GetNewExpressionType(match.Substring(expressionStart).Trim().TrimEnd(new char[] { ';', ' ' }), out typeName, out typeArguments, out arrayPart);
                if (typeName.Length > 0)
                {
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Works out the type created by a new expression, falling back to general expression typing.
    /// Trace for "new Box&lt;int&gt;*[n]": typeName is "Box" and typeArguments "&lt;int&gt;"; one
    /// '*' is counted, and the group "[n]" keeps only '[', ']' and ',' to give "[]". Each '*'
    /// beyond the first adds another "[]", so "new int**[n]" gives "[][]".
    /// </summary>
    public static void GetNewExpressionType(string expression, out string typeName, out string typeArguments, out string arrayPart)
    {
        typeName = "";
        typeArguments = "";
        arrayPart = "";
        expression = expression.TrimStart();
        if (expression.Length == 0)
        {
            return;
        }
        if (TextUtils.StartsWithOrdinal(expression, TargetKeywords.New + " "))
        {
            typeName = Identifiers.GetQualifiedIdentifierAtStart(expression.Substring(TargetKeywords.New.Length + 1), 0);
            if (typeName.Length > 0)
            {
                // The search for the type name starts after the new keyword, so typeEnd cannot
                // land on an earlier copy of the name.
                int typeEnd = TextUtils.IndexOfOrdinal(expression, typeName, TargetKeywords.New.Length) + typeName.Length;
                if (typeEnd < expression.Length)
                {
                    int position = -1;
                    if (StringSearch.StartsWithAt(expression, typeEnd, '<', true))
                    {
                        int angleOpen = expression.IndexOf('<', typeEnd);
                        int angleClose = Brackets.FindClosingAngleBracket(expression, angleOpen);
                        if (angleClose > -1)
                        {
                            typeArguments = expression.Substring(angleOpen, 1 + angleClose - angleOpen);
                            position = angleClose + 1;
                        }
                    }
                    else
                    {
                        position = typeEnd;
                    }
                    if (position > -1 && position < expression.Length)
                    {
                        int pointerCount = 0;
                        for (; expression[position] == '*'; position++)
                        {
                            pointerCount++;
                        }
                        if (StringSearch.StartsWithAt(expression, position, '[', true))
                        {
                            int squareOpen = expression.IndexOf('[', position);
                            int squareClose = Brackets.FindClosingSquareBracket(expression, squareOpen);
                            string dimensions = expression.Substring(squareOpen, 1 + squareClose - squareOpen);
                            arrayPart = StringSearch.KeepCharacters(dimensions, "[],");
                            if (pointerCount > 1)
                            {
                                arrayPart = arrayPart + StringSearch.Repeat(pointerCount - 1, "[]");
                            }
                        }
                    }
                }
                // A new expression with a readable type name returns here even when no type
                // arguments or array part were found; the fallbacks below serve other expressions.
                return;
            }
        }
        // An inferred type of auto is discarded. As a last resort, a call to a plain function that
        // TypeResolver says returns char gives the char type.
        if (TypeResolver.TryGetExpressionType(expression, out typeName, out typeArguments, out arrayPart, false, false))
        {
            if (typeName == Keywords.Auto)
            {
                typeName = "";
            }
            else
            {
                return;
            }
        }
        if (typeName.Length == 0 && expression.EndsWith(')'))
        {
            int openParen = Brackets.FindOpening(expression, expression.Length - 1);
            if (openParen > -1)
            {
                string functionName = expression.Substring(0, openParen).Trim();
                if (Identifiers.IsIdentifier(functionName) && TypeResolver.ReturnsChar(functionName))
                {
                    typeName = TypeResolver.GetTypeName(TypeCategory.Char);
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Maps a target-language type name back to its C++ spelling. Outside the preliminary pass, the
    /// name is first resolved through TypeAliases for context, taking the first alias and setting
    /// wasAliased. A trailing "&lt;?&gt;" wildcard stays on the collection name. A name ending in
    /// "Iterator" becomes the collection's "&lt;?&gt;::iterator" type, and string, exception and
    /// complex names map to std forms per target.
    /// </summary>
    public static string GetCPlusTypeName(string typeName, string context, out bool wasAliased)
    {
        wasAliased = false;
        string result = "";
        string resolved;
        bool isWildcard;
        string collectionName;
        if (ConversionState.Instance.IsPreliminaryPass)
        {
            resolved = typeName;
        }
        else
        {
            System.Collections.Generic.IReadOnlyList<string> aliases = TypeAliases.Resolve(typeName, context);
            if (aliases.Count > 0)
            {
                resolved = aliases[0];
                wasAliased = true;
            }
            else
            {
                resolved = typeName;
            }
        }
        isWildcard = TextUtils.EndsWithOrdinal(resolved, "<?>");
        if (isWildcard)
        {
            int angleIndex = resolved.LastIndexOf('<');
            collectionName = CollectionTypes.ToCPlusName(resolved.Substring(0, angleIndex));
        }
        else
        {
            collectionName = CollectionTypes.ToCPlusName(resolved);
        }
        if (collectionName.Length > 0)
        {
            if (isWildcard)
            {
                result = collectionName + "<?>";
            }
            else
            {
                result = collectionName;
            }
        }
        else if (TextUtils.EndsWithOrdinal(resolved, "Iterator"))
        {
            collectionName = CollectionTypes.ToCPlusName(resolved.Substring(0, resolved.Length - "Iterator".Length));
            if (collectionName.Length > 0)
            {
                result = collectionName + "<?>::iterator";
            }
            else
            {
                result = resolved;
            }
        }
        else if (TargetLanguage.IsCSharp && resolved == "string")
        {
            result = "std::string";
        }
        else if (TargetLanguage.IsJava && resolved == "String")
        {
            result = "std::string";
        }
        else if (TargetLanguage.IsJava && resolved == "RuntimeException")
        {
            result = "std::runtime_error";
        }
        else if (TargetLanguage.IsCSharp && resolved == "System.Exception")
        {
            result = "std::runtime_error";
        }
        else if (TargetLanguage.IsCSharp && resolved == "System.Numerics.Complex")
        {
            result = "std::complex";
        }
        else
        {
            result = resolved;
        }
        return result;
    }
    /// <summary>
    /// Maps a C++ type name to the target language. Iterator types are handled first, then
    /// collection names (keeping a "&lt;?&gt;" wildcard). std::exception and runtime_error become
    /// RuntimeException for Java and System.Exception for every other target, and complex becomes
    /// System.Numerics.Complex for C#. Unmapped names pass through unchanged.
    /// </summary>
    public static string GetTargetTypeName(string typeName)
    {
        // "vector<int>::iterator" becomes the target collection name followed by "Iterator<int>".
        // It is checked first: the collection lookup below reads only the name before '<'. A
        // collection with no mapping falls through.
        if (TextUtils.EndsWithOrdinal(typeName, ">::iterator") || TextUtils.EndsWithOrdinal(typeName, ">::const_iterator"))
        {
            // The type arguments are the contents of the first '<' group, so
            // "vector<int>::iterator" yields "int".
            int angleOpen = typeName.IndexOf('<');
            string typeArguments = Brackets.GetContents(typeName, angleOpen);
            string iteratedCollection = CollectionTypes.ToTargetName(typeName.Substring(0, angleOpen).TrimEnd());
            if (iteratedCollection.Length > 0)
            {
                return iteratedCollection + "Iterator<" + typeArguments + ">";
            }
        }
        bool isWildcard = TextUtils.EndsWithOrdinal(typeName, "<?>");
        string collectionName;
        if (isWildcard)
        {
            int angleIndex = typeName.LastIndexOf('<');
            collectionName = CollectionTypes.ToTargetName(typeName.Substring(0, angleIndex));
        }
        else
        {
            collectionName = CollectionTypes.ToTargetName(typeName);
        }
        if (collectionName.Length > 0)
        {
            if (isWildcard)
            {
                return collectionName + "<?>";
            }
            return collectionName;
        }
        if (typeName == "std::exception" || typeName == "exception" || typeName == "std::runtime_error" || typeName == "runtime_error")
        {
            if (TargetLanguage.IsJava)
            {
                return "RuntimeException";
            }
            return "System.Exception";
        }
        if (TargetLanguage.IsCSharp)
        {
            if (typeName == "std::complex" || typeName == "complex")
            {
                return "System.Numerics.Complex";
            }
        }
        return typeName;
    }
    /// <summary>
    /// Checks the parameter count of an operator declared as a member. "++", "--", "-&gt;", "!" and
    /// "~" take none. "+", "-" and "*" take none as unary operators or one as binary. The
    /// assignment forms, "==", "/", ",", delete, new and their array forms take one.
    /// </summary>
    public static bool IsValidOperatorParameterCount(string operatorSymbol, int parameterCount)
    {
        switch (operatorSymbol)
        {
            case "--":
            case "->":
            case "++":
            case "!":
            case "~":
                return parameterCount == 0;
            case "+":
                return parameterCount == 0 || parameterCount == 1;
            case "-":
                return parameterCount == 0 || parameterCount == 1;
            case "*":
                return parameterCount == 0 || parameterCount == 1;
            case "-=":
            case "+=":
            case "*=":
            case "/=":
            case "==":
            case "delete":
            case "delete[]":
            case ",":
            case "/":
            case "=":
                return parameterCount == 1;
            default:
                // Among other symbols, one starting with an identifier character is a conversion
                // operator such as "bool" and takes none; the rest, such as "<" or "[]", take one.
                if (operatorSymbol == "new" || operatorSymbol == "new[]")
                {
                    return parameterCount == 1;
                }
                if (Identifiers.IsIdentifierStart(operatorSymbol[0]))
                {
                    return parameterCount == 0;
                }
                return parameterCount == 1;
        }
    }
    /// <summary>
    /// Compares two parameter type lists position by position, ignoring a leading "const ". A
    /// qualified type matches an unqualified one when it ends with "::" plus that name:
    /// "std::string" matches "string", but "a::Item" and "b::Item" do not match. Lists of different
    /// lengths never match.
    /// </summary>
    public static bool ParameterTypesMatch(System.Collections.Generic.IReadOnlyList<string> firstTypes, System.Collections.Generic.IReadOnlyList<string> secondTypes)
    {
        if (firstTypes.Count != secondTypes.Count)
        {
            return false;
        }
        for (int typeIndex = 0; typeIndex < firstTypes.Count; typeIndex++)
        {
            string firstType = firstTypes[typeIndex];
            if (TextUtils.StartsWithOrdinal(firstType, Keywords.Const + " "))
            {
                firstType = firstType.Substring(Keywords.Const.Length).TrimStart();
            }
            string secondType = secondTypes[typeIndex];
            if (TextUtils.StartsWithOrdinal(secondType, Keywords.Const + " "))
            {
                secondType = secondType.Substring(Keywords.Const.Length).TrimStart();
            }
            bool matches;
            if (firstType == secondType)
            {
                matches = true;
            }
            else if (firstType.Contains("::") && TextUtils.EndsWithOrdinal(firstType, "::" + secondType))
            {
                matches = true;
            }
            else if (secondType.Contains("::") && TextUtils.EndsWithOrdinal(secondType, "::" + firstType))
            {
                matches = true;
            }
            else
            {
                matches = false;
            }
            if (!matches)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Decides from the nearest non-space character before index whether the operator there is
    /// unary. The start of the line, an operator, a comma, a colon or an opening bracket before it
    /// means unary: "x = -y" has '=' before '-'. An identifier, a digit, ')' or ']' means binary,
    /// as in "x - y" or "f() - 1".
    /// </summary>
    public static bool IsUnaryContext(string line, int index)
    {
        if (index == 0 || string.IsNullOrWhiteSpace(line.Substring(0, index)))
        {
            return true;
        }
        switch (StringSearch.PreviousNonSpaceChar(line, index - 1))
        {
            case '!':
            case '&':
            case '(':
            case '*':
            case '+':
            case ',':
            case '-':
            case '/':
            case ':':
            case '<':
            case '=':
            case '>':
            case '?':
            case '[':
            case '|':
                return true;
            default:
                return false;
        }
    }
    public static bool IsUsingStatement(string line)
    {
        return StringSearch.StartsWithAt(line, 0, "using ", true, true);
    }
    /// <summary>
    /// The std namespace counts as assumed when SourceFileInfo.HasUsingNamespaceStd is set or, for
    /// snippet input, when the AssumeUsingNamespaceStd option is on. With a name given, dotted or
    /// scoped names always count. A name declared as a type (outside the preliminary pass) or as a
    /// function is the source's own and does not count.
    /// </summary>
    public static bool IsStdNamespaceAssumed(string name = "")
    {
        if (SourceFileInfo.HasUsingNamespaceStd || ConversionInput.IsSnippet && Options.Settings.AssumeUsingNamespaceStd)
        {
            if (name.Length > 0)
            {
                if (name.IndexOf('.') > -1 || name.IndexOf(':') > -1)
                {
                    return true;
                }
                if (!ConversionState.Instance.IsPreliminaryPass && SymbolTable.Instance.IsDeclaredType(name))
                {
                    return false;
                }
                if (SymbolTable.Instance.IsDeclaredFunction(name))
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Matches "std::" + stdName exactly, or the bare stdName when the std namespace is assumed for
    /// that name. "std::vector", and "vector" under using namespace std, both match stdName
    /// "vector"; a user-declared "vector" type makes the bare form fail.
    /// </summary>
    public static bool IsStdType(string typeName, string stdName)
    {
        if (typeName.IndexOf(':') > -1 && typeName == "std::" + stdName)
        {
            return true;
        }
        if (typeName == stdName && IsStdNamespaceAssumed(stdName))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Tries to rewrite a classic iterator for loop, given its three header parts, as a range-based
    /// for. It returns true only with newLine holding the rewritten header; it then also sets
    /// converted and loopVariable and registers the loop variable in the symbol table at lineIndex
    /// + 1. Empty parts and more than one declarator are rejected.
    /// </summary>
    public static bool TryConvertIteratorLoop(string line, System.Collections.Generic.List<string> forParts, int lineIndex, System.Collections.Generic.IReadOnlyList<string> lines, int index, out bool converted, out string newLine, out string loopVariable)
    {
        converted = false;
        newLine = "";
        loopVariable = "";
        if (forParts.Count != 3)
        {
            return false;
        }
        string initializer = forParts[0].Trim();
        string condition = forParts[1].Trim();
        string increment = forParts[2].Trim();
        if (initializer.Length == 0 || condition.Length == 0 || increment.Length == 0)
        {
            return false;
        }
        if (StringSearch.SplitOutsideBrackets(initializer, ',', false).Count != 1)
        {
            return false;
        }
        bool declaresStringIterator, usesStringIterator;
        string iteratorType = "";
        // Each target has its own string iterator name. Java and Python first rewrite std::string
        // iterator types in the line to their "String::" or "str::" forms, and C# uses
        // System.CharEnumerator. The initializer either declares such an iterator or, through the
        // symbol table, reuses a variable already of that type. Other targets are never converted.
        if (TargetLanguage.IsJava)
        {
            declaresStringIterator = false;
            usesStringIterator = false;
            line = StringSearch.ReplaceWord(line, "std::string::iterator", "String::iterator", false, true);
            line = StringSearch.ReplaceWord(line, "std::string::const_iterator", "String::const_iterator", false, true);
            if (TextUtils.StartsWithOrdinal(initializer, "String::iterator "))
            {
                declaresStringIterator = true;
                iteratorType = "String::iterator";
            }
            else if (TextUtils.StartsWithOrdinal(initializer, "String::const_iterator "))
            {
                declaresStringIterator = true;
                iteratorType = "String::const_iterator";
            }
            else
            {
                iteratorType = SymbolTable.Instance.GetVariableType(Identifiers.GetQualifiedIdentifierAtStart(initializer, 0));
                usesStringIterator = iteratorType == "String::iterator" || iteratorType == "String::const_iterator";
            }
        }
        else if (TargetLanguage.IsPython)
        {
            declaresStringIterator = false;
            usesStringIterator = false;
            line = StringSearch.ReplaceWord(line, "std::string::iterator", "str::iterator", false, true);
            line = StringSearch.ReplaceWord(line, "std::string::const_iterator", "str::const_iterator", false, true);
            if (TextUtils.StartsWithOrdinal(initializer, "str::iterator "))
            {
                declaresStringIterator = true;
                iteratorType = "str::iterator";
            }
            else if (TextUtils.StartsWithOrdinal(initializer, "str::const_iterator "))
            {
                declaresStringIterator = true;
                iteratorType = "str::const_iterator";
            }
            else
            {
                iteratorType = SymbolTable.Instance.GetVariableType(Identifiers.GetQualifiedIdentifierAtStart(initializer, 0));
                usesStringIterator = iteratorType == "str::iterator" || iteratorType == "str::const_iterator";
            }
        }
        else if (TargetLanguage.IsCSharp)
        {
            iteratorType = "System.CharEnumerator";
            declaresStringIterator = TextUtils.StartsWithOrdinal(initializer, iteratorType + " ");
            usesStringIterator = !declaresStringIterator && SymbolTable.Instance.GetVariableType(Identifiers.GetQualifiedIdentifierAtStart(initializer, 0)) == iteratorType;
        }
        else
        {
            return false;
        }
        string variableName, variableType, variableValue;
        bool isConst, isReference;
        string typeName, typeArguments, arrayPart, collection, iteratorName;
        int beginIndex;
        string stringName;
        // String case trace: "String::iterator it = s.begin()", "it != s.end()" and "++it" give
        // the iterator "it" and the string "s", and the header becomes "for (char it : s)". The
        // condition must end with the same string's end() or cend(). Spacing in "it ++" or "++ it"
        // is closed up before the increment check.
        if (declaresStringIterator | usesStringIterator)
        {
            if (TextUtils.EndsWithOrdinal(initializer, ".begin()") || TextUtils.EndsWithOrdinal(initializer, ".cbegin()"))
            {
                if (TextUtils.EndsWithOrdinal(condition, ".end()") || TextUtils.EndsWithOrdinal(condition, ".cend()"))
                {
                    if (TextUtils.EndsWithOrdinal(increment, "++") || TextUtils.StartsWithOrdinal(increment, "++"))
                    {
                        if (declaresStringIterator)
                        {
                            iteratorName = Identifiers.GetIdentifierAtStart(initializer.Substring(iteratorType.Length), 0);
                        }
                        else
                        {
                            iteratorName = Identifiers.GetQualifiedIdentifierAtStart(initializer, 0);
                        }
                        if (TextUtils.EndsWithOrdinal(initializer, ".begin()"))
                        {
                            beginIndex = TextUtils.LastIndexOfOrdinal(initializer, ".begin()");
                        }
                        else
                        {
                            beginIndex = TextUtils.LastIndexOfOrdinal(initializer, ".cbegin()");
                        }
                        stringName = Identifiers.GetQualifiedIdentifierAtEnd(initializer.Substring(0, beginIndex), -1);
                        increment = increment.Replace(iteratorName + " ++", iteratorName + "++").Replace("++ " + iteratorName, "++" + iteratorName);
                        if (iteratorName.Length > 0 && stringName.Length > 0)
                        {
                            if (TextUtils.EndsWithOrdinal(condition, stringName + ".end()") || TextUtils.EndsWithOrdinal(condition, stringName + ".cend()"))
                            {
                                if (TextUtils.EndsWithOrdinal(increment.TrimEnd(), iteratorName + "++") || StringSearch.StartsWithAt(increment, 0, "++" + iteratorName, true, true))
                                {
                                    converted = true;
                                    loopVariable = iteratorName;
                                    newLine = StringSearch.GetIndentation(line) + "for (char " + iteratorName + " : " + stringName + ")";
                                    SymbolTable.Instance.AddVariable(iteratorName, iteratorType, lineIndex + 1, false, false, TypeKind.ClassicUserDefinedType, false, "", "", false);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }
        // General case: the initializer is parsed into name, type and value. A free begin or
        // cbegin call, as in "std::begin(v)", takes its argument as the collection, and the
        // matching begin and end calls in the line are rewritten to member form. Reverse iteration
        // through rbegin is accepted only for C#.
        DeclarationParser.Parse(initializer, true, false, out variableName, out variableType, out variableValue, out isConst, out isReference);
        if (variableName.Length == 0 || variableType.Length == 0)
        {
            return false;
        }
        CodeParsing.SplitType(variableType, out typeName, out typeArguments, out arrayPart);
        collection = "";
        int beginOpen, beginClose, cbeginOpen, cbeginClose, rbeginOpen, rbeginClose;
        if (TextUtils.StartsWithOrdinal(variableValue, "std::begin(") || TextUtils.StartsWithOrdinal(variableValue, "begin("))
        {
            beginOpen = variableValue.IndexOf('(');
            beginClose = Brackets.FindClosing(variableValue, beginOpen);
            if (beginClose > -1)
            {
                collection = Brackets.GetContents(variableValue, beginOpen, beginClose);
                line = StringSearch.ReplaceOutsideQuotes(line, "std::begin(" + collection + ")", collection + ".begin()", false, true);
                line = StringSearch.ReplaceOutsideQuotes(line, "begin(" + collection + ")", collection + ".begin()", false, true);
                line = StringSearch.ReplaceOutsideQuotes(line, "std::end(" + collection + ")", collection + ".end()", false, true);
                line = StringSearch.ReplaceOutsideQuotes(line, "end(" + collection + ")", collection + ".end()", false, true);
            }
        }
        else if (TextUtils.StartsWithOrdinal(variableValue, "std::cbegin(") || TextUtils.StartsWithOrdinal(variableValue, "cbegin("))
        {
            cbeginOpen = variableValue.IndexOf('(');
            cbeginClose = Brackets.FindClosing(variableValue, cbeginOpen);
            if (cbeginClose > -1)
            {
                collection = Brackets.GetContents(variableValue, cbeginOpen, cbeginClose);
                line = StringSearch.ReplaceOutsideQuotes(line, "std::cbegin(" + collection + ")", collection + ".begin()", false, true);
                line = StringSearch.ReplaceOutsideQuotes(line, "cbegin(" + collection + ")", collection + ".begin()", false, true);
                line = StringSearch.ReplaceOutsideQuotes(line, "std::cend(" + collection + ")", collection + ".end()", false, true);
                line = StringSearch.ReplaceOutsideQuotes(line, "cend(" + collection + ")", collection + ".end()", false, true);
            }
        }
        else if (TextUtils.StartsWithOrdinal(variableValue, "std::rbegin(") || TextUtils.StartsWithOrdinal(variableValue, "rbegin("))
        {
            if (TargetLanguage.IsCSharp)
            {
                rbeginOpen = variableValue.IndexOf('(');
                rbeginClose = Brackets.FindClosing(variableValue, rbeginOpen);
                if (rbeginClose > -1)
                {
                    collection = Brackets.GetContents(variableValue, rbeginOpen, rbeginClose);
                    line = StringSearch.ReplaceOutsideQuotes(line, "std::rbegin(" + collection + ")", collection + ".rbegin()", false, true);
                    line = StringSearch.ReplaceOutsideQuotes(line, "rbegin(" + collection + ")", collection + ".rbegin()", false, true);
                    line = StringSearch.ReplaceOutsideQuotes(line, "std::rend(" + collection + ")", collection + ".rend()", false, true);
                    line = StringSearch.ReplaceOutsideQuotes(line, "rend(" + collection + ")", collection + ".rend()", false, true);
                }
            }
            else
            {
                return false;
            }
        }
        else if (TextUtils.EndsWithOrdinal(variableValue, ".begin()"))
        {
            // A member call ending in ".begin()" names the collection directly, so "v.begin()"
            // gives "v". A value of any other form leaves collection empty, and the loop is not
            // converted.
            collection = variableValue.Substring(0, variableValue.Length - ".begin()".Length);
        }
        else if (TextUtils.EndsWithOrdinal(variableValue, ".cbegin()"))
        {
            collection = variableValue.Substring(0, variableValue.Length - ".cbegin()".Length);
        }
        else if (TextUtils.EndsWithOrdinal(variableValue, ".rbegin()"))
        {
            if (TargetLanguage.IsCSharp)
            {
                collection = variableValue.Substring(0, variableValue.Length - ".rbegin()".Length);
            }
            else
            {
                return false;
            }
        }
        if (collection.Length == 0)
        {
            return false;
        }
        string collectionType, collectionTypeArguments, collectionArrayPart;
        // An auto iterator takes its type from the collection's inferred type. The short vector
        // name is widened to the full name so the check below can compare it.
        if (typeName == Keywords.Auto && TypeResolver.TryGetExpressionType(collection, out collectionType, out collectionTypeArguments, out collectionArrayPart, false, false))
        {
            if (collectionType == CollectionTypes.GetTypeName(StlCollection.STLVector))
            {
                typeName = CollectionTypes.GetFullTypeName(StlCollection.STLVector);
            }
            else
            {
                typeName = collectionType;
            }
            typeArguments = collectionTypeArguments;
            arrayPart = collectionArrayPart;
        }
        int dereferenceIndex;
        // Only vectors with known type arguments are converted. After conversion the loop variable
        // holds the element itself, so if "*name" appears in the following lines the loop is left
        // as it is. For "auto it = v.begin()" over a vector, the header becomes "for (" plus the
        // target form of the type arguments plus " it : v)".
        if (typeName == CollectionTypes.GetFullTypeName(StlCollection.STLVector) && typeArguments.Length > 0 && !LineSearch.Contains(lines, "*" + variableName, index + 1, false, true, out dereferenceIndex, "", false))
        {
            converted = true;
            newLine = StringSearch.GetIndentation(line) + "for (" + TypeAdjuster.ToTargetType(typeArguments) + " " + variableName + " : " + collection + ")";
            SymbolTable.Instance.AddVariable(variableName, typeName, lineIndex + 1, isConst, false, TypeKind.ClassicUserDefinedType, false, typeArguments, arrayPart, false);
            return true;
        }
        return false;
    }
    /// <summary>
    /// True when the text before index ends with class, struct, union or enum, as at "Node" in
    /// "struct Node* next".
    /// </summary>
    public static bool IsPrecededByTypeKeyword(string line, int index)
    {
        if (index > 0)
        {
            string prefix = line.Substring(0, index).TrimEnd();
            if (prefix.Length > 0)
            {
                return StringSearch.EndsWithAt(prefix, prefix.Length - 1, "class", false, true) || StringSearch.EndsWithAt(prefix, prefix.Length - 1, "struct", false, true) || StringSearch.EndsWithAt(prefix, prefix.Length - 1, "union", false, true) || StringSearch.EndsWithAt(prefix, prefix.Length - 1, "enum", false, true);
            }
        }
        return false;
    }
    /// <summary>
    /// A line is a module statement when it is an import, an export import or a module declaration,
    /// each ending in ';'.
    /// </summary>
    public static bool IsModuleStatement(string line)
    {
        if (IsImportStatement(line))
        {
            return true;
        }
        if (IsExportImportStatement(line))
        {
            return true;
        }
        if (IsModuleDeclaration(line))
        {
            return true;
        }
        return false;
    }
    private static bool IsImportStatement(string line)
    {
        string keyword;
        if (TargetLanguage.IsJava || TargetLanguage.IsPython)
        {
            // For Java and Python the module keyword appears as "@import": the first pass marks
            // "import", a word those languages reserve, with '@'. A module name must be a header
            // in angle brackets, a partition starting with ':', or a qualified identifier.
            keyword = "@import ";
        }
        else
        {
            keyword = "import ";
        }
        if (StringSearch.StartsWithAt(line, 0, keyword, true, true) && line.EndsWith(';'))
        {
            // The name is the text between the keyword and the trailing ';': "import <vector>;"
            // gives "<vector>", "import :part;" gives ":part", and "import core;" gives "core".
            int nameStart = TextUtils.IndexOfOrdinal(line, keyword) + keyword.Length;
            string moduleName = line.Substring(nameStart).TrimEnd(';').Trim();
            if (moduleName.StartsWith('<'))
            {
                return true;
            }
            if (moduleName.StartsWith(':'))
            {
                return true;
            }
            if (Identifiers.IsIdentifier(moduleName))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// A module declaration has the form "module name;". A partition such as "module core:io;" is
    /// tested a second time with ':' turned into '.', so it passes when the identifier check
    /// accepts the dotted form.
    /// </summary>
    private static bool IsModuleDeclaration(string line)
    {
        string keyword = "module";
        if (StringSearch.StartsWithAt(line, 0, keyword, true, true) && line.EndsWith(';'))
        {
            int nameStart = TextUtils.IndexOfOrdinal(line, keyword) + keyword.Length;
            string moduleName = line.Substring(nameStart).TrimEnd(';').Trim();
            if (Identifiers.IsIdentifier(moduleName))
            {
                return true;
            }
            if (Identifiers.IsIdentifier(moduleName.Replace(':', '.')))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Any line starting with the export import keyword pair and ending in ';' counts; unlike a
    /// plain import, the module name is not checked.
    /// </summary>
    private static bool IsExportImportStatement(string line)
    {
        string keyword;
        if (TargetLanguage.IsJava || TargetLanguage.IsPython)
        {
            keyword = "export @import ";
        }
        else
        {
            keyword = "export import ";
        }
        if (StringSearch.StartsWithAt(line, 0, keyword, true, true) && line.EndsWith(';'))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// The copy method's name in each target's naming style: "copyFrom", "copy_from" or "CopyFrom".
    /// An unknown target gives "".
    /// </summary>
    public static string CopyFromMethodName
    {
        get
        {
            if (TargetLanguage.IsJava)
            {
                return "copyFrom";
            }
            if (TargetLanguage.IsPython)
            {
                return "copy_from";
            }
            if (TargetLanguage.IsCSharp)
            {
                return "CopyFrom";
            }
            return "";
        }
    }
    /// <summary>
    /// Converts a template parameter list into a target type-parameter list: "template&lt;typename
    /// T, class U&gt;" gives "&lt;T, U&gt;" and typeParameters [T, U]. typeParameters stays null
    /// when there is no '&lt;', when a ':' comes before it, or when the '&lt;' is unclosed, so
    /// callers must allow for null. A requires clause directly after '&gt;' is returned whole.
    /// </summary>
    public static void ConvertTemplateSpecifier(string line, out string typeParameterList, out System.Collections.Generic.List<string> typeParameters, out string requiresClause)
    {
        typeParameterList = "";
        requiresClause = "";
        typeParameters = null;
        int angleOpen = StringSearch.IndexOfOutsideQuotes(line, '<', 0);
        if (angleOpen == -1)
        {
            return;
        }
        int colonIndex = line.IndexOf(':');
        if (colonIndex > -1 && angleOpen > colonIndex)
        {
            return;
        }
        int angleClose = Brackets.FindClosingAngleBracket(line, angleOpen);
        if (angleClose == -1)
        {
            return;
        }
        bool hasProblem;
        System.Collections.Generic.List<string> specifiers;
        if (angleClose < line.Length - 1)
        {
            string remainder = line.Substring(angleClose + 1).TrimStart();
            if (TextUtils.StartsWithOrdinal(remainder, "requires"))
            {
                requiresClause = remainder;
            }
        }
        string contents = Brackets.GetContents(line, angleOpen, angleClose);
        hasProblem = false;
        typeParameters = new System.Collections.Generic.List<string>();
        specifiers = StringSearch.SplitOutsideBrackets(contents, ',', false);
        // Defaults, variadic packs, nested templates and non-type parameters such as "int N" each
        // add a note and are left out of the list. Only typename and class parameters are kept,
        // with the keyword removed. The replaced note is added only when nothing was left out.
        for (int specifierIndex = 0; specifierIndex < specifiers.Count; specifierIndex++)
        {
            string specifier = specifiers[specifierIndex].Trim();
            if (specifier.IndexOf('=') > -1)
            {
                hasProblem = true;
                ConversionNotes.Add(ConversionIssue.CPlusTemplateSpecifiersContainingDefaultsCannotBeConverted);
            }
            else if (TextUtils.IndexOfOrdinal(specifier, "typename...") > -1 || TextUtils.IndexOfOrdinal(specifier, "class...") > -1 || TextUtils.IndexOfOrdinal(specifier, "typename ...") > -1 || TextUtils.IndexOfOrdinal(specifier, "class ...") > -1)
            {
                hasProblem = true;
                ConversionNotes.Add(ConversionIssue.NoEquivalentToVariadicTemplates);
            }
            else if (TextUtils.StartsWithOrdinal(specifier, "template"))
            {
                hasProblem = true;
                ConversionNotes.Add(ConversionIssue.CPlusNestedTemplates);
            }
            else
            {
                if (TextUtils.StartsWithOrdinal(specifier, "typename "))
                {
                    specifier = specifier.Replace("typename ", "");
                }
                else if (TextUtils.StartsWithOrdinal(specifier, "class "))
                {
                    specifier = specifier.Replace("class ", "");
                }
                else
                {
                    hasProblem = true;
                    ConversionNotes.Add(ConversionIssue.CPlusTemplateSpecifierCannotBeConverted);
                    continue;
                }
                if (typeParameterList.Length > 0)
                {
                    typeParameterList = typeParameterList + ", ";
                }
                typeParameterList = typeParameterList + specifier;
                typeParameters.Add(specifier);
            }
        }
        if (typeParameterList.Length > 0)
        {
            typeParameterList = "<" + typeParameterList + ">";
        }
        if (!hasProblem)
        {
            ConversionNotes.Add(ConversionIssue.CPlusTemplateSpecifierWasReplaced);
        }
    }
    /// <summary>
    /// Infers the type of an iterator expression, or of a pair member, from the collection it
    /// reads. begin and end calls in member or free form, find and erase count as iterators, while
    /// ".first" and ".second" set pairIndex to 0 or 1. The collection is the expression before the
    /// call or member, and it must be exactly the start of the whole expression.
    /// </summary>
    public static bool TryGetIteratorType(string expression, out string typeName, out string typeArguments, out string arrayPart)
    {
        typeName = "";
        typeArguments = "";
        arrayPart = "";
        bool isIterator = false;
        string collection = "";
        int pairIndex = -1;
        int dotIndex;
        string collectionBeforeDot;
        int beginParen, findIndex;
        string findCollection;
        int eraseIndex;
        string eraseCollection;
        int firstDot;
        string firstCollection;
        int secondDot;
        string secondCollection;
        if (TextUtils.EndsWithOrdinal(expression, ".begin()") || TextUtils.EndsWithOrdinal(expression, ".end()") || TextUtils.EndsWithOrdinal(expression, ".cbegin()") || TextUtils.EndsWithOrdinal(expression, ".cend()"))
        {
            isIterator = true;
            dotIndex = expression.LastIndexOf('.');
            collectionBeforeDot = CodeParsing.GetExpressionBefore(expression, dotIndex, ExpressionOptions.None);
            if (TextUtils.StartsWithOrdinal(expression, collectionBeforeDot + "."))
            {
                collection = collectionBeforeDot;
            }
        }
        else if (TextUtils.StartsWithOrdinal(expression, "std::begin(") || TextUtils.StartsWithOrdinal(expression, "begin(") || TextUtils.StartsWithOrdinal(expression, "std::cbegin(") || TextUtils.StartsWithOrdinal(expression, "cbegin(") || TextUtils.StartsWithOrdinal(expression, "std::end(") || TextUtils.StartsWithOrdinal(expression, "end(") || TextUtils.StartsWithOrdinal(expression, "std::cend(") || TextUtils.StartsWithOrdinal(expression, "cend("))
        {
            isIterator = true;
            beginParen = expression.IndexOf('(');
            if (Brackets.FindClosing(expression, beginParen) == expression.Length - 1)
            {
                collection = Brackets.GetContents(expression, beginParen, expression.Length - 1);
            }
        }
        else if (expression.Contains(".find("))
        {
            isIterator = true;
            findIndex = TextUtils.IndexOfOrdinal(expression, ".find(");
            findCollection = CodeParsing.GetExpressionBefore(expression, findIndex, ExpressionOptions.None);
            if (TextUtils.StartsWithOrdinal(expression, findCollection + "."))
            {
                collection = findCollection;
            }
        }
        else if (expression.Contains(".erase("))
        {
            isIterator = true;
            eraseIndex = TextUtils.IndexOfOrdinal(expression, ".erase(");
            eraseCollection = CodeParsing.GetExpressionBefore(expression, eraseIndex, ExpressionOptions.None);
            if (TextUtils.StartsWithOrdinal(expression, eraseCollection + "."))
            {
                collection = eraseCollection;
            }
        }
        else if (TextUtils.EndsWithOrdinal(expression, ".first"))
        {
            pairIndex = 0;
            firstDot = expression.LastIndexOf('.');
            firstCollection = CodeParsing.GetExpressionBefore(expression, firstDot, ExpressionOptions.None);
            if (TextUtils.StartsWithOrdinal(expression, firstCollection + "."))
            {
                collection = firstCollection;
            }
        }
        else if (TextUtils.EndsWithOrdinal(expression, ".second"))
        {
            pairIndex = 1;
            secondDot = expression.LastIndexOf('.');
            secondCollection = CodeParsing.GetExpressionBefore(expression, secondDot, ExpressionOptions.None);
            if (TextUtils.StartsWithOrdinal(expression, secondCollection + "."))
            {
                collection = secondCollection;
            }
        }
        string collectionType, collectionTypeArguments, collectionArrayPart;
        // The collection's type must be inferred with type arguments and no array part. Vector and
        // set iterators get the collection type plus "Iterator", with the same arguments. For maps
        // and unordered maps, an iterator keeps all the arguments, while ".first" or ".second"
        // takes argument pairIndex through GetPairElementType.
        if (collection.Length > 0 && TypeResolver.TryGetExpressionType(collection, out collectionType, out collectionTypeArguments, out collectionArrayPart, false, false) && collectionTypeArguments.Length > 0 && collectionArrayPart.Length == 0)
        {
            if (collectionType == CollectionTypes.GetTypeName(StlCollection.STLVector))
            {
                if (isIterator)
                {
                    typeName = collectionType + "Iterator";
                }
                else
                {
                    typeName = collectionType;
                }
                typeArguments = collectionTypeArguments;
                return true;
            }
            if (collectionType == CollectionTypes.GetTypeName(StlCollection.STLSet))
            {
                if (isIterator)
                {
                    typeName = collectionType + "Iterator";
                }
                else
                {
                    typeName = collectionType;
                }
                typeArguments = collectionTypeArguments;
                return true;
            }
            if (collectionType == CollectionTypes.GetTypeName(StlCollection.STLMap) || collectionType == CollectionTypes.GetTypeName(StlCollection.STLUnorderedMap))
            {
                if (isIterator)
                {
                    typeName = collectionType + "Iterator";
                    typeArguments = collectionTypeArguments;
                }
                else
                {
                    typeName = collectionType;
                    typeArguments = TypeAdjuster.GetPairElementType(collectionTypeArguments, pairIndex);
                }
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// The arithmetic and bitwise operator characters '+', '-', '*', '/', '|' and '&amp;'. The
    /// getter returns the same array instance on every call.
    /// </summary>
    public static char[] OperatorCharacters
    {
        get;
    } = new char[] { '+', '-', '*', '/', '|', '&' };
}
