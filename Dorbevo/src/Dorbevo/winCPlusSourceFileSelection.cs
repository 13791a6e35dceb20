/*
 * Builds a dialog listing every file under a project folder whose extension is one of the C++
 * input extensions, one check box per file, checked unless the caller's omit list already holds
 * that path. The window keeps the caller's list object itself, not a copy. Accept empties that
 * list, refills it with the paths of the unchecked boxes, sets ContinueConversion and closes.
 * Cancel, or closing the window, leaves the list alone and ContinueConversion false, so the caller
 * reads that flag after the window closes to decide whether to go on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Avalonia.Controls;
using Avalonia.Layout;

namespace Dorbevo
{
    /// <summary>
    /// Lists the C++ source files of a project folder with a check box each: unchecked files are
    /// omitted from the conversion. Continue writes the unchecked files into the caller's
    /// filesToOmit list and sets ContinueConversion; Cancel leaves the list as it was.
    /// </summary>
    internal sealed class winCPlusSourceFileSelection : Window
    {
        /// <summary>
        /// The caller's own list; Accept overwrites its contents in place.
        /// </summary>
        private readonly List<string> filesToOmit;
        private readonly List<CheckBox> fileBoxes = new List<CheckBox>();

        public bool ContinueConversion { get; private set; }

        public winCPlusSourceFileSelection(string projectFolder, List<string> filesToOmit)
        {
            this.filesToOmit = filesToOmit;
            Title = "Select the C++ Source Files to Convert";
            Width = 640;
            Height = 520;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Classes.Add("DorbevoDesktopDialog");

            StackPanel list = new StackPanel { Margin = new Avalonia.Thickness(12, 12, 12, 0) };
            foreach (string file in GetSourceFiles(projectFolder))
            {
                // The label drops the project folder prefix and any leading separators, e.g.
                // folder "/p" and file "/p/src/a.cpp" show "src/a.cpp". A path not starting with
                // the folder by ordinal match shows in full. Tag keeps the full path, which is
                // what Accept writes out.
                string shown = file.StartsWith(projectFolder, StringComparison.Ordinal) ? file.Substring(projectFolder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) : file;
                CheckBox box = new CheckBox { Content = shown, Tag = file, IsChecked = !filesToOmit.Contains(file) };
                fileBoxes.Add(box);
                list.Children.Add(box);
            }

            Button selectAll = new Button { Content = "Select All", Classes = { "DorbevoButton" } };
            selectAll.Click += (_, _) => SetAll(true);
            Button clearAll = new Button { Content = "Clear All", Classes = { "DorbevoButton" } };
            clearAll.Click += (_, _) => SetAll(false);
            Button continueButton = new Button { Content = "Continue", IsDefault = true, Classes = { "DorbevoButton" } };
            continueButton.Click += (_, _) => Accept();
            Button cancel = new Button { Content = "Cancel", IsCancel = true, Classes = { "DorbevoButton" } };
            cancel.Click += (_, _) => Close();

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Avalonia.Thickness(12) };
            buttons.Children.Add(selectAll);
            buttons.Children.Add(clearAll);
            buttons.Children.Add(continueButton);
            buttons.Children.Add(cancel);

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            // Added last and not docked, the scroll viewer fills the space left above the
            // bottom-docked buttons.
            panel.Children.Add(new ScrollViewer { Content = list });
            Content = panel;
        }

        /// <summary>The files under the folder whose extension is one of the C++ input extensions, sorted.</summary>
        private static List<string> GetSourceFiles(string folder)
        {
            var extensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Entries are split on ';', trimmed, and empty ones dropped. A missing leading dot is
            // added, so "cpp" and ".cpp" both match Path.GetExtension's ".cpp", in any letter
            // case.
            foreach (string extension in Options.CppInput.File_Extensions.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                extensions.Add(extension.StartsWith('.') ? extension : "." + extension);
            var files = new List<string>();
            // A folder that does not exist gives an empty list, so the dialog shows no boxes.
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
                    if (extensions.Contains(Path.GetExtension(file)))
                        files.Add(file);
            }
            files.Sort(StringComparer.OrdinalIgnoreCase);
            return files;
        }

        private void SetAll(bool isChecked)
        {
            foreach (CheckBox box in fileBoxes)
                box.IsChecked = isChecked;
        }

        private void Accept()
        {
            // Clearing first drops earlier entries, even paths this dialog did not list, so
            // afterwards the list holds exactly the unchecked files.
            filesToOmit.Clear();
            foreach (CheckBox box in fileBoxes)
                if (box.IsChecked != true)
                    filesToOmit.Add((string)box.Tag);
            ContinueConversion = true;
            Close();
        }
    }
}
