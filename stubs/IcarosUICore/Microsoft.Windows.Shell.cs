// Replaces Microsoft.Windows.Shell.DropEventArgs, which no package serves: what the window hands to a page's OnPageDrop.
using System;
using System.Windows;

namespace Microsoft.Windows.Shell
{
    public class DropEventArgs : EventArgs
    {
        public string[] Files { get; set; }
        public Point DropPosition { get; set; }
    }
}
