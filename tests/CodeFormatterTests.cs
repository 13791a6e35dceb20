/*
 * Tests the last formatting pass, feeding CodeFormatter.Format text shaped like the earlier
 * passes' output and comparing the whole result, trailing line break included. The tests share
 * static state: ConversionInput.IsSnippet, the options that TestApp.ClearSettings resets, and the
 * method list of OrphanedMethods, aliased here as StubClasses. A test that changes any of these
 * puts it back itself. The orphaned-method test depends on order, because formatting a source file
 * stores the method bodies that a later header or stub class receives.
 */
using System.Linq;
using Xunit;
using StubClasses = OrphanedMethods;

/// <summary>
/// The final pass (CodeFormatter.Format, LorriVikMain.Execute) over text shaped as the earlier
/// passes leave it: code lines without indentation, comment lines with their own, and the
/// passes' markers.
/// </summary>
public class CodeFormatterTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts as a file conversion even if
    /// an earlier snippet test failed before resetting the flag.
    /// </summary>
    public CodeFormatterTests()
    {
        // File conversions unless a test says otherwise: a snippet conversion leaves this set.
        ConversionInput.IsSnippet = false;
    }

    private static string Lines(params string[] lines) => string.Join("\r\n", lines);

    [Fact]
    public void Format_GivesIndentedJavaWithAnnotationsLambdasAndMethodReferences()
    {
        string converted = Lines(
            "package shapes;", "", "",
            "public class Shape", "{", "    // the area", "public virtual double area()", "{", "return 0;", "}", "}",
            "public class Circle extends Shape", "{", "public override double area()", "{",
            "if(r > 0)", "r = Base::scale(r);",
            "Function<Double, Double> f = (x) => x * 2;",
            "Runnable g = this.dorbevo_method_reference.reset;",
            "return DorbevoGlobalScope.twice(f.apply(r)); // doubled", "}", "}");

        string java = CodeFormatter.Format(converted, "Circle.cpp", false);

        // The expected text collapses the two blank lines after the package line to one and drops
        // virtual. It turns override into @Override and Base:: into Base., and => into ->. The
        // method-reference marker becomes this::reset and DorbevoGlobalScope becomes Globals.
        Assert.Equal(Lines(
            "package shapes;", "",
            "public class Shape", "{", "    // the area", "    public double area()", "    {", "        return 0;", "    }", "}",
            "public class Circle extends Shape", "{", "    @Override", "    public double area()", "    {",
            "        if (r > 0)", "            r = Base.scale(r);",
            "        Function<Double, Double> f = (x) -> x * 2;",
            "        Runnable g = this::reset;",
            "        return Globals.twice(f.apply(r)); // doubled", "    }", "}", ""), java);
    }

    [Theory]
    [InlineData(false, "String s = \"say \\\"hi\\\"\" + \"\\r\\n\" +\r\n\"bye\";")]
    [InlineData(true, "String s = \"\"\"\r\nsay \"hi\"\r\nbye\"\"\";")]
    public void RawStrings_BecomeTextBlocksOnlyWithTheOption(bool textBlocks, string expected)
    {
        TestApp.ClearSettings();
        Options.JavaOutput.Convert_Raw_String_Literals_To_Java_15_Text_Blocks = textBlocks;

        string java = CodeFormatter.Format("String s = \"DorbevoTempRawStringOpenTagsay DorbevoTempRawStringDoubleQuotehiDorbevoTempRawStringDoubleQuoteDorbevoTempRawStringStringLiteralLineJoinbyeDorbevoTempRawStringCloseTag\";", "a.cpp", false);

        // Options are cleared before the assert, so a failing case leaves no text-block setting
        // for other tests.
        TestApp.ClearSettings();
        Assert.Equal(expected + "\r\n", java);
    }

    [Theory]
    [InlineData("x = nullptr == NULL;", "x = null == null;")]
    [InlineData("x = std::max(a, b);", "x = max(a, b);")]
    [InlineData("Base::init(b ? Outer::Inner::f : g);", "Base.init(b ? Outer.Inner::f : g);")]
    [InlineData("const bool mainline = true;", "final boolean mainline = true;")]
    [InlineData("inline void f();", "void f();")]
    [InlineData("f (\"bool ::\");", "f(\"bool ::\");")]
    public void LeftoverCppWords_BecomeJava(string line, string expected)
    {
        // In the third case only the last :: stays, as a method reference, while Base:: and
        // Outer:: become dots. The sixth case shows text inside a string literal is left alone.
        Assert.Equal(expected + "\r\n", CodeFormatter.Format(line, "a.cpp", false));
    }

    [Fact]
    public void MethodsDefinedOutsideTheirClass_GoIntoTheClassOrAStubClass()
    {
        StubClasses.Clear();
        string source = Lines(
            "double Circle.area() // Dorbevo Orphaned Method Implementation area:",
            "{", "return r * r;", "}",
            "void Orphan.run() // Dorbevo Orphaned Method Implementation run:",
            "{", "go();", "}");
        string header = Lines(
            "public class Circle", "{", "//Dorbevo Method Implementation Not FoundCircle-area", "}");

        // The source file formats to a bare line break because both bodies are taken out and
        // stored.
        Assert.Equal("\r\n", CodeFormatter.Format(source, "Circle.cpp", false));
        // The header's marker names Circle-area, so the stored area body replaces it.
        Assert.Equal(Lines("public class Circle", "{", "    double area()", "    {", "        return r * r;", "    }", "}", ""),
            CodeFormatter.Format(header, "Circle.h", false));

        // Orphan has no class in either file, so it is recorded as needing a stub class.
        Assert.Equal(new[] { "Orphan" }, StubClasses.ClassNames.ToArray());
        string stub = "public class Orphan\r\n{";
        StubClasses.AppendMethods(ref stub, "Orphan", "");
        // Cleared so the stored run body cannot reach later tests.
        StubClasses.Clear();
        Assert.Equal(Lines("public class Orphan", "{", "// TODO TASK: The declaration of the following method implementation was not found:",
            "    void run()", "    {", "        go();", "    }", "}", ""), CodeFormatter.Format(stub + "\r\n}", "", false));
        // Without a dash in the marker nothing is looked up; the marker still goes and the note is written once.
        Assert.Equal(Lines("// TODO TASK: The implementation of the following method was not found:", "// // note", ""),
            CodeFormatter.Format("//Dorbevo Method Implementation Not FoundSquare // note", "Square.h", false));
    }

    [Fact]
    public void Snippet_AddsAClassForAMethodWhoseClassIsNotInIt()
    {
        ConversionInput.IsSnippet = true;
        string java = CodeFormatter.Format(Lines("void Orphan.run() // Dorbevo Orphaned Method Implementation run:", "{", "go();", "}", "int x;"), "", true);
        // The method name without a namespace after it is read the same way.
        string withoutColon = CodeFormatter.Format(Lines("void Orphan.run() // Dorbevo Orphaned Method Implementation run", "{", "go();", "}", "int x;"), "", true);
        ConversionInput.IsSnippet = false;

        // In snippet mode the orphan's class goes after the remaining code, after a blank line,
        // and, unlike file output, no line break ends the text.
        Assert.Equal(Lines("int x;", "", "public class Orphan", "{", "    void run()", "    {", "        go();", "    }", "}"), java);
        Assert.Equal(java, withoutColon);
    }
}
