/*
 * Each test converts one C++ snippet with cleared settings, changes a single option through the
 * Miscellaneous Options dialog (GenerationOptionTests.SetMiscOptions), checks that the matching
 * Options property took the new value, and converts the same snippet again. Both results come from
 * SnippetConverterTests.ConvertInMainWindow, which converts as the main window does. Each test
 * starts and ends with TestApp.ClearSettings, so the changed option doesn't carry over to later
 * tests.
 */
using Avalonia.Headless.XUnit;
using Dorbevo;
using Xunit;

/// <summary>
/// The Miscellaneous Options, each set in its dialog and tried on a snippet converted as the main
/// window converts it.
/// </summary>
public class ConversionOptionTests
{
    [AvaloniaFact]
    public void KeywordRenamingTag_RenamesJavaKeywordsUsedAsNames()
    {
        // The snippet uses the Java keywords final, native, boolean and abstract as variable,
        // function, parameter and member names, alongside final as a C++ class and method
        // specifier and std::byte.
        const string code = "int final = 1;\nvoid native(int boolean) { final += boolean; }\nclass A final { void f() const final; };\n"
            + "struct S { int abstract; };\nint g(S s) { std::byte b; return s.abstract; }\n";
        TestApp.ClearSettings();
        string java = SnippetConverterTests.ConvertInMainWindow(code);
        // With default settings, a clashing name gets the suffix "_Keyword".
        Assert.Contains("public static int final_Keyword = 1;", java);
        Assert.Contains("public static void native_Keyword(int boolean_Keyword)", java);
        Assert.Contains("final_Keyword += boolean_Keyword;", java);
        // Member access through another variable is renamed in the same way as the declaration.
        Assert.Contains("return s.abstract_Keyword;", java);
        // 'final' as C++ specifier and std::byte are no names.
        Assert.Contains("class A final", java);
        Assert.Contains("byte b;", java);

        // With the prefix option and the tag "Kw_", final becomes Kw_final instead of
        // final_Keyword.
        GenerationOptionTests.SetMiscOptions(dialog =>
        {
            dialog.txtKeywordRenamingTag.Text = "Kw_";
            dialog.optKeywordRenamingPrefix.IsChecked = true;
        });
        Assert.Equal("Kw_", Options.KeywordRenaming.Keyword_Conflict_Renaming_Tag);
        java = SnippetConverterTests.ConvertInMainWindow(code);
        Assert.Contains("public static int Kw_final = 1;", java);
        Assert.Contains("Kw_final += Kw_boolean;", java);
        TestApp.ClearSettings();
    }

    [AvaloniaFact]
    public void IncludeCommentedDefineMacros_Off_DropsTheOriginalDefines()
    {
        const string code = "#define SQ(x) ((x)*(x))\n#define DEBUG\nint h(int a) { return SQ(a); }\n";
        TestApp.ClearSettings();
        // By default each #define is kept as a comment, and the output joins lines with \r\n.
        Assert.Contains("//#define SQ(x) ((x)*(x))\r\n//#define DEBUG", SnippetConverterTests.ConvertInMainWindow(code));

        GenerationOptionTests.SetMiscOptions(dialog => dialog.chkIncludeCommentedDefineMacro.IsChecked = false);
        Assert.False(Options.CppInput.Include_Commented_Define_Macro);
        string java = SnippetConverterTests.ConvertInMainWindow(code);
        Assert.DoesNotContain("#define", java);
        // With the option off, the macro body is still expanded in place: SQ(a) becomes ((a)*(a)).
        Assert.Contains("return ((a)*(a));", java);
        TestApp.ClearSettings();
    }

    [AvaloniaFact]
    public void TrueFalseMacrosToLiterals_Off_KeepsTheirCValues()
    {
        const string code = "#define TRUE 1\n#define FALSE 0\nint ok = TRUE;\nint bad = FALSE;\n";
        TestApp.ClearSettings();
        // By default, TRUE and FALSE are replaced by the Java literals true and false.
        Assert.Contains("int ok = true;", SnippetConverterTests.ConvertInMainWindow(code));

        GenerationOptionTests.SetMiscOptions(dialog => dialog.chkTrueFalseMacrosToBoolLiterals.IsChecked = false);
        Assert.False(Options.CppInput.Convert_True_False_Macros_To_Bool_Literals_Always);
        string java = SnippetConverterTests.ConvertInMainWindow(code);
        // With the option off, the macros become int constants of DefineConstants and are read
        // through that class.
        Assert.Contains("int ok = DefineConstants.TRUE;", java);
        Assert.Contains("int bad = DefineConstants.FALSE;", java);
        Assert.Contains("public static final int TRUE = 1;", java);
        TestApp.ClearSettings();
    }

    [AvaloniaFact]
    public void UnsignedIntegerTypes_WarnByDefault_MaskReadsWithBitmasking()
    {
        const string code = "int f(unsigned short s, unsigned char b, unsigned int u, unsigned long long w)\n{\n    unsigned short t = s;\n    t += 1;\n    long long y = u >> 2;\n    return s + ~b + (int)(w + y) + t;\n}\n"
            + "struct R { unsigned char code; int next() { return code + 1; } };\n";
        // The expected warning text comes from GetNoteLine with an empty second argument. Because
        // the snippet uses ~ and >> on unsigned values, the default output must start with that
        // warning.
        string warning = Convert_Program_Status.GetNoteLine(Convert_Program_Status.Conversion_Result_Codes_Enum.BitwiseNotOrShiftRightOperationsYieldDifferentResults, "");
        TestApp.ClearSettings();
        string java = SnippetConverterTests.ConvertInMainWindow(code);
        Assert.StartsWith(warning, java);
        // By default, the expression is left exactly as written.
        Assert.Contains("return s + ~b + (int)(w + y) + t;", java);

        GenerationOptionTests.SetMiscOptions(dialog => dialog.optUnsignedTypeToSignedWithBitmasking.IsChecked = true);
        Assert.True(Options.JavaOutput.Convert_Unsigned_Integer_To_Smallest_Signed_Type_With_Bitmasking);
        java = SnippetConverterTests.ConvertInMainWindow(code);
        Assert.DoesNotContain(warning, java);
        // A copy, an assignment and unsigned long long are not masked.
        Assert.Contains("short t = s;\r\n        t += 1;\r\n        long y = (u & 0xFFFFFFFFL) >> 2;", java);
        Assert.Contains("return (s & 0xFFFF) + ~(b & 0xFF) + (int)(w + y) + (t & 0xFFFF);", java);
        // A field read inside a member function is masked too.
        Assert.Contains("return (code & 0xFF) + 1;", java);
        TestApp.ClearSettings();
    }
}
