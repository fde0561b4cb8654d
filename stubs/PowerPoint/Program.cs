// Stand-in for PowerPoint: starts the host window with the presentation named on the command line.
using System;
using System.Windows.Forms;

namespace PowerPoint
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.ThreadException += (sender, e) => Console.WriteLine("host: " + e.Exception);
            Application.Run(new HostForm(args.Length > 0 ? args[0] : "演示文稿1.pptx"));
            // The add-in's message client keeps threads of its own; PowerPoint ends them with itself.
            Environment.Exit(0);
        }
    }
}
