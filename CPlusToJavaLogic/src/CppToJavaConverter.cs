/*
 * Holds the constants and static state shared by the C++ to Java conversion, and two entry points:
 * one scans code for C++/CLI syntax and one preprocesses source lines. ContainsCppCliSyntax checks
 * each line, with its comment stripped, against a keyword list and against System:: type names.
 * PreprocessLines changes the list in place in three steps: custom replacements first, then
 * ApplyLineTransforms, then FinalizeLines. The static fields keep their values between calls until
 * ClearKnownNames or ResetUsingNamespaceStdSeen clears them.
 */
using System;

public static partial class CppToJavaConverter {

    /// <summary>
    /// Public marker texts for the process-only regions, their suspended parts and the end of a
    /// header file.
    /// </summary>
    public const string ProcessOnlyStartMarker = "Dorbevo Process Only Start";
    public const string ProcessOnlyEndMarker = "Dorbevo Process Only End";
    public const string ProcessOnlySuspendStartMarker = "Dorbevo Process Only Suspend Start";
    public const string ProcessOnlySuspendEndMarker = "Dorbevo Process Only Suspend End";
    public const string HeaderFileEndMarker = "Dorbevo Header File End";
    /// <summary>
    /// Internal placeholder tags for parts of raw string literals.
    /// </summary>
    internal const string RawStringOpenTag = "DorbevoTempRawStringOpenTag";
    internal const string RawStringCloseTag = "DorbevoTempRawStringCloseTag";
    internal const string RawStringDoubleQuote = "DorbevoTempRawStringDoubleQuote";
    internal const string RawStringBackslash = "DorbevoTempRawStringBackslash";
    internal const string RawStringStringLiteralLineJoin = "DorbevoTempRawStringStringLiteralLineJoin";

    private const string BraceInitializerMarker = "DorbevoBraceInitializer";

    /// <summary>
    /// Static flag that stays set across conversions until ResetUsingNamespaceStdSeen clears it;
    /// IsUsingNamespaceStdSeen reads it.
    /// </summary>
    private static bool usingNamespaceStdSeen;

    private static readonly System.Collections.Generic.IReadOnlyList<string> SmartPointerTypes = new System.Collections.Generic.List<string>() {"std::shared_ptr", "shared_ptr", "std::unique_ptr", "unique_ptr"};
    private static readonly System.Collections.Generic.IReadOnlyList<string> MakeSharedFunctions = new System.Collections.Generic.List<string>() {"std::make_shared", "make_shared"};

    private static readonly char[] OperatorChars = new char[]{'&', '|', '!', '~', '(', '[', ',', '%', '^', '+', '-', '*', '/', '=', '<', '>'};

    private static readonly System.Collections.Generic.IReadOnlyList<string> StdStringTypes = new System.Collections.Generic.List<string>() {"std::string", "std::basic_string<char>", "std::basic_string<unsigned char>", "std::wstring", "std::basic_string<wchar_t>", "std::u8string", "std::basic_string<char8_t>", "std::u16string", "std::basic_string<char16_t>", "std::basic_string<byte>"};

    private static System.Collections.Generic.List<TypeEntry> typeEntries;

    private static readonly System.Collections.Generic.HashSet<string> filteredKeywords = new System.Collections.Generic.HashSet<string>();

    /// <summary>
    /// Static set of names that IsKnownName checks; it is emptied only by ClearKnownNames.
    /// </summary>
    private static System.Collections.Generic.HashSet<string> knownNames = new System.Collections.Generic.HashSet<string>();

    internal static void ClearKnownNames() {
    knownNames.Clear();
    }

    internal static void ResetUsingNamespaceStdSeen() {
    usingNamespaceStdSeen = false;
    }

    internal static bool IsKnownName(string name) {
    return knownNames.Contains(name);
    }

    internal static bool IsUsingNamespaceStdSeen => usingNamespaceStdSeen;

    /// <summary>
    /// ContainsCppCliSyntax searches each line for these entries as words. Some entries are
    /// two-word phrases and some end in '&lt;'.
    /// </summary>
    private static readonly System.Collections.Generic.List<string> CppCliKeywords = new System.Collections.Generic.List<string>() {"ref class", "ref struct", "value class", "value struct", "interface class", "interface struct", "gcnew", "safe_cast<", "cli::safe_cast<", "cli::array", "generic<typename", "generic<class", "property int", "property String", "virtual property", "cli::pin_ptr"} ;

    private static readonly char[] StatementBoundaryChars = new char[]{'"', '\'', ';', '}', '{', '[', '('};

    /// <summary>
    /// Maps each C++ alternative operator spelling to its symbol, for example "not_eq" to "!=".
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, string> AlternativeOperatorTokens = new System.Collections.Generic.Dictionary<string, string>() {{"and", "&&"}, {"and_eq", "&="}, {"bitand", "&"}, {"bitor", "|"}, {"compl", "~"}, {"not", "!"}, {"not_eq", "!="}, {"or", "||"}, {"or_eq", "|="}, {"xor", "^"}, {"xor_eq", "^="}};

    private static string pendingText = "";

    /// <summary>
    /// Runs once, before the class is first used, and fills filteredKeywords with the C++ keywords
    /// that are not also Java keywords.
    /// </summary>
    static CppToJavaConverter() {
    foreach (string keyword in Keywords.CppKeywords) {
    if (!Keywords.JavaKeywords.Contains(keyword)) {
    filteredKeywords.Add(keyword);
    }
    }
    }

    public static bool ContainsCppCliSyntax(string code, out string offendingLine) {
        System.Collections.Generic.List<string> lines = StringHelper.SplitLines(code);
        // Starts at -1 because the loop increments before reading, so it visits every index from 0
        // to Count - 1.
        int lineIndex = -1;
        while (lineIndex < lines.Count - 1) {
        lineIndex++;
        string line = lines[lineIndex];
        // Lines where IsAtToken finds the line-comment token at position 0 are skipped entirely.
        if (!StringHelper.IsAtToken(line, 0, CommentHandler.LineCommentToken, true, true)) {
        string comment = "";
        // Removes any trailing comment so that a keyword inside a comment does not flag the line.
        CommentHandler.StripComment(ref line, out comment);
        foreach (string keyword in CppCliKeywords) {
        // Returns on the first keyword found and reports the line with its comment already
        // stripped.
        if (StringHelper.IndexOfWord(line, keyword, 0, true) > -1) {
            offendingLine = line;
            return true;
        }
        }
        int findIndex = -1;
        // Each search starts one past the previous match: the first search starts at 0, and later
        // ones cannot find the same match again.
        while ((findIndex = StringHelper.IndexOfWord(line, "System::", findIndex + 1, true)) > -1) {
        string type = TypeParser.ReadTypeName(line, findIndex);
        switch (type) {
        // These System value types flag the line without checking what follows them.
        case "System::Int32":
        case "System::Int16":
        case "System::Int64":
        case "System::SByte":
        case "System::UInt32":
        case "System::UInt16":
        case "System::UInt64":
        case "System::Double":
        case "System::Single":
        case "System::Boolean":
        case "System::Decimal":
        case "System::DateTime":
        case "System::Char":
        case "System::Byte":
            offendingLine = line;
            return true;
        default:
            // For any other System:: name, a '^' or '<' as the next non-whitespace character after
            // the name also flags the line.
            int endIndex = findIndex + type.Length;
            // When the name reaches the end of the line there is no following character to check.
            if (endIndex < line.Length) {
            char c = StringHelper.NextNonWhitespaceChar(line, endIndex);
            if (c == '^' || c == '<') {
            offendingLine = line;
            return true;
            }
            }
            break;
        }
        }
        }
        }

        // With no match, the out value is an empty string and the result is false.
        offendingLine = "";
        return false;
    }

    /// <summary>
    /// Joins the namespace qualifier and the type qualifier with a dot. For example, "Outer"
    /// and "Inner" give "Outer.Inner", "" and "Inner" give "Inner", and "Outer" and "" give
    /// "Outer". When both are empty the result is empty.
    /// </summary>
    private static string GetQualifiedScopeName(EnclosureStack<NamespaceEnclosure> namespaceStack, EnclosureStack<TypeEnclosure> typeStack) {
    string name = "";

    string namespaceName = namespaceStack.QualifiedName;
    string typeName = typeStack.QualifiedName;

    if (namespaceName.Length > 0) {
    name = namespaceName;
    if (typeName.Length > 0) {
    name += "." + typeName;
    }
    } else {
    name = typeName;
    }

    return name;
    }

    public static void PreprocessLines(System.Collections.Generic.List<string> lines) {
    // Custom replacements are tried only when some are configured, and they run before the other
    // transforms see the lines.
    if (ConversionSettings.CustomReplacements.Count > 0) {
    for (int i = 0; i < lines.Count; i++) {
    // Empty lines are skipped. A line is written back only when Apply reports a change.
    if (lines[i].Length > 0) {
    string line = lines[i];
    if (CustomReplacements.Apply(ref line)) {
     lines[i] = line;
    }
    }
    }
    }
    // The transforms run before FinalizeLines, and both edit the same list in place.
    ApplyLineTransforms(lines);
    FinalizeLines(lines);
    }
}
