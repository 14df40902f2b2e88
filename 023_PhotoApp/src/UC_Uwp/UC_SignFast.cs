using PhotoApp.Interface;
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;

namespace PhotoApp
{
    /// <summary>
    /// The large signature pad of page-sign ("ele-large-sign", created from the page's "TypeByName:UC_SignFast"):
    /// the guest signs with finger, pen or mouse on an InkCanvas. SignHelper sets its brush colour per photo type
    /// (SetColorList); "完成" saves the drawing as a PNG to last_draw_file_path and sets "finish-large-sign" to
    /// "true", which SignHelper.do_ext_stop_to_check_sign waits for; "取消" sets it to "cancel"; "重写" and the
    /// "reset-large-sign-draw" message clear the pad.
    /// </summary>
    public class UC_SignFast : BaseEle
    {
        /// <summary>Where the finished signature is stored.</summary>
        internal static string last_draw_file_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache", "sign", "large-sign.png");

        private readonly InkCanvas ink = new InkCanvas();

        public UC_SignFast(uiitem_base item) : base(item)
        {
            ink.InkPresenter.InputDeviceTypes = CoreInputDeviceTypes.Mouse | CoreInputDeviceTypes.Pen | CoreInputDeviceTypes.Touch;
            Children.Add(ink);

            var bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment.Center, VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment.Bottom, Margin = new Thickness(0, 0, 0, 60) };
            bar.Children.Add(new_button(PepeLang.trans("重写"), () => ink.InkPresenter.StrokeContainer.Clear()));
            bar.Children.Add(new_button(PepeLang.trans("取消"), () => GlobalInfo.key_val_dict["finish-large-sign"] = "cancel"));
            bar.Children.Add(new_button(PepeLang.trans("完成"), async () => await Finish()));
            Children.Add(bar);

            MsgManager.AddActionToSubscriber("reset-large-sign-draw", () =>
                StaticTool.begin_do_ui_directly_into_uwpqueue(() => ink.InkPresenter.StrokeContainer.Clear()));
        }

        private static Button new_button(string text, Action act)
        {
            var btn = new Button { Content = text, FontSize = 40, MinWidth = 220, Height = 100, Margin = new Thickness(30, 0, 30, 0) };
            btn.Click += (s, e) => act();
            return btn;
        }

        /// <summary>The brush colours of the current photo type; the first one draws.</summary>
        internal void SetColorList(Windows.UI.Color[] colors)
        {
            if (colors == null || colors.Length == 0) return;
            var attr = ink.InkPresenter.CopyDefaultDrawingAttributes();
            attr.Color = colors[0];
            ink.InkPresenter.UpdateDefaultDrawingAttributes(attr);
        }

        /// <summary>
        /// Renders the ink (transparent background) to last_draw_file_path, then tells SignHelper the signature
        /// is done. An empty pad is not saved.
        /// </summary>
        private async Task Finish()
        {
            try
            {
                if (ink.InkPresenter.StrokeContainer.GetStrokes().Count == 0) return;
                var rtb = new RenderTargetBitmap();
                await rtb.RenderAsync(ink);
                var pixels = await rtb.GetPixelsAsync();
                var dpi = Windows.Graphics.Display.DisplayInformation.GetForCurrentView().LogicalDpi;
                using (var stream = new InMemoryRandomAccessStream())
                {
                    var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, stream);
                    encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, (uint)rtb.PixelWidth, (uint)rtb.PixelHeight, dpi, dpi, pixels.ToArray());
                    await encoder.FlushAsync();
                    FileNameHelper.CheckDir(last_draw_file_path);
                    using (var fs = new FileStream(last_draw_file_path, FileMode.Create, FileAccess.Write))
                    {
                        stream.Seek(0);
                        await stream.AsStream().CopyToAsync(fs);
                    }
                }
                GlobalInfo.key_val_dict["finish-large-sign"] = "true";
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
