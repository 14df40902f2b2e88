/*
 * Shows a given text in a fixed-size dialog-styled window centred on its parent, inside a
 * read-only, unwrapped text box with scroll bars in both directions, plus a bottom-docked button
 * that closes the window.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Tool.Set
{
    public class TipForm : Form
    {
        private TextBox textBox;
        private Button closeButton;

        /// <summary>
        /// The content string is put into the text box unchanged.
        /// </summary>
        public TipForm(string content)
        {
            InitializeComponents(content);
        }

        private void InitializeComponents(string content)
        {
            // 窗体设置
            this.Text = "上传超时说明";
            this.Size = new Size(800, 600);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // 文本框设置
            textBox = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Both,
                Dock = DockStyle.Fill,
                Font = new Font("微软雅黑", 10),
                Text = content,
                WordWrap = false,
                SelectionStart = 0,
                SelectionLength = 0
            };

            // 关闭按钮
            closeButton = new Button
            {
                Text = "关闭",
                Dock = DockStyle.Bottom,
                Height = 40,
                Font = new Font("微软雅黑", 10)
            };
            // Only closes this form; whether that ends a modal ShowDialog call or a modeless
            // window depends on how the caller opened it.
            closeButton.Click += (s, e) => this.Close();

            // 添加控件
            this.Controls.Add(textBox);
            this.Controls.Add(closeButton);
        }
    }
}
