/*
 * Tests the miscellaneous and package option dialogs and the main window's menus on Avalonia's
 * headless platform. Click raises a button's event and runs the dispatcher's queued jobs, so the
 * handlers' work is done before the test checks it. ShownMessage reads the text of the message
 * window a window owns, and CloseAll closes owned windows before their owner. Most tests start
 * from cleared settings, change controls as a user would, click a button, then check the dialog's
 * result, the saved Options after UserSettings.Reload, and a reopened dialog.
 */
using System;
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Dorbevo;
using Xunit;

public class OptionDialogTests
{
    /// <summary>
    /// Raises the routed Click event straight on the button instead of through input, then runs the
    /// UI thread's queued jobs.
    /// </summary>
    internal static void Click(Button button)
    {
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// Closes the window and the windows it owns; a test that leaves a modal window open never
    /// ends.
    /// </summary>
    internal static void CloseAll(Window window)
    {
        // The owned windows are copied to a list first, since closing one changes the collection
        // being walked. The recursion closes the deepest windows first.
        foreach (Window owned in window.OwnedWindows.ToList())
        {
            CloseAll(owned);
        }
        window.Close();
    }

    private static string ShownMessage(Window owner)
    {
        // Reads the first SelectableTextBlock in each owned window's StackPanel. SingleOrDefault
        // gives null when no window is open and throws when there are several, and the cast throws
        // when a window's content is not a StackPanel.
        return owner.OwnedWindows.Select(w => ((StackPanel)w.Content).Children.OfType<SelectableTextBlock>().First().Text).SingleOrDefault();
    }

    [AvaloniaFact]
    public void MiscOptions_OK_SavesValuesThatLastAcrossARestart()
    {
        TestApp.ClearSettings();
        winMiscOptions dialog = new winMiscOptions();
        dialog.Show();
        // The spaces around the tag are there to show that saving trims them: " _Conflict " is
        // stored as "_Conflict", and ".cpp;.h " as ".cpp;.h".
        dialog.txtConflictRenamingTag.Text = " _Conflict ";
        dialog.optConflictRenamingPrefix.IsChecked = true;
        dialog.optUnsignedTypeToLargerSignedType.IsChecked = true;
        dialog.chkConvertToTextBlocks.IsChecked = true;
        dialog.chkExpandMacrosInline.IsChecked = false;
        dialog.txtFileExtensions.Text = ".cpp;.h ";

        Click(dialog.cmdOK);

        Assert.Equal(DialogResult.OK, dialog.DialogResult);
        Assert.False(dialog.IsVisible);
        // Reloading reads the settings back from where they were saved, so the checks below prove
        // the values were stored and not only held in memory.
        UserSettings.Reload();
        Assert.Equal("_Conflict", Options.General.Conflict_Renaming_Tag);
        Assert.False(Options.General.Conflict_Renaming_Is_Suffix);
        Assert.True(Options.JavaOutput.Convert_Unsigned_Integer_To_Next_Larger_Signed_Type);
        Assert.False(Options.JavaOutput.Convert_Unsigned_Integer_To_Smallest_Signed_Type_With_Bitmasking);
        Assert.True(Options.JavaOutput.Convert_Raw_String_Literals_To_Java_15_Text_Blocks);
        Assert.False(Options.CppInput.Expand_Function_Macros_Inline);
        Assert.Equal(".cpp;.h", Options.CppInput.File_Extensions);

        // A new dialog shows what was saved.
        winMiscOptions reopened = new winMiscOptions();
        Assert.Equal("_Conflict", reopened.txtConflictRenamingTag.Text);
        Assert.True(reopened.optConflictRenamingPrefix.IsChecked);
        Assert.True(reopened.optUnsignedTypeToLargerSignedType.IsChecked);
    }

    [AvaloniaFact]
    public void MiscOptions_Cancel_DiscardsEdits()
    {
        TestApp.ClearSettings();
        winMiscOptions dialog = new winMiscOptions();
        dialog.Show();
        dialog.txtKeywordRenamingTag.Text = "_Other";
        dialog.chkCopyNonCodeFiles.IsChecked = true;

        Click(dialog.cmdCancel);

        Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
        // "_Keyword" and false are the values left by ClearSettings, so they show that the edits
        // were dropped.
        Assert.Equal("_Keyword", Options.KeywordRenaming.Keyword_Conflict_Renaming_Tag);
        Assert.False(Options.General.Copy_Non_Code_Files_In_Folder_Conversions);
    }

    /// <summary>
    /// Each row breaks one rule: an empty conflict tag, a conflict tag with a space, an empty
    /// keyword tag, or two identical tags. The first failed rule gives the message.
    /// </summary>
    [AvaloniaTheory]
    [InlineData("", "_Keyword", "Enter a conflict renaming tag.")]
    [InlineData("bad tag", "_Keyword", "Enter a conflict renaming tag.")]
    [InlineData("_Renamed", "", "Enter a keyword renaming tag.")]
    [InlineData("_Same", "_Same", "The keyword renaming tag cannot be identical to the conflict renaming tag.")]
    public void MiscOptions_RefusedTags_ShowTheirMessageAndKeepTheDialogOpen(string conflictTag, string keywordTag, string message)
    {
        TestApp.ClearSettings();
        winMiscOptions dialog = new winMiscOptions();
        dialog.Show();
        dialog.txtConflictRenamingTag.Text = conflictTag;
        dialog.txtKeywordRenamingTag.Text = keywordTag;
        dialog.chkCopyNonCodeFiles.IsChecked = true;

        Click(dialog.cmdOK);

        Assert.Equal(message, ShownMessage(dialog));
        Assert.True(dialog.IsVisible);
        Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
        // Nothing may be saved, even the checkbox that has no rule of its own. "_Renamed" is the
        // conflict tag left by ClearSettings.
        Assert.False(Options.General.Copy_Non_Code_Files_In_Folder_Conversions);
        Assert.Equal("_Renamed", Options.General.Conflict_Renaming_Tag);
        // The message window is still open over the dialog, so it has to be closed along with the
        // dialog.
        CloseAll(dialog);
    }

    [AvaloniaFact]
    public void PackageOptions_FilePerTypeGreysAndSetsTheFolderOption_AndOKSaves()
    {
        TestApp.ClearSettings();
        winPackageAndFileOptions dialog = new winPackageAndFileOptions();
        dialog.Show();
        // The folder option is enabled at the cleared settings, so one file per type starts
        // checked.
        Assert.True(dialog.chkBaseOutputFolderStructureOnPackageStructure.IsEnabled);

        dialog.chkFilePerType.IsChecked = false;
        Assert.False(dialog.chkBaseOutputFolderStructureOnPackageStructure.IsEnabled);
        Assert.False(dialog.chkBaseOutputFolderStructureOnPackageStructure.IsChecked);
        // Saving trims both the spaces and the trailing dot: " com.example. " is stored as
        // "com.example".
        dialog.txtPackageNameIfNoNamespaces.Text = " com.example. ";
        dialog.chkLowerCasePackageNames.IsChecked = false;

        Click(dialog.cmdOK);

        Assert.Equal(eAction.OK, dialog.Action);
        UserSettings.Reload();
        Assert.Equal("com.example", Options.PackageAndFileOptions.PackageNameIfNoNamespaces);
        Assert.False(Options.PackageAndFileOptions.FilePerType);
        Assert.False(Options.PackageAndFileOptions.BaseOutputFolderStructureOnPackageStructure);
        Assert.False(Options.PackageAndFileOptions.LowerCasePackageNames);

        winPackageAndFileOptions reopened = new winPackageAndFileOptions();
        reopened.Show();
        // Because FilePerType was saved as false, the reopened dialog starts with the folder
        // option greyed out. Checking FilePerType again also checks the folder option, not only
        // enables it.
        Assert.False(reopened.chkBaseOutputFolderStructureOnPackageStructure.IsEnabled);
        reopened.chkFilePerType.IsChecked = true;
        Assert.True(reopened.chkBaseOutputFolderStructureOnPackageStructure.IsChecked);
        Click(reopened.cmdCancel);
        Assert.Equal(eAction.Cancel, reopened.Action);
        // Cancel kept the saved false, even though FilePerType was checked in the reopened dialog.
        Assert.False(Options.PackageAndFileOptions.FilePerType);
    }

    [AvaloniaFact]
    public void Help_OpensOverTheDialogWithItsTitle()
    {
        winPackageAndFileOptions dialog = new winPackageAndFileOptions();
        dialog.Show();

        Click(dialog.cmdHelp);

        // Help opens exactly one window, owned by the dialog and titled with the dialog's name.
        Window help = Assert.Single(dialog.OwnedWindows);
        Assert.Equal("Package and File Options", help.Title);
        CloseAll(dialog);
    }

    [AvaloniaFact]
    public void MainWindow_OptionsMenu_OpensBothDialogs()
    {
        MainWindow main = new MainWindow();
        main.Show();
        Assert.Equal(OptionCategories.MiscellaneousOptions, main.mnuMiscOptions.Header);
        Assert.True(main.mnuPackageAndFileOptions.IsVisible);

        // Both clicks are raised before the jobs run, so both dialogs are open together and
        // OwnedWindows holds them in click order.
        main.mnuMiscOptions.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        main.mnuPackageAndFileOptions.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        Dispatcher.UIThread.RunJobs();

        Assert.Collection(main.OwnedWindows, w => Assert.IsType<winMiscOptions>(w), w => Assert.IsType<winPackageAndFileOptions>(w));
        CloseAll(main);
    }

    [AvaloniaFact]
    public void MainWindow_ProductPage_WithoutAnOpener_SaysSoAndTheProgramGoesOn()
    {
        // PATH is saved, then pointed at a new empty directory, so no program can be found through
        // it when the menu opens the product page. The finally block puts PATH back even if the
        // click throws.
        string path = Environment.GetEnvironmentVariable("PATH");
        // The message is looked for among the windows that MainUI.MainWindow owns, so the window
        // that is shown is stored there.
        MainUI.MainWindow = new MainWindow();
        MainUI.MainWindow.Show();
        Environment.SetEnvironmentVariable("PATH", Directory.CreateTempSubdirectory("dorbevo-path-").FullName);
        try
        {
            MainUI.MainWindow.GetLogicalDescendants().OfType<MenuItem>().Single(m => (string)m.Header == "Product Page").RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            Dispatcher.UIThread.RunJobs();
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }

        Assert.Equal("A default browser was not found.", ShownMessage(MainUI.MainWindow));
        // The window is still visible after the message, which shows that the failure to open the
        // page did not end the program.
        Assert.True(MainUI.MainWindow.IsVisible);
        CloseAll(MainUI.MainWindow);
    }
}
