using Avalonia.Headless.XUnit;
using Xunit;

/// <summary>
/// Declarations in the Snippet Converter, converted as the main window's Convert button does.
/// </summary>
public class DeclarationRuleTests
{
    private const string Loop = "void f(std::vector<int> v)\n{\n    unsigned short s = 3;\n    for (size_t i = 0; i < v.size(); i++)\n    {\n        s++;\n    }\n    if (int z = s; z > 2)\n    {\n        s = 0;\n    }\n    if (bool odd = f2(s))\n    {\n        s = 1;\n    }\n}\n";

    /// <summary>
    /// A two-word built-in type is written once, by the unsigned option; the variable a for or
    /// if header declares gets its Java type (the if's init statement or declaration goes before it,
    /// the declared variable being its condition).
    /// </summary>
    [AvaloniaFact]
    public void TwoWordTypesAndHeaderDeclarations()
    {
        TestApp.ClearSettings();
        string java = SnippetConverterTests.ConvertInMainWindow(Loop);
        Assert.Contains("        short s = 3;", java);
        Assert.Contains("        for (int i = 0; ", java);
        Assert.Contains("        int z = s;\r\n        if (z > 2)", java);
        Assert.Contains("        boolean odd = f2(s);\r\n        if (odd)", java);
        Options.JavaOutput.Convert_Unsigned_Integer_To_Next_Larger_Signed_Type = true;
        Assert.Contains("        int s = 3;", SnippetConverterTests.ConvertInMainWindow(Loop));
        TestApp.ClearSettings();
    }

    /// <summary>
    /// An auto variable or function takes the type of a new expression, a known variable or an
    /// arithmetic expression of elements, and an iterator loop over a vector becomes a for-each loop.
    /// </summary>
    [AvaloniaFact]
    public void AutoTakesTheInferredType()
    {
        TestApp.ClearSettings();
        string java = SnippetConverterTests.ConvertInMainWindow("class Foo\n{\n};\nauto make()\n{\n    return new Foo();\n}\n"
            + "int f(std::vector<int> v, int count)\n{\n    auto p = new Foo();\n    auto n = count;\n    auto w = v;\n    auto total = v[0] + v[1];\n"
            + "    for (auto it = v.begin(); it != v.end(); ++it)\n    {\n        n++;\n    }\n    return n;\n}\n");
        Assert.Contains("    public static Foo make()", java);
        Assert.Contains("        Foo p = new Foo();\r\n        int n = count;\r\n        java.util.ArrayList<Integer> w = v;\r\n        int total = v.get(0) + v.get(1);\r\n        for (int it : v)", java);
    }

    [AvaloniaFact]
    public void EnumCaseLabelsAreUnqualified()
    {
        TestApp.ClearSettings();
        string java = SnippetConverterTests.ConvertInMainWindow("enum class Color { Red, Green };\nint f(Color c)\n{\n    switch (c)\n    {\n    case Color::Red:\n        return 1;\n    case Color::Green:\n        return 2;\n    }\n    return 0;\n}\n");
        Assert.Contains("            case Red:", java);
        Assert.Contains("            case Green:", java);
    }

    /// <summary>An empty destructor, in its class or outside it, has no Java counterpart.</summary>
    [AvaloniaFact]
    public void EmptyDestructorsAreDropped()
    {
        TestApp.ClearSettings();
        string java = SnippetConverterTests.ConvertInMainWindow("class Shape\n{\npublic:\n    virtual ~Shape() {}\n    virtual double area() const = 0;\n};\n"
            + "class Bag\n{\npublic:\n    ~Bag();\n    int n;\n};\nBag::~Bag()\n{\n}\n");
        Assert.DoesNotContain("close()", java);
        Assert.Contains("public abstract class Shape\r\n{\r\n    public abstract double area();", java);
    }
}
