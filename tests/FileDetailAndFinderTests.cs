/*
 * Tests the File tab of the main window, where an original/converted pair from the conversion
 * history is shown, searched, edited and saved to a temp file beside the target. They also cover
 * FileDetail and CodeFinder directly. WriteConvertedPair gives each test a fresh folder holding
 * src/a.cpp, written with a UTF-8 BOM, and out/a.java, written without one. Click raises the Click
 * event directly and bypasses focus. MouseClick sends headless mouse input at a control's centre,
 * so focus and caret move as they would for a user.
 */
using System.IO;
using System.Text;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Dorbevo;
using Xunit;

public class FileDetailAndFinderTests
{
    /// <summary>
    /// The UTF-8 byte order mark. The saved temp file is expected to start with it, matching the
    /// source that WriteConvertedPair writes with a BOM.
    /// </summary>
    private static readonly byte[] Bom = { 0xEF, 0xBB, 0xBF };

    private static (string source, string target) WriteConvertedPair()
    {
        string folder = Directory.CreateTempSubdirectory("dorbevo-file-").FullName;
        string source = Path.Combine(folder, "src", "a.cpp");
        string target = Path.Combine(folder, "out", "a.java");
        Directory.CreateDirectory(Path.GetDirectoryName(source));
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        File.WriteAllText(source, "int count = 1;\n", new UTF8Encoding(true));
        // The text is the same as the source's and only the BOM differs, so both text boxes are
        // expected to show identical text.
        File.WriteAllText(target, "int count = 1;\n", new UTF8Encoding(false));
        return (source, target);
    }

    private static void Click(Button button)
    {
        // Raising the event skips pointer handling; RunJobs lets any work the handler posted
        // finish before the assertions run.
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public void MainWindow_ConvertedFileOfAConversion_ShowsBothInTheirFonts_FindsReplacesAndSavesBesideTarget()
    {
        TestApp.ClearSettings();
        FontSettings.SaveOriginalCodeFont("DejaVu Sans Mono", 11);
        (string source, string target) = WriteConvertedPair();
        string tempFile = Path.Combine(Path.GetDirectoryName(target), "ConvTemp_a.tmp");
        // The history entry holds the folders, zero note, warning and task counts, and one pair of
        // full paths; the list below shows that pair by file name alone.
        UserSettings.AddConversionHistory(Path.GetDirectoryName(source), Path.GetDirectoryName(target), 0, 0, 0, [new ConvertedFilePair(source, target)]);
        MainWindow window = new MainWindow();
        window.Show();
        window.lstConversionHistory.SelectedIndex = 0;
        Assert.Equal([new ConvertedFilePair("a.cpp", "a.java")], window.lstConvertedFiles.Items);
        window.lstConvertedFiles.SelectedIndex = 0;
        Click(window.cmdCompareFile);

        Assert.Same(window.tabFile, window.tabMain.SelectedItem);
        Assert.Equal("int count = 1;\n", window.txtOriginalCode.Text);
        Assert.Equal("int count = 1;\n", window.txtConvertedCode.Text);
        Assert.Equal("DejaVu Sans Mono", window.txtOriginalCode.FontFamily.Name);
        Assert.Equal(11, window.txtOriginalCode.FontSize);
        Click(window.cmdFindNext);
        // With an empty Find box, Find Next only reports the status text.
        Assert.Equal("Type the text to find.", window.lblFindStatus.Text);

        window.txtFind.Text = "count";
        window.txtReplace.Text = "total";
        // "count" occurs once, so after replacing it the search for the next match finds nothing
        // and reports "Not found.".
        Click(window.cmdReplace);
        Assert.Equal("int total = 1;\n", window.txtOriginalCode.Text);
        Assert.Equal("Not found.", window.lblFindStatus.Text);
        Click(window.cmdSaveOriginal);
        // Saving the original writes ConvTemp_a.tmp in the target's folder and leaves the source
        // file unchanged.
        Assert.Equal([.. Bom, .. Encoding.UTF8.GetBytes("int total = 1;\n")], File.ReadAllBytes(tempFile));
        Assert.Equal("int count = 1;\n", File.ReadAllText(source));

        window.Close();
        // Closing the window removes the temp file.
        Assert.False(File.Exists(tempFile));
    }

    private static void MouseClick(Window window, Control control)
    {
        // The centre is turned into window coordinates, because headless mouse input is positioned
        // relative to the window; Bounds are only valid after layout, hence UpdateLayout before
        // the first click.
        Point centre = control.TranslatePoint(new Point(control.Bounds.Width / 2, control.Bounds.Height / 2), window).Value;
        window.MouseDown(centre, MouseButton.Left);
        window.MouseUp(centre, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public void MainWindow_FindNextAndReplaceClicked_GoFromMatchToMatch()
    {
        TestApp.ClearSettings();
        (string source, string target) = WriteConvertedPair();
        File.WriteAllText(source, "class Circle : public Shape { public: Circle(double r); };");
        MainWindow window = new MainWindow();
        window.Show();
        window.OpenConvertedFile(source, target);
        window.UpdateLayout();
        MouseClick(window, window.txtOriginalCode);
        // The caret is set to 0 so the first search starts at the beginning of the text.
        window.txtOriginalCode.CaretIndex = 0;
        MouseClick(window, window.txtFind);
        // The text is typed into txtFind, which took focus from the click just before.
        window.KeyTextInput("Circle");
        window.txtReplace.Text = "Round";

        MouseClick(window, window.cmdFindNext);
        // "class " is 6 characters long, so the first Circle spans 6 to 12. The next match, the
        // constructor name, spans 38 to 44, and a third Find Next wraps back to 6.
        Assert.Equal((6, 12), (window.txtOriginalCode.SelectionStart, window.txtOriginalCode.SelectionEnd));
        MouseClick(window, window.cmdFindNext);
        Assert.Equal((38, 44), (window.txtOriginalCode.SelectionStart, window.txtOriginalCode.SelectionEnd));
        MouseClick(window, window.cmdFindNext);
        Assert.Equal((6, 12), (window.txtOriginalCode.SelectionStart, window.txtOriginalCode.SelectionEnd));
        MouseClick(window, window.cmdReplace);
        Assert.Equal("class Round : public Shape { public: Circle(double r); };", window.txtOriginalCode.Text);
        // Replace swaps the selected match and then selects the next one. "Round" is one character
        // shorter than "Circle", so the constructor match moves from 38 to 37.
        Assert.Equal((37, 43), (window.txtOriginalCode.SelectionStart, window.txtOriginalCode.SelectionEnd));
        window.Close();
    }

    [Fact]
    public void FileDetail_Text_ReadsTheSourceUntilSaved_ThenTheSavedText()
    {
        (string source, string target) = WriteConvertedPair();
        FileDetail detail = new FileDetail(source, target);

        Assert.Equal("int count = 1;\n", detail.Text);
        detail.SaveText("int total;");
        Assert.Equal("int total;", detail.Text);
        detail.DeleteTempFile();
        // After DeleteTempFile, Text is expected to be empty rather than the source text again.
        Assert.Equal("", detail.Text);
    }

    /// <summary>
    /// The searched text is "int Count = count + counter; // COUNT", where the words start at Count
    /// 4, count 12, counter 20 and COUNT 32. A whole-word search from 13 skips counter; with
    /// matching case it finds nothing after 13 and wraps to 12. "count(" is an invalid pattern, so
    /// the result is -1 with regexFailed set.
    /// </summary>
    [Theory]
    [InlineData("", false, false, false, 0, -1, false)]
    [InlineData("count", false, false, false, 0, 4, false)]
    [InlineData("count", true, false, false, 0, 12, false)]
    [InlineData("count", false, true, false, 13, 32, false)]
    [InlineData("count", true, true, false, 13, 12, false)]
    [InlineData("co+unter", false, false, true, 0, 20, false)]
    [InlineData("count(", false, false, true, 0, -1, true)]
    public void CodeFinder_Find_FollowsTheMatchRules(string find, bool matchCase, bool wholeWord, bool regex, int start, int expected, bool expectedRegexFailed)
    {
        CodeFinder finder = new CodeFinder(new FindRequest(FindScope.CurrentFile, find, "", null, null, null, ""), matchCase, wholeWord, regex);

        // Constructing the finder is expected to set the static TextFinder.HasFindText, false only
        // for an empty search text, in which case Find is not called.
        Assert.Equal(find.Length > 0, TextFinder.HasFindText);
        if (TextFinder.HasFindText)
        {
            Assert.Equal(expected, finder.Find("int Count = count + counter; // COUNT", start, out int length, out bool regexFailed));
            Assert.Equal(expectedRegexFailed, regexFailed);
        }
    }
}
