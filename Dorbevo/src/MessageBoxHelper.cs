/*
 * Builds a non-resizable message window, at most 520 wide, with wrapped selectable text and an OK
 * button that closes it. With an owner it is shown modally through ShowDialog. Without one it is
 * shown modeless, and a TaskCompletionSource completes when it closes, so callers can await either
 * way.
 */
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Layout;

/// <summary>
/// A modal message with an OK button, owned by the given window.
/// </summary>
internal static class MessageBoxHelper
{
    public static Task ShowMessage(Window owner, string text)
    {
        Button ok = new Button { Content = "OK", IsDefault = true, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right, Classes = { "DorbevoButton" } };
        Window box = new Window
        {
            Title = "Dorbevo",
            SizeToContent = SizeToContent.WidthAndHeight,
            MaxWidth = 520,
            CanResize = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Content = new StackPanel
            {
                Margin = new Avalonia.Thickness(16),
                Spacing = 16,
                Children = { new SelectableTextBlock { Text = text, TextWrapping = Avalonia.Media.TextWrapping.Wrap }, ok }
            }
        };
        ok.Click += (_, _) => box.Close();
        // MainUI passes its MainWindow property, which stays null until something sets it.
        if (owner == null)
        {
            TaskCompletionSource closed = new TaskCompletionSource();
            box.Closed += (_, _) => closed.TrySetResult();
            box.Show();
            return closed.Task;
        }
        return box.ShowDialog(owner);
    }
}
