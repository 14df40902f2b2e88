/*
 * Places and sizes itself on a parent canvas from a uiitem_base. Clicking a face image publishes
 * that image's Tag in an SltFaceChanged message.
 */
using PhotoApp.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_ControlFace.xaml 的交互逻辑
    /// </summary>
    public partial class UC_ControlFace : UserControl
    {
        public UC_ControlFace(uiitem_base uiitem)
        {
            InitializeComponent();
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;
        }
        private void Bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tag must hold the face file path, because UC_DrawingFace reads the message argument
            // as a path and loads that file.
            var fp = (sender as Image).Tag.ToString();
            MsgManager.PublishMsgAsyn(PubMsgType.SltFaceChanged, fp);
        }
    }
}
