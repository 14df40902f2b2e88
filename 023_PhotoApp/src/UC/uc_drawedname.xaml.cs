/*
 * Positions and sizes itself from a uiitem_base. It calls load_img on construction and again on
 * each savedone_sign message, unless the item is flagged is_del_into_cache. SubscribeRemove
 * detaches that handler.
 */
using PhotoApp.Enums;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_DrawedName.xaml 的交互逻辑
    /// </summary>
    public partial class UC_DrawedName : UserControl, IMsgManager
    {
        uiitem_base curr_uiitem = null;
        public UC_DrawedName(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            InitializeComponent();
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;
            load_img();
            // The subscription stays active until the owner calls SubscribeRemove.
            MsgManager.SubscribeAdd(PubMsgType.savedone_sign, Onsavedone_sign);
        }

        public void SubscribeRemove()
        {
            MsgManager.SubscribeRemove(PubMsgType.savedone_sign, Onsavedone_sign);
        }

        private void Onsavedone_sign(object[] ps)
        {
            if (curr_uiitem.is_del_into_cache) return;
            load_img();
        }

        private void load_img()
        {
        }
    }
}
