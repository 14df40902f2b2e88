/*
 * Builds a grid of selectable cards from a UI item's children and lets one card at a time be
 * chosen. The constructor wraps each child view in a Grid on top of three hidden background
 * images, puts that Grid in a Viewbox, records the parts in a dictionary keyed by the Viewbox, and
 * appends the Viewbox to an ordered list whose position is the selection index. LoadItems must
 * then be called to show up to four cards, build row and column definitions for the screen flag
 * and template shape, size each card to the template and reveal one background. Taps or
 * SetSelectedIndex move the single selection, animating the old card back down and the new card up
 * by scale and background opacity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhotoApp.Interface;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment;
using Stretch = global::Windows.UI.Xaml.Media.Stretch;
using VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment;

namespace PhotoApp.UI;

/// <summary>
/// Lays its cards out through its own Children, RowDefinitions and ColumnDefinitions, which
/// LoadItems rebuilds on each call; the selection state lives only in selectedIndex.
/// </summary>
public class UC_SelectList : BaseEle
{
    /// <summary>
    /// Maps each card Viewbox to the content view and background parts inside it, so layout and
    /// animation code can reach them from the Viewbox alone; it is filled in the constructor and
    /// not changed afterwards.
    /// </summary>
    Dictionary<Viewbox, FeBgInfo> vb_bginfo = new Dictionary<Viewbox, FeBgInfo>();
    /// <summary>
    /// Card Viewboxes in the order of uitem.ele_childs; a card's position here is the index used by
    /// selectedIndex, SetSelectedIndex and GetSltImg, and LoadItems shows the first ones.
    /// </summary>
    List<FrameworkElement> img_fe_lst = new List<FrameworkElement>();
    /// <summary>
    /// -1 means no card is selected; otherwise it is an index into img_fe_lst for the card that
    /// SelectItem last scaled up.
    /// </summary>
    int selectedIndex = -1; // 新增：记录当前选中项索引

    /// <summary>
    /// Only builds the cards; they get no grid cell, final size or visible background until
    /// LoadItems runs.
    /// </summary>
    public UC_SelectList(uiitem_base uitem) : base(uitem)
    {
        try
        {
            // The rest of the constructor reads size and children from the item returned here, not
            // from the one passed in.
            uitem = ItemExtHelper.Ext_Before_EleCreate_UC_StyleList_Uwp(uitem);
            this.Width = uitem.width;
            this.Height = uitem.height;
            // With no children the control stays empty and LoadItems has nothing to show.
            if (uitem.ele_childs != null)
            {
                foreach (var item in uitem.ele_childs)
                {
                    var item_fe = UI_INST_Uwp.Get_View(item) as FrameworkElement;
                    // The starting size is the child's size plus 20 in each direction; LoadItems
                    // later overwrites it with the template size.
                    var item_grid = new Grid()
                    {
                        Width = item.width + 20,//修改为大20边距
                        Height = item.height + 20,//修改为大20边距
                    };
                    // Three alternative backgrounds are added, each collapsed and at 0.2 opacity;
                    // LoadItems makes at most one of them visible based on the template shape, and
                    // SelectItem fades that one to full opacity.
                    var item_bg_h = new Image()
                    {
                        Source = UI_INST_Uwp.ToBitmapImg_Static_Path_uwp("solu_assets\\common\\bg-h.png"),
                        Stretch = Stretch.Fill,
                        Visibility = Visibility.Collapsed,
                        Opacity =0.2
                    };
                    item_grid.Children.Add(item_bg_h);
                    var item_bg_v = new Image()
                    {
                        Source = UI_INST_Uwp.ToBitmapImg_Static_Path_uwp("solu_assets\\common\\bg-v.png"),
                        Stretch = Stretch.Fill,
                        Visibility = Visibility.Collapsed,
                        Opacity = 0.2
                    };
                    item_grid.Children.Add(item_bg_v);
                    var item_bg_hv = new Image()
                    {
                        Source = UI_INST_Uwp.ToBitmapImg_Static_Path_uwp("solu_assets\\common\\bg-hv.png"),
                        Stretch = Stretch.Fill,
                        Visibility = Visibility.Collapsed,
                        Opacity = 0.2,
                    };
                    item_grid.Children.Add(item_bg_hv);

                    // Added after the backgrounds so the child view draws on top of them.
                    item_grid.Children.Add(item_fe);
                    // The Viewbox scales the fixed-size grid to whatever cell LoadItems gives it,
                    // so the template size sets the card's proportions rather than its on-screen
                    // size.
                    var item_vb = new Viewbox
                    {
                        Child = item_grid
                    };
                    // One handler serves every card; it finds which card was tapped by looking the
                    // sender up in img_fe_lst.
                    item_vb.Tapped += OnItemTapped;
                    img_fe_lst.Add(item_vb);
                    this.Children.Add(item_vb);


                    //缓存

                    vb_bginfo[item_vb] = new FeBgInfo()
                    {
                        fe = item_fe,
                        bg_h = item_bg_h,
                        bg_v = item_bg_v,
                        bg_hv = item_bg_hv,
                        grid = item_grid,
                    };
                } 
            }
        }
        catch (Exception ex)
        {
            // A failure stops the loop; cards built before it stay in both collections and remain
            // usable, and the rest are missing.
            Loger.error(ex);
        }
    }

    /// <summary>
    /// Shows the first showCount cards, capped at four, and arranges them for the screen flag and
    /// template shape. Call it after construction and again whenever the count or template size
    /// changes; each call resets rows, columns, alignment, margins and sizes. A count of zero or
    /// less shows nothing, because Take returns no items and every card is collapsed.
    /// </summary>
    public void LoadItems(int showCount, int template_wd, int template_ht)
    {
        // Layouts below exist only for one to four cards; for example, a request for 6 becomes 4.
        showCount = Math.Min(4, showCount);
        // If fewer cards were built than requested, showitem is shorter than showCount and only
        // those cards are placed.
        var showitem = img_fe_lst.Take(showCount).ToList();
        foreach (var item in showitem)
        {
            item.Visibility = Visibility.Visible;
        }
        // Cards past the shown count are collapsed, which also makes OnItemTapped ignore them.
        foreach (var item in img_fe_lst.Except(showitem))
        {
            item.Visibility = Visibility.Collapsed;
        }
        //清空布局
        this.ColumnDefinitions.Clear();
        // Old definitions must be removed before new ones are added; otherwise a call with fewer
        // cards would keep extra rows or columns from the previous call.
        this.RowDefinitions.Clear();
        // A square template counts as horizontal here, though the background choice at the end
        // treats square as its own case.
        bool isHorTemplate = template_wd >= template_ht;
        //计算布局
        List<ColRowShowInfo> col_row_list = new List<ColRowShowInfo>();
        // When GlobalInfo.plat_is_screen_hor is false: one card fills the control; two cards stack
        // in two rows for a horizontal template or sit side by side for a vertical one; three use
        // a 2x2 grid with the first card spanning the whole top row; four fill the 2x2 grid row by
        // row.
        if (!GlobalInfo.plat_is_screen_hor)
        {
            if (showCount == 1)
            {
                // With one card no definitions are added, so the grid's single implicit cell at
                // row 0, column 0 holds it.
                col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 1, rowSpan = 1 });
            }
            else if (showCount == 2)
            {
                if (isHorTemplate)
                {
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 1, colSpan = 1, rowSpan = 1 });
                    this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                }
                else
                {
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 1, row = 0, colSpan = 1, rowSpan = 1 });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
            }
            else if (showCount == 3 || showCount == 4)
            {
                this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                if (showCount == 3)
                {
                    // colSpan 2 makes the first card cover both columns of the top row, leaving
                    // the two lower cells for cards 1 and 2.
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 2, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 1, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 1, row = 1, colSpan = 1, rowSpan = 1 });
                }
                else if (showCount == 4)
                {
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 1, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 1, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 1, row = 1, colSpan = 1, rowSpan = 1 });
                }
            }
        }
        else
        {
            // When the flag is true, one to three cards always go in a single row of equal star
            // columns; four cards use four columns for a vertical template and a 2x2 grid for a
            // horizontal one.
            if (!isHorTemplate)
            {
                if (showCount == 1)
                {
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 1, rowSpan = 1 });
                }
                else if (showCount == 2)
                {
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 1, row = 0, colSpan = 1, rowSpan = 1 });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
                else if (showCount == 3)
                {
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 1, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 2, row = 0, colSpan = 1, rowSpan = 1 });
                }
                else if (showCount == 4)
                {
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 1, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 2, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 3, row = 0, colSpan = 1, rowSpan = 1 });
                }
            }
            else
            {
                if (showCount == 1)
                {
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 1, rowSpan = 1 });
                }
                else if (showCount == 2)
                {
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 1, row = 0, colSpan = 1, rowSpan = 1 });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
                else if (showCount == 3)
                {
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 1, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 2, row = 0, colSpan = 1, rowSpan = 1 });
                }
                else if (showCount == 4)
                {
                    this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 1, row = 0, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 0, row = 1, colSpan = 1, rowSpan = 1 });
                    col_row_list.Add(new ColRowShowInfo { col = 1, row = 1, colSpan = 1, rowSpan = 1 });
                }
            }
        }
        //设置layout
        for (int i = 0; i < showitem.Count; i++)
        {
            // col_row_list holds one entry per requested slot, and showitem.Count never exceeds
            // showCount, so this index stays in range.
            var item = col_row_list[i];
            var item_fe = showitem[i];
            //重置属性
            item_fe.Margin = new Thickness(10);
            // Row, column and spans are set on every pass because a card may still hold a cell
            // from an earlier call with a different count.
            Grid.SetColumn(item_fe, item.col);
            Grid.SetColumnSpan(item_fe, item.colSpan);
            Grid.SetRow(item_fe, item.row);
            Grid.SetRowSpan(item_fe, item.rowSpan);
            // Stretch and zero margin are the defaults each case below starts from; cases that set
            // nothing, such as a single card, keep them.
            item_fe.VerticalAlignment = VerticalAlignment.Stretch;
            item_fe.HorizontalAlignment = HorizontalAlignment.Stretch;
            item_fe.Margin = new Thickness(0, 0, 0, 0);

            //设定属性
            if (!GlobalInfo.plat_is_screen_hor)
            {
                // The alignments below push neighbouring cards toward the shared edge of their
                // cells, and the margins keep a gap there. For example, with two cards side by
                // side, card 0 is right-aligned with a right margin of 20 and card 1 is
                // left-aligned with a left margin of 20, so they meet near the centre line with 40
                // between them.
                if (!isHorTemplate)
                {
                    if (showitem.Count == 2)
                    {
                        if (i == 0)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                            item_fe.Margin = new Thickness(0, 0, 20, 0);
                        }
                        else if (i == 1)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                            item_fe.Margin = new Thickness(20, 0, 0, 0);
                        }
                    }
                    else if (showitem.Count == 3)
                    {
                        if (i == 1)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                            item_fe.Margin = new Thickness(0, 0, 40, 0);
                        }
                        else if (i == 2)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                            item_fe.Margin = new Thickness(40, 0, 0, 0);
                        }

                        // Thickness is a struct, so the margin is copied, changed and assigned
                        // back. Card 0, which spans the top row, gets bottom 20 and the lower
                        // cards get top 20, giving 40 between the rows on top of the horizontal
                        // gap set just above.
                        var m1 = item_fe.Margin;
                        if (i == 0)
                            m1.Bottom = 20;
                        else if (i == 1 || i == 2)
                            m1.Top = 20;
                        item_fe.Margin = m1;
                    }
                    else if (showitem.Count == 4)
                    {
                        if (i == 0 || i == 2)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                            item_fe.Margin = new Thickness(0, 0, 40, 0);
                        }
                        else if (i == 1 || i == 3)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                            item_fe.Margin = new Thickness(40, 0, 0, 0);
                        }

                        // Same pattern for four cards: top-row cards get bottom 20 and bottom-row
                        // cards get top 20, keeping the 40 horizontal gap from the step above.
                        var m1 = item_fe.Margin;
                        if (i == 0 || i == 1)
                            m1.Bottom = 20;
                        else if (i == 2 || i == 3)
                            m1.Top = 20;
                        item_fe.Margin = m1;
                    }
                }
                else
                {
                    // For a horizontal template here the cards are stacked in rows, so vertical
                    // alignment pulls the top row down and the lower row up toward the row
                    // boundary.
                    if (showitem.Count == 2)
                    {
                        if (i == 0)
                        {
                            item_fe.VerticalAlignment = VerticalAlignment.Bottom;
                            item_fe.Margin = new Thickness(0, 0, 0, 20);
                        }
                        else if (i == 1)
                        {
                            item_fe.VerticalAlignment = VerticalAlignment.Top;
                            item_fe.Margin = new Thickness(0, 20, 0, 0);
                        }
                    }
                    else if (showitem.Count == 3)
                    {
                        if (i == 0)
                        {
                            item_fe.VerticalAlignment = VerticalAlignment.Bottom;
                            item_fe.Margin = new Thickness(0, 0, 0, 20);
                        }
                        else if (i == 1 || i == 2)
                        {
                            item_fe.VerticalAlignment = VerticalAlignment.Top;
                            // Card 1 gets a right margin and card 2 a left one, so the two lower
                            // cards also leave 40 between them.
                            if (i == 1)
                                item_fe.Margin = new Thickness(0, 20, 20, 0);
                            else
                                item_fe.Margin = new Thickness(20, 20, 0, 0);
                        }
                    }
                    else if (showitem.Count == 4)
                    {
                        // Each of the four cards is pulled toward the centre of the 2x2 grid on
                        // both axes, with 20 on each inner side.
                        if (i == 0)
                        {
                            item_fe.VerticalAlignment = VerticalAlignment.Bottom;
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                            item_fe.Margin = new Thickness(0, 0, 20, 20);
                        }
                        else if (i == 1)
                        {
                            item_fe.VerticalAlignment = VerticalAlignment.Bottom;
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                            item_fe.Margin = new Thickness(20, 0, 0, 20);
                        }
                        else if (i == 2)
                        {
                            item_fe.VerticalAlignment = VerticalAlignment.Top;
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                            item_fe.Margin = new Thickness(0, 20, 20, 0);
                        }
                        else if (i == 3)
                        {
                            item_fe.VerticalAlignment = VerticalAlignment.Top;
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                            item_fe.Margin = new Thickness(20, 20, 0, 0);
                        }
                    }
                }
            }
            else
            {
                // With the flag true, cards lie in one row, or in the 2x2 grid for four
                // horizontal-template cards, so horizontal alignment groups them toward the
                // middle.
                if (!isHorTemplate)
                {
                    if (showitem.Count == 2)
                    {
                        if (i == 0)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                            item_fe.Margin = new Thickness(0, 0, 20, 0);
                        }
                        else if (i == 1)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                            item_fe.Margin = new Thickness(20, 0, 0, 0);
                        }
                    }
                    else if (showitem.Count == 3)
                    {
                        // In three columns the left card is right-aligned, the middle one centred
                        // and the right card left-aligned; the 40 margin on both sides of each
                        // card keeps them apart.
                        if (i == 0)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                        }
                        else if (i == 1)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Center;
                        }
                        else if (i == 2)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                        }
                        item_fe.Margin = new Thickness(40, 0, 40, 0);
                    }
                    else if (showitem.Count == 4)
                    {
                        // In four columns the two left cards align right and the two right cards
                        // align left, clustering each pair toward the middle, with a 40 margin on
                        // both sides of each card.
                        if (i == 0)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                        }
                        else if (i == 1)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                        }
                        else if (i == 2)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                        }
                        else if (i == 3)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                        }
                        item_fe.Margin = new Thickness(40, 0, 40, 0);
                    }
                }
                else
                {
                    if (showitem.Count == 2)
                    {
                        if (i == 0)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                            item_fe.Margin = new Thickness(0, 0, 40, 0);
                        }
                        else if (i == 1)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                            item_fe.Margin = new Thickness(40, 0, 0, 0);
                        }
                    }
                    else if (showitem.Count == 3)
                    {
                        if (i == 0)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                        }
                        else if (i == 1)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Center;
                        }
                        else if (i == 2)
                        {
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                        }
                        item_fe.Margin = new Thickness(20, 0, 20, 0);
                    }
                    else if (showitem.Count == 4)
                    {
                        // The 2x2 case pulls each card toward the grid centre, leaving 80 between
                        // columns and 40 across the row boundary.
                        if (i == 0)
                        {
                            item_fe.VerticalAlignment = VerticalAlignment.Bottom;
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                            item_fe.Margin = new Thickness(0, 0, 40, 20);
                        }
                        else if (i == 1)
                        {
                            item_fe.VerticalAlignment = VerticalAlignment.Bottom;
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                            item_fe.Margin = new Thickness(40, 0, 0, 20);
                        }
                        else if (i == 2)
                        {
                            item_fe.VerticalAlignment = VerticalAlignment.Top;
                            item_fe.HorizontalAlignment = HorizontalAlignment.Right;
                            item_fe.Margin = new Thickness(0, 20, 40, 0);
                        }
                        else if (i == 3)
                        {
                            item_fe.VerticalAlignment = VerticalAlignment.Top;
                            item_fe.HorizontalAlignment = HorizontalAlignment.Left;
                            item_fe.Margin = new Thickness(40, 20, 0, 0);
                        }
                    }
                }
            }
            // Every entry of img_fe_lst is a Viewbox created in the constructor and stored in
            // vb_bginfo, so this lookup finds the card's parts.
            var bg = vb_bginfo[item_fe as Viewbox];
            // The grid and backgrounds take the full template size while the content takes 80% of
            // it, leaving a band of background around it. For example, a 400x300 template gives a
            // 400x300 grid and backgrounds and a 320x240 content view, and the Viewbox then scales
            // the whole grid into its cell.
            bg.grid.Width = template_wd;
            bg.fe.Width = template_wd * 0.8;
            bg.bg_h.Width = template_wd;
            bg.bg_v.Width = template_wd;
            bg.bg_hv.Width = template_wd;
            bg.grid.Height = template_ht;
            bg.fe.Height = template_ht * 0.8;
            bg.bg_h.Height = template_ht;
            bg.bg_v.Height = template_ht;
            bg.bg_hv.Height = template_ht;
            // Only one background is shown: the horizontal one when the template is wider than
            // tall (400x300 picks bg_h), the square one when width equals height, and the vertical
            // one otherwise. The selection animations fade whichever of these is visible.
            if (template_wd > template_ht)
            {
                bg.bg_h.Visibility = Visibility.Visible;
                bg.bg_v.Visibility = Visibility.Collapsed;
                bg.bg_hv.Visibility = Visibility.Collapsed;
            }
            else if (template_wd == template_ht)
            {
                bg.bg_h.Visibility = Visibility.Collapsed;
                bg.bg_v.Visibility = Visibility.Collapsed;
                bg.bg_hv.Visibility = Visibility.Visible;
            }
            else
            {
                bg.bg_h.Visibility = Visibility.Collapsed;
                bg.bg_v.Visibility = Visibility.Visible;
                bg.bg_hv.Visibility = Visibility.Collapsed;
            }
        }
    }

    // 在构造函数中添加点击事件处理程序
    private void OnItemTapped(object sender, TappedRoutedEventArgs e)
    {
        // Finds the tapped card's index and ignores cards that are not in the list or not visible.
        // A tap on the card already selected is also ignored, so a tap never deselects. Otherwise
        // the previous selection shrinks back and the tapped card grows.
        try
        {
            if (!(sender is Viewbox viewbox)) return;

            int clickedIndex = img_fe_lst.IndexOf(viewbox);
            // A card collapsed by LoadItems cannot become selected through a tap.
            if (clickedIndex == -1 || viewbox.Visibility != Visibility.Visible) return;

            // 如果点击的是已经选中的项，直接返回
            if (selectedIndex == clickedIndex)
            {
                return;
            }
            

            // 取消上一个选中项
            if (selectedIndex >= 0 && selectedIndex < img_fe_lst.Count)
            {
                // Starts the reverse animation on the old card just before the new card's
                // animation, so both play at the same time.
                DeselectItem(selectedIndex);
            }

            // 选中当前点击项
            SelectItem(clickedIndex);
            // The index is stored even if SelectItem returned early, since its failures are caught
            // and logged inside it.
            selectedIndex = clickedIndex;
        }
        catch (Exception ex)
        {
            Loger.error(ex);
        }
    }

    // 新增：选中单元格的方法
    private void SelectItem(int index)
    {
        // Plays the selection effect for one card. Both axes scale from 1 to 1.15 over 400 ms,
        // with a BackEase that overshoots a little past 1.15 before settling, and the visible
        // background fades from 0.2 to 1. It does not change selectedIndex; callers do.
        // Out-of-range indexes and unknown Viewboxes are ignored.
        try
        {
            if (index < 0 || index >= img_fe_lst.Count) return;

            var viewbox = img_fe_lst[index] as Viewbox;
            if (viewbox == null || !vb_bginfo.ContainsKey(viewbox)) return;

            var bginfo = vb_bginfo[viewbox];
            // 确定当前显示的底图
            Image activeBg = null;
            // The background to fade is whichever one LoadItems made visible; if none is visible,
            // only the scale runs.
            if (bginfo.bg_h.Visibility == Visibility.Visible) activeBg = bginfo.bg_h;
            else if (bginfo.bg_v.Visibility == Visibility.Visible) activeBg = bginfo.bg_v;
            else if (bginfo.bg_hv.Visibility == Visibility.Visible) activeBg = bginfo.bg_hv;

            // 创建缩放动画
            var storyboard = new Storyboard();

            var scaleXAnimation = new DoubleAnimation
            {
                From = 1,
                To = 1.15,
                Duration = TimeSpan.FromMilliseconds(400),
                EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 0.4 }
            };
            Storyboard.SetTarget(scaleXAnimation, viewbox);
            // This property path needs the Viewbox's RenderTransform to be a CompositeTransform,
            // which is set up just before Begin.
            Storyboard.SetTargetProperty(scaleXAnimation, "(UIElement.RenderTransform).(CompositeTransform.ScaleX)");
            storyboard.Children.Add(scaleXAnimation);

            var scaleYAnimation = new DoubleAnimation
            {
                From = 1,
                To = 1.15,
                Duration = TimeSpan.FromMilliseconds(400),
                EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 0.4 }
            };
            Storyboard.SetTarget(scaleYAnimation, viewbox);
            Storyboard.SetTargetProperty(scaleYAnimation, "(UIElement.RenderTransform).(CompositeTransform.ScaleY)");
            storyboard.Children.Add(scaleYAnimation);

            // 同时改变底图透明度
            if (activeBg != null)
            {
                var opacityAnimation = new DoubleAnimation
                {
                    From = 0.2,
                    To = 1.0,
                    Duration = TimeSpan.FromMilliseconds(400),
                    EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
                };
                Storyboard.SetTarget(opacityAnimation, activeBg);
                Storyboard.SetTargetProperty(opacityAnimation, "Opacity");
                storyboard.Children.Add(opacityAnimation);
            }

            // 确保 viewbox 有 RenderTransform
            if (viewbox.RenderTransform == null || !(viewbox.RenderTransform is CompositeTransform))
            {
                // Any other transform is replaced by a CompositeTransform centred on the card
                // (origin 0.5, 0.5), so the card grows from its middle. The storyboard resolves
                // its targets when Begin runs, so installing the transform after building the
                // storyboard is enough.
                viewbox.RenderTransform = new CompositeTransform();
                viewbox.RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5);
            }

            // Scaling goes through the render transform, so the enlarged card does not change the
            // grid layout or cell sizes.
            storyboard.Begin();
        }
        catch (Exception ex)
        {
            Loger.error(ex);
        }
    }

    // 新增：取消选中的方法
    private void DeselectItem(int index)
    {
        // Reverses SelectItem in 300 ms with a cubic ease: scale goes from 1.15 back to 1 and the
        // visible background from 1 back to 0.2. It installs no CompositeTransform itself; callers
        // pass selectedIndex, a card that SelectItem has already handled.
        try
        {
            if (index < 0 || index >= img_fe_lst.Count) return;

            var viewbox = img_fe_lst[index] as Viewbox;
            if (viewbox == null || !vb_bginfo.ContainsKey(viewbox)) return;

            var bginfo = vb_bginfo[viewbox];
            // Found the same way as in SelectItem, so the background that fades is the one
            // currently visible.
            Image activeBg = null;
            if (bginfo.bg_h.Visibility == Visibility.Visible) activeBg = bginfo.bg_h;
            else if (bginfo.bg_v.Visibility == Visibility.Visible) activeBg = bginfo.bg_v;
            else if (bginfo.bg_hv.Visibility == Visibility.Visible) activeBg = bginfo.bg_hv;

            var storyboard = new Storyboard();

            var scaleXAnimation = new DoubleAnimation
            {
                From = 1.15,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(300),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };
            Storyboard.SetTarget(scaleXAnimation, viewbox);
            Storyboard.SetTargetProperty(scaleXAnimation, "(UIElement.RenderTransform).(CompositeTransform.ScaleX)");
            storyboard.Children.Add(scaleXAnimation);

            var scaleYAnimation = new DoubleAnimation
            {
                From = 1.15,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(300),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };
            Storyboard.SetTarget(scaleYAnimation, viewbox);
            Storyboard.SetTargetProperty(scaleYAnimation, "(UIElement.RenderTransform).(CompositeTransform.ScaleY)");
            storyboard.Children.Add(scaleYAnimation);

            // 同时恢复底图透明度
            if (activeBg != null)
            {
                var opacityAnimation = new DoubleAnimation
                {
                    From = 1.0,
                    To = 0.2,
                    Duration = TimeSpan.FromMilliseconds(300),
                    EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
                };
                Storyboard.SetTarget(opacityAnimation, activeBg);
                Storyboard.SetTargetProperty(opacityAnimation, "Opacity");
                storyboard.Children.Add(opacityAnimation);
            }

            storyboard.Begin();
        }
        catch (Exception ex)
        {
            Loger.error(ex);
        }
    }

    // 新增：获取当前选中项索引
    internal string GetSltImg()
    {
        // Returns the selected index as text, for example "2", or an empty string when nothing is
        // selected; the card is identified by position only.
        if (selectedIndex >= 0)
        {
            // 返回选中项的索引作为标识
            return selectedIndex.ToString();
        }
        return string.Empty;
    }

    // 新增：获取选中项索引
    public int GetSelectedIndex()
    {
        // Returns -1 when no card is selected.
        return selectedIndex;
    }

    // 新增：设置选中项
    public void SetSelectedIndex(int index)
    {
        // An index outside img_fe_lst clears the selection, animating the old card back, and
        // leaves selectedIndex at -1. A valid index deselects a different old card and then
        // selects the new one. Unlike a tap, this path does not check visibility, and passing the
        // current index replays the select animation from scale 1 without a deselect.
        try
        {
            if (index < 0 || index >= img_fe_lst.Count)
            {
                // 取消选中
                if (selectedIndex >= 0)
                {
                    DeselectItem(selectedIndex);
                    selectedIndex = -1;
                }
                return;
            }

            // The old card is skipped when it equals the new index, so the same card is never
            // animated down and up at once.
            if (selectedIndex >= 0 && selectedIndex != index)
            {
                DeselectItem(selectedIndex);
            }

            SelectItem(index);
            // Stored after SelectItem, as in OnItemTapped.
            selectedIndex = index;
        }
        catch (Exception ex)
        {
            Loger.error(ex);
        }
    }
}
