/*
 * Checks the analysis stage: a file is preprocessed and run through the Types, Members, Bodies and
 * Usages passes, then the static registries ClassMembers, GlobalMembers and NamespaceUsings are
 * queried for what was recorded. The theories call single classifiers of Analyzer and
 * CPlusCodeAnalysis on one line or snippet. The registries are shared across tests, so each test
 * that runs the passes empties them first through ClearRegistries.
 */
using System.Collections.Generic;
using System.Linq;
using CPlusToJavaLogic;
using Xunit;

public class AnalyzerTests
{
    /// <summary>
    /// Empties settings and the registries the passes fill, so names left by an earlier test cannot
    /// appear in the asserted lists.
    /// </summary>
    private static void ClearRegistries()
    {
        TestApp.ClearSettings();
        ClassMembers.Instance.Clear();
        GlobalMembers.Reset();
        NamespaceUsings.Reset();
    }

    /// <summary>
    /// Gives the final names of a class's methods in order; the asserts expect "this", and "super"
    /// for a derived class, ahead of the declared methods.
    /// </summary>
    private static string[] MethodNames(string qualifiedClassName) => ClassMembers.Instance.GetMethods(qualifiedClassName).Select(m => m._finalName).ToArray();

    /// <summary>
    /// Gives the final names of a class's fields; the asserts expect a derived class's own fields
    /// before those inherited from its base.
    /// </summary>
    private static string[] FieldNames(string qualifiedClassName) => ClassMembers.Instance.GetFields(qualifiedClassName).Select(f => f._finalName).ToArray();

    [Fact]
    public void FourPasses_RegisterTypesMembersAndGlobalsOfAFile()
    {
        ClearRegistries();
        // A namespace with a function-pointer typedef, an enum, a base class and a derived class,
        // a constructor and a method defined outside their classes, a global variable and a global
        // function, then a using-directive for the namespace.
        string cpp = string.Join("\r\n",
            "#include <string>",
            "namespace geometry",
            "{",
            "typedef void (*Callback)(int code);",
            "enum Color { Red, Green = 2, Blue };",
            "class Shape",
            "{",
            "public:",
            "    Shape(int sides);",
            "    virtual double area() const;",
            "protected:",
            "    int sideCount, native;",
            "};",
            "class Square : public Shape",
            "{",
            "    double side;",
            "public:",
            "    Square(double s) : Shape(4), side(s) {}",
            "    double area() const override;",
            "};",
            "Shape::Shape(int sides) : sideCount(sides)",
            "{",
            "}",
            "double Square::area() const",
            "{",
            "    return side * side;",
            "}",
            "int shape_count = 0;",
            "int count_shapes(int limit)",
            "{",
            "    return shape_count;",
            "}",
            "}",
            "using namespace geometry;",
            "");
        bool hasDirectives = false;
        string code = Preprocessor.Process(cpp, false, false, "shapes.cpp", ref hasDirectives, new SymbolTable(), new CPlusToCSharpLogic.GlobalMacros());
        code = Preprocessor.ExpandMacros(code, "shapes.cpp");
        // All four passes run over the same expanded code before any assert; only the Bodies pass
        // gets the flag that Process set.
        Analyzer.Analyze(code, AnalysisPass.Types, false, false, "shapes.cpp");
        Analyzer.Analyze(code, AnalysisPass.Members, false, false, "shapes.cpp");
        Analyzer.Analyze(code, AnalysisPass.Bodies, false, hasDirectives, "shapes.cpp");
        Analyzer.Analyze(code, AnalysisPass.Usages, false, false, "shapes.cpp");

        ClassMembers members = ClassMembers.Instance;
        // Lookups take '.'-qualified names; the enum's constants are registered as methods, so
        // Green's value does not appear in the list.
        Assert.Equal(UserDefinedTypeKind.FunctionPointerType, members.FindUserType("geometry.Callback", 0).Kind);
        Assert.Equal(new[] { "Red", "Green", "Blue" }, MethodNames("geometry.Color"));
        Assert.True(members.DerivesFrom(members.FindUserType("geometry.Square", 0), "Shape", -1));
        // The method defined outside its class is the one declared in it.
        Assert.Equal(new[] { "this", "area" }, MethodNames("geometry.Shape"));
        Assert.Equal(new[] { "this", "super", "area" }, MethodNames("geometry.Square"));
        // Shape's constructor is declared in the class and defined outside it; each class still
        // has exactly one.
        Assert.Single(members.GetConstructors("geometry.Shape"));
        Assert.Single(members.GetConstructors("geometry.Square"));
        // A Java keyword keeps the first pass's mark (the final pass renames it); the base's fields are inherited.
        Assert.Equal(new[] { "sideCount", "@native" }, FieldNames("geometry.Shape"));
        Assert.Equal(new[] { "side", "sideCount", "@native" }, FieldNames("geometry.Square"));
        // A field inherited by Square is found through Square and keeps its '@' mark.
        Assert.Equal("area", members.FindCalledMethod("Square.area()", true)._finalName);
        Assert.Equal("@native", members.FindReferencedField("Square.@native")._finalName);
        // The global variable and function are rewritten to be reached through the namespace's
        // Globals class; the empty second argument names no current member.
        string use = "total = shape_count + count_shapes(3);";
        GlobalMembers.ApplyReplacements(ref use, "");
        Assert.Equal("total = geometry.Globals.shape_count + geometry.Globals.count_shapes(3);", use);
        Assert.True(NamespaceUsings.IsKnownNamespace("geometry"));
        Assert.True(NamespaceUsings.HasUsing("geometry"));
    }

    [Fact]
    public void MembersPass_AccessLabelsAndNameConflicts()
    {
        ClearRegistries();
        // Pair is a struct, so first is public until the label; Outer is a class, so hidden is
        // private. Inner names both a nested class and a method, and native is a Java keyword.
        string code = string.Join("\r\n",
            "struct Pair",
            "{",
            "    int first;",
            "private:",
            "    int second;",
            "};",
            "class Outer",
            "{",
            "    int hidden;",
            "public:",
            "    class Inner",
            "    {",
            "    };",
            "    void Inner();",
            "    int native;",
            "};");
        foreach (AnalysisPass pass in new[] { AnalysisPass.Types, AnalysisPass.Members, AnalysisPass.Bodies, AnalysisPass.Usages })
        {
            Analyzer.Analyze(code, pass, false, false, "outer.h");
        }
        Assert.Equal(new[] { true, false }, ClassMembers.Instance.GetFields("Pair").Select(f => f._isPublic));
        Assert.Equal(new[] { false, true }, ClassMembers.Instance.GetFields("Outer").Select(f => f._isPublic));
        // A method named as a nested type gets the conflict tag; a Java keyword is renamed by the final pass only.
        Assert.Equal(new[] { "this", "Inner_Renamed" }, MethodNames("Outer"));
        Assert.Equal(new[] { "hidden", "native" }, FieldNames("Outer"));
    }

    /// <summary>
    /// The bool is what IsDeclarationOnly must return: true for the assignments, calls, stream
    /// output, control block and declaration followed by a statement, false for the type, function,
    /// template, access-label, include, static and qualified-definition lines.
    /// </summary>
    [Theory]
    [InlineData("x = y + 1;", true)]
    [InlineData("total += f(a, b);", true)]
    [InlineData("std::cout << x;", true)]
    [InlineData("int count = 0;\r\ncount++;", true)]
    [InlineData("if (x > 1)\r\n{\r\n    y = 2;\r\n}", true)]
    [InlineData("class A\r\n{\r\n};", false)]
    [InlineData("#include <vector>", false)]
    [InlineData("void f(int a);", false)]
    [InlineData("public:", false)]
    [InlineData("template <typename T>", false)]
    [InlineData("static int n = 0;", false)]
    [InlineData("int A::x = 1;", false)]
    [InlineData("int f(int a)\r\n{\r\n    return a;\r\n}", false)]
    public void IsDeclarationOnly_TellsLooseStatementsFromDeclarations(string code, bool statements)
    {
        try
        {
            Assert.Equal(statements, Analyzer.IsDeclarationOnly(code));
        }
        finally
        {
            // The static ConversionInput.IsSnippet flag is reset after each case, even when the
            // assert fails, so later tests start with it false.
            ConversionInput.IsSnippet = false;
        }
    }

    /// <summary>
    /// Arguments are the line, whether a block opens after it, the enclosing class and whether it
    /// follows a type declarator. A pure virtual "= 0;" declaration counts as a method header, and
    /// "x = 5;" is a field declaration only after a type declarator.
    /// </summary>
    [Theory]
    [InlineData("class Shape", true, "", false, LineType.ClassHeader)]
    [InlineData("struct Point", true, "", false, LineType.StructureHeader)]
    [InlineData("enum class Color", true, "", false, LineType.EnumHeader)]
    [InlineData("union Value", true, "", false, LineType.UnionHeader)]
    [InlineData("namespace geometry", true, "", false, LineType.NamespaceStatement)]
    [InlineData("double area() const", true, "Shape", false, LineType.StandardMethodHeader)]
    [InlineData("Shape(int sides)", true, "Shape", false, LineType.ConstructorMethodHeader)]
    [InlineData("Shape::Shape(int sides) : sideCount(sides)", true, "", false, LineType.ConstructorMethodHeader)]
    [InlineData("Shape(int sides);", false, "Shape", false, LineType.ConstructorMethodHeaderDeclaration)]
    [InlineData("virtual double area() const;", false, "Shape", false, LineType.StandardMethodHeaderDeclaration)]
    [InlineData("virtual double area() const = 0;", false, "Shape", false, LineType.StandardMethodHeader)]
    [InlineData("int sideCount;", false, "Shape", false, LineType.FieldDeclaration)]
    [InlineData("int x = f();", false, "", false, LineType.FieldDeclaration)]
    [InlineData("Point p({1, 2});", false, "", false, LineType.FieldDeclaration)]
    [InlineData("x = 5;", false, "", true, LineType.FieldDeclaration)]
    [InlineData("x = 5;", false, "", false, LineType.MethodLogic)]
    [InlineData("f(a, b);", false, "", false, LineType.MethodLogic)]
    [InlineData("Base::member;", false, "Shape", false, LineType.AccessRedeclaration)]
    [InlineData("namespace fs = std::filesystem;", false, "", false, LineType.NamespaceAlias)]
    public void GetLineType_ClassifiesLines(string line, bool opensBlock, string className, bool afterTypeDeclarator, LineType expected)
    {
        Assert.Equal(expected, CPlusCodeAnalysis.GetLineType(line, opensBlock, className, new List<string> { line }, 0, afterTypeDeclarator, ""));
    }

    /// <summary>
    /// Only public, private and protected are accepted, with space allowed before the colon; a
    /// label with code after it is rejected and found is then empty.
    /// </summary>
    [Theory]
    [InlineData("public:", "public")]
    [InlineData("  private :", "private")]
    [InlineData("protected:", "protected")]
    [InlineData("internal:", "")]
    [InlineData("public: int x;", "")]
    public void IsAccessLabel_AcceptsTheJavaLabelsOnly(string line, string access)
    {
        Assert.Equal(access.Length > 0, CPlusCodeAnalysis.IsAccessLabel(line, out string found));
        Assert.Equal(access, found);
    }

    /// <summary>
    /// The int is the type nesting depth: a qualified name such as Square::area, a constructor or a
    /// destructor counts only at depth 0, while an unqualified function, even with std:: types,
    /// does not.
    /// </summary>
    [Theory]
    [InlineData("double Square::area() const", 0, true)]
    [InlineData("double Square::area() const", 1, false)]
    [InlineData("Shape::Shape(int sides)", 0, true)]
    [InlineData("Shape::~Shape()", 0, true)]
    [InlineData("int count_shapes(int limit)", 0, false)]
    [InlineData("std::string name(std::vector<int> v)", 0, false)]
    public void IsOutOfClassMemberDefinition_NeedsAQualifiedNameAtNamespaceLevel(string line, int typeDepth, bool expected)
    {
        Assert.Equal(expected, CPlusCodeAnalysis.IsOutOfClassMemberDefinition(line, typeDepth));
    }
}
