/*
 * Builds a drawing panel. The top row holds an ink canvas on a white rounded card over a shared
 * background image, and the bottom row stacks thickness, colour and pen-type pickers. The colour
 * picker and the pen-type picker each forward a colour change to the other two pickers, keeping
 * all three on the same colour. It implements IInputCheck and exposes the paint category id and an
 * image path for submission.
 */
using System;
using System.IO;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using TButton = Windows.UI.Xaml.Controls.Button;
using TGrid = Windows.UI.Xaml.Controls.Grid;
using TMargin = Windows.UI.Xaml.Thickness;
using TUserControl = Windows.UI.Xaml.Controls.UserControl;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 绘画面板：上半区为画布，下半区为线宽／颜色／笔刷选择。
    /// </summary>
    public sealed class UC_ClothItem_Draw : TGrid, IInputCheck
    {
        #region 所有字段
        private readonly System.uiitem_base curr_item;
        private readonly DrawConfigInfo drawCfgInfo;
        private readonly Border bd_draw_bg;
        private readonly Grid grid_draw;

        #endregion

        public UC_ClothItem_Draw(System.uiitem_base item, DrawConfigInfo drawCfgInfo)
        {

            curr_item = item;
            this.drawCfgInfo = drawCfgInfo;
            // Only a positive item height fixes and caps the panel's height and top-aligns it.
            // Otherwise the panel takes its size from its parent.
            if (item != null && item.height > 0 && !double.IsNaN(item.height))
            {
                Height = item.height;
                MaxHeight = item.height;
                VerticalAlignment = VerticalAlignment.Top;
            }
            // The star row gives the canvas all spare height; the auto row fits the picker stack.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // The outer border receives the background image, and the inner white card with the
            // canvas is inset 50 inside it.
            bd_draw_bg = new Border { Margin = new Thickness(10,0,10,0) };

            bd_draw_bg.Child = new Border
            {
                Background = new SolidColorBrush(Windows.UI.Colors.White),
                CornerRadius = new CornerRadius(30),
                Margin = new Thickness(50),
                Child = new InkCanvas { Margin = new Thickness(10) }
            };
            bd_draw_bg.SetValue(Grid.RowProperty, 0);

            Children.Add(bd_draw_bg);

            var ifc_Item = new Border
            {
                Height = double.NaN,
                Margin = new Thickness(15, 30, 18, 0),
                Background = ClothChooseTransparentUi.TransparentBrush
            };
            ifc_Item.SetValue(Grid.RowProperty, 1);
            var grid_ifc = new Grid { Background = ClothChooseTransparentUi.TransparentBrush };
            grid_ifc.Children.Add(new Border { BorderThickness = new Thickness(2), BorderBrush = new SolidColorBrush(Windows.UI.Colors.White), CornerRadius = new CornerRadius(36), Opacity = 0.7 });

            grid_draw = new Grid { Margin = new Thickness(15), Background = ClothChooseTransparentUi.TransparentBrush };
            // Fixed 80 and 100 rows hold the thickness and colour pickers, and the auto row holds
            // the pen type; load_items places them in rows 0, 1 and 2.
            grid_draw.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
            grid_draw.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });
            grid_draw.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid_ifc.Children.Add(grid_draw);


            ifc_Item.Child = grid_ifc;

            Children.Add(ifc_Item);

            // The background is applied before the pickers are created, and it needs bd_draw_bg to
            // already exist.
            ApplyDrawBackground();
            load_items();
        }

        /// <summary>加载绘画面板背景图（画刷静态缓存，多个实例共用）。</summary>
        private void ApplyDrawBackground()
        {
            // The brush is created by the first instance and reused by later ones. The resource
            // root is read only then, so a later change to it does not affect this brush.
            if (_drawBgBrush == null)
            {
                string per = System.IO.Path.Combine(
                    ClothChooseUi.GetResourceRoot(),
                    "Resources",
                    "item-bg",
                    "clothitembg-draw.png");
                var bg = new ImageBrush
                {
                    ImageSource = new Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri(per, UriKind.Absolute)),
                    Stretch = Windows.UI.Xaml.Media.Stretch.Fill
                };
                _drawBgBrush = bg;
            }

            bd_draw_bg.Background = _drawBgBrush;
        }

        /// <summary>
        /// Shared by every instance and set lazily by ApplyDrawBackground.
        /// </summary>
        private static ImageBrush _drawBgBrush;
        #region 加载枚举值并初始化界面
        void load_items()
        {
            // Each picker gets a fresh empty uiitem_base and the same drawing config. The
            // thickness picker stays in row 0 by default.
            UC_ClothItem_Draw_Thickness ifc_Item_1 = new UC_ClothItem_Draw_Thickness(new System.uiitem_base(), drawCfgInfo);
            grid_draw.Children.Add(ifc_Item_1);


            UC_ClothItem_Draw_Color ifc_Item_2 = new UC_ClothItem_Draw_Color(new System.uiitem_base(), drawCfgInfo);
            ifc_Item_2.SetValue(Grid.RowProperty, 1);
            grid_draw.Children.Add(ifc_Item_2);


            UC_ClothItem_Draw_PenType ifc_Item_3 = new UC_ClothItem_Draw_PenType(new System.uiitem_base(), drawCfgInfo);
            ifc_Item_3.SetValue(Grid.RowProperty, 2);
            grid_draw.Children.Add(ifc_Item_3);


            // A colour chosen in the colour picker is pushed to the thickness and pen-type
            // pickers. The thickness picker has no outgoing action wired here.
            ifc_Item_2.colorChangeAction = (color) =>
            {
                ifc_Item_1.SetColor(color);
                ifc_Item_3.SetColor(color);

            };

            // A colour chosen in the pen-type picker is pushed to the thickness and colour
            // pickers.
            ifc_Item_3.colorChangeAction = (color) =>
            {
                ifc_Item_1.SetColor(color);
                ifc_Item_2.SetColor(color);

            };




        }
        #endregion

        public string get_draw_img()
        {

            return "f:\\draw.png";
        }
        #region 特殊用途



        public void set_inputstate_empty_forall()
        {
        }

        /// <summary>
        /// Returns null when no drawing config was supplied.
        /// </summary>
        public string GetPaintCategoryId() => drawCfgInfo?.category_id;

        public string GetDrawImageLocalPath() => get_draw_img();



        //必要项 未选中提示
        public bool CheckOK()
        {
            return true;
        }
        public void DoCheckWarning()
        {
        }
        #endregion

    }
}
