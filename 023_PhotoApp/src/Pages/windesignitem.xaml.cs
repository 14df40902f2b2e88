/*
 * Shows a set of UI items as clickable thumbnails in one shared window and lets the user edit the
 * chosen item's position, size, opacity, visibility, image file, text, font and colour. The static
 * Design method builds or reuses that window and keeps a first-seen deep copy of each item by id
 * for later reset. It renders a fresh-id deep copy of each item into a bordered thumbnail mapped
 * to its list index. Selecting a thumbnail highlights it, shows it enlarged and fills the editor
 * through SetData, which also builds a tree of the current page's elements. Each edit goes to
 * DesignHelper.ApplyDesign_Modify, and about a second later Design runs again on the same list.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PhotoApp.UC;
using PhotoApp.Tool;
using System.IO;
using System.Windows.Input;
using System.Windows.Media;
using Stretch = System.Windows.Media.Stretch;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace PhotoApp.Pages
{
    /// <summary>
    /// windesignitem.xaml 的交互逻辑
    /// </summary>
    public partial class WinDesignItem : Window
    {
        /// <summary>
        /// The one window shared by all calls; Design creates it on first use, and OnClosing keeps
        /// it alive so later calls reuse it.
        /// </summary>
        internal static WinDesignItem instance = null;
        /// <summary>
        /// The given title is appended to the title set in XAML, and the solution name field is
        /// filled only when a user design solution is loaded.
        /// </summary>
        public WinDesignItem(string title)
        {
            InitializeComponent();
            this.Title += title;


            if (GlobalInfo.UserDesignSolu != null)
                tb_soluname.Text = GlobalInfo.UserDesignSolu.user_soluname;
        }


        /// <summary>
        /// Closing is cancelled and the window is only minimized, so instance never points at a
        /// closed window.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            this.WindowState = System.Windows.WindowState.Minimized;
            return;
        }
        /// <summary>
        /// List last passed to Design; UpdateImg rebuilds from it, so edits land on these same
        /// objects.
        /// </summary>
        static List<uiitem_base> curr_item_lst = null;
        /// <summary>
        /// Maps each thumbnail border to its index in curr_item_lst; cleared at the start of every
        /// Design call.
        /// </summary>
        static Dictionary<FrameworkElement, int> fe_idx_dict = new Dictionary<FrameworkElement, int>();

        /// <summary>
        /// Border now drawn as selected, so SltBorder can restore its gray style when another is
        /// picked.
        /// </summary>
        static Border border_lastslt = null;
        /// <summary>
        /// Index of the selected item, passed back into Design on each rebuild so the same
        /// thumbnail stays selected.
        /// </summary>
        static int curr_slt_uiitem_idx = 0;

        /// <summary>
        /// Snapshot of each item's state keyed by id, taken the first time that id is seen and
        /// never replaced, which is what Button_Click_2 resets to.
        /// </summary>
        static Dictionary<string, uiitem_base> copy_item_init_before_design = new Dictionary<string, uiitem_base>();
        /// <summary>
        /// Can be called again at any time; UpdateImg calls it to redraw the thumbnails after each
        /// edit, and the selection index survives through slt_item_idx_default.
        /// </summary>
        public static void Design(List<uiitem_base> itemlst, int slt_item_idx_default = 0, string title = "")
        {
            try
            {
                // The dev-mode switch is only applied when the window already exists, so on the
                // very first call the XAML defaults for the code tab and save button stay in
                // effect.
                if (instance != null)
                {
                    if (GlobalInfo.key_val_dict.ContainsKey("is-dev-mode-design") && StaticTool.ValStr(GlobalInfo.key_val_dict["is-dev-mode-design"]).ToLower() == "true")
                    {
                        instance.ti_2.Visibility = Visibility.Visible;  //开发模式
                        instance.btn_save_exit.Visibility = Visibility.Collapsed;  //开发模式
                    }
                    else
                    {
                        instance.ti_2.Visibility = Visibility.Collapsed;   //代码不可见
                        instance.btn_save_exit.Visibility = Visibility.Visible;
                    }
                }

                if (itemlst == null) itemlst = new List<uiitem_base>();

                fe_idx_dict.Clear();
                curr_item_lst = itemlst;

                // IsUwp is held false while items are copied and rendered; the finally block sets
                // it back to true whether or not this succeeds.
                GlobalInfo.IsUwp = false;
                foreach (var item in itemlst)
                {
                    if (item == null) continue;
                    // An id already in the snapshot dictionary is skipped, so repeated rebuilds
                    // after edits do not overwrite the pre-edit state.
                    if (copy_item_init_before_design.ContainsKey(item.id)) continue;
                    copy_item_init_before_design[item.id] = StaticTool.DeepCopy(item);
                }

                if (instance == null)
                {
                    instance = new WinDesignItem(title);
                }
                instance.Show();
                instance.Activate();

                instance.ug_img_container.Children.Clear();

                // item_idx counts every list entry, including ones skipped below, so border
                // indexes match positions in itemlst rather than positions in the container.
                int item_idx = -1;
                foreach (var orgitem in itemlst)
                {
                    item_idx++;
                    uiitem_base itemcopy = StaticTool.DeepCopy<uiitem_base>(orgitem);
                    //非常重要，不然会DependencyObject在两个地方重复使用
                    //重新随机生成图标和uicode
                    foreach (var item in StaticTool.SearchObjectsWithAttribute<uiitem_base>(itemcopy))
                    {
                        item.id = Guid.NewGuid().ToString();
                        item.uicode = Guid.NewGuid().ToString();
                    }


                    // The preview copy is moved to the origin and forced visible so the thumbnail
                    // shows the whole element even when the real item is offset or hidden.
                    itemcopy.left = 0;
                    itemcopy.top = 0;
                    itemcopy.visible = true;
                    UIElement uielt = UI_INST.Get_View(itemcopy);
                    // Items with no view get no thumbnail, but their index is still consumed.
                    if (uielt == null) continue;
                    // DataContext holds the original item, not the rendered copy, so selecting a
                    // thumbnail edits the live object.
                    var bd_pk = new Border() { Margin = new Thickness(5), BorderThickness = new Thickness(2), BorderBrush = Brushes.Gray, Background = Brushes.Transparent, DataContext = orgitem, CornerRadius = new CornerRadius(5) };
                    fe_idx_dict[bd_pk] = item_idx;
                    bd_pk.MouseLeftButtonDown += Bd_container_MouseLeftButtonDown;

                    instance.ug_img_container.Children.Add(bd_pk);

                    var cont = new System.Windows.Controls.Viewbox();
                    bd_pk.Child = cont;

                    var bd_cont = new Border();
                    // The element is painted through a VisualBrush onto a border sized to the
                    // original width and height; the Viewbox then scales that to the thumbnail
                    // cell.
                    bd_cont.Background = new System.Windows.Media.VisualBrush(uielt) { AlignmentX = AlignmentX.Center, AlignmentY = AlignmentY.Center, Stretch = Stretch.Uniform };
                    bd_cont.Width = orgitem.width;
                    bd_cont.Height = orgitem.height;
                    cont.Child = bd_cont;
                }


                // Clamps the requested index into the list: with three items, 7 becomes 2 and -4
                // becomes 0.
                if (slt_item_idx_default < 0)
                    slt_item_idx_default = 0;
                else if (slt_item_idx_default > itemlst.Count - 1)
                    slt_item_idx_default = itemlst.Count - 1;
                // If the clamped index belongs to a skipped item, the first border in the
                // container is chosen instead.
                var slt_bd = instance.ug_img_container.Children.OfType<Border>().FirstOrDefault(b => fe_idx_dict.ContainsKey(b) && fe_idx_dict[b] == slt_item_idx_default)
                    ?? instance.ug_img_container.Children[0] as Border;
                // Re-reads the index from the chosen border so it matches the thumbnail actually
                // selected.
                slt_item_idx_default = fe_idx_dict[slt_bd];
                SltBorder(slt_bd);
                // itemlst[slt_item_idx_default] is the same original object SltBorder took from
                // the border's DataContext.
                instance.SetData(itemlst[slt_item_idx_default]);
                curr_slt_uiitem_idx = slt_item_idx_default; //默认
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            finally
            {
                GlobalInfo.IsUwp = true;
            }
        }

        /// <summary>
        /// Click handler attached to every thumbnail; a sender not in the dictionary falls back to
        /// index 0.
        /// </summary>
        private static void Bd_container_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var sltfe = sender as FrameworkElement;
            if (fe_idx_dict.ContainsKey(sltfe))
                curr_slt_uiitem_idx = fe_idx_dict[sltfe];
            else
                curr_slt_uiitem_idx = 0;//默认
            SltBorder(sender as Border);
        }

        /// <summary>
        /// The cast chain relies on the Border &gt; Viewbox &gt; Border nesting that Design builds
        /// for each thumbnail.
        /// </summary>
        private static void SltBorder(Border bd)
        {
            if (bd == null)
                return;
            if (border_lastslt != null)
            {
                // Tag "0"/"1" marks unselected/selected, alongside the gray-2 versus lime-6
                // outline.
                border_lastslt.Tag = "0";
                border_lastslt.BorderBrush = Brushes.Gray;
                border_lastslt.BorderThickness = new Thickness(2);
            }
            bd.Tag = "1";
            bd.BorderBrush = Brushes.Lime;
            bd.BorderThickness = new Thickness(6);
            border_lastslt = bd;

            var bdmain = (((border_lastslt.Child as Viewbox).Child as Border));

            // The enlarged view reuses the thumbnail's VisualBrush and original size rather than
            // rendering the element again.
            instance.bd_img_main.Background = bdmain.Background;
            instance.bd_img_main.Width = bdmain.Width;
            instance.bd_img_main.Height = bdmain.Height;
            var dc = bd.DataContext as uiitem_base;
            instance.SetData(dc);
        }
        /// <summary>
        /// Item the editor fields are bound to; all change handlers write to it and return early
        /// while it is null.
        /// </summary>
        uiitem_base curr_item = null;

        /// <summary>
        /// Fills every editor field from s and refreshes the generated code and element tree.
        /// </summary>
        void SetData(uiitem_base s)
        {
            try
            {

                // Handlers are detached while fields are filled so that loading values does not
                // count as a user edit and trigger an apply and rebuild; they are reattached once
                // all fields are set.
                tb_loc_left.TextChanged -= Tb_loc_left_TextChanged;
                tb_loc_top.TextChanged -= Tb_loc_left_TextChanged;
                tb_loc_width.TextChanged -= Tb_loc_left_TextChanged;
                tb_loc_height.TextChanged -= Tb_loc_left_TextChanged;
                tb_opacity.TextChanged -= Tb_loc_left_TextChanged;
                tb_imgfile.TextChanged -= Tb_loc_left_TextChanged;
                tb_text.TextChanged -= Tb_loc_left_TextChanged;
                tb_fontname.TextChanged -= Tb_loc_left_TextChanged;
                cb_visible.Click -= Cb_visible_Click;

                curr_item = s;

                if (s.layer_type == layertype.Img)
                {
                    tb_eletype.Text = "图片".trans(); grid_img.Visibility = Visibility.Visible; grid_text.Visibility = Visibility.Collapsed;
                }
                else if (s.layer_type == layertype.Text)
                {
                    tb_eletype.Text = "文字".trans(); grid_img.Visibility = Visibility.Collapsed; grid_text.Visibility = Visibility.Visible;
                }
                else
                {
                    tb_eletype.Text = "其他".trans(); grid_img.Visibility = Visibility.Collapsed; grid_text.Visibility = Visibility.Collapsed;
                }

                // ext_10 marked as new shows the new-element panel; ext_1 marked empty, as set by
                // Button_Click_1, hides both panels; anything else shows the modify panel.
                if (StaticTool.ValStr(s.ext_10) == ("is_design_addnew"))
                {
                    grid_ele_new.Visibility = Visibility.Visible;
                    grid_ele_modify.Visibility = Visibility.Collapsed;
                }
                else if (StaticTool.ValStr(s.ext_1) == ("is_design_empty"))
                {
                    grid_ele_new.Visibility = Visibility.Collapsed;
                    grid_ele_modify.Visibility = Visibility.Collapsed;
                }
                else
                {
                    grid_ele_new.Visibility = Visibility.Collapsed;
                    grid_ele_modify.Visibility = Visibility.Visible;
                }


                tb_loc_left.Text = s.left.ToString();
                tb_loc_top.Text = s.top.ToString();
                tb_loc_width.Text = s.width.ToString();
                tb_loc_height.Text = s.height.ToString();
                cb_visible.IsChecked = s.visible;
                tb_opacity.Text = s.opacity.ToString();
                // The path is shown relative to the application folder by removing that prefix.
                tb_imgfile.Text = StaticTool.ValStr(s.file_path).Replace(AppDomain.CurrentDomain.BaseDirectory, "");
                tb_text.Text = s.text;
                tb_fontname.Text = StaticTool.ValStr(s.text_font);
                bd_fontcolor.Background = StaticTool.ToBrush(s.text_color);

                tb_loc_left.TextChanged += Tb_loc_left_TextChanged;
                tb_loc_top.TextChanged += Tb_loc_left_TextChanged;
                tb_loc_width.TextChanged += Tb_loc_left_TextChanged;
                tb_loc_height.TextChanged += Tb_loc_left_TextChanged;
                tb_opacity.TextChanged += Tb_loc_left_TextChanged;
                tb_imgfile.TextChanged += Tb_loc_left_TextChanged;
                tb_text.TextChanged += Tb_loc_left_TextChanged;
                tb_fontname.TextChanged += Tb_loc_left_TextChanged;
                cb_visible.Click += Cb_visible_Click;


                code_tb_uid.Text = s.id;
                code_tb_uicode.Text = s.uicode;
                // Code text is generated on a worker thread and written back to the text box on
                // the UI thread.
                StaticTool.do_thread_action(this, () =>
                {
                    var js = PhotoApp.Tool.ScriptHelper.item_to_csharpcode(s);
                    StaticTool.begin_do_ui(this, () =>
                    {
                        code_tb_jsall.Text = js;
                    }, 0);
                }, 0);

                LoopFindItem(s);


            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        //查找功能
        /// <summary>
        /// 加载树状结构界面元素
        /// </summary>
        /// <param name="uitem"></param>
        private void LoopFindItem(uiitem_base uitem)
        {
            // Runs on the UI dispatcher and swallows any exception; a failed lookup happens before
            // the tree is cleared, so the previous tree stays on screen.
            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    // The last visible page control in the UWP window decides the current page,
                    // and its uicode is stored as curr_page_code.
                    var wuwp = UI_INST_Uwp.curr_win_uwp.gridContainer.Children.Cast<PhotoApp.UC.UC_BG_Uwp>().LastOrDefault(a => a.Visibility == Windows.UI.Xaml.Visibility.Visible);
                    if (wuwp != null)
                    {
                        var dc = wuwp.DataContext as uiitem_base;
                        if (dc != null)
                            GlobalInfo.Instance.key_val_dict["curr_page_code"] = dc.uicode;
                    }




                    //预览是找到第一个
                    var firstOrDef = UI_INST_Uwp.uielement_uiitem_uicode_item[GlobalInfo.Instance.key_val_dict["curr_page_code"]].First();

                    // The root node shows the first registered item for the current page code, and
                    // its children are filled in recursively below it.
                    var root = tree;
                    root.Items.Clear();
                    tvItemCurrSlt = null;
                    var tvItem = new TreeViewItem
                    {
                        Header = new TextBox()
                        {
                            IsReadOnly = true,
                            BorderThickness = new Thickness(),
                            Text = firstOrDef.uicode,
                            Padding = new Thickness(0, 0, 0, 0),
                            Foreground = Brushes.Black,
                            Height = 30,
                            VerticalContentAlignment = VerticalAlignment.Center
                        },

                    };
                    root.Items.Add(tvItem);
                    LoopFindItemLoad(tvItem, firstOrDef, uitem.uicode);
                    // When the edited item appears in the tree, that node is scrolled into view
                    // and it and all its ancestors are expanded.
                    if (tvItemCurrSlt != null)
                    {
                        tvItemCurrSlt.BringIntoView();
                        ExpendItemAndAllParent(tvItemCurrSlt);
                    }

                }
                catch (Exception)
                {
                }



            }, 0);
        }
        /// <summary>
        /// Walks up through Parent while it is a TreeViewItem, expanding each level; it stops at
        /// the TreeView itself.
        /// </summary>
        private void ExpendItemAndAllParent(TreeViewItem tvItemCurrSlt)
        {
            tvItemCurrSlt.IsExpanded = true;
            var parent = tvItemCurrSlt.Parent as TreeViewItem;
            if (parent != null)
            {
                ExpendItemAndAllParent(parent);
            }
        }

        /// <summary>
        /// Set by LoopFindItemLoad to the node whose uicode matches the target; if several match,
        /// the last one visited wins.
        /// </summary>
        TreeViewItem tvItemCurrSlt = null;
        /// <summary>
        /// Depth-first: each child gets a row with its uicode, red when it equals targetCode, plus
        /// a locate button, and then its own children are added under it.
        /// </summary>
        private void LoopFindItemLoad(TreeViewItem t, uiitem_base uitem, string targetCode)
        {
            if (uitem == null) return;
            if (uitem.ele_childs == null) return;
            if (uitem.ele_childs.Count == 0) return;
            foreach (var child in uitem.ele_childs)
            {
                StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
                sp.Children.Add(new TextBox()
                {
                    IsReadOnly = true,
                    BorderThickness = new Thickness(),
                    Text = child.uicode,
                    Padding = new Thickness(0, 0, 0, 0),
                    Foreground = targetCode == child.uicode ? Brushes.Red : Brushes.Black,
                    Height = 30,
                    VerticalContentAlignment = VerticalAlignment.Center
                });
                Button btn = new Button() { Content = "定位".trans(), Width = 35 };
                btn.DataContext = child;
                btn.Click += BtnGoto_Click;
                sp.Children.Add(btn);
                TreeViewItem tvTemp = new TreeViewItem { Header = sp, IsExpanded = false };
                if (targetCode == child.uicode)
                    tvItemCurrSlt = tvTemp;
                t.Items.Add(tvTemp);
                LoopFindItemLoad(tvTemp, child, targetCode);
            }
        }

        /// <summary>
        /// The button's DataContext is the child item, which is handed to AddToDesign_Modify on a
        /// worker thread.
        /// </summary>
        private void BtnGoto_Click(object sender, RoutedEventArgs e)
        {
            var titem = (sender as Button).DataContext as uiitem_base;
            if (titem == null)
                return;
            StaticTool.do_thread_action(this, () =>
            {
                DesignHelper.AddToDesign_Modify(titem, 0);
            }, 0);
        }

        private void UpdateImg(int slt_item_idx_default = 0)
        {
            Design(curr_item_lst, slt_item_idx_default);
        }

        /// <summary>
        /// After 100 ms the item is marked modified, its visibility set from the checkbox and
        /// applied, and the thumbnails are rebuilt a second later.
        /// </summary>
        private void Cb_visible_Click(object sender, RoutedEventArgs e)
        {
            if (curr_item == null) return;
            StaticTool.begin_do_ui(this, () =>
            {

                tb_change_tip.Visibility = Visibility.Visible;
                {
                    GlobalInfo.UserDesignSolu.modify_lst[curr_item.id] = DateTime.Now;
                    // ext_b_3 is cleared while fields are written and set again before
                    // ApplyDesign_Modify, the same order every edit handler follows.
                    curr_item.ext_b_3 = false;
                    curr_item.visible = cb_visible.IsChecked.GetValueOrDefault();
                    curr_item.ext_b_3 = true;
                    DesignHelper.ApplyDesign_Modify(curr_item);

                    StaticTool.begin_do_ui(this, () =>
                    {
                        UpdateImg(curr_slt_uiitem_idx);
                    }, 1000);
                }
            }, 100);
        }

        /// <summary>
        /// One handler serves every editor text box, and it rewrites all editable properties from
        /// all fields, not just the field that changed.
        /// </summary>
        private void Tb_loc_left_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (curr_item == null) return;
            tb_change_tip.Visibility = Visibility.Visible;
            {

                // The modification time is recorded at once, while the values are read and applied
                // 100 ms later.
                GlobalInfo.UserDesignSolu.modify_lst[curr_item.id] = DateTime.Now;
            }
            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    {
                        var sall = curr_item;
                        sall.ext_b_3 = false;
                        // RoundInt and ValDb turn the field text into numbers.
                        sall.left = StaticTool.RoundInt(tb_loc_left.Text);
                        sall.top = StaticTool.RoundInt(tb_loc_top.Text);
                        sall.width = StaticTool.RoundInt(tb_loc_width.Text);
                        sall.height = StaticTool.RoundInt(tb_loc_height.Text);
                        sall.opacity = StaticTool.ValDb(tb_opacity.Text);
                        sall.file_path = tb_imgfile.Text;
                        sall.text = tb_text.Text;
                        sall.text_font = tb_fontname.Text;
                        sall.ext_b_3 = true;
                        DesignHelper.ApplyDesign_Modify(curr_item);
                        StaticTool.begin_do_ui(this, () =>
                        {
                            UpdateImg(curr_slt_uiitem_idx);
                        }, 1000);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 100);
        }

        /// <summary>
        /// The dialog opens in the folder of the current image when that path exists as a file;
        /// otherwise the initial directory is left empty.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                {
                    string dirpath = "";
                    if (!string.IsNullOrWhiteSpace(tb_imgfile.Text) && File.Exists(tb_imgfile.Text))
                    {
                        FileInfo fi = new FileInfo(tb_imgfile.Text);
                        dirpath = fi.DirectoryName;
                    }
                    OpenFileDialog ofd = new OpenFileDialog() { Filter = "图片文件|*.jpg;*.jpeg;*.png;*.gif;*.bmp|所有文件|*.*".trans(), Title = "选择图片文件".trans(), InitialDirectory = dirpath };
                    if (ofd.ShowDialog().GetValueOrDefault())
                    {
                        // The chosen path is made relative to the application folder; picking the
                        // file already shown does nothing.
                        var fnnew = ofd.FileName.Replace(AppDomain.CurrentDomain.BaseDirectory, "");
                        if (fnnew == tb_imgfile.Text) return;
                        GlobalInfo.UserDesignSolu.modify_lst[curr_item.id] = DateTime.Now;
                        tb_change_tip.Visibility = Visibility.Visible;

                        // Setting this text also raises the shared TextChanged handler, which
                        // schedules its own apply alongside the one below.
                        tb_imgfile.Text = fnnew;
                        curr_item.ext_b_3 = false;
                        curr_item.file_path = fnnew;
                        curr_item.ext_b_3 = true;
                        DesignHelper.ApplyDesign_Modify(curr_item);

                        StaticTool.begin_do_ui(this, () =>
                        {
                            UpdateImg(curr_slt_uiitem_idx);
                        }, 1000);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void bd_fontcolor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Assumes the swatch background is a SolidColorBrush; the WPF colour is converted
                // to a WinForms colour for the dialog and back afterwards.
                var mc = ((SolidColorBrush)bd_fontcolor.Background).Color;

                System.Windows.Forms.ColorDialog cd = new System.Windows.Forms.ColorDialog() { Color = System.Drawing.Color.FromArgb(mc.A, mc.R, mc.G, mc.B), FullOpen = true };
                if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    GlobalInfo.UserDesignSolu.modify_lst[curr_item.id] = DateTime.Now;
                    tb_change_tip.Visibility = Visibility.Visible;
                    var bd = System.Windows.Media.Color.FromArgb(cd.Color.A, cd.Color.R, cd.Color.G, cd.Color.B);
                    bd_fontcolor.Background = new SolidColorBrush(bd);
                    {
                        {
                            if (curr_item != null)
                            {
                                curr_item.ext_b_3 = false;
                                // Stored as "A,R,G,B" decimal text, so opaque red becomes
                                // "255,255,0,0".
                                curr_item.text_color = string.Format("{0},{1},{2},{3}", bd.A, bd.R, bd.G, bd.B);
                                curr_item.ext_b_3 = true;
                                DesignHelper.ApplyDesign_Modify(curr_item);

                                StaticTool.begin_do_ui(this, () =>
                                {
                                    UpdateImg(curr_slt_uiitem_idx);
                                }, 1000);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Deletes the item through DesignHelper, then after 500 ms shows a single placeholder
        /// marked empty, which SetData displays with both edit panels hidden.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

            DesignHelper.ApplyDesign_Delete(curr_item);
            //界面回到原始界面
            curr_item = new uiitem_base() { ext_1 = "is_design_empty" };
            StaticTool.begin_do_ui(this, () =>
            {
                Design(new List<uiitem_base>() { curr_item });
            }, 500);
        }

        /// <summary>
        /// Restores every editable property from the first-seen snapshot and removes the item's
        /// modification record; items with no snapshot are left as they are.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (curr_item == null || !copy_item_init_before_design.ContainsKey(curr_item.id))
                return;
            var orgitem = copy_item_init_before_design[curr_item.id];
            curr_item.ext_b_3 = false;
            {
                //伪删除,原始界面
                curr_item.left = orgitem.left;
                curr_item.top = orgitem.top;
                curr_item.width = orgitem.width;
                curr_item.height = orgitem.height;
                curr_item.visible = orgitem.visible;
                curr_item.opacity = orgitem.opacity;
                curr_item.file_path = orgitem.file_path;
                curr_item.text = orgitem.text;
                curr_item.text_font = orgitem.text_font;
                curr_item.text_color = orgitem.text_color;
                curr_item.ext_b_3 = true;
                GlobalInfo.UserDesignSolu.modify_lst.Remove(curr_item.id);
            }

            // SetData refreshes the fields with handlers detached, so showing the restored values
            // does not trigger another apply.
            SetData(curr_item);

            DesignHelper.ApplyDesign_Modify(curr_item);

            StaticTool.begin_do_ui(this, () =>
            {
                UpdateImg(curr_slt_uiitem_idx);
            }, 1000);
        }

        /// <summary>
        /// Toggles the preview background: a non-solid brush becomes white, a red channel of 255
        /// becomes black, and anything else becomes white.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            var bg = img_container.Background as System.Windows.Media.SolidColorBrush;
            if (bg == null)
            {
                img_container.Background = Brushes.White;
                return;
            }
            if (bg.Color.R == 255)
                img_container.Background = Brushes.Black;
            else

                img_container.Background = Brushes.White;
        }

        /// <summary>
        /// When unsaved changes are flagged, exit needs a Yes from the user before the main
        /// window's closing animation starts.
        /// </summary>
        void Button_Click_5(object sender, RoutedEventArgs e)
        {
            if (tb_change_tip.Visibility == Visibility.Visible)
            {
                if (System.Windows.Forms.MessageBox.Show("设计发生了变更，退出客户端将丢失修改项，是否继续退出？".trans(), "提醒".trans(), System.Windows.Forms.MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                    return;
            }
            MainWindow.do_animation_beforeclosing();
        }

        /// <summary>
        /// Newtonsoft serializes the item as indented JSON; any error from serializing or the
        /// clipboard is logged.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.curr_item == null) return;
                var json = JsonConvert.SerializeObject(this.curr_item, Formatting.Indented);
                //当前元素的数据拷贝到剪切板
                System.Windows.Clipboard.SetText(json);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }








        /// <summary>
        /// Runs the same confirm-and-exit path as Button_Click_5.
        /// </summary>
        void Button_Click_6(object sender, RoutedEventArgs e)
        {
            Button_Click_5(sender, e);
        }
    }
}
