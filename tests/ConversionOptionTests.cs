using System;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Dorbevo;
using Xunit;

/// <summary>
/// The Miscellaneous Options, each set in its dialog and tried on a snippet converted as the main
/// window converts it.
/// </summary>
public class ConversionOptionTests
{
    private static void SetMiscOptions(Action<winMiscOptions> set)
    {
        winMiscOptions dialog = new winMiscOptions();
        dialog.Show();
        set(dialog);
        dialog.cmdOK.RaiseEvent(new RoutedEventArgs(Avalonia.Controls.Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public void KeywordRenamingTag_RenamesJavaKeywordsUsedAsNames()
    {
        const string code = "int final = 1;\nvoid native(int boolean) { final += boolean; }\nclass A final { void f() const final; };\n";
        TestApp.ClearSettings();
        string java = SnippetConverterTests.ConvertInMainWindow(code);
        Assert.Contains("public static int final_Keyword = 1;", java);
        Assert.Contains("public static void native_Keyword(int boolean_Keyword)", java);
        Assert.Contains("final_Keyword += boolean_Keyword;", java);
        // 'final' as C++ specifier is no name.
        Assert.Contains("class A final", java);

        SetMiscOptions(dialog =>
        {
            dialog.txtKeywordRenamingTag.Text = "Kw_";
            dialog.optKeywordRenamingPrefix.IsChecked = true;
        });
        Assert.Equal("Kw_", Options.KeywordRenaming.Keyword_Conflict_Renaming_Tag);
        java = SnippetConverterTests.ConvertInMainWindow(code);
        Assert.Contains("public static int Kw_final = 1;", java);
        Assert.Contains("Kw_final += Kw_boolean;", java);
        TestApp.ClearSettings();
    }
}
