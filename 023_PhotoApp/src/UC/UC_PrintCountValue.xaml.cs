/*
 * Shows the current print count and keeps it current through the PrintCountChanged message. The
 * constructor sizes the control and wb from the item, sets the font size and colour (12 and black
 * when unset), subscribes, resets the shared count to the group default when a print group is set,
 * and shows that count. OnPrintCountChanged rereads GlobalInfo.curr_print_count on the UI thread;
 * SubscribeRemove drops the subscription.
 */
using Lib.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using uiitem_base = System.uiitem_base;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_PrintCountValue.xaml 的交互逻辑
    /// </summary>
    public partial class UC_PrintCountValue : Grid, IMsgManager
    {
        private uiitem_base curr_uiitem = null;
        public UC_PrintCountValue(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            InitializeComponent();

            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;
            wb.Width = uiitem.width;
            wb.Height = uiitem.height;
            this.tb.FontSize = uiitem.text_size <= 0 ? 12 : uiitem.text_size;
            this.tb.Foreground = string.IsNullOrEmpty(uiitem.text_color) ? Brushes.Black : StaticTool.ToBrush(uiitem.text_color);

            //订阅消息：打印张数
            MsgManager.SubscribeAdd(PhotoApp.Enums.PubMsgType.PrintCountChanged, OnPrintCountChanged);

            // Building this control overwrites the shared count with the group's default, so each
            // new instance starts from that default.
            if (GlobalInfo.pho_group_set_prt_curr != null)
                GlobalInfo.curr_print_count = GlobalInfo.pho_group_set_prt_curr.print_default_count;

            tb.Text = GlobalInfo.curr_print_count.ToString();
        }

        public void SubscribeRemove()
        {
            // Removes the same handler that the constructor added.
            MsgManager.SubscribeRemove(PhotoApp.Enums.PubMsgType.PrintCountChanged, OnPrintCountChanged);
        }

        private void OnPrintCountChanged(object[] ps)
        {
            // The message arguments are ignored; nothing is updated once the item is flagged as
            // moved into cache.
            if (curr_uiitem.is_del_into_cache == true) return;
            // The text update is queued on tb's dispatcher without waiting, so the handler can be
            // called from any thread.
            this.tb.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    tb.Text = GlobalInfo.curr_print_count.ToString();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }));

        }
    }
}
