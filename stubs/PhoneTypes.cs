// Stand-in for the few Windows Phone (Silverlight) types that the engine's files touch and Mono
// lacks. Compiled into the test build only, never into the phone app.
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
}

namespace System.Windows.Controls
{
}

namespace System.Windows
{
    /// <summary>
    /// Keeps each message instead of showing it, so a test can read what the player was told.
    /// </summary>
    public static class MessageBox
    {
        public static readonly List<string> Shown = new List<string>();

        public static void Show(string messageBoxText)
        {
            lock (Shown)
            {
                Shown.Add(messageBoxText);
            }
        }
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
    }

    public static class Colors
    {
        public static Color Black { get { return new Color(); } }
    }

    public class SolidColorBrush
    {
        public SolidColorBrush(Color color)
        {
        }
    }
}
