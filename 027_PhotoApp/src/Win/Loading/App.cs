using System;
using System.Windows;
using PhotoApp.UC;

namespace Win.Loading
{
    /// <summary>
    /// tool.load's start (the first commit had no App/Main). PhotoApp starts it as
    /// `tool.load mp X Y` (the loading overlay on the screen holding X,Y, which listens on
    /// pipe-pepe-tip-loading) or `tool.load animation_version VER` (the "updated to VER" notice).
    /// Each window ends the process itself (heartbeat, finish animation, 2.5 s timer).
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var app = new App();
            Window win = null;
            if (args.Length >= 3 && args[0] == "mp")
            {
                win = new WinLoading3(new System.Drawing.Point(int.Parse(args[1]), int.Parse(args[2])));
            }
            else if (args.Length >= 2 && args[0] == "animation_version")
            {
                win = new WinVersionAni(args[1]);
            }
            if (win == null)
            {
                return;
            }
            app.Run(win);
        }
    }
}
