/*
 * A toast entry: a border whose top part takes the given brush and whose text block shows the
 * message.
 */
using msg.tool;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhotoApp.UC
{
    /// <summary>
    /// UCMsgItem.xaml 的交互逻辑
    /// </summary>
    public partial class UCMsgItem : Border
	{
        public UCMsgItem(Brush back_brush, string pmsg)
		{
            InitializeComponent();

            this.bd_message_top.Background = back_brush;
            this.tb_msg.Text = pmsg;
            // Divides the XAML width by the scaling MainWindow last found, so 300 at 1.5 becomes
            // 200.
            this.Width = this.Width / MainWindow.uiscaleX;
		}
    }
}
