/*
 * Runs C++ lines through Preprocessor.Process and then Preprocessor.ExpandMacros and compares the
 * text, converts single types with TypeConversion.ConvertType, and converts a snippet to see
 * friend declarations vanish. Settings are cleared before each case so earlier tests cannot change
 * the rules applied.
 */
using Xunit;

/// <summary>
/// The second cleanup pass (Preprocessor.ExpandMacros) runs the first commit's line rules where
/// round 1 had written its own, and TypeConversion.ConvertType its primitive-type rules (ConvertPrimitiveTypes).
/// </summary>
public class CleanupPassTwoTests
{
    /// <summary>
    /// Line endings are normalised to '\n' and the text trimmed, so expected strings can use '\n'
    /// and a removed line compares as an empty string.
    /// </summary>
    private static string SecondPass(string code)
    {
        TestApp.ClearSettings();
        bool directives = false;
        string firstPass = Preprocessor.Process(code, true, false, "", ref directives, new SymbolTable(), new CPlusToCSharpLogic.GlobalMacros());
        return Preprocessor.ExpandMacros(firstPass, "").Replace("\r\n", "\n").Trim();
    }

    [Theory]
    [InlineData("DWORD dw = 1;", "unsigned int dw = 1;")]
    [InlineData("PULONGLONG pl;", "unsigned long long * pl;")]
    [InlineData("bool ok = a not_eq b;", "bool ok = a != b;")]
    [InlineData("const wchar_t* w = L\"hi\";", "const wchar_t* w = \"hi\";")]
    [InlineData("char c = L'a';", "char c = 'a';")]
    [InlineData("std::float64_t d = 1.5;", "double d = 1.5;")]
    [InlineData("auto s = _T(\"x\");", "auto s = \"x\";")]
    [InlineData("template class std::vector<int>;", "")]
    [InlineData("struct Point p;", "Point p;")]
    [InlineData("enum class E;", "enum class E;")]
    [InlineData("x=(a, b);", "a;\nx = b;")]
    [InlineData("T*p = 0;", "T *p = 0;")]
    [InlineData("asm(\"nop\");", "// TODO TASK: Java does not allow embedded assembly instructions:\n//asm(\"nop\");")]
    [InlineData("namespace lib\n{\ninline namespace v1\n{\n}\n}", "namespace lib\n{\n// TODO TASK: There is no equivalent in Java to inline namespaces:\nnamespace v1\n{\n}\n}")]
    public void SecondPassRunsTheFirstCommitsLineRules(string cpp, string expected)
    {
        Assert.Equal(expected, SecondPass(cpp));
    }

    [Theory]
    [InlineData("long long", "long")]
    [InlineData("long", "int")]
    [InlineData("char unsigned", "byte")]
    [InlineData("void*", "Object")]
    [InlineData("const std::string&", "String")]
    [InlineData("std::vector<long long>", "java.util.ArrayList<Long>")]
    [InlineData("ptrdiff_t", "long")]
    [InlineData("std::intptr_t", "long")]
    [InlineData("std::uintptr_t", "long")]
    public void ConvertTypeUsesThePrimitiveTypeRules(string cpp, string java)
    {
        TestApp.ClearSettings();
        // ConvertType rewrites its argument in place; for example "long long" becomes long and
        // "long" becomes int.
        TypeConversion.ConvertType(ref cpp);
        Assert.Equal(java, cpp);
    }

    [Fact]
    public void FriendDeclarationsAreDropped()
    {
        TestApp.ClearSettings();
        var converter = new SnippetConverter("class Holder\n{\n    friend class Point;\n    int v;\n};\nclass Point\n{\n};", false, "", false);
        converter.Convert();
        Assert.DoesNotContain("friend", converter.Result);
        Assert.Contains("private int v;", converter.Result);
    }
}
