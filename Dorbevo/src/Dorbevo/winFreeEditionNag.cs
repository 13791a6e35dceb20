/*
 * A small window, sized to its one line of text and centred on its owner, saying the folder was
 * converted with the free edition; it has no buttons of its own.
 */
using Avalonia.Controls;

namespace Dorbevo
{
    /// <summary>The free edition's notice, shown after a folder conversion.</summary>
    internal sealed class winFreeEditionNag : Window
    {
        public winFreeEditionNag()
        {
            Title = "Dorbevo Free Edition";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = new TextBlock { Margin = new Avalonia.Thickness(16), Text = "This folder was converted with the free edition of Dorbevo." };
        }
    }
}
