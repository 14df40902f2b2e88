/*
 * Displays the most recently saved face image. On construction, and whenever a savedone_face
 * message arrives, it reads the file named by GlobalInfo.Curr_ImgPath_Face and shows it in the
 * image element. The constructor starts the first load without awaiting it. Messages are ignored
 * once the item is flagged is_del_into_cache, and SubscribeRemove detaches the handler.
 */
using PhotoApp.Enums;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Size = System.Drawing.Size;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_DrawedFace.xaml 的交互逻辑
    /// </summary>
    public partial class UC_DrawedFace : UserControl, IMsgManager
    {
        uiitem_base curr_uiitem = null;
        public UC_DrawedFace(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            this.InitializeComponent();
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;
            load_img();
            MsgManager.SubscribeAdd(PubMsgType.savedone_face, Onsavedone_face);
        }

        public void SubscribeRemove()
        {
            MsgManager.SubscribeRemove(PubMsgType.savedone_face, Onsavedone_face);
        }
        private async void Onsavedone_face(object[] ps)
        {
            if (curr_uiitem.is_del_into_cache) return;
            await load_img();
        }

        private async Task load_img()
        {
            // A missing file leaves the current image unchanged. The read and decode happen inside
            // the dispatcher callback, where any error is logged.
            if (File.Exists(GlobalInfo.Curr_ImgPath_Face))
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        img.Source = ImgHelper.BytesToBitmapImage(File.ReadAllBytes(GlobalInfo.Curr_ImgPath_Face));
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }));
        }
    }
}
