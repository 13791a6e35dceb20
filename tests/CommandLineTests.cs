/*
 * Runs the two-argument command-line conversion (App.ConvertFromCommandLineAsync) on a temp folder
 * holding one header, then checks the console text, the written Java file and the main window. The
 * tests run on the UI thread, so each pumps the Avalonia dispatcher until the returned task
 * completes. The constructor redirects Console.Out and shows a MainWindow registered as
 * MainUI.MainWindow, which the conversion hides at its end. Dispose restores both console streams
 * and clears the licence flag, so every test starts unlicensed and sets the flag itself.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Dorbevo;
using Xunit;

/// <summary>
/// The folder conversion that the program runs for the two arguments SOURCE TARGET once its main
/// window is up, with the console's output caught and the licence flag reset after each test.
/// </summary>
public class CommandLineTests : IDisposable
{
    /// <summary>
    /// The real console streams, saved so Dispose can put them back; stdin is replaced only by the
    /// keep-console-open test.
    /// </summary>
    private readonly TextWriter stdout = Console.Out;
    private readonly TextReader stdin = Console.In;
    private readonly StringWriter output = new StringWriter();
    /// <summary>
    /// The Guid in format "N" makes the name unique per test instance; the target is always this
    /// path plus "-java", a sibling folder and not one inside it.
    /// </summary>
    private readonly string source = Path.Combine(Path.GetTempPath(), "dorbevo-cli-" + Guid.NewGuid().ToString("N"));
    private readonly MainWindow main;

    public CommandLineTests()
    {
        TestApp.ClearSettings();
        // The tests compare the whole captured text with Assert.Equal, so any extra line the
        // conversion writes makes them fail.
        Console.SetOut(output);
        Directory.CreateDirectory(source);
        File.WriteAllText(Path.Combine(source, "Counter.h"), "class Counter\n{\npublic:\n\tint count;\n};\n");
        // The conversion is expected to work with the window in MainUI.MainWindow; the tests read
        // this same instance's IsVisible and OwnedWindows.
        MainUI.MainWindow = main = new MainWindow();
        main.Show();
    }

    public void Dispose()
    {
        License.LicenseAccepted = false;
        Console.SetOut(stdout);
        Console.SetIn(stdin);
    }

    /// <summary>
    /// Runs queued UI jobs every 5 ms until done returns true or 60 seconds pass. Without RunJobs,
    /// continuations posted to the dispatcher would never run, because the test itself holds the UI
    /// thread. On timeout it returns quietly, and the next assertion fails.
    /// </summary>
    private static void RunUntil(Func<bool> done)
    {
        for (DateTime end = DateTime.Now.AddSeconds(60); !done() && DateTime.Now < end; Thread.Sleep(5))
            Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public void TwoArguments_WriteTheJavaFiles_SaySo_AndCloseTheMainWindow()
    {
        License.LicenseAccepted = true;
        // The target is source + "-java", so the expected file is source-java/Counter.java.
        Task run = App.ConvertFromCommandLineAsync(source, source + "-java");
        RunUntil(() => run.IsCompleted);

        Assert.Contains("public class Counter", File.ReadAllText(Path.Combine(source + "-java", "Counter.java")));
        Assert.Equal("The converted source code files have been saved in " + source + "-java." + Environment.NewLine, output.ToString());
        // A successful run is expected to end with the main window hidden.
        Assert.False(main.IsVisible);
    }

    [AvaloniaFact]
    public void WithoutLicence_TheRefusalIsShown_AndTheProgramEndsWhenItIsClosed()
    {
        Task run = App.ConvertFromCommandLineAsync(source, source + "-java");
        // The refusal appears as a window owned by the main window; the wait ends as soon as one
        // exists.
        RunUntil(() => main.OwnedWindows.Count > 0);
        Assert.Equal(Messages.LicenseNotAccepted, main.OwnedWindows.Single().GetLogicalDescendants().OfType<SelectableTextBlock>().Single().Text);
        // The conversion stays pending while the refusal is open, and it finishes only after the
        // window is closed.
        Assert.False(run.IsCompleted);

        main.OwnedWindows.Single().Close();
        RunUntil(() => run.IsCompleted);
        Assert.Equal("The files were not converted." + Environment.NewLine, output.ToString());
        // A refused run creates no target folder.
        Assert.False(Directory.Exists(source + "-java"));
        Assert.False(main.IsVisible);
    }

    [AvaloniaFact]
    public void KeepConsoleOpen_WaitsForEnterBeforeEnding()
    {
        Options.General.Keep_Console_Open_For_Command_Line_Conversions = true;
        License.LicenseAccepted = true;
        using AnonymousPipeServerStream enter = new AnonymousPipeServerStream(PipeDirection.Out);
        Console.SetIn(new StreamReader(new AnonymousPipeClientStream(PipeDirection.In, enter.ClientSafePipeHandle)));
        Task run = App.ConvertFromCommandLineAsync(source, source + "-java");
        RunUntil(() => output.ToString().Contains("Press Enter"));
        // The extra 200 ms and a second pass of jobs give the task a chance to finish early; it
        // must still be pending, with the window shown.
        Thread.Sleep(200);
        Dispatcher.UIThread.RunJobs();
        Assert.False(run.IsCompleted);
        Assert.True(main.IsVisible);

        // A single newline completes the line that the prompt reads, which lets the conversion
        // end.
        enter.WriteByte((byte)'\n');
        RunUntil(() => run.IsCompleted);
        Assert.False(main.IsVisible);
    }
}
