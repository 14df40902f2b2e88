using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI;
using Windows.UI.Xaml;
using global::Windows.UI.Xaml.Controls;
using global::Windows.UI.Xaml.Media;
using global::Windows.UI.Xaml.Media.Imaging;

namespace PhotoApp.UC
{
    /// <summary>
    /// The outfit picker of "code-slt-cloth" (ChooseClothHelper), made by ElementFactory from
    /// "TypeByName:UC_ChooseCloth_Uwp": groups (tabs) of choice rows, each row a
    /// list of images the visitor taps. A row marked SltAtLeastOne needs one pick; CanSltMulti allows more.
    /// Confirm stores the picks in DataCache.ClothDataSlt under the current group uid and sets
    /// "&lt;group uid&gt;finish-clothchoose" to "true", which ends the wait in do_ext_stop_to_slt_cloth.
    /// </summary>
    public class UC_ChooseCloth_Uwp : PhotoApp.Interface.BaseEle
    {
        public class ImgItem
        {
            public string TitleImgType { get; set; }
            public string TitleImgPathUrl { get; set; }
            public string TitleImgPath { get; set; }
            public bool EnablePromit { get; set; }
            public string PromitStr { get; set; }
            public bool IsImg { get; set; }
            public bool IsSelected { get; set; }
            public string[] TitleImgPathUrls { get; set; }
            public string[] TitleImgPaths { get; set; }
            public string[] TitleImgTypes { get; set; }
        }

        public class ChooseType
        {
            public bool SltAtLeastOne { get; set; }
            public bool CanSltMulti { get; set; }
            public string TitleImgPathUrl { get; set; }
            public string TitleImgPath { get; set; }
            public List<ImgItem> ImgItems { get; set; }
        }

        public class ChooseTypeGroup
        {
            public string TitleImgPath { get; set; }
            public bool IsGroup { get; set; }
            public List<ChooseType> ChooseTypeList { get; set; }
        }

        public Color BorderThemeColor { get; set; } = Colors.White;

        private List<ChooseTypeGroup> groups = new List<ChooseTypeGroup>();
        private int curr_group_idx = 0;
        private readonly StackPanel sp_groups = new StackPanel { Orientation = global::Windows.UI.Xaml.Controls.Orientation.Horizontal, HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment.Center };
        private readonly StackPanel sp_types = new StackPanel();
        private readonly ScrollViewer sv_types = new ScrollViewer();

        public UC_ChooseCloth_Uwp(uiitem_base item) : base(item)
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            sv_types.Content = sp_types;
            Grid.SetRow(sv_types, 1);
            var btn_ok = new Button { Content = "确定", HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment.Center, Margin = new Thickness(0, 20, 0, 20), FontSize = 36 };
            btn_ok.Click += (s, e) => Confirm();
            Grid.SetRow(btn_ok, 2);
            grid.Children.Add(sp_groups);
            grid.Children.Add(sv_types);
            grid.Children.Add(btn_ok);
            Children.Add(grid);
        }

        public void InitUI(List<ChooseTypeGroup> lstGroup)
        {
            groups = lstGroup ?? new List<ChooseTypeGroup>();
            sp_groups.Children.Clear();
            for (int i = 0; i < groups.Count; i++)
            {
                int idx = i;
                var tab = new Border { Margin = new Thickness(10), BorderThickness = new Thickness(3), Child = MakeImage(groups[i].TitleImgPath, 120) };
                tab.Tapped += (s, e) => ShowGroup(idx);
                sp_groups.Children.Add(tab);
            }
            ShowGroup(0);
        }

        public void GoToDefault()
        {
            ShowGroup(0);
            sv_types.ChangeView(null, 0, null, true);
        }

        /// <summary>
        /// Finds the first row that needs a pick and has none. With alert, shows its group and marks the
        /// row. Returns true when such a row exists.
        /// </summary>
        public bool AlertFirstInvalidCategory(bool alert)
        {
            for (int g = 0; g < groups.Count; g++)
            {
                var types = groups[g].ChooseTypeList ?? new List<ChooseType>();
                for (int t = 0; t < types.Count; t++)
                {
                    var ct = types[t];
                    if (!ct.SltAtLeastOne || (ct.ImgItems != null && ct.ImgItems.Any(a => a.IsSelected)))
                        continue;
                    if (alert)
                    {
                        ShowGroup(g);
                        if (sp_types.Children.ElementAtOrDefault(t) is Border row)
                            row.BorderBrush = new SolidColorBrush(Colors.Red);
                    }
                    return true;
                }
            }
            return false;
        }

        private void Confirm()
        {
            if (AlertFirstInvalidCategory(true))
                return;
            var uid = GlobalInfo.Instance.curr_group_uid;
            DataCache.ClothDataSlt[uid] = groups.Where(g => g.ChooseTypeList != null)
                .SelectMany(g => g.ChooseTypeList).Where(t => t.ImgItems != null)
                .SelectMany(t => t.ImgItems).Where(a => a.IsSelected).ToList();
            GlobalInfo.key_val_dict[uid + "finish-clothchoose"] = "true";
        }

        private void ShowGroup(int idx)
        {
            if (idx < 0 || idx >= groups.Count) return;
            curr_group_idx = idx;
            for (int i = 0; i < sp_groups.Children.Count; i++)
                ((Border)sp_groups.Children[i]).BorderBrush = i == idx ? new SolidColorBrush(BorderThemeColor) : null;
            sp_types.Children.Clear();
            foreach (var ct in groups[idx].ChooseTypeList ?? new List<ChooseType>())
            {
                var sp_items = new StackPanel { Orientation = global::Windows.UI.Xaml.Controls.Orientation.Horizontal };
                sp_items.Children.Add(MakeImage(ct.TitleImgPath, 100));
                foreach (var item in ct.ImgItems ?? new List<ImgItem>())
                {
                    var bd = new Border { Margin = new Thickness(8), BorderThickness = new Thickness(4), Child = MakeImage(item.TitleImgPath, 160) };
                    bd.Tapped += (s, e) => Toggle(ct, item);
                    sp_items.Children.Add(bd);
                }
                sp_types.Children.Add(new Border { Margin = new Thickness(10), BorderThickness = new Thickness(2), Child = new ScrollViewer { HorizontalScrollMode = ScrollMode.Enabled, HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden, VerticalScrollMode = ScrollMode.Disabled, Content = sp_items } });
            }
            RefreshSelection();
        }

        private void Toggle(ChooseType ct, ImgItem item)
        {
            bool slt = !item.IsSelected;
            if (slt && !ct.CanSltMulti)
                ct.ImgItems.ForEach(a => a.IsSelected = false);
            item.IsSelected = slt;
            RefreshSelection();
        }

        private void RefreshSelection()
        {
            var types = groups.ElementAtOrDefault(curr_group_idx)?.ChooseTypeList ?? new List<ChooseType>();
            for (int t = 0; t < types.Count && t < sp_types.Children.Count; t++)
            {
                var row = (Border)sp_types.Children[t];
                row.BorderBrush = null;
                var sp_items = (StackPanel)((ScrollViewer)row.Child).Content;
                var items = types[t].ImgItems ?? new List<ImgItem>();
                for (int i = 0; i < items.Count; i++)
                    ((Border)sp_items.Children[i + 1]).BorderBrush = items[i].IsSelected ? new SolidColorBrush(BorderThemeColor) : null;
            }
        }

        private static Image MakeImage(string path, double h)
        {
            var img = new Image { Height = h, Stretch = global::Windows.UI.Xaml.Media.Stretch.Uniform };
            if (!string.IsNullOrWhiteSpace(path) && System.IO.File.Exists(path))
                img.Source = new BitmapImage(new Uri(path));
            return img;
        }
    }
}
