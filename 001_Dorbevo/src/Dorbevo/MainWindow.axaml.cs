using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;

namespace Dorbevo
{
    internal partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            mnuMiscOptions.Header = OptionCategories.MiscellaneousOptions;
            mnuMiscOptions.IsVisible = OptionCategories.IsAvailable(OptionCategories.MiscellaneousOptions);
            mnuPackageAndFileOptions.Header = OptionCategories.PackageAndFileOptions;
            mnuPackageAndFileOptions.IsVisible = OptionCategories.IsAvailable(OptionCategories.PackageAndFileOptions);

            FontSettings.GetSnippetSourceFont(out string family, out float size);
            txtSnippetSource.FontFamily = new FontFamily(family);
            txtSnippetSource.FontSize = size;
            FontSettings.GetSnippetTargetFont(out family, out size);
            txtSnippetTarget.FontFamily = new FontFamily(family);
            txtSnippetTarget.FontSize = size;

            txtFolderSource.Text = RecentFolders.LastSourceFolder;
            lstConversionHistory.ItemsSource = UserSettings.ConversionHistory;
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

        private async void cmdConvertFolder_Click(object sender, RoutedEventArgs e)
        {
            if (await FolderConverter.ConvertFolderAsync(txtFolderSource.Text?.Trim() ?? "", txtFolderTarget.Text?.Trim() ?? "", false))
                lstConversionHistory.ItemsSource = UserSettings.ConversionHistory;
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
