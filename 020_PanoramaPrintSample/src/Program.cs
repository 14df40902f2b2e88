using System;
using System.Windows.Forms;

namespace PanoramaPrintSample
{
    internal static class Program
    {
        /// <summary>
        /// Runs the main form; its start-up logic (ExecuteFormMainLoadLogic) runs when it loads.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            FormPanoramaApp form = new FormPanoramaApp();
            form.Load += (sender, e) => form.ExecuteFormMainLoadLogic();
            Application.Run(form);
        }
    }
}
