// Stand-in for Plugin.Clipboard (Xam.Plugins.Clipboard): there is no system clipboard here, so
// the copied text is printed.
using System;

namespace Plugin.Clipboard.Abstractions
{
    public interface IClipboard
    {
        void SetText(string text);
    }
}

namespace Plugin.Clipboard
{
    using Plugin.Clipboard.Abstractions;

    public static class CrossClipboard
    {
        public static IClipboard Current { get; } = new ClipboardImplementation();

        private class ClipboardImplementation : IClipboard
        {
            public void SetText(string text)
            {
                Console.WriteLine($"[clipboard] {text}");
            }
        }
    }
}
