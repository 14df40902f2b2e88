/*
 * Entry point builds an AppHist, initializes its components, then runs it; a separate static flag
 * records UI readiness.
 */
using System;
using System.Windows.Controls;


namespace PhotoApp
{
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            AppHist app = new AppHist();
            app.InitializeComponent();
            app.Run();
        }
    }

    class PhoHistHelper
    {
       
        /// <summary>
        /// Starts false, and only code inside this assembly can set it.
        /// </summary>
        public static bool UiInitDone { get; internal set; } = false;
    }

        
}
