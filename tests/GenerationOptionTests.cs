/*
 * Checks that choices made in the option dialogs change the Java the converter writes. Each test
 * clears the settings, sets an option through a dialog and clicks OK as a user would, then
 * converts a C++ snippet or a folder and looks for lines in the output. The settings are shared by
 * all tests, so most tests clear them at both ends to keep one test's choices from reaching the
 * next.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Dorbevo;
using Xunit;

public class GenerationOptionTests
{
    /// <summary>Sets options in the Miscellaneous Options dialog and clicks OK, as a user does.</summary>
    internal static void SetMiscOptions(Action<winMiscOptions> set)
    {
        winMiscOptions dialog = new winMiscOptions();
        dialog.Show();
        set(dialog);
        // Clicking OK is what stores the dialog's values in the settings; the converter reads them
        // from there.
        OptionDialogTests.Click(dialog.cmdOK);
    }

    /// <summary>
    /// Both rows expect std::optional&lt;std::string&gt; to stay a java.util.Optional, since only a
    /// primitive type argument can become its wrapper type. With the wrapper option on,
    /// std::nullopt becomes null.
    /// </summary>
    [AvaloniaTheory]
    [InlineData(true, "public static Integer f(int k)", "    Integer r;", "r = k;", "r = null;", "java.util.Optional<String> s = java.util.Optional.of(\"x\");")]
    [InlineData(false, "public static java.util.Optional<Integer> f(int k)", "    java.util.Optional<Integer> r;", "r = java.util.Optional.of(k);", "r = java.util.Optional.empty();", "java.util.Optional<String> s = java.util.Optional.of(\"x\");")]
    public void StdOptionalOfAPrimitive_IsItsWrapperTypeOrAnOptional(bool wrapper, params string[] expected)
    {
        TestApp.ClearSettings();
        SetMiscOptions(dialog => dialog.chkConvertStdOptionalWithPrimitiveTypeArgsToWrapperTypes.IsChecked = wrapper);

        // The snippet assigns both a value (r = k) and std::nullopt, so the check covers filling
        // an optional as well as emptying one.
        string java = SnippetConverterTests.ConvertInMainWindow("#include <optional>\n#include <string>\nstd::optional<int> f(int k)\n{\n\tstd::optional<int> r;\n\tif (k > 0)\n\t\tr = k;\n\tif (k > 9)\n\t\tr = std::nullopt;\n\tstd::optional<std::string> s = \"x\";\n\treturn r;\n}\n");

        foreach (string text in expected)
            Assert.Contains(text, java);
        TestApp.ClearSettings();
    }

    [AvaloniaFact]
    public void DiamondSyntax_ConstructsDeclaredVariablesWithoutTypeArguments()
    {
        TestApp.ClearSettings();
        SetMiscOptions(dialog => dialog.chkGenericTypeInference.IsChecked = true);

        string java = SnippetConverterTests.ConvertInMainWindow("void g()\n{\n\tstd::vector<int> v;\n\tstd::map<int, std::vector<int>> m;\n\tstd::vector<int>* p = new std::vector<int>();\n\tstd::pair<int, int> q = std::make_pair(1, 2);\n}\n");

        // With the option on, only the constructed type loses its type arguments; the declared
        // type keeps them in full.
        Assert.Contains("java.util.ArrayList<Integer> v = new java.util.ArrayList<>();", java);
        Assert.Contains("java.util.TreeMap<Integer, java.util.ArrayList<Integer>> m = new java.util.TreeMap<>();", java);
        // A pointer initialised with new becomes an ordinary reference, and its construction also
        // uses the diamond form.
        Assert.Contains("java.util.ArrayList<Integer> p = new java.util.ArrayList<>();", java);
        // std::make_pair is converted to a construction of helpers.Pair, so the diamond form
        // reaches it too.
        Assert.Contains("helpers.Pair<Integer, Integer> q = new helpers.Pair<>(1, 2);", java);
        TestApp.ClearSettings();
    }

    /// <summary>
    /// With overloads on, each trailing default adds an overload that calls the full method with
    /// the default filled in, so add(1) goes to add(a, 2, 3) and the constructor Calc() calls
    /// this(0). With overloads off, the defaults are written into each call instead: add(1) becomes
    /// add(1, 2, 3).
    /// </summary>
    [AvaloniaTheory]
    [InlineData(true, "    public static int add(int a)\r\n    {\r\n        return add(a, 2, 3);\r\n    }\r\n    public static int add(int a, int b)\r\n    {\r\n        return add(a, b, 3);\r\n    }\r\n// NOTE: Java does not allow default values for parameters. Overloaded methods are inserted above:\r\n    public static int add(int a, int b, int c)",
        "int x = add(1);", "int y = add(1, 5);", "    public Calc()\r\n    {\r\n        this(0);\r\n    }\r\n// NOTE")]
    [InlineData(false, "{\r\n    public static int add(int a, int b, int c)", "int x = add(1, 2, 3);", "int y = add(1, 5, 3);", "{\r\n    public Calc(int start)")]
    public void DefaultParameterValues_BecomeOverloadsOrArgumentsOfTheCalls(bool overloads, params string[] expected)
    {
        TestApp.ClearSettings();
        SetMiscOptions(dialog => dialog.chkMethodOverloadsForOptionalParameters.IsChecked = overloads);

        // The constructor's default appears only in the class declaration, and its definition is
        // written outside the class.
        string java = SnippetConverterTests.ConvertInMainWindow("class Calc\n{\npublic:\n\tCalc(int start = 0);\n};\nCalc::Calc(int start)\n{\n}\nint add(int a, int b = 2, int c = 3)\n{\n\treturn a + b + c;\n}\nvoid h()\n{\n\tint x = add(1);\n\tint y = add(1, 5);\n}\n");

        foreach (string text in expected)
            Assert.Contains(text, java);
        // A declaration's default values go with the implementation that takes its place.
        Assert.DoesNotContain("= 2", java);
        Assert.DoesNotContain("= 0", java);
        TestApp.ClearSettings();
    }

    [AvaloniaFact]
    public void ShowOriginalFileName_CommentsEachTypeAndMethodDefinitionWithItsFile()
    {
        MainWindow main = FolderConversionTests.ShowMainWindow();
        License.LicenseAccepted = true;
        winPackageAndFileOptions dialog = new winPackageAndFileOptions();
        dialog.Show();
        dialog.chkShowOriginalFileNameForTypesAndMethodDefinitions.IsChecked = true;
        OptionDialogTests.Click(dialog.cmdOK);
        // The converted files go to a sibling folder, the source path with "-java" appended.
        string source = FolderConversionTests.NewFolder(), target = source + "-java";
        File.WriteAllText(Path.Combine(source, "Shapes.h"), "enum Color { Red, Green };\nclass Circle\n{\npublic:\n\tdouble Area();\n};\n");
        File.WriteAllText(Path.Combine(source, "Shapes.cpp"), "#include \"Shapes.h\"\ndouble Circle::Area()\n{\n\treturn 1.0;\n}\nint twice(int x)\n{\n\treturn x * 2;\n}\n");

        Task<bool> conversion = FolderConverter.ConvertFolderAsync(source, target, false);
        // FolderConversionTests.Answer gets the main window and the running task and handles the
        // window while the conversion runs; only after that is the task's Result read.
        FolderConversionTests.Answer(main, conversion);

        Assert.True(conversion.Result);
        // The header is joined to its source file, which the first pass marks with its name.
        Assert.StartsWith("// Type originates from: Shapes.cpp\r\npublic enum Color", File.ReadAllText(Path.Combine(target, "Color.java")));
        Assert.StartsWith("// Type originates from: Shapes.cpp\r\npublic class Circle\r\n{\r\n// Method originates from: Shapes.cpp\r\n    public double Area()", File.ReadAllText(Path.Combine(target, "Circle.java")));
        // A free function goes into Globals.java and is still marked with the file it came from.
        Assert.Contains("// Method originates from: Shapes.cpp\r\n    public static int twice(int x)", File.ReadAllText(Path.Combine(target, "Globals.java")));
        TestApp.ClearSettings();
    }
}
