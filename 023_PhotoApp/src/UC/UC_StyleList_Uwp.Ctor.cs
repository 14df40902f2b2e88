using System.Numerics;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Hosting;

namespace PhotoApp.UC
{
    public partial class UC_StyleList_Uwp : Grid
    {
        /// <summary>
        /// The carousel for a BG_Container item whose ext_1 names UC_StyleList: the item's box, the
        /// composition root with the four slot visuals (pictures a third of the width; the side
        /// ones a third of a picture out, smaller and dimmed; the back one hidden behind the front)
        /// and the pointer handlers that step it. init_pho gives it its pictures.
        /// </summary>
        public UC_StyleList_Uwp(uiitem_base item)
        {
            uiitem_base = item.Ext_Before_EleCreate_UC_StyleList_Uwp();
            Width = uiitem_base.width;
            Height = uiitem_base.height;
            // Nearly transparent so that the whole box takes the pointer.
            Background = "1,0,0,0".ToBrush_Uwp();

            centerX = uiitem_base.width / 2;
            centerY = uiitem_base.height / 2;
            baseSize = (float)uiitem_base.width / 3;
            scaleShow = 1f;
            scaleHide = 0.7f;
            posCenter = Vector3.Zero;
            posCenterBack = Vector3.Zero;
            posleft = new Vector3(-baseSize, 0, 0);
            posright = new Vector3(baseSize, 0, 0);

            _compositor = ElementCompositionPreview.GetElementVisual(this).Compositor;
            _root = _compositor.CreateContainerVisual();
            ElementCompositionPreview.SetElementChildVisual(this, _root);
            _centerBackVisual = CreateSpriteVisual(Vector3.Zero, scaleHide);
            _centerBackVisual.Offset = posCenterBack;
            _centerBackVisual.Opacity = 0f;
            _leftVisual = CreateSpriteVisual(Vector3.Zero, scaleHide);
            _leftVisual.Offset = posleft;
            _leftVisual.Opacity = 0.7f;
            _rightVisual = CreateSpriteVisual(Vector3.Zero, scaleHide);
            _rightVisual.Offset = posright;
            _rightVisual.Opacity = 0.7f;
            _centerVisual = CreateSpriteVisual(Vector3.Zero, scaleShow);
            _centerVisual.Offset = posCenter;
            _root.Children.InsertAtTop(_centerBackVisual);
            _root.Children.InsertAtTop(_leftVisual);
            _root.Children.InsertAtTop(_rightVisual);
            _root.Children.InsertAtTop(_centerVisual);

            PointerPressed += UC_StyleList_Uwp_PointerPressed;
            PointerMoved += UC_StyleList_Uwp_PointerMoved;
            PointerReleased += UC_StyleList_Uwp_PointerReleased;
            PointerWheelChanged += UC_StyleList_Uwp_PointerWheelChanged;
            Tapped += HitTestRect_Tapped;
            Unloaded += UC_StyleList_Uwp_Unloaded;
        }
    }
}
