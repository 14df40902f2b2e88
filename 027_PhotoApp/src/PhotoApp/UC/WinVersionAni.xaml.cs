/*
 * Shows a brief notice with a new version number and then ends the whole process. The constructor
 * puts the version text into a template grid, renders that grid once into a bitmap through
 * VisualToMap, and passes it through ImgToBitmapImage to the displayed image. It then removes the
 * template from the tree. The window is shown topmost, a slide-and-fade storyboard starts about
 * 100 ms later, and a separate task calls Environment.Exit 2500 ms after construction. Any failure
 * while building the window exits at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Image = System.Drawing.Image;

namespace PhotoApp.UC
{
    /// <summary>
    /// 新版本提醒动画.xaml 的交互逻辑
    /// </summary>
    public partial class WinVersionAni : Window
    {
        
        public WinVersionAni(string versionname)
        {
            try
            {
                InitializeComponent();
                // The window stays hidden while the snapshot is prepared; Show is called only
                // after the bitmap is assigned and the template is gone.
                Hide(); // 先隐藏

                // 设置版本号
                run_version.Text = versionname;
                
                // 设置为可见以确保正确渲染
                grid_tmplt.Visibility = Visibility.Visible;

                // 将模板转换为图片
                Image ig = VisualToMap(grid_tmplt, (int)grid_tmplt.Width, (int)grid_tmplt.Height, 96, 96);
                // The picture is a frozen BitmapImage, so it stays displayable and animatable
                // after the template grid it was drawn from is removed just below.
                bd_msg_version.Source = ImgToBitmapImage(ig);

                // 从可视化树中移除模板
                gridroot.Children.Remove(grid_tmplt);
                
                // 窗口设置
                this.ShowInTaskbar = false;
                this.Topmost = true;
                Show();
                
                // Task.Run runs this on a pool thread. The 100 ms wait lets the window
                // appear before the animation starts, and the storyboard must go back through the
                // Dispatcher because it touches UI elements.
                Task.Run(new Action(()=>{
                    Thread.Sleep(100); 
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // If the storyboard key is missing, FindResource throws and the empty
                            // catch swallows it, so the notice simply is not animated.
                            Storyboard s1 = this.FindResource("animation_slide_fade_show_from_bottom_small") as Storyboard;
                            bd_msg_version.Visibility = Visibility.Visible;
                            s1.Begin(bd_msg_version);
                        }
                        catch(Exception)
                        {}
                    }));
                }));
                
                // Runs independently of the animation task, so the process ends 2500 ms after this
                // point whether or not the animation finished or even started.
                Task.Run(async () =>
                {
                    await Task.Delay(2500);
                    Environment.Exit(0);
                });
                
            }
            catch(Exception)
            {
                Environment.Exit(0);//失败直接退出
            }
        }
        private void 新版本提醒动画_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Converts a System.Drawing image into a WPF bitmap by saving it to memory in its own
        /// format and decoding that stream.
        /// </summary>
        public static BitmapImage ImgToBitmapImage(Image img)
        {
            MemoryStream ms = new MemoryStream();
            img.Save(ms, img.RawFormat);
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = ms;
            // OnLoad makes EndInit decode the whole stream immediately, which is what allows the
            // stream to be disposed below; Freeze then makes the bitmap usable from any thread.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            ms.Dispose();
            return bitmapImage;
        }

        // 将控件渲染为图片
        public static Image VisualToMap(UIElement uie, int save_width_pix, int save_height_pix, float dpiX = 96f, float dpiY = 96f)
        {
            // Produces an image of exactly the given pixel size, for example 300 and 200 at 96 DPI
            // give a 300×200 snapshot. On any failure a 1×1 bitmap is returned instead of an
            // exception.
            try
            {
                RenderOptions.SetBitmapScalingMode(uie, BitmapScalingMode.HighQuality);
                // 创建目标位图
                var image = new System.Windows.Media.Imaging.RenderTargetBitmap(
                    save_width_pix, save_height_pix, dpiX, dpiY,
                    System.Windows.Media.PixelFormats.Pbgra32);
                
                // 测量和排列UI元素
                uie.Measure(new System.Windows.Size(save_width_pix, save_height_pix));
                // Measure and Arrange force a layout at the target size, because
                // RenderTargetBitmap draws the element's current layout and an element never laid
                // out would render empty.
                uie.Arrange(new Rect(0, 0, save_width_pix, save_height_pix));
                uie.UpdateLayout();
                
                // 渲染
                image.Render(uie);
                // 编码为PNG格式并转换为Drawing.Image
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                encoder.Save(ms);
                // The stream stays open because Image.FromStream needs it for as long as the image
                // is used.
                return Image.FromStream(ms);
            }
            catch (Exception)
            {
                return new Bitmap(1,1);
            }
        }
    }
}
