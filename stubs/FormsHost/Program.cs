// Stand-in for the phone, its OS and its renderer: runs the app in a terminal. Commands come
// from standard input, one a line (see Host): show, tap, type, pick, back, link, quit.
using System;

namespace FormsHost
{
    public static class Program
    {
        public static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Host.Init();
            Console.Write(Host.Start());
            Host.Run(Console.In, Console.Out, Console.IsInputRedirected);
        }
    }
}
