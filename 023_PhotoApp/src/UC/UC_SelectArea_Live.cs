using PhotoApp.Tool;
using System.Linq;
using System.Windows.Controls;

namespace PhotoApp.UC
{
    /// <summary>
    /// The filter picking shared by the camera area pages (uc_selectarea_pho's filter button).
    /// </summary>
    public static class UC_SelectArea_Live
    {
        /// <summary>
        /// Opens Win_SltFilter on the filter chosen in cb_filter (item Tag {FilterType, file name});
        /// when it is confirmed, selects the matching item in cb_filter, whose SelectionChanged
        /// handler then stores the choice.
        /// </summary>
        public static void Do_Slt_Filter_Dialog(ComboBox cb_filter)
        {
            var tag = (cb_filter.SelectedItem as ComboBoxItem)?.Tag as object[];
            var curr_type = tag != null ? (FilterType)tag[0] : FilterType.None;
            var curr_name = tag != null ? StaticTool.ValStr(tag[1]) : "";
            var win = new Win_SltFilter(curr_type, curr_name) { Owner = System.Windows.Window.GetWindow(cb_filter) };
            if (win.ShowDialog() != true) return;
            var item = cb_filter.Items.Cast<ComboBoxItem>().FirstOrDefault(a =>
                (FilterType)(a.Tag as object[])[0] == win.Slt_FilterValue
                && (win.Slt_FilterValue != FilterType.Ext_1 || StaticTool.ValStr((a.Tag as object[])[1]) == win.Slt_FilterName));
            if (item != null) cb_filter.SelectedItem = item;
        }
    }
}
