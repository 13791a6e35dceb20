/*
 * Converts C++ through the whole pipeline (Process, ExpandMacros, the four analysis passes,
 * CodeConverter.Convert) and checks the Java lines of the file and of the namespace's Globals
 * class, then tests the single converters for class headers, base lists, enums, typedefs, include
 * guards, generic and assert rewrites, global replacements and namespace references.
 * ConvertAsProgram resets the static global and per-file state before each run. Messages drains
 * the queued message comments, so a test calls it before a conversion to discard old ones and
 * after it to read only the new ones.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CPlusToJavaLogic;
using Xunit;

/// <summary>Issue 5: the conversion pass (CodeConverter.Convert) and the declaration converters it drives.</summary>
public class CodeConverterTests
{
    /// <summary>
    /// One header holding an include guard, a typedef and an alias, enums with and without values,
    /// a struct, an abstract class whose constructor, destructor and static field are defined
    /// outside it, a derived class whose inline method uses a global variable and function, a
    /// template class with nested types, and the global definitions.
    /// </summary>
    private const string Source = @"#ifndef SHAPES_H
#define SHAPES_H
namespace geo
{
    typedef int Count;
    using Size = int;
    enum Color { Red, Green, Blue };
    enum Level { Low = 1, Mid, High = 10 };
    struct Point
    {
        int x;
    };
    class Shape
    {
    public:
        Shape(int id);
        virtual ~Shape();
        virtual double area() const = 0;
    private:
        int id;
        static int count;
    };
    class Circle : public Shape
    {
    public:
        double area() const override { total++; return twice(1); }
    };
    template <typename T>
    class Box
    {
    public:
        T value;
        class Node
        {
        };
        enum Mode { On };
    };
    int total = 0;
    int twice(int a)
    {
        return a * 2;
    }
    Shape::Shape(int id) : id(id)
    {
    }
    Shape::~Shape()
    {
    }
    int Shape::count = 0;
}
#endif
";

    /// <summary>Runs the passes before formatting as the program does; returns the trimmed lines of the file and of Globals.</summary>
    private static (List<string> File, List<string> Globals) ConvertAsProgram(string source)
    {
        // Globals code, global replacements and per-file state are static, so they are cleared so
        // that only this source's declarations are present.
        GlobalMembers.ClearGlobalsCode();
        GlobalMembers.Reset();
        FileConversionState.Reset();
        var symbols = new SymbolTable();
        var macros = new CPlusToCSharpLogic.GlobalMacros();
        bool directives = false;
        string code = Preprocessor.Process(source, false, false, "shapes.h", ref directives, symbols, macros);
        code = Preprocessor.ExpandMacros(code, "shapes.h");
        Analyzer.Analyze(code, AnalysisPass.Types, false, false, "shapes.h");
        Analyzer.Analyze(code, AnalysisPass.Members, false, false, "shapes.h");
        Analyzer.Analyze(code, AnalysisPass.Bodies, false, directives, "shapes.h");
        Analyzer.Analyze(code, AnalysisPass.Usages, false, false, "shapes.h");
        // Globals is read for the namespace geo only, which is the namespace of the sources whose
        // Globals lines are checked.
        code = CodeConverter.Convert(code, false, false, false, directives, "shapes.h", symbols, macros);
        return (Lines(code), Lines(Globals.GetCode("geo")));
    }

    /// <summary>
    /// Trim also strips a '\r' left by "\r\n" endings; blank lines are dropped so asserts ignore
    /// indentation and spacing.
    /// </summary>
    private static List<string> Lines(string text) => text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();

    [Fact]
    public void ConvertsDeclarationsOfAFile()
    {
        TestApp.ClearSettings();
        var (file, globals) = ConvertAsProgram(Source);

        // The include guard is removed.
        Assert.Equal("package geo;", file[0]);
        Assert.DoesNotContain(file, l => l.Contains("typedef") || l.Contains("namespace"));
        // SkipWhile finds the header line and Take the lines after it, so each block is compared
        // in order wherever it sits in the file.
        Assert.Equal(new[] { "public enum Color", "{", "Red,", "Green,", "Blue;", "}" }, file.SkipWhile(l => l != "public enum Color").Take(6));
        // Level's unset constants count on from the previous value, so Mid after Low = 1 gets 2;
        // an enum with explicit values also gets an intValue field.
        Assert.Equal(new[] { "Low(1),", "Mid(2),", "High(10);", "private int intValue;" }, file.SkipWhile(l => l != "Low(1),").Take(4));
        Assert.Equal(new[] { "public class Point", "{", "public int x;", "}" }, file.SkipWhile(l => l != "public class Point").Take(4));
        // The implementations outside the class take the place of their declarations.
        Assert.Equal(new[] { "public abstract class Shape", "{", "public Shape(int id)", "{", "this.id = id;", "}",
            "public abstract virtual double area();", "private int id;", "private static int count = 0;", "}" },
            file.SkipWhile(l => l != "public abstract class Shape").Take(10));
        // Inside the derived class's inline method the global variable and function are reached
        // through geo.Globals; Skip(2) passes the method header and its brace.
        Assert.Contains("public override double area()", file);
        Assert.Equal(new[] { "geo.Globals.total++;", "return geo.Globals.twice(1);" }, file.SkipWhile(l => l != "public override double area()").Skip(2).Take(2));
        Assert.Contains("public class Box<T>", file);
        Assert.Equal(new[] { "public class Node", "{", "}", "public enum Mode" }, file.SkipWhile(l => l != "public class Node").Take(4));
        Assert.DoesNotContain(file, l => l.Contains("Shape::"));
        // Globals gets its own package line and holds the global variable as a static field and
        // the global function as a static method.
        Assert.Equal(new[] { "package geo;", "public class Globals", "{", "public static int total = 0;", "public static int twice(int a)", "{", "return a * 2;", "}", "}" }, globals);
    }

    /// <summary>
    /// The process-only code is not converted, and the first commit's per-line transforms run before
    /// the statements are converted: ConvertCppIdioms and ReplaceAlternativeOperatorTokens in ExpandMacros (make_shared, nullptr, alternative
    /// operator tokens), ConvertStdLibraryTypes in PreprocessLines (std exception types).
    /// </summary>
    [Fact]
    public void LineTransformsRunBeforeConversion()
    {
        TestApp.ClearSettings();
        // The source starts with a block marked process-only, which must not appear in the output;
        // run is a global function, so its body is checked in the Globals lines.
        var (file, globals) = ConvertAsProgram("//Dorbevo Process Only Start\nclass Imported\n{\n};\n//Dorbevo Process Only End\n"
            + "namespace geo\n{\nint run(int a, int b)\n{\n    auto q = std::make_shared<Box>(2);\n"
            + "    if (q==nullptr and a) throw std::runtime_error(\"none\");\n    return a;\n}\n}");
        Assert.DoesNotContain(file, l => l.Contains("Imported"));
        // Skip(5) passes the package line, class header, brace, method header and its brace,
        // leaving the first two body lines.
        Assert.Equal(new[] { "Box q = new Box(2);", "if (q == null && a)" }, globals.Skip(5).Take(2));
        Assert.Contains(globals, l => l.EndsWith("RuntimeException(\"none\");"));
    }

    /// <summary>
    /// A '::' or nested namespace becomes a lower-cased dotted package, the option gives the
    /// package when there is no namespace, with neither the class comes first, and a namespace
    /// holding only a global function gives the file no package.
    /// </summary>
    [Theory]
    [InlineData("namespace Geo::Shapes\n{\nclass A\n{\n};\n}", "", "package geo.shapes;")]
    [InlineData("namespace Geo\n{\nnamespace Shapes\n{\nclass A\n{\n};\n}\n}", "", "package geo.shapes;")]
    [InlineData("class A\n{\n};", "my.pkg", "package my.pkg;")]
    [InlineData("class A\n{\n};", "", "public class A")]
    [InlineData("namespace Geo\n{\nint f()\n{\nreturn 1;\n}\n}\nclass A\n{\n};", "", "public class A")]
    public void NamespacesAsPackages(string source, string packageIfNoNamespace, string firstLine)
    {
        TestApp.ClearSettings();
        Options.PackageAndFileOptions.PackageNameIfNoNamespaces = packageIfNoNamespace;
        Assert.Equal(firstLine, ConvertAsProgram(source).File[0]);
        TestApp.ClearSettings();
    }

    /// <summary>The message comments queued by the last conversion.</summary>
    private static string Messages()
    {
        var output = new StringBuilder();
        // The tests call this once to discard earlier messages and again to read only the new
        // ones, which relies on WritePendingNotes taking the notes out of the queue.
        MessageLogger.WritePendingNotes(output);
        return output.ToString().Trim();
    }

    [Theory]
    [InlineData("class A<int>", "public class A", "// TODO TASK: C++ template specialization is removed, since Java generics cannot be specialized:")]
    [InlineData("class A : public std::enable_shared_from_this<A>", "public class A", "")]
    [InlineData("class A : public B, public std::enable_shared_from_this<A>", "public class A : public B", "")]
    public void ClassHeaders(string header, string expected, string message)
    {
        Messages();
        ClassDeclarationConverter.ConvertClassHeader(ref header, "A", 0, "class", false, "", false);
        Assert.Equal(expected, header);
        Assert.Equal(message, Messages());
    }

    /// <summary>
    /// ConvertBaseTypes strips the base list from the header, adds each base to parents and reports
    /// the inheritance kind; an unlabelled base takes private or public from defaultIsPublic, and
    /// only an explicit private or protected label queues a warning.
    /// </summary>
    [Theory]
    [InlineData("class A : private B", false, "PrivateInheritance", "// WARNING: Java has no concept of private inheritance:")]
    [InlineData("class A : protected B", false, "ProtectedInheritance", "// WARNING: Java has no concept of protected inheritance:")]
    [InlineData("class A : B", false, "PrivateInheritance", "")]
    [InlineData("class A : B", true, "PublicInheritance", "")]
    public void BaseTypes(string header, bool defaultIsPublic, string inheritance, string message)
    {
        Messages();
        var parents = new List<BaseTypeReference>();
        ClassDeclarationConverter.ConvertBaseTypes(ref header, defaultIsPublic, parents, out var result);
        Assert.Equal(("class A", inheritance, "B"), (header, result.ToString(), parents.Single().Name));
        Assert.Equal(message, Messages());
    }

    /// <summary>
    /// Body lines are separated by '|'. Once any constant has a value, all get one, counting on
    /// from the last: B after A = 5 is 6, A before B = 3 is 0, and B after 0x10 is 17; such enums
    /// also get an intValue field, plain ones do not.
    /// </summary>
    [Theory]
    [InlineData("A, B", "A,|B;")]
    [InlineData("A = 5, B", "A(5),|B(6);|private int intValue;")]
    [InlineData("A,|B = 3", "A(0),|B(3);|private int intValue;")]
    [InlineData("A = 0x10,|B", "A(0x10),|B(17);|private int intValue;")]
    public void EnumBodies(string body, string expected)
    {
        // The header is processed first, then each line between '{' and '};' (indexes 2 to Count -
        // 2) with the whole list and its index, and FinishEnum completes the output.
        var visitor = new BaseStructUnionClassToJavaInterfaceVisitor();
        var helpers = new ConversionHelpersClasses();
        string header = "enum E", origin = "";
        visitor.ProcessEnumHeader(ref header, helpers, new Stack<string>(), ref origin);
        var lines = new List<string> { header, "{" };
        lines.AddRange(body.Split('|'));
        lines.Add("};");
        var output = new StringBuilder();
        for (int i = 2; i < lines.Count - 1; i++)
        {
            string comment = "";
            visitor.ProcessEnumBodyLine(lines[i], helpers, lines, i, output, "", ref comment, out _);
        }
        visitor.FinishEnum(lines[2], output);
        Assert.Equal("public enum E", header);
        Assert.Equal(expected.Split('|'), Lines(output.ToString()).Take(expected.Split('|').Length));
    }

    [Fact]
    public void EnumHeaderSplitsOffAQualifiedUnderlyingType()
    {
        string header = "enum class Color : std::uint8_t", origin = "";
        new BaseStructUnionClassToJavaInterfaceVisitor().ProcessEnumHeader(ref header, new ConversionHelpersClasses(), new Stack<string>(), ref origin);
        Assert.Equal("public enum Color", header);
    }

    /// <summary>
    /// The typedef keyword goes; an untagged block takes the trailing name while a tag is kept, the
    /// closing brace gains a semicolon and the name line is marked ignore.
    /// </summary>
    [Theory]
    [InlineData("typedef struct", "struct", "struct Pair")]
    [InlineData("typedef enum Tag", "enum", "enum Tag")]
    public void TypedefBlocks(string header, string keyword, string expected)
    {
        var lines = new List<string> { header, "{", "int a;", "}", "Pair;" };
        TypedefConverter.ConvertTypedefDeclaration(ref header, lines, 0, keyword);
        Assert.Equal((expected, "};", "ignore"), (header, lines[3], lines[4]));
    }

    /// <summary>
    /// The cases show the #ifndef line kept, a valueless #define and the matching #endif (even with
    /// a trailing comment) marked ignore, a #define with a value kept, the third case, where int b
    /// follows the #endif, left unchanged, and commentedPart set every time.
    /// </summary>
    [Theory]
    [InlineData("#ifndef X_H|#define X_H|#endif|int a;", true, "#ifndef X_H|ignore|ignore|int a;")]
    [InlineData("#ifndef X_H|#define X_H|int a;|#endif // X_H", true, "#ifndef X_H|ignore|int a;|ignore")]
    [InlineData("#ifndef X_H|#define X_H|int a;|#endif|int b;", false, "#ifndef X_H|#define X_H|int a;|#endif|int b;")]
    [InlineData("#if !defined(X_H)|#define X_H 1|#endif", true, "#if !defined(X_H)|#define X_H 1|ignore")]
    public void IncludeGuards(string text, bool removed, string expected)
    {
        var lines = text.Split('|').ToList();
        bool commentedPart = false;
        Assert.Equal(removed, CppToJavaConverter.IfndefDefineGuard(lines[0], lines, 0, ref commentedPart));
        Assert.True(commentedPart);
        Assert.Equal(expected, string.Join("|", lines));
    }

    /// <summary>
    /// Upper-case TRUE, FALSE and OR and a bare NULL take Java forms while NULL followed by '('
    /// stays; a one-argument assert becomes a Java assert statement and a two-argument one is left
    /// alone.
    /// </summary>
    [Theory]
    [InlineData("x = TRUE OR FALSE;", "x = true | false;")]
    [InlineData("p = NULL; f(NULL(1));", "p = null; f(NULL(1));")]
    [InlineData("@assert(x > 0);", "assert x > 0;")]
    [InlineData("@assert(x, y);", "@assert(x, y);")]
    [InlineData("ASSERT(x > 0);", "assert x > 0;")]
    public void GenericConversionsAndAsserts(string text, string expected)
    {
        TestApp.ClearSettings();
        CppToJavaConverter.GenericConversions(ref text, false);
        CppToJavaConverter.AssertConversions(ref text);
        Assert.Equal(expected, text);
    }

    /// <summary>
    /// A registered global is qualified with its namespace's Globals, also when written with '::';
    /// it stays untouched when called with two arguments here or when the current member has the
    /// same name.
    /// </summary>
    [Theory]
    [InlineData("x = helper(1);", "run", "x = app.Globals.helper(1);")]
    [InlineData("x = app::helper(1);", "run", "x = app.Globals.helper(1);")]
    [InlineData("helper(1, 2);", "run", "helper(1, 2);")]
    [InlineData("x = helper(1);", "helper", "x = helper(1);")]
    public void GlobalsReachedThroughGlobals(string text, string member, string expected)
    {
        GlobalMembers.Reset();
        GlobalMembers.AddReplacement("helper", "app", true, 1, 1);
        GlobalMembers.ApplyReplacements(ref text, member);
        Assert.Equal(expected, text);
    }

    [Fact]
    public void GlobalsReachedThroughATrailingNamespacePart()
    {
        // Registered under lib.app, a reference through only the trailing part app:: gets the full
        // lib.app.Globals, for each occurrence in the line.
        GlobalMembers.Reset();
        GlobalMembers.AddReplacement("helper", "lib.app", true, 0, 1);
        string text = "x = app::helper() + app::helper();";
        GlobalMembers.ApplyReplacements(ref text, "run");
        Assert.Equal("x = lib.app.Globals.helper() + lib.app.Globals.helper();", text);
    }

    [Theory]
    [InlineData("b::T x = b::T();", "a::b::T x = a::b::T();")]
    [InlineData("b::U z;", "b::U z;")]
    public void PartialNamespaceReferences(string text, string expected)
    {
        // With T registered in a.b and a using for a, a reference through b:: is expanded to
        // a::b::, while the unregistered b::U is kept.
        NamespaceUsings.Reset();
        NamespaceUsings.AddType("a.b", "T");
        NamespaceUsings.AddUsing("a");
        NamespaceUsings.ShortenReferences(ref text);
        Assert.Equal(expected, text);
    }

    /// <summary>Java has no prototypes: a global function's declaration is dropped; its definition goes to Globals.</summary>
    [Fact]
    public void GlobalPrototypesAreDropped()
    {
        TestApp.ClearSettings();
        var (file, globals) = ConvertAsProgram("namespace geo\n{\nvoid reset();\nclass A\n{\n};\nvoid reset()\n{\n}\n}\n");
        Assert.DoesNotContain(file, l => l.Contains("reset"));
        Assert.Contains("public static void reset()", globals);
    }

    /// <summary>Every C++ type becomes a Java class, so a base is extended; a second base cannot be.</summary>
    [Fact]
    public void BasesAreExtended()
    {
        TestApp.ClearSettings();
        var file = ConvertAsProgram("class Shape { public: Shape(int id) : id(id) {} virtual double area() const = 0; private: int id; };\n"
            + "class Square : public Shape { };\nclass I { public: virtual void f() = 0; };\nclass K : public I, public Shape { };\n").File;
        Assert.Contains("public class Square extends Shape", file);
        Assert.Equal(new[] { "// TODO TASK: Multiple inheritance is not available in Java:", "public class K extends I" }, file.SkipWhile(l => !l.Contains("Multiple")).Take(2));
    }

    /// <summary>Fields, parameters and return types take their Java types: const and references go, pointers are references.</summary>
    [Fact]
    public void DeclaredTypesAreJavaTypes()
    {
        TestApp.ClearSettings();
        // Skip(5) passes Vec's three lines and Bag's header and brace. In the method, const and
        // references are removed, pointers become plain references, the unnamed Vec& keeps only
        // its type, unsigned int becomes int, and a note line is expected before it.
        var file = ConvertAsProgram("class Vec { };\nclass Bag\n{\npublic:\n    std::vector<int> items;\n    static const int N = 5;\n"
            + "    std::map<std::string, Vec*> index;\n    char* label;\n    const std::string& name(const std::vector<int>& xs, Vec* v, Vec&, unsigned int n) const;\n};\n").File;
        Assert.Equal(new[] { "public java.util.ArrayList<Integer> items;", "public static final int N = 5;", "public java.util.TreeMap<String, Vec> index;",
            "public String label;", Convert_Program_Status.GetNoteLine(Convert_Program_Status.Conversion_Result_Codes_Enum.BitwiseNotOrShiftRightOperationsYieldDifferentResults, ""),
            "public String name(java.util.ArrayList<Integer> xs, Vec v, Vec, int n);" }, file.Skip(5).Take(6));
    }

    /// <summary>A field is final only when the field itself is const, not what it points to; a sized array field is allocated, a pointer to pointers is an array.</summary>
    [Theory]
    [InlineData("const char* label;", "public String label;")]
    [InlineData("char* const p;", "public final String p;")]
    [InlineData("const Vec& r;", "public Vec r;")]
    [InlineData("int const m = 2;", "public final int m = 2;")]
    [InlineData("int a[2][3];", "public int[][] a = new int[2][3];")]
    [InlineData("int b[2] = {1, 2};", "public int[] b = {1, 2};")]
    [InlineData("Vec** pp;", "public Vec[][] pp;")]
    [InlineData("Vec::x;", "// TODO TASK: The following line could not be converted:")]
    public void Fields(string field, string expected)
    {
        TestApp.ClearSettings();
        // File[5] is the first line of Bag's body, after Vec's three lines and Bag's header and
        // brace.
        Assert.Equal(expected, ConvertAsProgram("class Vec { };\nclass Bag\n{\npublic:\n    " + field + "\n};\n").File[5]);
    }

    /// <summary>A non-const reference to a built-in type is a RefObject holder in the header as in the body and the calls.</summary>
    [Fact]
    public void ReferenceParametersAreHolders()
    {
        TestApp.ClearSettings();
        // shapeCount is a global int passed by non-const reference, so grow's first parameter
        // becomes helpers.RefObject<Integer> and its uses go through argValue, while the const
        // reference k stays a plain int.
        var globals = ConvertAsProgram("namespace geo\n{\nint shapeCount = 0;\nvoid grow(int& n, const int& k)\n{\n    n++;\n}\nvoid run()\n{\n    grow(shapeCount, 1);\n}\n}\n").Globals;
        Assert.Equal(new[] { "public static void grow(helpers.RefObject<Integer> n, int k)", "{", "n.argValue++;" }, globals.SkipWhile(l => !l.Contains("grow(")).Take(3));
    }
}
