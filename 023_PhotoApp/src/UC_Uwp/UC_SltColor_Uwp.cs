using System.Collections.Generic;
using System.Linq;
using PhotoApp.Enums;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Shapes;

namespace PhotoApp.UC_Uwp
{
    /// <summary>
    /// Pen colour picker (Ext item "PenColor"): the colours of ext_2 ("a,r,g,b;a,r,g,b;..."), else
    /// the photo type's list "draw-brush-&lt;photype&gt;" (as UC_SltPenThick3_Uwp reads it). The
    /// chosen colour becomes the drawing pen colour (SltPenBrushChanged) and is kept as a
    /// Windows.UI.Color under ext_3 in key_val_dict_object, where the pen/font colour events read it.
    /// </summary>
    public class UC_SltColor_Uwp : UC_SltList_Uwp
    {
        public UC_SltColor_Uwp(uiitem_base uiitem) : base(uiitem)
        {
            var lst = StaticTool.ValStr(uiitem.ext_2).Split(';').ToList();
            var text_brush_key = "draw-brush-" + GlobalInfo.Instance.curr_photype.GetHashCode();
            if (lst.All(string.IsNullOrWhiteSpace) && GlobalInfo.key_val_dict_object.ContainsKey(text_brush_key)
                && GlobalInfo.key_val_dict_object[text_brush_key] is List<System.Drawing.Color> colors)
                lst = colors.Select(c => $"{c.A},{c.R},{c.G},{c.B}").ToList();
            SetValues(lst);
        }

        protected override UIElement CreateCell(string value)
        {
            return new Ellipse { Fill = value.ToBrush_Uwp(), Margin = new Thickness(8) };
        }

        protected override void OnSelected(string value)
        {
            var c = value.ToColor_Uwp();
            GlobalInfo.curr_drawing_pencolor = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
            if (!string.IsNullOrWhiteSpace(puiitem.ext_3)) GlobalInfo.key_val_dict_object[puiitem.ext_3] = c;
            MsgManager.PublishMsgAsyn(PubMsgType.SltPenBrushChanged);
        }
    }
}
