global using UiHost = MainUI;
using System.Threading.Tasks;

/// <summary>
/// The main window and the message box that the rest of the program shows its messages in.
/// </summary>
internal static class MainUI
{
    public static Dorbevo.MainWindow MainWindow { get; set; }

    public static Task ShowMessageAsync(string text)
    {
        return MessageBoxHelper.ShowMessage(MainWindow, text);
    }

    public static Task ShowMessage(string text)
    {
        return ShowMessageAsync(text);
    }
}
