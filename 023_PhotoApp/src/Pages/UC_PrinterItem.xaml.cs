/*
 * Shows one printer's pending print tasks in an ItemsControl along with a task count. SetData
 * stores the list and name, and RefreshData renumbers the tasks and rebinds them. Cancelling a
 * task from its context menu asks for confirmation, then finds the matching entry by guid in
 * PrintPool.printer_queue_dict. The entry is marked disabled and removed. The queue is then saved,
 * and the list rebuilt from the queue, on background tasks, with the rebind sent back through the
 * Dispatcher.
 */
using PhotoApp.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.Pages
{
    /// <summary>
    /// UC_PrinterItem.xaml 的交互逻辑
    /// </summary>
    public partial class UC_PrinterItem : Border
    {
        string printerid_or_soluid = "";
        public UC_PrinterItem(string printerid_or_soluid)
        {
            this.printerid_or_soluid = printerid_or_soluid;            
            InitializeComponent();
        }

        List<PrtUIInfo> curr_tasklst = null;
        public void SetData(string printername, List<PrtUIInfo> lst)
        {
            curr_tasklst = lst;

            tb_printername.Text = printername;
            RefreshData();                      
        }


        public void RefreshData()
        {
            // Clearing first forces a rebind of the same list instance. Reassigning an identical
            // reference alone would not register as a property change, so edited NO values would
            // not be re-read.
            ic1.ItemsSource = null;

            // Numbers count down from the list size. With 3 tasks, index 0 gets "3" and index 2
            // gets "1".
            for (int i = 0; i < curr_tasklst.Count; i++)
                curr_tasklst[i].NO = (curr_tasklst.Count - i).ToString();

            ic1.ItemsSource = curr_tasklst;

            int countsum = 0;
            if (curr_tasklst != null)
                countsum = curr_tasklst.Count;
            run_taskcountsum.Text = countsum.ToString();

        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Each menu item inherits the PrtUIInfo of the row it was opened on.
            PrtUIInfo uinfo = (sender as FrameworkElement).DataContext as PrtUIInfo;
            if (uinfo == null)
                return;

            if (MessageBox.Show(PepeLang.trans_fmt("是否确认取消打印任务 {0}？", uinfo.Code), PepeLang.trans("提醒"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            // A missing printer queue or guid ends the cancel silently, with no message to the
            // user.
            if (!PrintPool.printer_queue_dict.ContainsKey(uinfo.PrinterName))
                return;

            // 查找并删除特定GUID的队列项
            if (!PrintPool.printer_queue_dict[uinfo.PrinterName].Any(a => a.guid == uinfo.id))
                return;

            var dto = PrintPool.printer_queue_dict[uinfo.PrinterName].First(a => a.guid == uinfo.id);
            dto.disable = true; // 标记为禁用

            PrintPool.printer_queue_dict[uinfo.PrinterName].Remove(dto);

            // Saving and rebuilding run as two independent tasks with no ordering between them.
            System.Threading.Tasks.Task.Run(() => {
                PrintPool.save_print_queue();
            });

            // The list is rebuilt from the queue through Page_List_Upload2.ConvertToUIInfo off the
            // UI thread. RefreshData goes through Dispatcher.Invoke because it touches controls.
            System.Threading.Tasks.Task.Run(() => {
                // 更新当前任务列表
                curr_tasklst = PrintPool.printer_queue_dict[uinfo.PrinterName].Select(a => Page_List_Upload2.ConvertToUIInfo(a)).ToList();
                // 刷新UI数据
                Dispatcher.Invoke(() => RefreshData());
            });

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // 打开 Button 的关联上下文菜单
            Button btn = sender as Button;
            if (btn != null && btn.ContextMenu != null)
            {
                btn.ContextMenu.PlacementTarget = btn;  // 必须设置，菜单才能弹出
                btn.ContextMenu.IsOpen = true;
            }
        }

    }
}
