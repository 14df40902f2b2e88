/*
 * Works as a signature pad: an ink canvas placed and sized from a uiitem_base that takes its pen
 * colour, thickness, reset and save signals through MsgManager subscriptions. Every pen-up renders
 * the canvas to a new PNG under cache\sign, stores that path in GlobalInfo.file_last_sign, then
 * runs the item's after-pen-up events. penthick_curr is shared by the thickness and colour
 * setters, because its opt value becomes the pen's alpha. saveDrawingGoing is raised while a PNG
 * is being written, and OnSave_sign polls it. SubscribeRemove has to be called to detach the four
 * handlers the constructor adds.
 */
using PhotoApp.Enums;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace PhotoApp.UC
{
    /// <summary>
    /// 签名
    /// </summary>
    public partial class UC_DrawingName : Grid, IMsgManager
    {

        uiitem_base curr_uiitem = null;
        /// <summary>
        /// Until a thickness message arrives, the pen is 5 by 5 at full opacity; opt 1 gives alpha
        /// 255.
        /// </summary>
        uiitem_base penthick_curr = new uiitem_base() { wd = 5, ht = 5, opt = 1 };

        /// <summary>
        /// Raised only inside the rendering callback, so OnSave_sign can wait for a write in
        /// progress.
        /// </summary>
        bool saveDrawingGoing = false;
        public UC_DrawingName(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;

            InitializeComponent();
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;

            whiteboard.Background = new SolidColorBrush(StaticTool.ToColor(uiitem.bg_color));

            // Colour is set before thickness, and SetPenColor already reads penthick_curr.opt,
            // which is why that field has a default value.
            SetPenColor(GlobalInfo.curr_drawing_pencolor);
            SetPenThick(5, 5);

            MsgManager.SubscribeAdd(PubMsgType.save_sign, OnSave_sign);
            MsgManager.SubscribeAdd(PubMsgType.SltPenBrushChanged, OnPenBrushChanged);
            MsgManager.SubscribeAdd(PubMsgType.SltPenThickChanged, OnPenThickChanged);
            MsgManager.SubscribeAdd(PubMsgType.ResetDraw, OnResetDraw);

            whiteboard.PreviewMouseUp += Whiteboard_PreviewMouseUp;

            bd.PreviewMouseDown += Bd_PreviewMouseDown;
            bd.PreviewMouseMove += Bd_PreviewMouseMove;
        }



        private void Bd_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the tunnelling preview events as handled stops mouse presses and moves
            // inside bd from reaching handlers further along the route.
            e.Handled = true;
        }

        private void Bd_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        private void Whiteboard_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A new GUID-named file is written on every pen-up, so each stroke leaves a separate
            // snapshot of the whole canvas.
            SaveDrawMap();
            UI_INST.do_events(curr_uiitem.events_after_penup);
        }

        public void SubscribeRemove()
        {
            MsgManager.SubscribeRemove(PubMsgType.save_sign, OnSave_sign);
            MsgManager.SubscribeRemove(PubMsgType.SltPenBrushChanged, OnPenBrushChanged);
            MsgManager.SubscribeRemove(PubMsgType.SltPenThickChanged, OnPenThickChanged);
            MsgManager.SubscribeRemove(PubMsgType.ResetDraw, OnResetDraw);
        }

        private void OnPenThickChanged(object[] objs)
        {
            if (curr_uiitem.is_del_into_cache) return;
            // The new thickness item also carries opt; width and height are applied here and the
            // current colour is reapplied so the new opacity takes effect.
            penthick_curr = objs[0] as uiitem_base;
            SetPenThick(penthick_curr.wd, penthick_curr.ht);
            SetPenColor(GlobalInfo.curr_drawing_pencolor);
        }

        private void OnPenBrushChanged(object[] objs)
        {
            if (curr_uiitem.is_del_into_cache) return;

            var cr = GlobalInfo.curr_drawing_pencolor;
            SetPenColor(cr);
        }

        private void OnResetDraw(object[] objs)
        {
            // A non-blank first argument makes the reset apply only to the item whose uicode
            // matches it; no argument or a blank one clears every pad that receives the message.
            if (objs != null && objs.Length > 0 && !string.IsNullOrWhiteSpace(StaticTool.ValStr(objs[0])))
            {
                if (StaticTool.ValStr(objs[0]) != curr_uiitem.uicode) return;
            }

            StaticTool.do_ui(whiteboard, () =>
            {
                whiteboard.Strokes.Clear();
            });

            // The path of the last saved signature is dropped, because the strokes it showed are
            // gone.
            GlobalInfo.file_last_sign = string.Empty;
        }

        private void OnSave_sign(object[] objs)
        {
            if (curr_uiitem.is_del_into_cache) return;

            // Blocks the caller for at most about 3 seconds, checking every 50 ms. For example, a
            // write that ends after 120 ms lets it return after about 150 ms.
            var dt = DateTime.Now;
            while ((DateTime.Now-dt).TotalMilliseconds  < 3000 )
            {
                if (saveDrawingGoing)
                {
                    System.Threading.Thread.Sleep(50);
                }
                else break;
            }
        }


        public void SetPenColor(Color cr)
        {
            StaticTool.do_ui(whiteboard, () =>
            {
                try
                {
                    // Alpha is opt times 255 cast to byte: opt 0.5 gives 127.5, which becomes 127.
                    whiteboard.DefaultDrawingAttributes.Color = Color.FromArgb((byte)(penthick_curr.opt * 255), cr.R, cr.G, cr.B);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }
        public void SetPenThick(double wd, double ht)
        {
            // Thickness follows the template scale: 5 at a scale of 0.8 becomes 4 on both axes.
            wd *= GlobalInfo.curr_phoing_tmplt_scale;
            ht *= GlobalInfo.curr_phoing_tmplt_scale;

            StaticTool.do_ui(whiteboard, () =>
            {
                try
                {
                    whiteboard.DefaultDrawingAttributes.Width = wd;
                    whiteboard.DefaultDrawingAttributes.Height = ht;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }

        public string SaveDrawMap()
        {
            try
            {
                //嘗試保存
                var dir = AppDomain.CurrentDomain.BaseDirectory + "cache";

                // File.Exists returns false for a directory, so CreateDirectory runs every time;
                // it does nothing when the folder already exists.
                if (!System.IO.File.Exists(dir)) System.IO.Directory.CreateDirectory(dir);

                dir = AppDomain.CurrentDomain.BaseDirectory + "cache\\sign";

                if (!System.IO.File.Exists(dir)) System.IO.Directory.CreateDirectory(dir);

                // The path is recorded and returned before rendering; if the canvas has zero size,
                // no file is written at it.
                GlobalInfo.file_last_sign = System.IO.Path.Combine(dir, Guid.NewGuid().ToString() + ".png");

                SaveInkCanvasToImageFile(whiteboard, GlobalInfo.file_last_sign);

                return GlobalInfo.file_last_sign;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return string.Empty;
            }
        }



        private void SaveInkCanvasToImageFile(InkCanvas inkCanvas, string fileName)
        {
            // Sizes come from the laid-out canvas, truncated to whole pixels; zero means it has
            // not been laid out yet.
            int width = (int)inkCanvas.ActualWidth;
            int height = (int)inkCanvas.ActualHeight;

            if (width == 0 || height == 0) return;

            StaticTool.do_ui(inkCanvas, () =>
            {
                try
                {
                    saveDrawingGoing = true;

                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    // At 96 DPI, one device-independent unit becomes one pixel, and Pbgra32 keeps
                    // the transparency of unpainted areas.
                    RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96d, 96d, PixelFormats.Pbgra32);
                    bitmap.Render(inkCanvas);
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));

                    using (System.IO.FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                    {
                        encoder.Save(fileStream);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
                finally
                {
                    // The flag is cleared even when rendering or writing throws, so waiters in
                    // OnSave_sign are not held for the full timeout.
                    saveDrawingGoing = false;
                }
            });
        }
    }
}
