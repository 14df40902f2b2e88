/*
 * Drawing surface for composing a face. When an SltFaceChanged message arrives it adds the
 * selected face image to its canvas, and it applies later adjustment events to the most recently
 * added image. On a save_face event it renders the canvas to a PNG in the cache folder, stores the
 * path in GlobalInfo.Curr_ImgPath_Face and publishes it with savedone_face so display controls can
 * reload it. Handlers return early once the item is flagged is_del_into_cache, and SubscribeRemove
 * detaches both of them.
 */
using Newtonsoft.Json;
using PhotoApp.Enums;
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Stretch = System.Windows.Media.Stretch;

namespace PhotoApp.UC
{
    public partial class UC_DrawingFace : UserControl, IMsgManager
    {
        uiitem_base curr_uiitem = null;
        /// <summary>
        /// Last pen thickness settings received, with wd and ht both starting at 5.
        /// </summary>
        uiitem_base penthick_curr = new uiitem_base() { wd = 5, ht = 5, opt = 1 };
        public UC_DrawingFace(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            this.InitializeComponent();
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;
            // A background with alpha 1 instead of none makes the whole control area hit-testable,
            // so mouse input reaches it even where nothing is drawn.
            this.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
            // Both subscriptions stay active until the owner calls SubscribeRemove.
            MsgManager.SubscribeAdd(PubMsgType.DoEventCommon, OnDoEventCommon);
            MsgManager.SubscribeAdd(PubMsgType.SltFaceChanged, OnSltFaceChanged);
        }
        public void SubscribeRemove()
        {
            MsgManager.SubscribeRemove(PubMsgType.DoEventCommon, OnDoEventCommon);
            MsgManager.SubscribeRemove(PubMsgType.SltFaceChanged, OnSltFaceChanged);
        }

        /// <summary>
        /// 改变画笔粗细
        /// </summary>
        /// <param name="objs"></param>
        private void OnPenThickChanged(object[] objs)
        {
            //保存当前值
            penthick_curr = objs[0] as uiitem_base;
            SetPenThick(penthick_curr.wd, penthick_curr.ht);
        }
        private Image curr_sltimg = null;
        /// <summary>
        /// 选择不同的人像图片
        /// </summary>
        /// <param name="objs"></param>
        private void OnSltFaceChanged(object[] objs)
        {
            if (curr_uiitem.is_del_into_cache) return;
            string fp = (string)objs[0];
            byte[] bts = null;
            // The file is read on the calling thread under the shared file lock, so it cannot
            // overlap other code that takes the same lock. Only the element creation below goes
            // through StaticTool.do_ui.
            lock (GlobalInfo.FileOperateCommonLock)
            {
                bts = File.ReadAllBytes(fp);
            }
            var img = ImgHelper.BytesToBitmapImage(bts);
            StaticTool.do_ui(this, () =>
            {
                try
                {
                    // Each selection adds a new 50x50 image. Earlier images stay on the canvas,
                    // but only the newest is kept in curr_sltimg for adjustments.
                    Image newimg = new Image();
                    newimg.Width = 50;
                    newimg.Height = 50;
                    newimg.Stretch = Stretch.Uniform;
                    newimg.Source = img;
                    newimg.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                    // The transforms start as identity in scale, rotate, translate order around
                    // the image centre, giving ControlHelper.AdjustEle a fixed structure to work
                    // on.
                    TransformGroup transform_group = new TransformGroup();

                    transform_group.Children.Add(new ScaleTransform(1, 1));
                    transform_group.Children.Add(new RotateTransform(0));
                    transform_group.Children.Add(new TranslateTransform(0, 0));
                    newimg.RenderTransform = transform_group;
                    cv.Children.Add(newimg);
                    curr_sltimg = newimg;
                    // The image is centred using the control's rendered size; e.g. a 300x200
                    // control puts the 50x50 image at (125, 75).
                    Canvas.SetLeft(newimg, this.ActualWidth/2-newimg.Width/2);
                    Canvas.SetTop(newimg, this.ActualHeight / 2 - newimg.Height / 2);
                }
                catch (Exception ex1)
                {
                    Loger.error(ex1);
                    return;
                }
            });
        }

        private void OnDoEventCommon(object[] objs)
        {
            if (curr_uiitem.is_del_into_cache) return;
            if (objs == null || objs.Length < 1) return;
            do_event_info evtinfo = objs[0] as do_event_info;
            if (evtinfo == null) return;
            // SaveDrawMap sets GlobalInfo.Curr_ImgPath_Face, and the published message carries
            // that field, so the save must come first.
            if (evtinfo.do_event == eventtype.save_face)
            {
                SaveDrawMap();
                MsgManager.PublishMsgAsyn(PubMsgType.savedone_face, GlobalInfo.Curr_ImgPath_Face);
            }
            else
            {
                // Any other event is treated as an adjustment to the latest selected image, and it
                // is ignored until an image has been selected.
                if (curr_sltimg != null)
                    ControlHelper.AdjustEle(curr_sltimg, evtinfo.do_event); 
            }
        }

        public void SetPenColor(System.Windows.Media.Color cr)
        {
        }
        public void SetPenThick(double wd, double ht)
        {
        }

        #region "保存手绘图为图像"

        /// <summary>
        /// 保存画的内容
        /// </summary>
        public string SaveDrawMap()
        {
            try
            {
                // Images go into a cache folder under the application base directory, each named
                // with a new GUID, so saves never overwrite each other.
                var cachePath = System.AppDomain.CurrentDomain.BaseDirectory + @"cache";
                if (!File.Exists(cachePath))
                    Directory.CreateDirectory(cachePath);

                // The path is stored in the shared GlobalInfo field before rendering, and the
                // display controls read the image from that field.
                GlobalInfo.Curr_ImgPath_Face = Path.Combine(cachePath, Guid.NewGuid().ToString() + ".png");
                this.SaveInkCanvasToImageFile(cv, GlobalInfo.Curr_ImgPath_Face);
                return GlobalInfo.Curr_ImgPath_Face;
            }
            catch (Exception ex)
            {
                // Any failure returns an empty string instead of a path.
                return string.Empty;
            }
        }

        /// <summary>
        /// 保存画好的内容箱图片
        /// </summary>
        /// <param name="inkCanvas"></param>
        /// <param name="fileName"></param>
        private void SaveInkCanvasToImageFile(Canvas inkCanvas, string fileName)
        {
            // The pixel size is the canvas's rendered size truncated to whole pixels. A canvas
            // that has not been laid out has zero size, and the render below then fails and is
            // logged.
            int width = (int)inkCanvas.ActualWidth;
            int height = (int)inkCanvas.ActualHeight;

            // A throwaway 1x1 GDI+ bitmap is used only to read the default horizontal and vertical
            // DPI for the render target.
            System.Drawing.Bitmap tempBitmap = new System.Drawing.Bitmap(1, 1);
            float dpix = tempBitmap.HorizontalResolution;
            float dpiy = tempBitmap.VerticalResolution;
            tempBitmap.Dispose();

            //主线程
            StaticTool.do_ui(inkCanvas, () =>
            {
                try
                {
                    PngBitmapEncoder PNGEncoder = new PngBitmapEncoder();
                    // Pbgra32 keeps an alpha channel, so the PNG keeps the canvas's transparency.
                    RenderTargetBitmap pBitmap = new RenderTargetBitmap(width, height, dpix, dpiy, PixelFormats.Pbgra32);
                    pBitmap.Render(inkCanvas);
                    PNGEncoder.Frames.Add(BitmapFrame.Create(pBitmap));
                    // FileMode.Create replaces any existing file, and the using block closes the
                    // stream once encoding finishes.
                    using (FileStream ff = new FileStream(fileName, FileMode.Create))
                    {
                        PNGEncoder.Save(ff);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }
        #endregion
    }
}
