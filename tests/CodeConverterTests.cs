using System.Collections.Generic;
using System.Linq;
using System.Text;
using CPlusToJavaLogic;
using Xunit;

/// <summary>Issue 5: the conversion pass (CodeConverter.Convert) and the declaration converters it drives.</summary>
public class CodeConverterTests
{
    private const string Source = @"#ifndef SHAPES_H
#define SHAPES_H
namespace geo
{
    typedef int Count;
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
    };
    class Circle : public Shape
    {
    public:
        double area() const override { return twice(1); }
    };
    template <typename T>
    class Box
    {
    public:
        T value;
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
}
#endif
";

    /// <summary>Runs the passes before formatting as the program does; returns the trimmed lines of the file and of Globals.</summary>
    private static (List<string> File, List<string> Globals) ConvertAsProgram(string source)
    {
        GlobalMembers.ClearGlobalsCode();
        GlobalMembers.Reset();
        var symbols = new _g1591();
        var macros = new CPlusToCSharpLogic.GlobalMacros();
        bool directives = false;
        string code = Preprocessor.Process(source, false, false, "shapes.h", ref directives, symbols, macros);
        code = Preprocessor.ExpandMacros(code, "shapes.h");
        Analyzer.Analyze(code, AnalysisPass.Types, false, false, "shapes.h");
        Analyzer.Analyze(code, AnalysisPass.Members, false, false, "shapes.h");
        Analyzer.Analyze(code, AnalysisPass.Bodies, false, directives, "shapes.h");
        Analyzer.Analyze(code, AnalysisPass.Usages, false, false, "shapes.h");
        code = CodeConverter.Convert(code, false, false, false, directives, "shapes.h", symbols, macros);
        return (Lines(code), Lines(Globals.GetCode("geo")));
    }

    private static List<string> Lines(string text) => text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();

    [Fact]
    public void ConvertsDeclarationsOfAFile()
    {
        TestApp.ClearSettings();
        var (file, globals) = ConvertAsProgram(Source);

        Assert.Equal("package geo;", file.First(l => !l.StartsWith("//")));
        Assert.DoesNotContain(file, l => l.Contains("typedef") || l.Contains("namespace"));
        Assert.Equal(new[] { "public enum Color", "{", "Red,", "Green,", "Blue;", "}" }, file.SkipWhile(l => l != "public enum Color").Take(6));
        Assert.Equal(new[] { "Low(1),", "Mid(2),", "High(10);", "private int intValue;" }, file.SkipWhile(l => l != "Low(1),").Take(4));
        Assert.Equal(new[] { "public class Point", "{", "public int x;", "}" }, file.SkipWhile(l => l != "public class Point").Take(4));
        // The implementations outside the class take the place of their declarations.
        Assert.Equal(new[] { "public abstract class Shape", "{", "public Shape(int id)", "{", "this.id = id;", "}",
            "public void close()", "{", "}", "public abstract virtual double area();", "private int id;", "}" },
            file.SkipWhile(l => l != "public abstract class Shape").Take(12));
        Assert.Contains("public override double area()", file);
        Assert.Contains("return geo.Globals.twice(1);", file);
        Assert.Contains("public class Box<T>", file);
        Assert.DoesNotContain(file, l => l.Contains("Shape::"));
        Assert.Equal(new[] { "package geo;", "public class Globals", "{", "public static int total = 0;", "public static int twice(int a)", "{", "return a * 2;", "}", "}" }, globals);
    }
}
