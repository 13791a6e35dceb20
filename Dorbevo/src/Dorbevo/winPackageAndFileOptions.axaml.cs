/*
 * Shows a dialog that loads the package and file settings from the shared Options object into its
 * controls, keeps the folder-structure checkbox tied to the file-per-type checkbox, and writes the
 * values back only when OK is clicked. The caller reads Action after the window closes to learn
 * whether the settings were accepted. A help button opens a modal window explaining each setting.
 */
using System;

using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
    partial class winPackageAndFileOptions : Window, IActionDialog
    {
        /// <summary>
        /// Starts as Cancel, so closing the window by any route other than OK reports Cancel to the
        /// caller.
        /// </summary>
        public eAction Action { get; private set; } = eAction.Cancel;

        public winPackageAndFileOptions()
        {
            this.InitializeComponent();
            // In the designer preview the controls are shown without reading Options.
            if (Design.IsDesignMode) { return; }

            this.Title = "Package and File Options";

            txtPackageNameIfNoNamespaces.Text = Options.PackageAndFileOptions.PackageNameIfNoNamespaces;
            // Puts the caret at the start of the loaded name.
            txtPackageNameIfNoNamespaces.SelectionStart = 0;
            chkFilePerType.IsChecked = Options.PackageAndFileOptions.FilePerType;
            chkBaseOutputFolderStructureOnPackageStructure.IsChecked = Options.PackageAndFileOptions.BaseOutputFolderStructureOnPackageStructure;
            chkLowerCasePackageNames.IsChecked = Options.PackageAndFileOptions.LowerCasePackageNames;
            // Runs after chkFilePerType is loaded so the folder option's enabled state matches the
            // stored file-per-type value.
            SynchFolderAndFileOptions();

            chkShowOriginalFileNameForTypesAndMethodDefinitions.IsChecked = Options.ProgramOptions.ShowOriginalFileNameForTypesAndMethods;
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // Focus on the text box for quick entry.
            txtPackageNameIfNoNamespaces.Focus();
        }

        private void SynchFolderAndFileOptions()
        {
            // The folder-structure option can be changed only while one file per type is selected.
            chkBaseOutputFolderStructureOnPackageStructure.IsEnabled = chkFilePerType.IsChecked!.Value;
        }

        public void cmdOK_Click(object? _, RoutedEventArgs e)
        {
            // Strips surrounding spaces and then every trailing dot, so " my.pkg.. " is stored as
            // "my.pkg".
            Options.PackageAndFileOptions.PackageNameIfNoNamespaces = txtPackageNameIfNoNamespaces.Text.Trim().TrimEnd('.');
            Options.PackageAndFileOptions.FilePerType = chkFilePerType.IsChecked!.Value;
            Options.PackageAndFileOptions.BaseOutputFolderStructureOnPackageStructure = chkBaseOutputFolderStructureOnPackageStructure.IsChecked!.Value;
            Options.PackageAndFileOptions.LowerCasePackageNames = chkLowerCasePackageNames.IsChecked!.Value;

            // This setting lives in ProgramOptions, not PackageAndFileOptions, although it is
            // edited here.
            Options.ProgramOptions.ShowOriginalFileNameForTypesAndMethods = chkShowOriginalFileNameForTypesAndMethodDefinitions.IsChecked!.Value;

            // Set before Close so the caller sees OK once the dialog returns.
            this.Action = eAction.OK;
            this.Close();
        }
        private void chkFilePerType_CheckedChanged(object? _, RoutedEventArgs e)
        {
            SynchFolderAndFileOptions();
            // Mirrors the file-per-type state: unchecking it also clears and disables the folder
            // option, and checking it turns the folder option back on.
            chkBaseOutputFolderStructureOnPackageStructure.IsChecked = chkFilePerType.IsChecked!.Value;
        }
        public void cmdCancel_Click(object? _, RoutedEventArgs e)
        {
            // Leaves Action as Cancel and changes nothing in Options.
            this.Close();
        }
        public async void cmdHelp_Click(object? _, RoutedEventArgs e)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(
                "• Package name if namespace is absent: If types in the original code are not within a namespace, " +
                "then the converter will use the package name that you specify here.\n\n" +

                "• Place types in separate files named after the type: Standard Java practice is to dedicate a file " +
                "to a single type (class, interface, or enum). The converter does this by default, but you can also " +
                "choose to keep the converted code in a file structure corresponding to the original file structure.\n\n" +

                "• Base output folder structure on package structure: Standard Java practice is to have the source " +
                "code folder structure mimic the package structure. The converter does this by default, but you can " +
                "also choose to keep the converted code in a folder structure corresponding to the original folder " +
                "structure.\n\n" +

                "• Convert to lowercase package names: Standard Java practice is to use lowercase package names. " +
                "The converter does this by default, but you can also choose to leave the original namespace names " +
                "unchanged.");

            // The extra paragraph about original file names is added only when this flag is set.
            if (ProductVersion.Is_Free_StackOverflow)
            {
                sb.Append(
                    "\n\n" +

                "• Show the original file name for types and method definitions: " +
                "When this option is selected, the converter will display a comment with the original file name for " +
                "all converted types and method definitions. This is useful for sorting out where the original types " +
                "and method definitions came from since the converted file names will be based on the contained class name according to standard Java practice.");
            }

            // Opens the help over this dialog, using the same title, and waits until it closes.
            await new winHelp(this.Title!, sb.ToString()).ShowDialog(this);
        }
    }
}
