/*
 * The converter's main window: it applies menu, font and folder settings on construction, converts
 * snippets and folders, lists past conversions, and shows a converted file beside its original for
 * find, replace and saving. The open file lives in fileDetail. Each newly opened file and closing
 * the window delete the temporary file of the previous one. findIn records which code box last had
 * focus, and CodeBox, find and replace all act on that box. Snippet conversion clears the shared
 * conversion state before each run, then sets the snippet flag and waits on a background task
 * under a modal wait window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;

namespace Dorbevo
{
    internal partial class MainWindow : Window
    {
        /// <summary>
        /// The file shown on the file tab; null until OpenConvertedFile first runs.
        /// </summary>
        private FileDetail fileDetail;
        /// <summary>
        /// Set by CodeBox_GotFocus; any value but OriginalCode makes CodeBox the converted code
        /// box.
        /// </summary>
        private CodeVersion findIn;

        public MainWindow()
        {
            InitializeComponent();

            mnuMiscOptions.Header = OptionCategories.MiscellaneousOptions;
            mnuMiscOptions.IsVisible = OptionCategories.IsAvailable(OptionCategories.MiscellaneousOptions);
            mnuPackageAndFileOptions.Header = OptionCategories.PackageAndFileOptions;
            mnuPackageAndFileOptions.IsVisible = OptionCategories.IsAvailable(OptionCategories.PackageAndFileOptions);

            FontSettings.GetSnippetSourceFont(out string family, out float size);
            SetFont(txtSnippetSource, family, size);
            FontSettings.GetSnippetTargetFont(out family, out size);
            SetFont(txtSnippetTarget, family, size);
            FontSettings.GetOriginalCodeFont(out family, out size);
            SetFont(txtOriginalCode, family, size);
            FontSettings.GetConvertedCodeFont(out family, out size);
            SetFont(txtConvertedCode, family, size);
            // Closing the window deletes the temporary file of the file still open, if any.
            Closed += (_, _) => fileDetail?.DeleteTempFile();

            txtFolderSource.Text = RecentFolders.LastSourceFolder;
            lstConversionHistory.ItemsSource = UserSettings.ConversionHistory;
        }

        private static void SetFont(TextBox box, string family, float size)
        {
            box.FontFamily = new FontFamily(family);
            box.FontSize = size;
        }

        /// <summary>
        /// Shows a converted file beside its original; the original can be edited and saved to a
        /// temporary file beside the converted one, which goes when another file opens.
        /// </summary>
        public void OpenConvertedFile(string sourcePath, string targetPath)
        {
            // The previous file's temporary copy is deleted before fileDetail is replaced and the
            // reference to it is lost.
            fileDetail?.DeleteTempFile();
            fileDetail = new FileDetail(sourcePath, targetPath);
            txtOriginalCode.Text = fileDetail.Text;
            FileUtilities.ReadFile(targetPath, out string convertedText);
            txtConvertedCode.Text = convertedText;
            tabFile.Header = fileDetail.SourceFileName + " / " + fileDetail.TargetFileName;
            tabFile.IsVisible = true;
            tabMain.SelectedItem = tabFile;
        }

        private void cmdSaveOriginal_Click(object sender, RoutedEventArgs e)
        {
            fileDetail.SaveText(txtOriginalCode.Text ?? "");
            lblFindStatus.Text = "Saved.";
        }

        private TextBox CodeBox => findIn == CodeVersion.OriginalCode ? txtOriginalCode : txtConvertedCode;

        private void CodeBox_GotFocus(object sender, GotFocusEventArgs e)
        {
            findIn = sender == txtOriginalCode ? CodeVersion.OriginalCode : CodeVersion.ConvertedCode;
            // Replace is enabled only while the focused box is editable, so a replace cannot
            // rewrite a read-only box.
            cmdReplace.IsEnabled = !CodeBox.IsReadOnly;
        }

        private async void cmdOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            await ShellLauncher.OpenContainingFolder(fileDetail.TargetPath);
        }

        private void cmdFindNext_Click(object sender, RoutedEventArgs e)
        {
            FindInCode(false);
        }

        private void cmdReplace_Click(object sender, RoutedEventArgs e)
        {
            FindInCode(true);
        }

        /// <summary>
        /// Selects the next match after the selection in the code box last used; a replace first
        /// replaces the match at or after the selection's start.
        /// </summary>
        private void FindInCode(bool replace)
        {
            TextBox codeBox = CodeBox;
            // A new finder is built on each click, so changes to the find text, replace text or
            // check boxes apply at once.
            CodeFinder finder = new CodeFinder(new FindRequest(FindScope.CurrentFile, txtFind.Text ?? "", txtReplace.Text ?? "", null, null, null, codeBox.SelectedText),
                chkMatchCase.IsChecked == true, chkWholeWord.IsChecked == true, chkRegex.IsChecked == true);
            if (!TextFinder.HasFindText)
            {
                lblFindStatus.Text = "Type the text to find.";
                return;
            }
            string text = codeBox.Text ?? "";
            // The selection can run backwards, so its start and end are ordered with Min and Max
            // before use.
            int selectionStart = Math.Min(codeBox.SelectionStart, codeBox.SelectionEnd);
            int selectionEnd = Math.Max(codeBox.SelectionStart, codeBox.SelectionEnd);
            // Find searches from the selection's end, so a match that is already selected is
            // skipped. Replace searches from its start, so that selected match is the one
            // replaced. With text "a b a", "a" found and 0..1 selected, Find Next searches from 1
            // and finds 4; Replace searches from 0 and replaces at 0. CodeFinder.Find wraps to the
            // start when nothing follows.
            int index = finder.Find(text, replace ? selectionStart : selectionEnd, out int length, out bool regexFailed);
            if (replace && index > -1)
            {
                string replacement = finder.Replacement;
                codeBox.Text = text = text.Remove(index, length).Insert(index, replacement);
                // The next search starts after the inserted text, so the replacement is not
                // matched again. Replacing "a" at 0 with "aa" searches on from 2.
                index = finder.Find(text, index + replacement.Length, out length, out regexFailed);
            }
            // A regex that does not parse is reported before "Not found."; a match clears the
            // status.
            lblFindStatus.Text = regexFailed ? "The regular expression does not parse." : index == -1 ? "Not found." : "";
            if (index > -1)
            {
                // The box takes focus before the selection is set, so the selected match shows in
                // it.
                codeBox.Focus();
                codeBox.SelectionStart = index;
                codeBox.SelectionEnd = index + length;
            }
        }

        private async void mnuFolderHelp_Click(object sender, RoutedEventArgs e)
        {
            await new winHelp("Folder Converter", FolderConverter.FolderTabHelpText).ShowDialog(this);
        }

        private async void mnuProductPage_Click(object sender, RoutedEventArgs e)
        {
            await ShellLauncher.OpenUrl(WebLinks.ProductPage);
        }

        public bool FolderConversionEnabled
        {
            get => cmdConvertFolder.IsEnabled;
            set => cmdConvertFolder.IsEnabled = value;
        }

        public void FocusOnFolderSource()
        {
            tabMain.SelectedIndex = 1;
            txtFolderSource.Focus();
        }

        public void FocusOnTarget()
        {
            tabMain.SelectedIndex = 1;
            txtFolderTarget.Focus();
        }

        /// <summary>
        /// Converts the snippet as one fragment, from a clean state, under the wait window whose
        /// Cancel stops it; a cancelled run leaves the Java box as it was.
        /// </summary>
        private async void cmdConvertSnippet_Click(object sender, RoutedEventArgs e)
        {
            // ConversionCache.Reset sets ConversionInput.IsSnippet to false and
            // AppCore.IsCancelled to false, so the snippet flag must be set after it. The cancel
            // check below then sees only a cancel from this run.
            ConversionCache.Reset();
            FileConversionState.Reset();
            ConversionInput.IsSnippet = true;
            SnippetConverter converter = new SnippetConverter(txtSnippetSource.Text ?? "", true, "", false);
            // Convert runs on a thread-pool task, so the window stays responsive while the wait
            // dialog is shown modally.
            await new winWait("Converting...", "", true, () => System.Threading.Tasks.Task.Run(converter.Convert)).ShowDialog(this);
            // After a cancelled run the Java box keeps its previous text.
            if (!AppCore.IsCancelled)
                txtSnippetTarget.Text = converter.Result;
        }

        private async void cmdConvertFolder_Click(object sender, RoutedEventArgs e)
        {
            // Both folder texts are trimmed, and a null text is passed as "". The history list is
            // updated only when the conversion reports success.
            if (await FolderConverter.ConvertFolderAsync(txtFolderSource.Text?.Trim() ?? "", txtFolderTarget.Text?.Trim() ?? "", false))
            {
                // ItemsSource is assigned again to pick up the updated history. Selecting index 0
                // raises SelectionChanged, which fills the converted-files list.
                lstConversionHistory.ItemsSource = UserSettings.ConversionHistory;
                lstConversionHistory.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Lists each source file of the conversion selected with each file written from its code
        /// that is there.
        /// </summary>
        private void lstConversionHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<ConvertedFilePair> convertedFiles = new List<ConvertedFilePair>();
            // The list stays empty when nothing is selected or the entry's source folder no longer
            // exists. A null ConvertedFiles also leaves it empty. Otherwise only pairs whose
            // target file still exists under the target folder are kept.
            if (lstConversionHistory.SelectedItem is ConversionHistoryEntry entry && Directory.Exists(entry.SourceFolder))
                convertedFiles = entry.ConvertedFiles?.FindAll(file => File.Exists(Path.Combine(entry.TargetFolder, file.TargetPath))) ?? convertedFiles;
            lstConvertedFiles.ItemsSource = convertedFiles;
        }

        private void cmdCompareFile_Click(object sender, RoutedEventArgs e)
        {
            // The pair's paths are relative, so they are joined to the entry's source and target
            // folders. Nothing opens unless both a conversion and a file are selected.
            if (lstConvertedFiles.SelectedItem is ConvertedFilePair file && lstConversionHistory.SelectedItem is ConversionHistoryEntry entry)
                OpenConvertedFile(Path.Combine(entry.SourceFolder, file.SourcePath), Path.Combine(entry.TargetFolder, file.TargetPath));
        }

        private async void cmdOpenConvertedFolder_Click(object sender, RoutedEventArgs e)
        {
            if (lstConversionHistory.SelectedItem is ConversionHistoryEntry entry)
                await ShellLauncher.OpenFolder(entry.TargetFolder);
        }

        private async void mnuMiscOptions_Click(object sender, RoutedEventArgs e)
        {
            await new winMiscOptions().ShowDialog(this);
        }

        private async void mnuPackageAndFileOptions_Click(object sender, RoutedEventArgs e)
        {
            await new winPackageAndFileOptions().ShowDialog(this);
        }
    }
}
