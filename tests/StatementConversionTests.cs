/*
 * Converts C++ function bodies one statement at a time, without the window, and compares the Java
 * lines. ConvertBody places each body in a function after a shared block of declarations, so the
 * analysis passes have types to look up. It runs preprocessing and macro expansion, then every
 * analysis pass, then ConvertLine on each body line. Settings, FileConversionState, HelperFlags
 * and HelperClasses are static and shared. Each test resets the ones it depends on, so the tests
 * do not affect each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CPlusToJavaLogic;
using Xunit;

/// <summary>
/// Function bodies through the passes the program runs before conversion (Preprocessor.Process,
/// ExpandMacros, the four analysis passes), then StatementConversion.ConvertLine on each body line.
/// </summary>
public class StatementConversionTests
{
    /// <summary>
    /// Each declaration feeds a converter. swapValues and fill take int&amp;, so calls wrap those
    /// arguments in RefObject. Handler is a function-pointer typedef, so calls become invoke. Vec's
    /// operators map to add, addAssign, increment and toInt. Shape and Circle give dynamic_cast a
    /// hierarchy.
    /// </summary>
    private const string Types = "using namespace std;\nvoid swapValues(int& a, int& b);\nvoid fill(int* data, int n, int& filled);\ntypedef void (*Handler)(int);\nenum Color { Red, Green };\nstruct Vec\n{\n    int x;\n    Vec operator+(const Vec& o) const;\n    Vec& operator+=(const Vec& o);\n    Vec& operator++();\n    operator int() const;\n    int operator*() const;\n};\nclass Shape\n{\npublic:\n    virtual void draw() const = 0;\n};\nclass Circle : public Shape\n{\n};\n";

    /// <summary>
    /// Converts the body of "void run(parameters) { body }" and returns its lines; like the
    /// conversion pass, it leaves the analysed lines as they are (statements a converter inserts
    /// after a line come next).
    /// </summary>
    private static List<string> ConvertBody(string parameters, string body)
    {
        // Clears settings and per-file state so types recorded for one body do not carry into the
        // next.
        TestApp.ClearSettings();
        FileConversionState.Reset();
        string code = Types + "void run(" + parameters + ")\n{\n" + body + "\n}\n";
        // Process sets this through ref. It later decides what the Bodies pass receives as its
        // fourth argument.
        bool directives = false;
        code = Preprocessor.Process(code, true, false, "t.cpp", ref directives, new SymbolTable(), new CPlusToCSharpLogic.GlobalMacros());
        code = Preprocessor.ExpandMacros(code, "t.cpp");
        // Computed once on the expanded text and passed unchanged to every pass.
        bool declarationOnly = Analyzer.IsDeclarationOnly(code);
        // Enum.GetValues returns the members ordered by their numeric values, so the passes run in
        // that order.
        foreach (AnalysisPass pass in Enum.GetValues<AnalysisPass>())
        {
            // Only the Bodies pass can receive true here; every other pass gets false.
            Analyzer.Analyze(code, pass, declarationOnly, pass == AnalysisPass.Bodies && directives, "t.cpp");
        }
        // Listing "\r\n" before "\n" splits CRLF text without leaving a stray "\r" on each line.
        List<string> lines = code.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
        List<string> converted = new List<string>();
        // Passes the index of the line after the signature. The template puts the opening brace
        // there on its own line.
        StatementConversion.EnterFunction(lines, lines.FindIndex(l => l.StartsWith("void run(")) + 1);
        // Starts at the first body line, two after the signature, and stops before the last line
        // that is exactly "}". That line is run's closing brace because the template ends with it.
        // For a one-line body, the loop runs exactly once.
        for (int i = lines.FindIndex(l => l.StartsWith("void run(")) + 2; i < lines.FindLastIndex(l => l == "}"); i++)
        {
            string line = lines[i];
            // ConvertLine rewrites the line in place. It can produce several statements joined by
            // "\r\n" in one string, as the swapValues case shows, and that string stays one list
            // entry.
            StatementConversion.ConvertLine(ref line, lines, i);
            converted.Add(line);
        }
        // Lines a converter emptied are dropped, so index 0 is the first statement with output.
        return converted.Where(l => l.Length > 0).ToList();
    }

    [Fact]
    public void ConvertsAFunctionBodyAndRecordsItsHelperClasses()
    {
        // Turning every flag off first means HelperClasses.Generated holds only the helpers this
        // body asks for.
        HelperFlags.turnAllFlagsOff();
        List<string> lines = ConvertBody("std::vector<int>& v, const std::string& name, Shape* sh, Vec& r, int& total",
            "std::string a = \"abc\";\nstd::string b = a + name;\nif (a == b)\n    printf(\"%s\\n\", a.c_str());\n"
            + "std::map<std::string, int> m;\nm[\"one\"] = 1;\nv.push_back(3);\nsh->draw();\n"
            + "int n = v[0];\ndouble d = (double)n;\nint k = static_cast<int>(d);\nint j = int(d);\n"
            + "Shape* s = new Circle();\nCircle* c = dynamic_cast<Circle*>(s);\n"
            + "int arr[10];\nint* dyn = new int[n];\nVec* vs = new Vec[4];\nchar buf[20];\nstrcpy(buf, \"hi\");\n"
            + "int* q = (int*)malloc(sizeof(int) * 5);\nfree(s);\nVec t = r + r;\nauto f = [&](int z) { return z + n; };\n"
            + "std::vector<int> w(5, 0);\na[0] = 'x';\nscanf(\"%d\", &n);\ntotal = n;\nswapValues(n, total);");
        // Some expectations carry worked numbers and patterns. "char buf[20]" becomes "new
        // char[19]", one less than the C size. "malloc(sizeof(int) * 5)" becomes an int[5].
        // "free(s)" turns into "s = null". The lambda spreads over four entries. The scanf call
        // becomes a temporary read plus a null-guarded parse. The int& parameter total is assigned
        // through argValue.
        Assert.Equal(new[]
        {
            "String a = \"abc\";",
            "String b = a + name;",
            "if (a.equals(b))",
            "printf(\"%s\\n\", a);",
            "java.util.TreeMap<String, Integer> m = new java.util.TreeMap<String, Integer>();",
            "m.put(\"one\", 1);",
            "v.add(3);",
            "sh.draw();",
            "int n = v.get(0);",
            "double d = (double)n;",
            "int k = (int)d;",
            "int j = (int)d;",
            "Shape s = new Circle();",
            "Circle c = s instanceof Circle ? (Circle)s : null;",
            "int[] arr = new int[10];",
            "int[] dyn = new int[n];",
            "Vec[] vs = Arrays.initializeWithDefaultVecInstances(4);",
            "String buf = new String(new char[19]);",
            "buf = \"hi\";",
            "int[] q = new int[5];",
            "s = null;",
            "Vec t = r.add(r);",
            "auto f = (int z) =>",
            "{",
            "    return z + n;",
            "    };",
            "java.util.ArrayList<Integer> w = helpers.VectorHelper.initializedArrayList(5, 0);",
            "a = helpers.StringFunctions.changeCharacter(a, 0, 'x');",
            "String tempVar = ConsoleInput.scanfRead();",
            "if (tempVar != null)",
            "    n = Integer.parseInt(tempVar);",
            "total.argValue = n;",
            "helpers.RefObject<Integer> tempRef_n = new helpers.RefObject<Integer>(n);\r\nswapValues(tempRef_n, total);\r\nn = tempRef_n.argValue;",
        }, lines);
        // Checks the exact order and that no other helper was generated, for example none for the
        // TreeMap or the Circle cast.
        Assert.Equal(new[] { "Arrays.java", "VectorHelper.java", "RefObject.java", "StringFunctions.java", "ConsoleInput.java" }, HelperClasses.Generated.Select(h => h.FileName));
        // First() is Arrays.java, so the Vec array initializer lives in the Arrays helper.
        Assert.Contains("initializeWithDefaultVecInstances(", HelperClasses.Generated.First().Text);
        // The helper texts compile (Closeable.close and System.in.read throw IOException) and the reads stop at the end of the input.
        Assert.Contains("void deleteArray(T[] array) throws java.io.IOException", HelperClasses.Generated.First().Text);
        // Last() is ConsoleInput.java, by the order asserted above.
        string consoleInput = HelperClasses.Generated.Last().Text;
        Assert.DoesNotContain("= (char)System.in.read()", consoleInput);
        // (char)-1 is the char that an end-of-stream read of -1 becomes, so both loops compare
        // against it.
        Assert.Contains("while (nextChar != (char)-1 && (nextChar = read()) != (char)-1 && !Character.isWhitespace(nextChar))", consoleInput);
        Assert.Contains("while ((nextChar = read()) != (char)-1 && !Character.isWhitespace(nextChar))", consoleInput);
        // An interface helper is named after the word after "interface", not the rest of its text.
        RefObjectInterface.Add("public interface IntRef\r\n{\r\n\tint get();\r\n}");
        // Once an interface is added, its file comes first in Generated.
        string interfaceFile = HelperClasses.Generated.First().FileName;
        // Clears the interface and the flags before asserting, so a failing assert does not leave
        // them for later tests.
        RefObjectInterface.Clear();
        HelperFlags.turnAllFlagsOff();
        Assert.Equal("IntRef.java", interfaceFile);
    }

    /// <summary>
    /// Each row's parameters declare the names its statement uses. Only the first converted line is
    /// compared. Worked rows: strncpy from "src + 2" for 3 characters gives substring(2, 2 + 3),
    /// start plus count. Format index "{1}" becomes "%2$s" because Java positions count from one.
    /// "{{" and "}}" collapse to single braces, and "%" doubles to "%%". In fill(data, n + 1, n),
    /// only the third argument is an int&amp; parameter, so only that n is wrapped. An enum index
    /// is cast to int.
    /// </summary>
    [Theory]
    // VariableTypeInfo (strings, char pointers, containers, enums, function pointers) and Symbol (operators)
    [InlineData("std::string s, std::string t", "if (s < t)", "if (s.compareTo(t) < 0)")]
    [InlineData("std::string s", "if (s != \"q\")", "if ( ! s.equals(\"q\"))")]
    [InlineData("std::string s", "if (\"q\" == s)", "if (s.equals(\"q\"))")]
    [InlineData("const char* text", "const char* p = text + 1;", "String p = text.substring(1);")]
    [InlineData("char* p", "p[0] = 0;", "p = \"\";")]
    [InlineData("const std::vector<int>& cv", "int x = cv[0];", "int x = cv.get(0);")]
    [InlineData("std::map<std::string, int>& m", "int x = m[\"a\"];", "int x = m.get(\"a\");")]
    [InlineData("Vec a, Vec b", "if (a == b)", "if (a == b)")]
    [InlineData("Vec a, Vec b", "Vec c = a + b;", "Vec c = a.add(b);")]
    [InlineData("Vec a, Vec b", "a += b;", "a.addAssign(b);")]
    [InlineData("Vec a", "++a;", "a.increment();")]
    [InlineData("Vec a", "int i = (int)a;", "int i = a.toInt();")]
    [InlineData("Color c, int arr[]", "int k = arr[c];", "int k = arr[(int)c];")]
    [InlineData("Handler h", "h(2);", "h.invoke(2);")]
    [InlineData("Handler h", "h = onEvent;", "h =this.dorbevo_method_reference.onEvent;")]
    [InlineData("std::function<int(int)> fn", "int x = fn(3);", "int x = fn.invoke(3);")]
    [InlineData("int n, int* data", "fill(data, n + 1, n);", "helpers.RefObject<Integer> tempRef_n = new helpers.RefObject<Integer>(n);\r\nfill(data, n + 1, tempRef_n);\r\nn = tempRef_n.argValue;")]
    // CastConversion
    [InlineData("double d", "int k = static_cast<int>(d);", "int k = (int)d;")]
    [InlineData("int i", "Color c = static_cast<Color>(i);", "Color c = (Color)i;")]
    [InlineData("const void* p", "const Vec* v = (const Vec*)p;", "Vec v = (Vec)p;")]
    [InlineData("void* p", "char* c = (char*)p;", "String c = (String)p;")]
    [InlineData("Shape* s", "if (dynamic_cast<Circle*>(s) != 0)", "if (s instanceof Circle)")]
    [InlineData("Shape* s", "bool b = dynamic_cast<Circle*>(s) == 0;", "boolean b = !(s instanceof Circle);")]
    [InlineData("int n", "(n) = 1 + (int)Color(Color::Red);", "(n) = 1 + (int)Color::Red;")]
    [InlineData("int i", "float f = float(i) / 2;", "float f = (float)i / 2;")]
    // SizedArrays, VariableConversionHelper, CPlusHelperMethods
    [InlineData("int n", "int m[3][4];", "int[][] m = new int[3][4];")]
    [InlineData("int n", "int a[2][2] = {{1, 2}, {3, 4}};", "int[][] a = {{1, 2}, {3, 4}};")]
    [InlineData("int n", "char name[10] = \"abc\";", "String name = \"abc\";")]
    [InlineData("int n", "const wchar_t* w = L\"hi\";", "String w = \"hi\";")]
    [InlineData("int n", "char c = 'a';", "char c = 'a';")]
    [InlineData("char* p", "p = new char[3] {72, 105, 0};", "p = \"\" + (char)(72) + \"\" + (char)(105) + \"\";")]
    [InlineData("char* p", "p = new char[3] {'a', 'b',};", "p = \"ab\";")]
    [InlineData("int n", "std::string names[2];", "String[] names = Arrays.initializeWithDefaultStringInstances(2);")]
    [InlineData("int n", "int* q = (int*)calloc(n, sizeof(int));", "int[] q = new int[n];")]
    [InlineData("int n", "Vec* v = (Vec*)malloc(sizeof(Vec));", "Vec v = new Vec();")]
    [InlineData("int n", "Vec v(1);", "Vec v = new Vec(1);")]
    // CPlusCodeAnalysis.TryGetDefaultInitializer: a local object is default-constructed, unless enum or function pointer
    [InlineData("int n", "Vec v;", "Vec v = new Vec();")]
    [InlineData("int n", "std::string s;", "String s = \"\";")]
    [InlineData("int n", "Color c;", "Color c;")]
    [InlineData("int n", "Handler h;", "Handler h;")]
    [InlineData("int n", "std::vector<int> v;", "java.util.ArrayList<Integer> v = new java.util.ArrayList<Integer>();")]
    [InlineData("char* buf, const char* src", "strcat(buf, src);", "buf = buf + src;")]
    [InlineData("char* buf, const char* src", "char* d = strdup(src);", "String d = src;")]
    [InlineData("char* buf, const char* src", "strncpy(buf, src, 3);", "buf = src.substring(0, 3);")]
    [InlineData("char* buf, const char* src", "strncpy(buf, src + 2, 3);", "buf = src.substring(2, 2 + 3);")]
    [InlineData("std::string s, int n", "std::string t = std::format(\"{} and {}\", s, n);", "String t = String.format(\"%1$s and %2$s\", s, n);")]
    [InlineData("std::string s, int n", "std::string t = format(\"{1} {0}\", s, n);", "String t = String.format(\"%2$s %1$s\", s, n);")]
    [InlineData("int n", "std::string t = format(\"{{{}}} {}%\", n, n);", "String t = String.format(\"{%1$s} %2$s%%\", n, n);")]
    [InlineData("int n", "std::string t = format(\"{:05d} {:>05d} {:<4d} {:0>3d}\", n, n, n, n);", "String t = String.format(\"%1$05d %2$5d %3$-4d %4$03d\", n, n, n, n);")]
    [InlineData("char* buf", "gets(buf);", "buf = new Scanner(System.in).nextLine();")]
    [InlineData("std::vector<int>& v", "std::sort(v.rbegin(), v.rend());", "std::sort(v.begin(), v.end(), std::greater<int>());")]
    [InlineData("std::vector<int>& v", "std::sort(std::begin(v), std::end(v));", "std::sort(v.begin(), v.end());")]
    [InlineData("int n", "std::vector<std::vector<int>> g(3, std::vector<int>(4, 0));", "java.util.ArrayList<java.util.ArrayList<Integer>> g = helpers.VectorHelper.initializedArrayList(3, helpers.VectorHelper.initializedArrayList(4, 0));")]
    public void ConvertsEachStatementByItsConverters(string parameters, string body, string expected)
    {
        // A result spanning several entries is judged by its first entry only.
        Assert.Equal(expected, ConvertBody(parameters, body)[0]);
    }

    /// <summary>
    /// The capture list, "-&gt; int", mutable and noexcept are all dropped. A lambda with no
    /// parameter list gets "()" and stays on one line. Others show only their header, because the
    /// body goes on later entries.
    /// </summary>
    [Theory]
    [InlineData("auto g = [] { return 1; };", "auto g = () => { return 1; };")]
    [InlineData("auto h = [&](int x) -> int { return x * 2; };", "auto h = (int x) =>")]
    [InlineData("auto h = [&](int x) mutable noexcept { return x; };", "auto h = (int x) =>")]
    [InlineData("std::function<int(int)> h = [&](int x) { return x; };", "std::function<int(int)> h = (int x) =>")]
    public void Lambdas(string body, string expected)
    {
        // The int n parameter only fills the template; the lambdas do not use it.
        Assert.Equal(expected, ConvertBody("int n", body)[0]);
    }
}
