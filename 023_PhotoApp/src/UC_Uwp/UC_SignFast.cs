using System;
using System.IO;
using Windows.UI.Core;
using Windows.UI.Xaml.Controls;

namespace PhotoApp
{
    /// <summary>
    /// The large signature pad of page-sign ("ele-large-sign"): the guest signs with finger, pen or mouse on an
    /// InkCanvas. SignHelper sets its brush colour per photo type (SetColorList) and places the signature file
    /// (last_draw_file_path) on the print once "finish-large-sign" is set.
    /// </summary>
    public class UC_SignFast : Grid
    {
        /// <summary>Where the finished signature is stored.</summary>
        internal static string last_draw_file_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache", "sign", "large-sign.gif");

        private readonly InkCanvas ink = new InkCanvas();

        public UC_SignFast()
        {
            ink.InkPresenter.InputDeviceTypes = CoreInputDeviceTypes.Mouse | CoreInputDeviceTypes.Pen | CoreInputDeviceTypes.Touch;
            Children.Add(ink);
        }

        /// <summary>The brush colours of the current photo type; the first one draws.</summary>
        internal void SetColorList(Windows.UI.Color[] colors)
        {
            if (colors == null || colors.Length == 0) return;
            var attr = ink.InkPresenter.CopyDefaultDrawingAttributes();
            attr.Color = colors[0];
            ink.InkPresenter.UpdateDefaultDrawingAttributes(attr);
        }
    }
}
