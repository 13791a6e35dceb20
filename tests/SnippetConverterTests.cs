/*
 * Drives a conversion through the headless main window the way a user would. A C++ snippet goes
 * into the source box, a routed click on the Convert button starts the work, and the dispatcher is
 * pumped until no owned windows remain; then the target box is read. Settings are cleared before
 * each conversion so that only the defaults apply.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Dorbevo;
using Xunit;

public class SnippetConverterTests
{
    /// <summary>
    /// The snippet mixes an abstract base, a derived class with a base-constructor call and an
    /// override, a global, a #define and free functions, so each should land in its own Java class.
    /// </summary>
    private const string Snippet = @"#include <string>
#define MAX_ITEMS 10

int counter = 0;

class Shape
{
public:
    Shape(int id) : id(id) {}
    virtual double area() const = 0;
private:
    int id;
};

class Square : public Shape
{
public:
    Square(int id, double side) : Shape(id), side(side) {}
    double area() const override { return side * side; }
private:
    double side;
};

int twice(int x)
{
    counter++;
    return x * 2;
}

int main()
{
    return twice(MAX_ITEMS);
}
";

    /// <summary>
    /// Types the code into the main window's snippet box and clicks Convert, as a user does.
    /// </summary>
    internal static string ConvertInMainWindow(string code)
    {
        MainWindow main = new MainWindow();
        main.Show();
        main.txtSnippetSource.Text = code;
        // Raising Button.ClickEvent runs the click handlers without any pointer input.
        main.cmdConvertSnippet.RaiseEvent(new RoutedEventArgs(Avalonia.Controls.Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
        // Waits at most 500 rounds of 10 ms, about five seconds, while the main window owns any
        // window, then reads the result either way.
        for (int i = 0; i < 500 && main.OwnedWindows.Count > 0; i++)
        {
            System.Threading.Thread.Sleep(10);
            Dispatcher.UIThread.RunJobs();
        }
        string java = main.txtSnippetTarget.Text;
        // The target text is taken before the windows are closed.
        OptionDialogTests.CloseAll(main);
        return java;
    }

    [AvaloniaFact]
    public void Snippet_ConvertsToAClassPerTypeWithGlobalsAndConstants()
    {
        TestApp.ClearSettings();
        string java = ConvertInMainWindow(Snippet);

        Assert.Contains("public abstract class Shape", java);
        Assert.Contains("    public abstract double area();", java);
        Assert.Contains("public class Square extends Shape", java);
        // Expected line breaks are "\r\n", so the converted Java uses CRLF endings.
        Assert.Contains("        super(id);\r\n        this.side = side;", java);
        Assert.Contains("    @Override\r\n    public double area()", java);
        Assert.Contains("public class Globals", java);
        Assert.Contains("    public static int counter = 0;", java);
        Assert.Contains("        return twice(DefineConstants.MAX_ITEMS);", java);
        Assert.Contains("public final class DefineConstants\r\n{\r\n    public static final int MAX_ITEMS = 10;", java);
    }

    /// <summary>
    /// The second case shows "\n"-separated input coming back joined by "\r\n".
    /// </summary>
    [AvaloniaTheory]
    [InlineData("", "")]
    [InlineData("int total = 1;\ntotal = total + 2;", "int total = 1;\r\ntotal = total + 2;")]
    public void LooseStatementsConvertAsStatements_AndEmptyInputGivesNothing(string code, string expected)
    {
        TestApp.ClearSettings();
        Assert.Equal(expected, ConvertInMainWindow(code));
    }
}
