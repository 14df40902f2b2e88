using System;
using System.Windows;

namespace msg.tool
{
    /// <summary>
    /// tool.msg's start (the first commit had none). PhotoApp starts it as `tool.msg mp X Y W H`, the bounds
    /// of the screen its main window is on; without them the primary screen is used.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var rect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            if (args.Length >= 5 && args[0] == "mp")
            {
                rect = new System.Drawing.Rectangle(int.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4]));
            }
            new App().Run(new MainWindow(rect));
        }
    }
}
