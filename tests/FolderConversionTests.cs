/*
 * Tests folder conversion end to end. FolderConverter.ConvertFolderAsync runs on new temp folders
 * while the main window is shown, and Answer pumps the UI and deals with every dialog the
 * conversion opens; the tests then check the written Java files, the messages and the conversion
 * history. ShowMainWindow clears the settings first, so tests set License and Options only after
 * calling it. ConvertShapesFolder builds one four-file tree that the package-layout tests share. A
 * test without UI hands FolderConverter.ConvertFolder a prepared ProjectConverter to check how
 * files are placed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Dorbevo;
using Xunit;

public class FolderConversionTests
{
    /// <summary>
    /// The Guid makes each folder unique. Targets are named folder + "-java" and are not created
    /// here, so the conversion must make them.
    /// </summary>
    internal static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "dorbevo-folder-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    internal static MainWindow ShowMainWindow()
    {
        // Settings are cleared before the window is created; any License or Options value set
        // before this call would be lost.
        TestApp.ClearSettings();
        MainUI.MainWindow = new MainWindow();
        MainUI.MainWindow.Show();
        return MainUI.MainWindow;
    }

    /// <summary>
    /// No RunJobs here: Answer's loop runs the jobs this click posts.
    /// </summary>
    private static void Click(Button button) => button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    /// <summary>
    /// Runs the UI until the task ends (or no window is left to answer): continues in the file
    /// selection dialog and closes each message box, whose texts it returns. The main window is
    /// closed at the end.
    /// </summary>
    internal static List<string> Answer(MainWindow main, Task task)
    {
        List<string> messages = new List<string>();
        // Polls every 5 ms for up to 60 seconds; if the time runs out, the loop ends with the task
        // still pending.
        for (DateTime end = DateTime.Now.AddSeconds(60); !task.IsCompleted && DateTime.Now < end; Thread.Sleep(5))
        {
            Dispatcher.UIThread.RunJobs();
            // The owned windows are copied first, because closing one changes OwnedWindows during
            // the loop.
            foreach (Window owned in main.OwnedWindows.ToList())
            {
                // The file selection dialog is answered with its only button whose content is
                // "Continue"; Single throws if there is none or more than one.
                if (owned is winCPlusSourceFileSelection)
                    Click(owned.GetLogicalDescendants().OfType<Button>().Single(b => (string)b.Content == "Continue"));
                else if (owned.GetLogicalDescendants().OfType<SelectableTextBlock>().FirstOrDefault() is SelectableTextBlock message)
                {
                    messages.Add(message.Text);
                    owned.Close();
                }
            }
        }
        // One last pass runs the work posted as the task completed, before the main window is
        // closed.
        Dispatcher.UIThread.RunJobs();
        main.Close();
        return messages;
    }

    /// <summary>
    /// A file of globals and a macro with no class, used both as util/counter.cpp in the folder and
    /// as a snippet in its own right.
    /// </summary>
    private const string CounterCode = "#define LIMIT 10\nstatic int count = 0;\nvoid bump()\n{\n\tif (count < LIMIT)\n\t\tcount++;\n}\nint current()\n{\n\treturn count;\n}\n";

    /// <summary>
    /// Converts, with the package and file options given, a folder of shape.h (class Shape in
    /// namespace geom), geom/circle.h and geom/circle.cpp (class Circle, a constant of geom) and
    /// util/counter.cpp (globals only); returns the source and target folders.
    /// </summary>
    private static (string source, string target) ConvertShapesFolder(bool filePerType, bool packageFolders, string defaultPackage)
    {
        // Options are set after ShowMainWindow, which clears the settings.
        MainWindow main = ShowMainWindow();
        License.LicenseAccepted = true;
        Options.PackageAndFileOptions.FilePerType = filePerType;
        Options.PackageAndFileOptions.BaseOutputFolderStructureOnPackageStructure = packageFolders;
        Options.PackageAndFileOptions.PackageNameIfNoNamespaces = defaultPackage;
        string source = NewFolder(), target = source + "-java";
        Directory.CreateDirectory(Path.Combine(source, "geom"));
        Directory.CreateDirectory(Path.Combine(source, "util"));
        File.WriteAllText(Path.Combine(source, "shape.h"), "namespace geom\n{\nclass Shape\n{\npublic:\n\tvirtual double Area() = 0;\n};\n}\n");
        // circle.h includes the header one folder up, so the conversion has to resolve includes
        // across folders.
        File.WriteAllText(Path.Combine(source, "geom", "circle.h"), "#include \"../shape.h\"\nnamespace geom\n{\nconst double PI = 3.14;\nclass Circle : public Shape\n{\npublic:\n\tdouble Area();\nprivate:\n\tdouble r;\n};\n}\n");
        File.WriteAllText(Path.Combine(source, "geom", "circle.cpp"), "#include \"circle.h\"\nnamespace geom\n{\ndouble Circle::Area()\n{\n\treturn PI * r * r;\n}\n}\n");
        File.WriteAllText(Path.Combine(source, "util", "counter.cpp"), CounterCode);
        Task<bool> conversion = FolderConverter.ConvertFolderAsync(source, target, true);
        Answer(main, conversion);
        Assert.True(conversion.Result);
        return (source, target);
    }

    /// <summary>
    /// Gives paths relative to the target, with forward slashes, ordered by the default string
    /// comparer. Expected lists follow that order, as in geom/Globals.java sorting before
    /// Globals.java.
    /// </summary>
    private static IEnumerable<string> WrittenFiles(string target) => Directory.GetFiles(target, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(target, f).Replace('\\', '/')).Order();

    [AvaloniaFact]
    public void ConvertFolderAsync_WritesPackagesGlobalsHelpersConstantsCopiesAndHistory()
    {
        MainWindow main = ShowMainWindow();
        License.LicenseAccepted = true;
        // With this option on, notes.txt is expected to be copied unchanged to the same relative
        // place.
        Options.General.Copy_Non_Code_Files_In_Folder_Conversions = true;
        string source = NewFolder(), target = source + "-java";
        Directory.CreateDirectory(Path.Combine(source, "util"));
        File.WriteAllText(Path.Combine(source, "Shapes.h"), "#define MAX_SHAPES 10\nnamespace Geometry\n{\nclass Circle\n{\npublic:\n\tdouble Area();\nprivate:\n\tdouble radius;\n};\nint shapeCount = 0;\nvoid grow(int& n);\n}\n");
        File.WriteAllText(Path.Combine(source, "Shapes.cpp"), "#include \"Shapes.h\"\nnamespace Geometry\n{\ndouble Circle::Area()\n{\n\t// TODO TASK: check the radius\n\tgrow(shapeCount);\n\treturn 3.14 * radius * radius;\n}\nvoid grow(int& n) { n++; }\n}\n");
        File.WriteAllText(Path.Combine(source, "util", "Counter.h"), "class Counter\n{\npublic:\n\tint count;\n};\n");
        File.WriteAllText(Path.Combine(source, "util", "notes.txt"), "not code");

        Task<bool> conversion = FolderConverter.ConvertFolderAsync(source, target, false);
        List<string> messages = Answer(main, conversion);

        Assert.True(conversion.Result);
        // A successful conversion shows exactly one message.
        Assert.Equal(new[] { "The converted source code files have been saved." }, messages);
        // The header and its paired source file give one file, named after the class, in the
        // folder of its lowercased package, beside the package's Globals class; the helper class
        // that the converted code calls is written to the helper package's folder.
        string circle = File.ReadAllText(Path.Combine(target, "geometry", "Circle.java"));
        Assert.StartsWith("package geometry;", circle);
        Assert.Contains("public double Area()", circle);
        Assert.Contains("return 3.14 * radius * radius;", circle);
        // A global passed by reference is wrapped in a temporary tempRef_ variable and called
        // through the package's Globals class.
        Assert.Contains("geometry.Globals.grow(tempRef_shapeCount);", circle);
        string globals = File.ReadAllText(Path.Combine(target, "geometry", "Globals.java"));
        Assert.Contains("public static int shapeCount = 0;", globals);
        Assert.Contains("public static void grow(helpers.RefObject<Integer> n)", globals);
        Assert.Contains("public final class RefObject<T>", File.ReadAllText(Path.Combine(target, "helpers", "RefObject.java")));
        Assert.True(File.Exists(Path.Combine(target, "util", "Counter.java")));
        // Macro constants go to DefineConstants.java at the root of the target.
        Assert.Contains("public static final int MAX_SHAPES = 10;", File.ReadAllText(Path.Combine(target, "DefineConstants.java")));
        Assert.Equal("not code", File.ReadAllText(Path.Combine(target, "util", "notes.txt")));
        // The history entry counts the converter's comments left in the written files.
        string written = string.Concat(Directory.GetFiles(target, "*.java", SearchOption.AllDirectories).Select(File.ReadAllText));
        ConversionHistoryEntry entry = UserSettings.ConversionHistory.First();
        Assert.Equal((source, target, Regex.Matches(written, "// NOTE: ").Count, Regex.Matches(written, "// WARNING: ").Count, Regex.Matches(written, "// TODO TASK: ").Count),
            (entry.SourceFolder, entry.TargetFolder, entry.NoteCount, entry.WarningCount, entry.TaskCount));
        Assert.True(entry.TaskCount > 0);
    }

    [AvaloniaTheory]
    [InlineData("blank", "Select a folder for the C++ source files.")]
    [InlineData("missing", "The C++ source folder specified was not found.")]
    [InlineData("no C++ files", "No C++ source files were found in the folder specified.")]
    [InlineData("target inside source", "The target folder cannot be the source folder or a folder inside it.")]
    [InlineData("blank target", "Select a target folder for the converted files.")]
    public void ConvertFolderAsync_RefusesWithItsMessage(string folders, string expectedMessage)
    {
        MainWindow main = ShowMainWindow();
        License.LicenseAccepted = true;
        string source = NewFolder(), target = source + "-java";
        // The file is written before the folder variables change, so in the "missing" case a real
        // folder exists under the original name while the path given does not.
        File.WriteAllText(Path.Combine(source, folders == "no C++ files" ? "notes.txt" : "a.cpp"), "int a;");
        if (folders == "blank")
            source = "";
        else if (folders == "missing")
            source += "-missing";
        else if (folders == "target inside source")
            target = Path.Combine(source, "java");
        else if (folders == "blank target")
            target = "";

        Task<bool> conversion = FolderConverter.ConvertFolderAsync(source, target, false);

        // Each refusal shows exactly its one message, returns false and adds no history entry.
        Assert.Equal(new[] { expectedMessage }, Answer(main, conversion));
        Assert.False(conversion.Result);
        Assert.Empty(UserSettings.ConversionHistory);
    }

    [AvaloniaFact]
    public void MainWindowConvert_RefusesWhileTheLicenseIsNotAccepted()
    {
        MainWindow main = ShowMainWindow();
        License.LicenseAccepted = false;
        string source = NewFolder();
        File.WriteAllText(Path.Combine(source, "a.cpp"), "int a;");
        // The folders are entered through the named text boxes, as a user would type them.
        main.FindControl<TextBox>("txtFolderSource").Text = source;
        main.FindControl<TextBox>("txtFolderTarget").Text = source + "-java";

        Click(main.FindControl<Button>("cmdConvertFolder"));

        // The click returns no task, so Task.Delay(500) gives Answer a half-second window in which
        // to collect the licence message.
        Assert.Equal(new[] { Messages.LicenseNotAccepted }, Answer(main, Task.Delay(500)));
        Assert.False(Directory.Exists(source + "-java"));
    }

    /// <summary>
    /// With FilePerType, Shapes.java is split into Circle and Kind under folders taken from its
    /// package line, and LowerCasePackageNames lowers those folders. Counter, which has no package
    /// line, stays in util. Without FilePerType, Shapes.java stays whole where it was.
    /// </summary>
    [Theory]
    [InlineData(true, true, "geometry/shapes/Circle.java;geometry/shapes/Kind.java;util/Counter.java")]
    [InlineData(true, false, "Geometry/Shapes/Circle.java;Geometry/Shapes/Kind.java;util/Counter.java")]
    [InlineData(false, true, "Shapes.java;util/Counter.java")]
    public void ConvertFolder_PlacesTypesAsThePackageOptionsSay(bool filePerType, bool lowerCase, string expectedFiles)
    {
        TestApp.ClearSettings();
        Options.PackageAndFileOptions.FilePerType = filePerType;
        Options.PackageAndFileOptions.LowerCasePackageNames = lowerCase;
        string target = NewFolder();
        ProjectConverter conversion = new ProjectConverter("", target, new Dictionary<string, string>(), new Dictionary<string, Encoding>(), null);
        conversion.ConvertedFiles.Add(new SourceFileInfo("package Geometry.Shapes;\n\nimport java.util.List;\n\n/** A circle. */\npublic class Circle\n{\n\tList<Integer> sizes;\n}\n\nenum Kind\n{\n\tROUND\n}\n", Encoding.UTF8, Path.Combine(target, "Shapes.java")));
        conversion.ConvertedFiles.Add(new SourceFileInfo("class Counter\n{\n}\n", Encoding.UTF8, Path.Combine(target, "util", "Counter.java")));

        FolderConverter.ConvertFolder(conversion, target);

        Assert.Equal(expectedFiles.Split(';'), Directory.GetFiles(target, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(target, f).Replace('\\', '/')).Order());
        if (filePerType && lowerCase)
        {
            // Each split file keeps the package and import lines, and the package name is lowered;
            // the doc comment stays with Circle.
            Assert.Equal("package geometry.shapes;\n\nimport java.util.List;\n\n/** A circle. */\npublic class Circle\n{\n\tList<Integer> sizes;\n}\n", File.ReadAllText(Path.Combine(target, "geometry", "shapes", "Circle.java")));
            Assert.Equal("package geometry.shapes;\n\nimport java.util.List;\n\nenum Kind\n{\n\tROUND\n}\n", File.ReadAllText(Path.Combine(target, "geometry", "shapes", "Kind.java")));
        }
    }

    /// <summary>
    /// Without FilePerType, files keep the names of their source files (circle.java, shape.java);
    /// with package folders, Shape moves from the root into geom after its namespace. Globals of
    /// util/counter.cpp go to the root Globals.java, and the PI constant of geom goes to
    /// geom/Globals.java.
    /// </summary>
    [AvaloniaTheory]
    [InlineData(true, false, "DefineConstants.java;geom/Circle.java;geom/Globals.java;Globals.java;Shape.java")]
    [InlineData(true, true, "DefineConstants.java;geom/Circle.java;geom/Globals.java;geom/Shape.java;Globals.java")]
    [InlineData(false, false, "DefineConstants.java;geom/circle.java;geom/Globals.java;Globals.java;shape.java")]
    public void ConvertFolderAsync_WritesAFilePerTypeInItsSourceFolderOrItsPackageFolder(bool filePerType, bool packageFolders, string expectedFiles)
    {
        (_, string target) = ConvertShapesFolder(filePerType, packageFolders, "");

        Assert.Equal(expectedFiles.Split(';'), WrittenFiles(target));
    }

    [AvaloniaFact]
    public void ConvertFolderAsync_WritesNoFileNorPackageLineForAFileOfGlobalsOnly()
    {
        (_, string target) = ConvertShapesFolder(true, true, "demo.app");

        // Even with the default package "demo.app" given, a file of globals only yields no file of
        // its own; its function is expected in the root Globals.java.
        Assert.DoesNotContain("util/counter.java", WrittenFiles(target));
        Assert.Contains("public static void bump()", File.ReadAllText(Path.Combine(target, "Globals.java")));
        // Static conversion state left by the folder run is reset, and snippet mode is set, before
        // the same code is converted as a snippet.
        ConversionCache.Reset();
        FileConversionState.Reset();
        ConversionInput.IsSnippet = true;
        SnippetConverter snippet = new SnippetConverter(CounterCode, true, "", false);
        snippet.Convert();
        // As a snippet, the output starts straight with the Globals class, with no package line.
        Assert.StartsWith("public class Globals", snippet.Result);
    }

    [AvaloniaFact]
    public void MainWindow_ListsEachSourceFileWithTheFilesItsCodeWentTo_AndComparesThem()
    {
        (string source, string target) = ConvertShapesFolder(true, true, "");
        // The settings are read again so the new window lists the history that the conversion
        // stored.
        UserSettings.Reload();
        MainWindow main = new MainWindow();
        main.Show();
        main.lstConversionHistory.SelectedIndex = 0;

        // Each source file is listed once for every file its code went to, so circle.h and
        // circle.cpp appear both with Circle.java and with geom/Globals.java.
        Assert.Equal(new[] { "shape.h -> geom/Shape.java", "geom/circle.h -> geom/Circle.java", "geom/circle.cpp -> geom/Circle.java", "util/counter.cpp -> Globals.java", "geom/circle.h -> geom/Globals.java", "geom/circle.cpp -> geom/Globals.java" },
            main.lstConvertedFiles.Items.Select(file => file.ToString().Replace('\\', '/')));
        main.lstConvertedFiles.SelectedIndex = 0;
        Click(main.cmdCompareFile);
        // Comparing the first pair shows the unchanged text of shape.h next to that of
        // geom/Shape.java.
        Assert.Equal((File.ReadAllText(Path.Combine(source, "shape.h")), File.ReadAllText(Path.Combine(target, "geom", "Shape.java"))), (main.txtOriginalCode.Text, main.txtConvertedCode.Text));
        main.Close();
    }
}
