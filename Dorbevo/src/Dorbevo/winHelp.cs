/*
 * Opens a fixed-size window showing the given text wrapped, selectable and scrollable, above a
 * single OK button. The button is both default and cancel, so Enter and Escape close the window as
 * a click does. The scroll viewer, added after the bottom-docked button, fills the rest.
 */
using Avalonia.Controls;
using Avalonia.Layout;

namespace Dorbevo
{
    /// <summary>
    /// Shows a help text under the title of the window that opened it.
    /// </summary>
    internal sealed class winHelp : Window
    {
        public winHelp(string title, string text)
        {
            Title = title;
            Width = 640;
            Height = 480;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Classes.Add("DorbevoDesktopDialog");
            Button ok = new Button { Content = "OK", IsDefault = true, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Avalonia.Thickness(12), Classes = { "DorbevoButton" } };
            ok.Click += (_, _) => Close();
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(ok, Dock.Bottom);
            panel.Children.Add(ok);
            panel.Children.Add(new ScrollViewer { Margin = new Avalonia.Thickness(12, 12, 12, 0), Content = new SelectableTextBlock { Text = text, TextWrapping = Avalonia.Media.TextWrapping.Wrap } });
            Content = panel;
        }
    }
}
