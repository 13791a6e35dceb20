using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;

namespace Dorbevo
{
    internal partial class App : Application
    {
        public override void Initialize()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                MainUI.MainWindow = new MainWindow();
                desktop.MainWindow = MainUI.MainWindow;
                if (desktop.Args?.Length == 2)
                    MainUI.MainWindow.Opened += (_, _) => ConvertFromCommandLineAsync(desktop.Args[0], desktop.Args[1]);
            }
            base.OnFrameworkInitializationCompleted();
        }

        /// <summary>
        /// Converts the folder given on the command line without dialogs, says on the console
        /// whether the files were converted, waits for Enter when the option asks it, and closes
        /// the main window, which ends the program.
        /// </summary>
        internal static async Task ConvertFromCommandLineAsync(string sourceFolder, string targetFolder)
        {
            bool converted = await FolderConverter.ConvertFolderAsync(sourceFolder, targetFolder, true, true);
            Console.WriteLine(converted ? "The converted source code files have been saved in " + targetFolder + "." : "The files were not converted.");
            if (Options.General.Keep_Console_Open_For_Command_Line_Conversions)
            {
                Console.WriteLine("Press Enter to close.");
                await Task.Run(Console.ReadLine);
            }
            MainUI.MainWindow.Close();
        }
    }
}
