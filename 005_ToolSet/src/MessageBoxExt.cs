using System.Drawing;
using System.Windows.Forms;

namespace Tool.Set
{
    /// <summary>
    /// Windows Forms message box that closes itself after the given time (PhotoApp has its own WPF one).
    /// </summary>
    public static class MessageBoxExt
    {
        public static void ShowAutoClose(string text, int ms)
        {
            using (Form dialog = new Form())
            using (Timer timer = new Timer { Interval = ms })
            {
                dialog.Text = "提示";
                dialog.Size = new Size(300, 150);
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MaximizeBox = false;
                dialog.MinimizeBox = false;
                dialog.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                timer.Tick += (s, e) => { timer.Stop(); dialog.Close(); };
                dialog.Shown += (s, e) => timer.Start();
                dialog.ShowDialog();
            }
        }
    }
}
