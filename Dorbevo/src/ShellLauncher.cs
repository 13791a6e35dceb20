/*
 * Opens the product page, a URL, a folder or a file's containing folder through the operating
 * system shell, and runs a program until it exits. Every start uses shell execution, so the system
 * chooses the handler. The folder methods check that the path exists first and show a message
 * through UiHost instead of starting anything when it does not.
 */
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

internal static class ShellLauncher
{
    public static void OpenProductPage()
    {
        Process.Start(new ProcessStartInfo(WebLinks.ProductPage) { UseShellExecute = true });
    }

    public static void RunAndWait(string fileName)
    {
        // Blocks the calling thread until the started program exits.
        using Process process = new Process() { StartInfo = { FileName = fileName, UseShellExecute = true, CreateNoWindow = true } };
        process.Start();
        // The using declaration disposes the process only after this wait returns.
        process.WaitForExit();
    }

    public static async Task OpenUrl(string url)
    {
        try
        {
            // Shell execution hands the URL to the system's default handler; any failure is
            // reported as a missing browser.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch
        {
            await UiHost.ShowMessage("A default browser was not found.");
        }
    }

    public static async Task OpenFolder(string folderPath)
    {
        if (Directory.Exists(folderPath))
        {
            Process.Start(new ProcessStartInfo(folderPath) { UseShellExecute = true });
        }
        else
        {
            await UiHost.ShowMessage("The path " + folderPath + " was not found.");
        }
    }

    public static async Task OpenContainingFolder(string filePath)
    {
        if (File.Exists(filePath))
        {
            string folderPath = Path.GetDirectoryName(filePath);
            // For a bare name such as "a.txt", GetDirectoryName gives an empty string, so this
            // check fails and the message shows an empty path.
            if (Directory.Exists(folderPath))
            {
                Process.Start(new ProcessStartInfo(folderPath) { UseShellExecute = true });
            }
            else
            {
                await UiHost.ShowMessage("The path " + folderPath + " was not found.");
            }
        }
        else
        {
            // The folder is not checked when the file itself is missing.
            await UiHost.ShowMessage("The file " + filePath + " was not found.");
        }
    }
}
