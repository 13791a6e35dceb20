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
    private const string Types = "enum Color { Red, Green };\nstruct Vec\n{\n    int x;\n    Vec operator+(const Vec& o) const;\n};\nclass Shape\n{\npublic:\n    virtual void draw() const = 0;\n};\nclass Circle : public Shape\n{\n};\n";

    /// <summary>Converts the body of "void run(parameters) { body }" and returns its lines.</summary>
    private static List<string> ConvertBody(string parameters, string body)
    {
        string code = Types + "void run(" + parameters + ")\n{\n" + body + "\n}\n";
        bool directives = false;
        code = Preprocessor.Process(code, true, false, "t.cpp", ref directives, new _g1591(), new CPlusToCSharpLogic.GlobalMacros());
        code = Preprocessor.ExpandMacros(code, "t.cpp");
        bool declarationOnly = Analyzer.IsDeclarationOnly(code);
        foreach (AnalysisPass pass in Enum.GetValues<AnalysisPass>())
        {
            Analyzer.Analyze(code, pass, declarationOnly, pass == AnalysisPass.Bodies && directives, "t.cpp");
        }
        List<string> lines = code.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
        int first = lines.FindIndex(l => l.StartsWith("void run(")) + 2;
        int last = lines.FindLastIndex(l => l == "}");
        for (int i = first; i < last; i++)
        {
            string line = lines[i];
            StatementConversion.ConvertLine(ref line, lines, i);
            lines[i] = line;
        }
        return lines.GetRange(first, last - first).Where(l => l.Length > 0).ToList();
    }

    [Fact]
    public void ConvertsAFunctionBodyAndRecordsItsHelperClasses()
    {
        HelperFlags.turnAllFlagsOff();
        List<string> lines = ConvertBody("std::vector<int>& v, const std::string& name, Shape* sh, Vec& r",
            "std::string a = \"abc\";\nstd::string b = a + name;\nif (a == b)\n    printf(\"%s\\n\", a.c_str());\n"
            + "std::map<std::string, int> m;\nm[\"one\"] = 1;\nv.push_back(3);\nsh->draw();\n"
            + "int n = v[0];\ndouble d = (double)n;\nint k = static_cast<int>(d);\nint j = int(d);\n"
            + "Shape* s = new Circle();\nCircle* c = dynamic_cast<Circle*>(s);\n"
            + "int arr[10];\nint* dyn = new int[n];\nVec* vs = new Vec[4];\nchar buf[20];\nstrcpy(buf, \"hi\");\n"
            + "int* q = (int*)malloc(sizeof(int) * 5);\nfree(q);\nVec t = r + r;\nauto f = [&](int z) { return z + n; };\n"
            + "std::vector<int> w(5, 0);\na[0] = 'x';");
        Assert.Equal(new[]
        {
            "String a = \"abc\";",
            "String b = a + name;",
            "if (b.equals(a))",
            "printf(\"%s\\n\", a);",
            "TreeMap<String, Integer> m;",
            "m.put(\"one\", 1);",
            "v.add(3);",
            "sh.draw();",
            "int n = v.get(0);",
            "double d = (double)n;",
            "int k = (int)d;",
            "int j = (int)(d);",
            "Shape s = new Circle();",
            "Circle c = s instanceof Circle ? (Circle)s : null;",
            "int[] arr = new int[10];",
            "int[] dyn = new int[n];",
            "Vec[] vs = Arrays.initializeWithDefaultVecInstances(4);",
            "String buf = new String(new char[19]);",
            "buf = \"hi\";",
            "int[] q = new int[5];",
            "q = null;",
            "Vec t = r.add(r);",
            "auto f = (int z) =>",
            "{",
            "    return z + n;",
            "    };",
            "ArrayList<Integer> w = helpers.VectorHelper.initializedArrayList(5, 0);",
            "a = helpers.StringFunctions.changeCharacter(a, 0, 'x');",
        }, lines);
        Assert.Equal(new[] { "Arrays.java", "VectorHelper.java", "StringFunctions.java" }, HelperClasses.Generated.Select(h => h.FileName));
        Assert.Contains("initializeWithDefaultVecInstances(", HelperClasses.Generated.First().Text);
    }
}
