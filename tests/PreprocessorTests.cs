using System.Collections.Generic;
using Xunit;

/// <summary>
/// The preprocessing passes as the converters run them: Preprocessor.Process, then
/// Preprocessor.ExpandMacros, with a new SymbolTable and MacroTable for the file.
/// </summary>
public class PreprocessorTests
{
    private static string Run(string code, out SymbolTable symbols)
    {
        // Reading the constants hands them over, so no test sees those of another.
        _ = DefineConstants.ConvertedCode;
        FileConversionState.Reset();
        bool hasDirectives = false;
        symbols = new SymbolTable();
        string firstPass = Preprocessor.Process(code, true, false, "", ref hasDirectives, symbols, new CPlusToCSharpLogic.GlobalMacros());
        return Preprocessor.ExpandMacros(firstPass, "").Replace("\r\n", "\n");
    }

    private static string Run(string code) => Run(code, out _);

    [Fact]
    public void ProcessAndExpandMacrosPrepareAFile()
    {
        TestApp.ClearSettings();
        string code = """
            //Dorbevo Process Only Start
            #define SHARED_LIMIT 7
            typedef long shared_id;
            //Dorbevo Process Only End
            /*
             * Geometry helpers.
             */
            #include <string>
            #define MAX_SIZE 100
            #define PI 3.14159
            #define NAME "shapes"
            #define SQUARE(x) ((x) * (x))
            #define ADD(a, b) \
                ((a) + (b))
            typedef unsigned int u32;
            using Int = int;
            #ifdef WIDE
            typedef double real;
            #else
            typedef float real;
            #endif
            Int area(u32 w,
                     u32 h)
            {
                real r = SQUARE(w) + ADD(w, h); shared_id id = SHARED_LIMIT;
                u32 *none = NULL;
                const char* raw = R"(a "quoted" word)";
                return r * PI + MAX_SIZE;
            }
            """;

        string result = Run(code, out SymbolTable symbols);

        Assert.Equal("""
            //Dorbevo Process Only Start
            //Dorbevo Process Only End
             // * Geometry helpers.
            #define SQUARE(x) ((x) * (x))
            #define ADD(a, b) ((a) + (b))
            // WARNING: Java has no unsigned integer types, so bitwise complement and right shift operations on values of unsigned C++ types may yield different results.
            typedef unsigned int u32;
            using int = int;
            #if WIDE
            typedef double real;
            #else
            typedef float real;
            #endif
            int area(unsigned int w, unsigned int h)
            {
            float r = ((w) * (w)) + ((w) + (h));
            long id = DefineConstants.SHARED_LIMIT;
            unsigned int *none = null;
            const char* raw = "DorbevoTempRawStringOpenTaga DorbevoTempRawStringDoubleQuotequotedDorbevoTempRawStringDoubleQuote wordDorbevoTempRawStringCloseTag";
            return r * DefineConstants.PI + DefineConstants.MAX_SIZE;
            }
            """, result);
        Assert.Equal("\r\n\r\npublic final class DefineConstants\r\n{\r\n"
            + "\tpublic static final int SHARED_LIMIT = 7;\r\n\tpublic static final int MAX_SIZE = 100;\r\n"
            + "\tpublic static final double PI = 3.14159;\r\n\tpublic static final String NAME = \"shapes\";\r\n}\r\n", DefineConstants.ConvertedCode);
        Assert.Equal("unsigned int", symbols.FindType("u32").Type);
        Assert.Equal("int", symbols.FindType("Int").Type);
        Assert.Equal("long", symbols.FindType("shared_id").Type);
        Assert.Equal("float", symbols.FindType("real").Type);
    }

    [Theory]
    [InlineData("#define X 100", "", "public static final int X = 100;")]
    [InlineData("#define X 2.5", "", "public static final double X = 2.5;")]
    [InlineData("#define X 1.5f", "", "public static final float X = 1.5f;")]
    [InlineData("#define X 10L", "", "public static final long X = 10L;")]
    [InlineData("#define X 0x1F", "", "public static final int X = 0x1F;")]
    [InlineData("#define X \"s\"", "", "public static final String X = \"s\";")]
    [InlineData("#define X 'c'", "", "public static final char X = 'c';")]
    [InlineData("#define X (1 << 4)\nint y = X;", "#define X (1 << 4)\nint y = (1 << 4);", "")]
    [InlineData("#define TRUE 1", "", "")]
    [InlineData("#ifdef W\n#define X (1 << 4)\n#else\nint y = X;\n#endif", "#if W\n#define X (1 << 4)\n#else\n// TODO TASK: The following #define macro was defined in a preprocessor conditional and cannot be replaced in-line: X\nint y = X;\n#endif", "")]
    public void DefinesOfLiteralsBecomeConstants(string code, string expected, string constant)
    {
        TestApp.ClearSettings();

        Assert.Equal(expected, Run(code));
        Assert.Equal(constant.Length == 0 ? "" : "\r\n\r\npublic final class DefineConstants\r\n{\r\n\t" + constant + "\r\n}\r\n", DefineConstants.ConvertedCode);
    }

    [Theory]
    [InlineData(true, "#define STR(x) #x\ns = STR(hi);", "#define STR(x) #x\ns = \"hi\";")]
    [InlineData(true, "#define CAT(a, b) a ## b\nint CAT(my, var);", "#define CAT(a, b) a ## b\nint myvar;")]
    [InlineData(true, "#define LOG(f, ...) printf(f, __VA_ARGS__)\nLOG(\"%d %d\", 1, 2);", "#define LOG(f, ...) printf(f, __VA_ARGS__)\nprintf(\"%d %d\", 1, 2);")]
    [InlineData(true, "#define check(x) check((x) != 0)\ncheck(a);", "#define check(x) check((x) != 0)\ncheck((a) != 0);")]
    [InlineData(true, "#ifdef W\n#define SQ(x) ((x) * (x))\n#else\ny = SQ(2);\n#endif", "#if W\n#define SQ(x) ((x) * (x))\n#else\n// TODO TASK: The following #define macro was defined in a preprocessor conditional and cannot be replaced in-line: SQ\ny = SQ(2);\n#endif")]
    [InlineData(true, "#define F() 1\ny = F(2);", "#define F() 1\ny = F(2);")]
    [InlineData(false, "#define SQ(x) ((x) * (x))\ny = SQ(2);", "// NOTE: The following #define macro was ignored:\n#define SQ(x) ((x) * (x))\ny = SQ(2);")]
    public void FunctionMacrosExpandWhenTheOptionSaysSo(bool expand, string code, string expected)
    {
        TestApp.ClearSettings();
        Options.CppInput.Expand_Function_Macros_Inline = expand;

        Assert.Equal(expected, Run(code));
        TestApp.ClearSettings();
    }

    [Theory]
    [InlineData("", "")]
    [InlineData("int a = 1; int b = 2;", "int a = 1;\nint b = 2;")]
    [InlineData("if (x) return;", "if (x)\nreturn;")]
    [InlineData("int a = 1 +\n    2;", "int a = 1 + 2;")]
    [InlineData("s = \"ab\"\\\n\"cd\";", "s = \"ab\" + \"cd\";")]
    [InlineData("/*\n * note\n */\nint a;", " // * note\nint a;")]
    [InlineData("int a = 1 +", "// TODO TASK: The following line has invalid syntax:\n//int a = 1 +")]
    [InlineData("template<typename T>\nconcept Small = sizeof(T) < 4;", "// TODO TASK: C++20 concepts are not converted:\n//template<typename T>\n//concept Small = sizeof(T) < 4;")]
    [InlineData("([](int a) { return a; })(5);", "([](int a) { return a; } )(5);")]
    [InlineData("template <typename T> requires ::std::integral<T> void f(T t);", "// TODO TASK: C++20 constraints are not converted:\ntemplate<typename T> requires::std::integral<T>\nvoid f(T t);")]
    [InlineData("int a =\n#ifdef X\n1;\n#endif", "// Dorbevo: the conversion stopped: a preprocessor directive interrupts the statement:\n// int a =\n")]
    public void StatementsAreSplitAndJoined(string code, string expected)
    {
        TestApp.ClearSettings();

        Assert.Equal(expected, Run(code));
    }

    [Theory]
    [InlineData("typedef int A, B;\nB b;", "typedef int A;\ntypedef int  B;\nint b;")]
    [InlineData("typedef struct { int x; } Point;", "struct Point\n{\n    int x;\n    };")]
    [InlineData("typedef struct Node { int v; } Node, *PNode;", "struct Node\n{\n    int v;\n    };\ntypedef Node Node;\ntypedef Node  *PNode;")]
    [InlineData("namespace ns {\ntypedef int T1;\n}\nns::T1 a;\nT1 b;", "namespace ns\n{\ntypedef int T1;\n}\nint a;\nT1 b;")]
    [InlineData("void f()\n{\ntypedef double D;\nD d;\n}\nD e;", "void f()\n{\ntypedef double D;\ndouble d;\n}\nD e;")]
    [InlineData("if (i == std::string::npos) i = 0;", "if (i == -1)\ni = 0;")]
    [InlineData("enum Color { Red };\nint c = Color::Red;", "enum Color\n{\n    Red\n    };\nint c = Color::Red;")]
    public void TypedefsAndQualifiedNamesResolveInTheirScope(string code, string expected)
    {
        TestApp.ClearSettings();

        Assert.Equal(expected, Run(code));
    }

    /// <summary>The first pass records the name before each '[', also on a line that starts with one.</summary>
    [Fact]
    public void NamesBeforeBracketsAreRecorded()
    {
        TestApp.ClearSettings();
        Run("[](int b[3]) {};");

        Assert.True(CppToJavaConverter.IsKnownName("b"));
    }

    [Fact]
    public void ProcessOnlyCodeComesFromTheImportedNamespaces()
    {
        var definitions = new Dictionary<string, string> { { "geometry", "#define SIDES 4" }, { "other", "int z;" } };

        Assert.Equal("\r\n#define SIDES 4", Preprocessor.GetProcessOnlyCode("import geometry;\nimport <vector>;\nint a; import other;\n", definitions));
    }
}
