/*
 * Shows a full-screen standby slideshow from a local web page inside WebView2, in a topmost window
 * that has no taskbar button. When the window loads, it places itself on the configured screen and
 * starts the WebView2 core. It then edits the bundled HTML to set the border thickness and the
 * first photo, saves the file and navigates to it. Bus messages show or hide the window and send
 * each next photo to the page's manualSwitch function. Clicks reported by the page end standby by
 * publishing the stop message that hides the window.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Size = System.Drawing.Size;

namespace PhotoApp
{
    /// <summary>
    /// 使用webview2内部加载网页来实现屏保相册或其他 类
    /// WinWebHist.xaml 的交互逻辑
    /// </summary>
    public partial class WinWebHist : Window
    {
        // 声明静态webview2字段
        public static Microsoft.Web.WebView2.Wpf.WebView2 webview2;
        /// <summary>
        /// Set in the constructor, so the last window constructed owns both static references.
        /// </summary>
        public static WinWebHist winhist;
        /// <summary>
        /// Read only by LoadHistPho; if it is blank or the file is missing, the page keeps its own
        /// globalFirstImageBase64 value.
        /// </summary>
        string img_file_first = ""; //第一张照片的路径
        /// <summary>
        /// The lock settings are loaded on first use by OnScreenNextImgCome or LoadHistPho and then
        /// kept, so later changes to the settings file are not seen here; the Loaded handler reads
        /// its own fresh copy.
        /// </summary>
        private AppLockInfo app_lock_info = null;
        public WinWebHist(string filefirst)
        {
            img_file_first = filefirst;
            InitializeComponent();
            Loger.log_info = true;
            // 赋值静态变量
            webview2 = this.webView;
            winhist = this;

            Topmost = true;
            ShowInTaskbar = false;

            //窗口加载完毕时的动作
            Loaded += WinUwpHist_Loaded;
            // 定义处理相册幻灯片切换消息的方法
            MsgManager.AddActionToSubscriber("standby-screen-mode-start", OnScreenHistStart);
            // stop_sleep in this class publishes this same message, so a click inside the page
            // hides the window through OnScreenHistStop.
            MsgManager.AddActionToSubscriber("standby-screen-mode-stop", OnScreenHistStop);
            MsgManager.AddActionToSubscriber("standby-screen-show-next-img", OnScreenNextImgCome);
        }

        // 获取图片尺寸和方向（竖版/横版）
        private Size get_img_size(string file_img_next)
        {
            // Returns the size as the photo is displayed after its EXIF orientation tag (0x0112)
            // is applied; any read or decode failure gives 0×0. Example: a 4000×3000 file with
            // orientation 6 returns 3000×4000, and orientations 1 to 4 keep the stored size.
            try
            {
                Image img2 = Image.FromFile(file_img_next);
                // 获取EXIF方向信息
                PropertyItem exifOrientation = img2.PropertyItems.FirstOrDefault(x => x.Id == 0x0112);
                int width = img2.Width;
                int height = img2.Height;
                if (exifOrientation != null)
                {
                    // EXIF方向值
                    // 1=正常，3=180度，6=顺时针90度，8=逆时针90度
                    ushort orientation = BitConverter.ToUInt16(exifOrientation.Value, 0);
                    switch (orientation)
                    {
                        case 6: // 顺时针旋转90度
                        case 8: // 逆时针旋转90度
                        case 5: // 水平翻转+逆时针90度
                        case 7: // 垂直翻转+顺时针90度
                            // 需要交换宽高来获取真实方向
                            int temp = width;
                            width = height;
                            height = temp;
                            break;
                    }
                }
                Size scl = new Size(width, height);// 调整横竖逻辑：当EXIF方向为旋转时，width/height已交换 
                // Image.FromFile keeps the file locked until the image is disposed, so the lock is
                // released here before returning.
                img2.Dispose();
                return scl;
            }
            catch (Exception)
            {
                return new Size(0, 0);
            }
        }
        /// <summary>
        /// Handler for each next-photo message: it reads the path from the shared key/value
        /// dictionary and sends the photo to the page as a data URL plus an integer hint; errors
        /// are logged because async void cannot pass them to the publisher.
        /// </summary>
        private async void OnScreenNextImgCome()
        {
            try
            {
                string file_img_next= GlobalInfo.key_val_dict["standby-screen-next-img"];
                // If the file is missing, the plain path comes back instead of a data URL and is
                // passed to the page unchanged.
                string base64str = ConvertToBase64Url(file_img_next);
                Size  imgtmpSize= get_img_size(file_img_next);

                // The hint is -1 when the horizontal setting is on; otherwise it is 0 for portrait
                // or square photos and round(ratio/1.5*6) for landscape ones. Example: 3000×2000
                // gives ratio 1.5 and hint 6, and 4000×2000 gives 8. A failed size read of 0×0
                // gives NaN, which fails the > 1 test and leaves 0.
                int zadd = 0;
                if (app_lock_info == null) app_lock_info=LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                if (app_lock_info.screenhist_ishor) { 
                    zadd = -1;
                }
                else
                {
                    double scl = (double)imgtmpSize.Width / (double)imgtmpSize.Height;
                    if (scl > 1) zadd =(int) Math.Round(scl / 1.5 * 6);
                }
                
                await StaticTool.begin_do_ui(webView, async () =>
                {
                    try
                    {
                        // Nothing is sent until InitializeWebView has created the core, so photos
                        // that arrive earlier are dropped.
                        if (webView.CoreWebView2 != null && !string.IsNullOrEmpty(base64str))
                        {
                            // 使用 JsonConvert 完整转义 Base64 字符串，处理所有特殊字符
                            string escapedBase64 = JsonConvert.SerializeObject(base64str);

                            // 直接调用 manualSwitch 函数，不使用 setTimeout
                            string manualSwitchScript = $"console.log('C# 直接调用 manualSwitch，传递 Base64 数据长度:', {escapedBase64}.length); if (window.manualSwitch) {{ manualSwitch({escapedBase64},{zadd}); }} else {{ console.log('window.manualSwitch 函数不存在'); }}";
                            // The JSON-serialized value is a quoted, escaped JavaScript string
                            // literal, so the data URL cannot break the script; if the page has
                            // not defined window.manualSwitch, only a console line is written.
                            await webView.CoreWebView2.ExecuteScriptAsync(manualSwitchScript);
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            catch (Exception ex)
            {
                Loger.error($"OnScreenNextImgCome 执行出错: {ex}");
            }
        }
        /// <summary>
        /// Dispatcher.Invoke runs the body synchronously on the UI thread. The window shows only
        /// when WinUwpHist.instance is null or visible; an existing but hidden instance blocks it.
        /// </summary>
        private void OnScreenHistStart()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (WinUwpHist.instance != null) // 如果照片视图有效
                        if (WinUwpHist.instance.Visibility != Visibility.Visible) // 如果照片视图当前未显示
                        {
                            return;
                        }
                    Show();
                    Activate();
                    WindowState = WindowState.Maximized;
                    return;
                });
            }
            catch (Exception ex2)
            {
                Loger.error(ex2);
            }
        }
        
        /// <summary>
        /// Uses the same visibility gate as the start handler, then hides the window and returns it
        /// from Maximized to Normal so the next start maximizes it again.
        /// </summary>
        private void OnScreenHistStop()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (WinUwpHist.instance!=null) // 如果照片视图有效
                        if (WinUwpHist.instance.Visibility != Visibility.Visible)// 如果照片视图当前未显示
                        {
                            return;
                        }
                    Hide();
                    if (WindowState == WindowState.Maximized)
                        WindowState = WindowState.Normal;
                });
            }
            catch (Exception ex2)
            {
                Loger.error(ex2);
            }
        }
        /// <summary>
        /// The order matters: CoreWebView2 is null until EnsureCoreWebView2Async completes, so the
        /// handlers are attached after it and LoadHistPho, which returns early without a core, runs
        /// last.
        /// </summary>
        private async void InitializeWebView()
        {
            try
            {
                // 确保WebView2环境已初始化
                await webView.EnsureCoreWebView2Async();

                // 关联导航事件处理器
                webView.CoreWebView2.NavigationCompleted += WebView_NavigationCompleted;  //页面完成了

                // 注册JavaScript通信的回调函数
                webView.CoreWebView2.WebMessageReceived += WebView_WebMessageReceived;


                LoadHistPho();   //加载页面并展示图片
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 将系统文件路径转换为WebView2可识别的URI格式
        /// </summary>
        /// <param name="filePath">系统文件路径（如 "C:\path\to\image.jpg" 或 "/path/to/image.jpg"）</param>
        /// <returns>转换后的文件URI（如 "file:///C:/path/to/image.jpg"）</returns>
        public static string ConvertToFileUrl(string filePath)
        {
            try
            {
                // 标准化路径（处理相对路径和斜杠）
                string fullPath = Path.GetFullPath(filePath);

                // 检查文件是否存在
                if (!File.Exists(fullPath))
                {
                    //不存在输出原路径
                    return filePath;
                }

                // 特殊处理D和C和E盘，手动构建URI 以解决D盘转换报错问题
                if (fullPath.StartsWith("D:\\") || fullPath.StartsWith("C:\\") || fullPath.StartsWith("E:\\"))
                {
                    // 手动构建URI，避免System.Uri的问题
                    string manualUri = "file:///" + fullPath.Replace('\\', '/');
                    return manualUri;
                }

                // 转换为URI（处理特殊字符，如中文、空格）
                Uri fileUri = new Uri(fullPath);

                // 返回绝对路径URI字符串
                return fileUri.AbsoluteUri;
            }
            catch (Exception ex)
            {
                // 记录错误并返回原路径
                Loger.error($"路径转换失败: {filePath}, 错误: {ex}");
                return filePath;
            }
        }

        /// <summary>
        /// 将本地图片文件转换为Base64 URL格式，用于WebView2传递
        /// </summary>
        /// <param name="filePath">本地图片文件路径</param>
        /// <returns>Base64 URL字符串（如 "data:image/jpeg;base64,..."），转换失败返回原路径</returns>
        public static string ConvertToBase64Url(string filePath)
        {
            // Reads the whole file into memory and picks the MIME type from the lower-cased
            // extension; unknown extensions or no extension fall back to jpeg. Example: "a.PNG"
            // gives "data:image/png;base64,…". The Base64 text is about 4/3 the size of the file,
            // and a missing file or error returns the original path.
            try
            {
                // 标准化路径（处理相对路径和斜杠）
                string fullPath = Path.GetFullPath(filePath);

                // 检查文件是否存在
                if (!File.Exists(fullPath))
                {
                    // 文件不存在，返回原路径
                    return filePath;
                }

                // 读取图片文件的二进制数据
                byte[] imageBytes = File.ReadAllBytes(fullPath);

                // 根据文件扩展名判断MIME类型
                string extension = Path.GetExtension(fullPath).ToLower();
                string mimeType = "image/jpeg"; // 默认jpg

                switch (extension)
                {
                    case ".png":
                        mimeType = "image/png";
                        break;
                    case ".gif":
                        mimeType = "image/gif";
                        break;
                    case ".bmp":
                        mimeType = "image/bmp";
                        break;
                    case ".webp":
                        mimeType = "image/webp";
                        break;
                    case ".jpg":
                    case ".jpeg":
                    default:
                        mimeType = "image/jpeg";
                        break;
                }

                // 转换为Base64字符串
                string base64String = Convert.ToBase64String(imageBytes);

                // 构造Base64 URL格式
                string base64Url = $"data:{mimeType};base64,{base64String}";

                return base64Url;
            }
            catch (Exception ex)
            {
                // 记录错误并返回原路径
                Loger.error($"Base64转换失败: {filePath}, 错误: {ex}");
                return filePath;
            }
        }

        /// <summary>
        /// The bundled HTML is rewritten in place and then loaded from disk. Every border_thickness
        /// declaration is set to 0.4 or 0.0 according to the show-border setting. The first-image
        /// literal is matched with any quoted content, so a data URL saved by an earlier run is
        /// replaced again.
        /// </summary>
        public void LoadHistPho()
        {
            try
            {
                Loger.info("开始加载历史相册网页");

                string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PagesWeb\\slideshow3d.html"); ;

                if (!File.Exists(filePath))
                {
                    Loger.error("历史相册网页不存在，无法加载！");
                    return;
                }
                if (webView.CoreWebView2 == null)
                {
                    Loger.error("粒子星空相册加载失败，因为网页组件加载失败");
                    return;
                }

                ///读取网页，对其进行修正，然后再重新保存，再重新调用网页。
                string htmlstr = File.ReadAllText(filePath, Encoding.UTF8);
                if (app_lock_info == null) app_lock_info = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                if (app_lock_info.standby_d3style_showborder)
                {
                    htmlstr = Regex.Replace(htmlstr, @"var[\s]+border_thickness[\s]+=[\s]+[0-9.]+;", "var border_thickness = 0.4;");
                }
                else
                {
                    htmlstr = Regex.Replace(htmlstr, @"var[\s]+border_thickness[\s]+=[\s]+[0-9.]+;", "var border_thickness = 0.0;");
                }
                //然后把第一张 修改为第一张切换的图片。   
                // 首先，先找到字符串   let globalFirstImageBase64 = ""; 
                string orgstr = Regex.Match(htmlstr, @"let[\s]+globalFirstImageBase64[\s]*=[\s]*""[^""]*""[\s]*;").Value;
                // The file is saved only when the first-image declaration is found; without it,
                // the border change stays in memory only and the page loads from the unchanged
                // file.
                if (!string.IsNullOrEmpty(orgstr))
                {
                    string newstr = "";
                    if (!string.IsNullOrWhiteSpace(img_file_first) && File.Exists(img_file_first)) {
                        // Base64 data URLs contain no double quotes, so inserting one directly
                        // inside the quoted literal keeps the declaration valid.
                        newstr = "let globalFirstImageBase64 = \"" + ConvertToBase64Url(img_file_first)+ "\";";
                        //替换为最近切换的相片Base64地址
                        htmlstr = htmlstr.Replace(orgstr, newstr); 
                    }
                    try
                    {
                        File.WriteAllText(filePath, htmlstr, Encoding.UTF8);
                    }
                    catch (Exception exw)
                    {
                        Loger.error("粒子星空页面保存失败：" + exw);
                    }
                }

                //从文件系统加载比从字符串加载更可靠
                string fileUri = "file:///" + filePath.Replace('\\', '/');
                Loger.info("粒子星空页面准备加载：" + fileUri);
                webView.CoreWebView2.Navigate(fileUri);
                // Navigate only starts the navigation, so this log line marks that the call
                // returned; the actual outcome arrives later in WebView_NavigationCompleted.
                Loger.info("粒子星空页面完成加载：" + fileUri);
            }
            catch (Exception ex)
            {
                Loger.error("粒子星空相册加载异常：" + ex);
            }
        }

        /// <summary>
        /// Attached in InitializeWebView; the window takes no action on either a successful or a
        /// failed navigation.
        /// </summary>
        private async void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
            }
        }

        /// <summary>
        /// The page must post a JSON string, for example
        /// postMessage(JSON.stringify({action:"mouseEvent",data:{type:"click",x:10,y:20,currentPhotoIndex:3}})).
        /// The first deserialization unwraps that string and the second parses it into a dynamic
        /// object. A posted plain object, or a missing x, y or index, throws and is logged.
        /// </summary>
        private  void WebView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                // 获取JavaScript发送的JSON数据
                string jsonMessage = e.WebMessageAsJson;

                // 解析JSON字符串
                var cmdJsonObj = JsonConvert.DeserializeObject<string>(jsonMessage);
                dynamic jsonData = JsonConvert.DeserializeObject(cmdJsonObj);

                // 检查是否是鼠标事件
                if (jsonData?.action == "mouseEvent")
                {
                    // 获取事件数据
                    var eventData = jsonData.data;
                    string eventType = eventData.type;
                    int x = eventData.x;
                    int y = eventData.y;
                    int currentPhotoIndex = eventData.currentPhotoIndex;

                    // 处理鼠标事件
                    HandleMouseEvent(eventType, x, y, currentPhotoIndex);
                }
            }
            catch (Exception ex)
            {
                Loger.error($"处理WebMessage时出错: {ex}");
            }
        }

        /// <summary>
        /// Both click types end standby; mousemove and any other type are ignored, and the
        /// coordinates and photo index are not used by any case.
        /// </summary>
        private void HandleMouseEvent(string eventType, int x, int y, int currentPhotoIndex)
        {
            switch (eventType)
            {
                case "click":
                    {
                        stop_sleep();
                        break;
                    }
                case "dblclick":
                    {
                        stop_sleep();
                        break;
                    }
                case "mousemove":
                    {
                        break;
                    }
            }
        }
        
        /// <summary>
        /// 信心验证历史照片页面窗口加载完毕后 获取webview2控件并设置
        /// </summary>
        private async void WinUwpHist_Loaded(object sender, RoutedEventArgs e)
        {
            // Not awaited, so the window is positioned while the WebView2 core is still being
            // created.
            InitializeWebView();

            ///获取当前配置
            AppLockInfo cfginfo = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
            // The configured screen index is used only when that many screens exist; otherwise it
            // falls back to 0. Example: index 1 with a single screen uses screen 0.
            var screens = System.Windows.Forms.Screen.AllScreens;
            int currscr_idx = 0;            
            if (screens.Length >= cfginfo.screenhist_idx+1) currscr_idx = cfginfo.screenhist_idx;
            // With one screen, the window becomes borderless and fixed-size and covers the screen
            // bounds, using pixel values directly as WPF units.
            if (screens.Length == 1)
            {
                WindowStyle = WindowStyle.None;
                ResizeMode = ResizeMode.NoResize;
                var screen = screens[currscr_idx];
                Left = screen.Bounds.Left;
                Top = screen.Bounds.Top;
                Width = screen.Bounds.Width*1;
                Height = screen.Bounds.Height * 1;               
            }
            else
            {
                // 获取当前屏幕的DPI信息，将屏幕坐标转换为WPF坐标
                double scl = (new Bitmap(1, 1)).HorizontalResolution / 96;
                // With several screens, the scale is the DPI of a 1×1 bitmap divided by 96 (144
                // dpi gives 1.5), and pixel bounds are divided by it. An 11×11 window is placed at
                // a point taken from the screens' bounds, then hidden, shown and maximized after
                // the delayed UI call, so WPF maximizes it on the monitor under that point.
                if (currscr_idx == 0) //如果要展示在第一块屏幕  
                {
                    Left = screens.Length < 2 ? 0 : screens[1].Bounds.Right / scl;
                    Top = screens[0].Bounds.Top + (screens.Length < 2 ? 0 : screens[1].Bounds.Height / 2);
                }
                else //如果要展示在第二块屏幕
                {
                    Left = (screens[0].Bounds.Right) / scl;
                    Top = (screens.Length < 2 ? 0 : screens[1].Bounds.Top) + (screens[0].Bounds.Height / 2);
                }
                Width = 11;
                Height = 11;
                ///重新调整位置大小，让窗口能顺利穿越模式成功转移到合适的屏幕
                await StaticTool.begin_do_ui(this, () =>
                {
                    Hide();
                    Show();
                    Activate();
                    WindowState = WindowState.Maximized;
                }, 10);
            }
        }

        /// <summary>
        /// Ignored while the window is hidden, so page messages then leave the standby timer alone.
        /// It pushes the standby deadline to now plus the interval, marks the app awake and
        /// publishes stop without waiting.
        /// </summary>
        private void stop_sleep()
        {
            if (Visibility != Visibility.Visible)
                return;
            WinUwpHist.time_into_sleep = DateTime.Now.AddSeconds(WinUwpHist.time_into_sleep_interval_sec); // 进入待机状态倒计时
            WinUwpHist.sleepmode = false; // 标记现在正处于唤醒状态 
            //隐藏网页
            MsgManager.PublishMsgToSubscriber_NoWait("standby-screen-mode-stop");
        } 
        // 重写关闭事件
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps this instance alive, so the static references, the
            // WebView and the message subscriptions stay valid for the next start message.
            Hide();  // 默认实现：隐藏窗口（托管时）
            e.Cancel = true;  // 阻止真正关闭
        }
    }
}
