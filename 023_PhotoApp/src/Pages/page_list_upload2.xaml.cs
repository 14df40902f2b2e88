/*
 * Shows the pending print jobs from PrintPool.printer_queue_dict either as one table or as one
 * card per printer. Each load runs load_data off the UI thread to flatten every printer's queue
 * into PrtUIInfo rows in curr_rstlst. It then runs load_data_ui to fill whichever view the mode
 * radio buttons select. A reload happens on page load, on the refresh button, after a job is
 * cancelled, and when a "print-queue-saved" message arrives. Card layout height follows the
 * container size through SetUIHeight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhotoApp.Models;

namespace PhotoApp.Pages
{
    public partial class Page_List_Upload2 : System.Windows.Controls.UserControl
    {
        Dictionary<string, List<PrintQueueItemInfo>> printer_queue_dict = new Dictionary<string, List<PrintQueueItemInfo>>();
        /// <summary>
        /// The latest flattened job rows, shared by the table and card views. load_data always
        /// replaces this list on the UI thread, and load_data_table re-sorts and renumbers it in
        /// place.
        /// </summary>
        List<PrtUIInfo> curr_rstlst = null;
        public Page_List_Upload2()
        {
            InitializeComponent();
            PepeLang.trans(gridroot);
            this.Loaded += Page_List_Upload2_Loaded;
            // The subscription is made once, in the constructor, so saves of the queue elsewhere
            // can refresh this page while it exists.
            MsgManager.AddActionToSubscriber("print-queue-saved", OnPrintQueueSavedEvent);
        }

        private void OnPrintQueueSavedEvent()
        {
            // Only refreshes when the shared "page-set-slt-title" value equals the translated
            // all-tasks title; for any other selection the saved event is ignored.
            var sltstr = StaticTool.ValStr(DataCache.CommonData["page-set-slt-title"]) == PepeLang.trans("全部打印任务");
            if (!sltstr)
                return;

            // The data load blocks on Dispatcher.Invoke calls, so it runs on a worker thread
            // rather than on the thread raising the event.
            Task.Run(() =>
            {
                load_data();
                load_data_ui();
            });
        }

        private async void Page_List_Upload2_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Run(() =>
            {
                load_data();
                // The default view is chosen once per load. Card mode is used when the jobs span
                // more than one distinct printer, and table mode is used otherwise, including when
                // there are no jobs.
                bool is_multi_printer = curr_rstlst != null && curr_rstlst.Select(a => a.PrinterName).Distinct().Count() > 1;
                this.Dispatcher.Invoke(() =>
                {
                    if (is_multi_printer)
                        rb_mode_card.IsChecked = true;
                    else
                        rb_mode_table.IsChecked = true;
                });
                load_data_ui();
            });
        }

        /// <summary>
        /// Maps a queue item to a display row. DonePct is the fraction already printed, for example
        /// pcount_init 10 and pcount 4 give (10-4)/10 = 0.6. A zero initial count yields 0 so the
        /// division is skipped.
        /// </summary>
        public static PrtUIInfo ConvertToUIInfo(PrintQueueItemInfo v)
        {
            var pct = 0f;

            if (v.pcount == 0) pct = 1;
            if (v.pcount_init == 0)
                pct = 0;
            else
                pct = (v.pcount_init - v.pcount) * 1f / v.pcount_init;

            var o = new PrtUIInfo()
            {
                id = v.guid,
                Code = v.code,
                PhoType = "",
                PhoStyleName = v.aiStyle,
                PhoPrintCount = v.pcount,
                PhoPrintCountInit = v.pcount_init,
                PrinterName = v.pinfo.printer_name,
                CreateTime = DateTime.Now,
                DonePct = pct,
                PhoInitPath_1 = "",
                PhoPrintPath = v.fname
            };
            return o;
        }

        private void load_data()
        {
            var rstlst = new List<PrtUIInfo>();

            // The "no tasks" tip shows when the queue dictionary is null, empty, or holds only
            // empty lists. In that case the row list stays empty rather than null.
            if (PrintPool.printer_queue_dict == null || PrintPool.printer_queue_dict.Count == 0 || PrintPool.printer_queue_dict.Sum(a => a.Value.Count) == 0)
            {
                this.Dispatcher.Invoke(() =>
                {
                    tb_tip_notask.Visibility = Visibility.Visible;   //暂无待处理任务
                });
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    tb_tip_notask.Visibility = Visibility.Collapsed;
                });

                foreach (var pnamelst in PrintPool.printer_queue_dict)
                {
                    foreach (var item in PrintPool.printer_queue_dict[pnamelst.Key])
                    {
                        rstlst.Add(ConvertToUIInfo(item));
                    }
                }
            }

            // Publishing the list on the UI thread keeps it from changing between reads by the
            // UI-thread view builders.
            this.Dispatcher.Invoke(() =>
            {
                curr_rstlst = rstlst;
            });
        }

        private void RadioButton_PreviewMouseLeftButtonDown_table(object sender, MouseButtonEventArgs e)
        {
            ug1.Visibility = Visibility.Collapsed;
            dg1.Visibility = Visibility.Visible;
            load_data_table();
        }

        private void RadioButton_PreviewMouseLeftButtonDown_card(object sender, MouseButtonEventArgs e)
        {
            ug1.Visibility = Visibility.Visible;
            dg1.Visibility = Visibility.Collapsed;
            load_data_card();
        }

        private async void load_data_ui()
        {
            // Runs on the UI through StaticTool.begin_do_ui with 50 passed in. It reads the card
            // radio button's state, treating null as unchecked, to pick which view to show and
            // rebuild.
            await StaticTool.begin_do_ui(this, () =>
            {
                var ischeck = rb_mode_card.IsChecked.GetValueOrDefault();
                if (ischeck)
                {
                    ug1.Visibility = Visibility.Visible;
                    dg1.Visibility = Visibility.Collapsed;

                    load_data_card();
                }
                else
                {
                    ug1.Visibility = Visibility.Collapsed;
                    dg1.Visibility = Visibility.Visible;
                    load_data_table();
                }
            }, 50);
        }

        private void load_data_table()
        {
            if (curr_rstlst != null)
            {
                // Sorting newest first and then numbering backwards gives the newest job the
                // highest number. With three rows, NO becomes "3", "2", "1" from top to bottom.
                curr_rstlst = curr_rstlst.OrderByDescending(a => a.CreateTime).ToList();
                for (int i = 0; i < curr_rstlst.Count; i++)
                {
                    curr_rstlst[i].NO = (curr_rstlst.Count - i).ToString();
                }
            }
            // Clearing ItemsSource first forces the grid to rebind, even though the same list
            // instance may be assigned again after in-place renumbering.
            dg1.ItemsSource = null;
            dg1.ItemsSource = curr_rstlst;
        }

        private void load_data_card()
        {
            ug1.Children.Clear();

            if (curr_rstlst != null)
            {
                // One UC_PrinterItem card is built per printer name. A single printer gets a
                // one-column layout and several printers get two columns.
                var grouplst = curr_rstlst.GroupBy(a => a.PrinterName).ToList();
                if (grouplst.Count == 1)
                {
                    ug1.Columns = 1;
                }
                else
                {
                    ug1.Columns = 2;
                }

                foreach (var group in grouplst)
                {
                    var o = new UC_PrinterItem(group.Key);
                    o.SetData(group.Key, group.ToList());
                    ug1.Children.Add(o);
                }

                // Removing the handler before adding it keeps repeated card loads from stacking
                // duplicate SizeChanged subscriptions.
                ug1container.SizeChanged -= Ug1container_SizeChanged;
                ug1container.SizeChanged += Ug1container_SizeChanged;

                printer_group_lst_count = grouplst.Count;
                SetUIHeight();
            }
        }

        private void Ug1container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetUIHeight();
        }

        int printer_group_lst_count = 0;
        private void SetUIHeight()
        {
            // With fewer than three printer cards, everything fits in the visible area, so the
            // grid takes the container height and scrolling is hidden.
            if (printer_group_lst_count < 3)
            {
                ug1.Height = ug1container.ActualHeight;
                ug1container.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
            else
            {
                // Each row of two cards gets 70% of the visible height. For example, 5 printers in
                // a 600-pixel container give ceil(5/2)=3 rows × 420 = 1260 pixels, with a
                // scrollbar as needed.
                var sheight = ug1container.ActualHeight * 0.7;
                var h = Math.Ceiling(printer_group_lst_count / 2d) * sheight;
                ug1.Height = h;
                ug1container.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Task.Run(() =>
            {
                load_data();
                load_data_ui();
            });
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's DataContext is the row it was opened for; menu items not bound to a
            // PrtUIInfo do nothing.
            var o = (sender as FrameworkElement).DataContext as PrtUIInfo;
            if (o == null)
                return;
            if (MessageBox.Show(PepeLang.trans_fmt("是否确认取消打印任务 {0}？", o.Code), PepeLang.trans("提醒"), MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;

            // Cancelling after confirmation looks up the job by printer name and guid. A job that
            // has already left the queue, or a printer no longer in the queue, ends the click
            // silently.
            if (!PrintPool.printer_queue_dict.ContainsKey(o.PrinterName))
                return;
            if (!PrintPool.printer_queue_dict[o.PrinterName].Any(a => a.guid == o.id))
                return;

            var it = PrintPool.printer_queue_dict[o.PrinterName].First(a => a.guid == o.id);
            // The item is flagged disabled as well as removed from its printer's list, so any
            // holder of the same object also sees it as cancelled.
            it.disable = true;
            PrintPool.printer_queue_dict[o.PrinterName].Remove(it);
            // Saving and reloading run as separate background tasks with no ordering between them.
            // The reload reads the in-memory queue, which has already been changed on this thread.
            Task.Run(() =>
            {
                PrintPool.save_print_queue();
            });
            Task.Run(() =>
            {
                load_data();
                load_data_ui();
            });
        }

        private void btncancel_Click(object sender, RoutedEventArgs e)
        {
            var o = sender as Button;
            if (o != null && o.ContextMenu != null)
            {
                // The cancel button opens its own context menu anchored to itself on a normal
                // click, so the confirm-cancel menu appears next to the button.
                o.ContextMenu.PlacementTarget = o;
                o.ContextMenu.IsOpen = true;
            }
        }

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            PepeLang.trans(sender as FrameworkElement);
        }
    }

    public class PrtUIInfo : ModelBase
    {
        /// <summary>
        /// 任务号
        /// </summary>
        public string NO { get; set; }
        public string Code { get; set; }
        public string PhoType { get; set; }
        public string PhoInitPath_1 { get; set; }
        public string PhoStyleName { get; set; }

        public string PhoPrintPath { get; set; }
        public int PhoPrintCount { get; set; }  //剩余打印
        public int PhoPrintCountInit { get; set; }  //本次打印总数
        public int PhoPrintCountDone { get { return PhoPrintCountInit - PhoPrintCount; } }
        public string PrinterName { get; set; }
        public float DonePct { get; set; }
        public DateTime CreateTime { get; set; }
        public string id { get; internal set; }
        public PrtUIInfo()
        {

        }
    }
}
