/*
 * Shows a message over an indeterminate progress bar, with an optional Cancel button that only
 * sets AppCore.IsCancelled, so the work itself must check that flag to stop. The work starts when
 * the window opens, not when it is constructed, and the finally block closes the window whether
 * the work finishes or throws.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Layout;

namespace Dorbevo
{
    /// <summary>
    /// Shows a busy message while the work runs and closes itself when it ends; Cancel asks the
    /// work to stop through AppCore.IsCancelled.
    /// </summary>
    internal sealed class winWait : Window
    {
        public winWait(string title, string message, bool canCancel, Func<Task> work)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            CanResize = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Classes.Add("DorbevoDesktopDialog");

            StackPanel panel = new StackPanel { Margin = new Avalonia.Thickness(16), Spacing = 12 };
            // An empty message falls back to the title, so the window never shows a blank line.
            panel.Children.Add(new TextBlock { Text = message.Length > 0 ? message : title });
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Width = 300 });
            if (canCancel)
            {
                Button cancel = new Button { Content = "Cancel", IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right, Classes = { "DorbevoButton" } };
                cancel.Click += (_, _) => AppCore.IsCancelled = true;
                panel.Children.Add(cancel);
            }
            Content = panel;

            Opened += async (_, _) =>
            {
                try
                {
                    await work();
                }
                finally
                {
                    Close();
                }
            };
        }
    }
}
