/*
 * Lets the user set up seal printing from a template image. On load, the window copies its string
 * properties into text boxes and finds the separate shapes in the image by flood-filling pixels
 * that are not transparent. Each shape becomes a selectable control on a canvas, whose import
 * button writes the edited numbers into that control's PrintInfo. On confirm, the checked
 * controls' PrintInfo objects go into sealPrintInfos, and each shape may also be saved as its own
 * PNG. All shapes are then redrawn at their edited positions into SealModel.png, and subscribers
 * to eventhandle are notified.
 */
using Lib.Model.PhoSet;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace PhotoApp.Pages
{
    /// <summary>
    /// SealPrintSet.xaml 的交互逻辑
    /// </summary>
    public partial class SealPrintSet : Window
    {
        //用于保存图案信息
        public List<SealPrintInfo> sealPrintInfos = new List<SealPrintInfo>();
        //用来保存设置变化
        public List<SealPrintInfo> SavePrintInfos = new List<SealPrintInfo>();

        /// <summary>
        /// Set by the PrintMore check box handlers and read on confirm; when true, each selected
        /// shape is also written to its own SealSelectModel_{i}.png and that path is stored in
        /// ModelImgPath.
        /// </summary>
        public bool OpenPrintMore { get; set; } = false;
        public SealPrintSet()
        {
            InitializeComponent();
            //初始化多语言
            this.Title = PepeLang.trans(this.Title);
            PepeLang.trans(this.gridroot, null);
        }
        public delegate void Handle();

        /// <summary>
        /// Raised twice by the confirm handler: once right after sealPrintInfos is rebuilt, and
        /// again after the PNG files are written, so a subscriber sees the new ModelImgPath values
        /// only on the second call.
        /// </summary>
        public event Handle eventhandle;

        public string IP
        { get; set; }
        public string Port
        { get; set; }
        /// <summary>
        /// The confirm handler gives IP, Port, SealTop and SealLeft defaults when their box is
        /// blank, while the four Model values are copied exactly as typed.
        /// </summary>
        public string SealTop { get; set; }
        public string SealLeft { get; set; }
        public string ModelX { get; set; }
        public string ModelY { get; set; }
        public string ModelWidth { get; set; }
        public string ModelHeight { get; set; }
        public bool OpenSealPrint { get; set; }
        /// <summary>
        /// Full template image that detection ran on; its pixel size sets the size of the composed
        /// SealModel.png, and it stays null while nothing has been loaded.
        /// </summary>
        private BitmapSource souce = null;
        /// <summary>
        /// Shapes found in souce, in detection order; on confirm, a selected control is matched
        /// back to one of these by reference to its CroppedImage.
        /// </summary>
        List<PatternInfo> result { get; set; }
        private Border upclickboder { get; set; }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenSealPrint = (bool)cb_enable_SealPrint.IsChecked;
            // Blank boxes fall back to the loopback address and port 63333; non-blank text is
            // trimmed.
            IP = ip.Text == "" ? "127.0.0.1" : ip.Text.Trim();
            Port = port.Text == "" ? "63333" : port.Text.Trim();
            SealTop = top.Text == "" ? "0" : top.Text.Trim();
            SealLeft = left.Text == "" ? "0" : left.Text.Trim();
            // Copied without trimming or defaults, so these hold whatever the last clicked shape
            // or a manual edit left in the boxes.
            ModelX=modelx.Text;
            ModelY = modely.Text;
            ModelHeight=modelheight.Text;
            ModelWidth = modelwidth.Text;
            try
            {
                // Old per-shape files are removed first, counted by the previous selection; for
                // example, 3 saved selections remove SealSelectModel_0 to _2.png. Any failure
                // while deleting is ignored, so the confirm still goes ahead.
                for (int i = 0; i < SavePrintInfos.Count; i++)
                {
                    if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + string.Format("SealSelectModel_{0}.png", i)))
                    {
                        System.IO.File.Delete(AppDomain.CurrentDomain.BaseDirectory + string.Format("SealSelectModel_{0}.png", i));
                    }
                }
            }
            catch (Exception)
            {

            }
            // Every UCSealModel on the canvas is collected for composing, while only the checked
            // ones add their PrintInfo to sealPrintInfos, in canvas order.
            List<UCSealModel> uCSealModels = new List<UCSealModel>();
            sealPrintInfos.Clear();
            foreach (var item in canvasDisplay.Children)
            {
                var uc = item as UCSealModel;
                if (uc != null)
                {
                    if (uc.Select.IsChecked.Value)
                    {
                        sealPrintInfos.Add(uc.PrintInfo);
                    }
                    uCSealModels.Add((UCSealModel)item);
                }

            }
            eventhandle?.Invoke();
            if (this.OpenPrintMore)
            {
                // i is the position in sealPrintInfos, so files are numbered by selection order,
                // not by detection order.
                for (int i = 0; i < sealPrintInfos.Count; i++)
                {
                    // A shape is found through the cropped image of the control that owns this
                    // PrintInfo, so edited position or size still give a match.
                    var item = this.result.Find(x => uCSealModels.Exists(u => ReferenceEquals(u.PrintInfo, sealPrintInfos[i]) && ReferenceEquals(u.CroppedImage, x.CroppedImage)));
                    // A selection with no matching shape gets no file and keeps whatever
                    // ModelImgPath it already had.
                    if (item != null)
                    {
                        // The saved pixels are the shape as cropped at its detected bounds; edited
                        // position or size do not change them.
                        var encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(item.CroppedImage));
                        using (var stream = new System.IO.FileStream(System.AppDomain.CurrentDomain.BaseDirectory + String.Format("SealSelectModel_{0}.png", i), System.IO.FileMode.Create))
                        {
                            encoder.Save(stream);
                            sealPrintInfos[i].ModelImgPath = System.AppDomain.CurrentDomain.BaseDirectory + String.Format("SealSelectModel_{0}.png", i);
                        }
                    }
                }
            }
            // souce is null if no image was loaded and no SealModel.png existed, in which case
            // nothing is composed or saved.
            if (souce != null)
            {
                // Every control is drawn, checked or not, at its edited rectangle, so the file
                // saved over SealModel.png carries the edits and is what Window_Loaded detects
                // next time.
                var c= ComposeImages(souce.PixelWidth, souce.PixelHeight, uCSealModels);
                SaveToFile(c, System.AppDomain.CurrentDomain.BaseDirectory +"SealModel.png");
            }
            eventhandle?.Invoke();
            this.Close();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Enter reacts only when no selectedPattern is set, by asking the user to pick a shape
        /// first; when one is set, it does nothing.
        /// </summary>
        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (selectedPattern != null)
                {
                }
                else
                {
                    MessageBox.Show(PepeLang.trans("请先选择一个分割图案！"), PepeLang.trans("提示"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the controls from the properties the caller set before showing the window; a
            // null string property leaves its box empty.
            cb_enable_SealPrint.IsChecked = this.OpenSealPrint;
            ip.Text = IP;
            port.Text = Port;
            top.Text = SealTop;
            left.Text = SealLeft;
            modelheight.Text = ModelHeight;
            modelwidth.Text = ModelWidth;
            modelx.Text = ModelX;
            modely.Text = ModelY;
            PrintMore.IsChecked = this.OpenPrintMore;
            // SealModel.png is the composed file from a confirm or the copy made on browse;
            // loading it without a lock lets a later confirm overwrite the same path.
            if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "SealModel.png"))
            {
                var source = new PatternDetector();
                souce = LoadImageWithoutLock(AppDomain.CurrentDomain.BaseDirectory + "SealModel.png");
                // Detection runs on souce, so the shapes' bounds are in its pixel coordinates.
                result = source.Detect(souce);
                DisplayCroppedPatterns(result);
            }
        }

        public PatternInfo selectedPattern { get; set; }
        /// <summary>
        /// 无占用加载图像
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static BitmapSource LoadImageWithoutLock(string path)
        {
            // 首先读取图片数据到内存然后释放文件句柄
            byte[] imageBuffer;
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                imageBuffer = new byte[fs.Length];
                fs.Read(imageBuffer, 0, imageBuffer.Length);
            }
            // 从内存创建BitmapImage
            using (var ms = new MemoryStream(imageBuffer))
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad makes EndInit decode all pixels at once; otherwise the bitmap would read
                // the memory stream later, after the using block has disposed it.
                bitmap.CacheOption = BitmapCacheOption.OnLoad; // 立即加载到内存缓存
                bitmap.StreamSource = ms;
                bitmap.EndInit();
                // Freezing also lets the bitmap be used from threads other than the one that
                // created it.
                bitmap.Freeze(); // 冻结后完全与内存流分离
                return bitmap;
            }
        }

        /// <summary>
        /// Loads the chosen file, replaces all canvas controls with its detected shapes, then
        /// copies the file over SealModel.png so the next opening of the window starts from it.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = "图片文件|*.png;*.jpg;*.bmp|所有文件|*.*"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                var source = new PatternDetector();
                // Unlike LoadImageWithoutLock, this decodes from the URI with default caching.
                souce = new BitmapImage(new Uri(openFileDialog.FileName));
                result = source.Detect(souce);

                DisplayCroppedPatterns(result);
                //保存成本地图片
                System.IO.File.Copy(openFileDialog.FileName, System.AppDomain.CurrentDomain.BaseDirectory + "SealModel.png", true);
            }
        }

        /// <summary>
        /// Writes one PNG frame, creating or truncating the file at filePath.
        /// </summary>
        public static void SaveToFile(BitmapSource source, string filePath)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));

            using (var stream = new FileStream(filePath, FileMode.Create))
            {
                encoder.Save(stream);
            }
        }
        /// <summary>
        /// Draws each pattern's cropped image at its detected Bounds onto a transparent canvas of
        /// the given size; no clamping is done here, so anything past the edges is cut off by the
        /// render size.
        /// </summary>
        public static BitmapSource ComposeImages(int canvasWidth, int canvasHeight, IEnumerable<PatternInfo> patterns)
        {
            var visual = new DrawingVisual();
            using (var drawingContext = visual.RenderOpen())
            {
                foreach (var pattern in patterns)
                {
                    var rect = new Rect(
                        pattern.Bounds.X,
                        pattern.Bounds.Y,
                        pattern.Bounds.Width,
                        pattern.Bounds.Height);

                    drawingContext.DrawImage(pattern.CroppedImage, rect);
                }
            }

            // At 96 DPI one device-independent unit is one pixel, so the pixel-based rects land on
            // the same pixels in the output.
            var renderTarget = new RenderTargetBitmap(
                canvasWidth,
                canvasHeight,
                96, 96,
                PixelFormats.Pbgra32);

            renderTarget.Render(visual);
            return renderTarget;
        }
        /// <summary>
        /// Uses each control's edited PrintInfo as the target rectangle and stretches its
        /// CroppedImage to that size; pixels that no shape covers stay transparent, which keeps the
        /// shapes separable for the next detection.
        /// </summary>
        public static BitmapSource ComposeImages(int canvasWidth, int canvasHeight, IEnumerable<UCSealModel> patterns)
        {
            var visual = new DrawingVisual();
            using (var drawingContext = visual.RenderOpen())
            {
                foreach (var pattern in patterns)
                {
                    // Rects are clamped to the canvas. With canvasWidth 100, ModelX 80 and
                    // ModelWidth 40, Right is 120, so Width becomes 20. With ModelX 120, Width
                    // becomes Math.Max(0, -20) = 0, since a Rect cannot take a negative size.
                    var rect = new Rect(
                        pattern.PrintInfo.ModelX,
                        pattern.PrintInfo.ModelY,
                        pattern.PrintInfo.ModelWidth,
                        pattern.PrintInfo.ModelHeight);
                    //超出范围的就进行裁剪
                    if (rect.Right > canvasWidth)
                        rect.Width = Math.Max(0, canvasWidth - rect.X);

                    // The same clamp for height: with canvasHeight 50, ModelY 30 and ModelHeight
                    // 40, Height becomes 20.
                    if (rect.Bottom > canvasHeight)
                        rect.Height = Math.Max(0, canvasHeight - rect.Y);
                    drawingContext.DrawImage(pattern.CroppedImage, rect);
                }
            }

            var renderTarget = new RenderTargetBitmap(
                canvasWidth,
                canvasHeight,
                96, 96,
                PixelFormats.Pbgra32);

            renderTarget.Render(visual);
            return renderTarget;
        }

        /// <summary>
        /// Replaces the canvas contents with one UCSealModel per pattern, seeds its PrintInfo from
        /// the detected bounds, and wires its click and import handlers to the shared model text
        /// boxes.
        /// </summary>
        private void DisplayCroppedPatterns(IEnumerable<PatternInfo> patterns)
        {
            this.canvasDisplay.Children.Clear();
            foreach (var pattern in patterns)
            {
                var uc = new UCSealModel();
                uc.img.Source = pattern.CroppedImage;
                uc.CroppedImage = pattern.CroppedImage;
                uc.PrintInfo.ModelX = pattern.Bounds.X;
                uc.PrintInfo.ModelY = pattern.Bounds.Y;
                uc.PrintInfo.ModelWidth = pattern.Bounds.Width;
                uc.PrintInfo.ModelHeight = pattern.Bounds.Height;
                // A saved selection is recognised only when all four of its numbers equal the
                // detected bounds exactly; otherwise the control starts unchecked.
                var item = this.SavePrintInfos.Find(t => t.ModelWidth == pattern.Bounds.Width && t.ModelHeight == pattern.Bounds.Height && t.ModelX == pattern.Bounds.X && t.ModelY == pattern.Bounds.Y);
                if (item!=null)
                {
                    uc.Select.IsChecked = true;
                    uc.PrintInfo.ModelX = item.ModelX;
                    uc.PrintInfo.ModelY = item.ModelY;
                    uc.PrintInfo.ModelWidth = item.ModelWidth;
                    uc.PrintInfo.ModelHeight = item.ModelHeight;
                }

                // Clicking shows this shape's numbers in the model boxes and moves the red border:
                // the new control toggles on and the previous one toggles off. Clicking the same
                // control twice toggles it off and back on, so it stays marked.
                uc.img.MouseLeftButtonDown += (sender, e) =>
                {
                    modelheight.Text = uc.PrintInfo.ModelHeight.ToString();
                    modelwidth.Text = uc.PrintInfo.ModelWidth.ToString();
                    modelx.Text = uc.PrintInfo.ModelX.ToString();
                    modely.Text = uc.PrintInfo.ModelY.ToString();
                    uc.UpBackGround();
                    if (UpUC!=null)
                    {
                        UpUC.UpBackGround(); 
                    }
                    UpUC = uc;
                };
                // Writes the boxes into this control's PrintInfo in the order X, Y, Height, Width.
                // A non-numeric box throws partway through, so fields set before it keep their new
                // values while the failure message is shown.
                uc.btnImport.Click += (sender, e) =>
                {
                    try
                    {
                        uc.PrintInfo.ModelX = Convert.ToInt32(modelx.Text);
                        uc.PrintInfo.ModelY = Convert.ToInt32(modely.Text);
                        uc.PrintInfo.ModelHeight = Convert.ToInt32(modelheight.Text);
                        uc.PrintInfo.ModelWidth = Convert.ToInt32(modelwidth.Text);
                        System.Windows.Forms.MessageBox.Show(PepeLang.trans("更新成功"));
                    }
                    catch (Exception)
                    {
                        System.Windows.Forms.MessageBox.Show(PepeLang.trans("更新失败"));
                    }
                
                };
                // The canvas preview divides the position by 4 with integer division; for example,
                // bounds X 403 places the control at 100.
                Canvas.SetLeft(uc, pattern.Bounds.X / 4);
                Canvas.SetTop(uc, pattern.Bounds.Y / 4);
                canvasDisplay.Children.Add(uc);
            }
        }

        /// <summary>
        /// Control that currently has the red selection border, or null before the first click.
        /// </summary>
        private UCSealModel UpUC=null;
        /// <summary>
        /// Both Checked and Unchecked read the box's current state, so OpenPrintMore follows it
        /// either way.
        /// </summary>
        private void PrintMore_Checked(object sender, RoutedEventArgs e)
        {
            this.OpenPrintMore = PrintMore.IsChecked.Value;
        }

        private void PrintMore_Unchecked(object sender, RoutedEventArgs e)
        {
            this.OpenPrintMore = PrintMore.IsChecked.Value;
        }
    }

    // 检测算法核心类
    public class PatternDetector
    {
        /// <summary>
        /// Finds each 4-connected region of pixels with non-zero alpha and returns its bounding box
        /// and a crop of the source, in the order the row-by-row scan first reaches each region.
        /// </summary>
        public List<PatternInfo> Detect(BitmapSource source)
        {
            var results = new List<PatternInfo>();
            // Converting to Bgra32 gives every pixel 4 bytes, with alpha in the fourth, whatever
            // the source format; an image with no alpha channel comes out fully opaque and so
            // forms one region.
            var format = new FormatConvertedBitmap();
            format.BeginInit();
            format.Source = source;
            format.DestinationFormat = PixelFormats.Bgra32;
            format.EndInit();

            int width = format.PixelWidth;
            int height = format.PixelHeight;
            int stride = width * 4;
            byte[] pixels = new byte[height * stride];
            format.CopyPixels(pixels, stride, 0);

            bool[,] visited = new bool[width, height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Byte offset of pixel (x, y): with width 10 the stride is 40, so pixel (2, 1)
                    // starts at 48 and its alpha is byte 51.
                    int index = (y * stride) + (x * 4);
                    bool hasAlpha = pixels[index + 3] > 0;

                    // visited stops a pixel that an earlier fill already reached from seeding a
                    // second region.
                    if (hasAlpha && !visited[x, y])
                    {
                        var bounds = FloodFill(pixels, visited, x, y, width, height, stride);
                        // Crops the original source, not the converted copy; the box can include
                        // transparent pixels and parts of other regions that fall inside it.
                        var croppedImage = new CroppedBitmap(source, bounds);

                        results.Add(new PatternInfo
                        {
                            Bounds = bounds,
                            CroppedImage = croppedImage
                        });
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Breadth-first fill from the seed that marks each reached pixel and widens a bounding
        /// box. For example, reached pixels (2,3), (3,3) and (3,4) give minX 2, maxX 3, minY 3 and
        /// maxY 4, so the rect is (2, 3, 2, 2).
        /// </summary>
        private static Int32Rect FloodFill(byte[] pixels, bool[,] visited,
            int startX, int startY, int width, int height, int stride)
        {
            int minX = startX;
            int maxX = startX;
            int minY = startY;
            int maxY = startY;

            var queue = new Queue<Point>();
            queue.Enqueue(new Point(startX, startY));
            // The seed is marked before it is queued, as CheckPixel does for neighbours, so no
            // pixel is queued twice.
            visited[startX, startY] = true;

            while (queue.Count > 0)
            {
                Point point = queue.Dequeue();
                int x = (int)point.X;
                int y = (int)point.Y;

                // 更新边界
                if (x < minX) minX = x;
                if (x > maxX) maxX = x;
                if (y < minY) minY = y;
                if (y > maxY) maxY = y;

                // 检查四邻域
                CheckPixel(pixels, visited, queue, x + 1, y, width, height, stride);
                // Only the four edge neighbours are followed, so shapes that touch only at a
                // corner are separate regions.
                CheckPixel(pixels, visited, queue, x - 1, y, width, height, stride);
                CheckPixel(pixels, visited, queue, x, y + 1, width, height, stride);
                CheckPixel(pixels, visited, queue, x, y - 1, width, height, stride);
            }

            // The +1 is needed because min and max are inclusive; a single pixel gives width and
            // height 1.
            int patternWidth = maxX - minX + 1;
            int patternHeight = maxY - minY + 1;
            return new Int32Rect(minX, minY, patternWidth, patternHeight);
        }

        /// <summary>
        /// Queues a neighbour only when it is inside the image, not yet visited and has alpha above
        /// zero; the bounds test comes first, so off-image coordinates never index the arrays.
        /// </summary>
        private static void CheckPixel(byte[] pixels, bool[,] visited, Queue<Point> queue,
            int x, int y, int width, int height, int stride)
        {
            if (x >= 0 && x < width && y >= 0 && y < height && !visited[x, y])
            {
                int index = (y * stride) + (x * 4);
                if (pixels[index + 3] > 0)
                {
                    visited[x, y] = true;
                    queue.Enqueue(new Point(x, y));
                }
            }
        }
    }
}
