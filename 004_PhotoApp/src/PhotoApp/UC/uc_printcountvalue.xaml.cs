/*
 * Shows the current print count as text, styled from the item's size and color. On creation it
 * resets the global count to the active print group's default.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lib.Interface;
using Lib.Model;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_PrintCountValue.xaml 的交互逻辑
    /// </summary>
    public partial class UC_PrintCountValue : Grid, IMsgManager
    {
        uiitem_base curr_uiitem;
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

            // A size of zero or less falls back to 12.
            tb.FontSize = uiitem.text_size <= 0 ? 12 : uiitem.text_size;
            tb.Foreground = string.IsNullOrEmpty(uiitem.text_color) ? Brushes.Black : StaticTool.ToBrush(uiitem.text_color);

            // Creating the control resets GlobalInfo.curr_print_count to the current print group's
            // default, so the shown value starts there. Without a group, the existing count is
            // kept.
            if (GlobalInfo.pho_group_set_prt_curr != null)
            {
                GlobalInfo.curr_print_count = GlobalInfo.pho_group_set_prt_curr.print_default_count;
            }

            tb.Text = GlobalInfo.curr_print_count.ToString();
        }

        public void SubscribeRemove()
        {
        }

        void OnPrintCountChanged(object[] ps)
        {
            // Items moved into the cache are skipped. Otherwise the text is refreshed through tb's
            // dispatcher, so the call may come from any thread.
            if (curr_uiitem.is_del_into_cache)
            {
                return;
            }
            tb.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    tb.Text = GlobalInfo.curr_print_count.ToString();
                }
                catch (Exception exp)
                {
                    Loger.error(exp);
                }

            }));
        }
    }
}
