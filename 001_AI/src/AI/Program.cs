/*
 * Fits a source image to a drawing service's requested output size and reports where the result
 * was written. Four base64 arguments give the image path, key, wait time and JSON body. The
 * requested size is fitted to the image's aspect ratio, with height capped at 2048, and written
 * back into the body. The image is resized, encoded as JPEG and embedded in the body as base64,
 * then passed to a drawing helper. A file enable.workflow.txt switches the size from top-level
 * fields to an "inputs" array, and a file named test skips the service and saves a timestamped
 * copy. Results go to stdout as three base64 lines.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using AI;

namespace AI
{
    /// <summary>
    /// 绘图参数对象
    /// </summary>
    public class DrawParamInfo
    {
        /// <summary>
        /// api接口key
        /// </summary>
        public string key { get; set; }

        /// <summary>
        /// 输出图片的路径（任何的扩展名，如果扩展名和图片的格式不一致，将自动转换为适合的格式）
        /// </summary>
        public string outLocalFile { get; set; }

        /// <summary>
        /// 累积绘图参数（api1.1新的工作流绘图参数，详见查询api文档）
        /// </summary>
        public string jsonstr { get; set; }

        /// <summary>
        /// 图片尺寸
        /// </summary>
        public Size imgSize { get; set; }

        /// <summary>
        /// 等待自动轮训执行绘图的时间，单位：秒，6分钟：360秒
        /// </summary>
        public int sec_maxwait = 60;
    }

    class Program
    {
        /// <summary>
        /// Arguments are base64 UTF-8 strings in this order: source path, key, wait seconds, JSON
        /// body. Bad base64, a missing image or invalid JSON throw before the try block below, so
        /// the process ends with no result lines.
        /// </summary>
        static void Main(string[] args)
        {
            Loger.info("进入处理.");

            // 验证参数数量
            if (args == null || args.Length < 4)
            {
                // With fewer than four arguments the process returns without writing any result
                // lines.
                Loger.info("参数数量不足，处理终止！");
                return;
            }
            
            // 解析参数
            Loger.info(@"开始解码参数:" + string.Join(",", args.Select((a, i) => i == 1 ? "***" : a)));
            Loger.info("开始解码参数..");


            // 用户api密钥key（通过开发 api doc/ api 文档可查询免费更换key）
            string key = Base64ToString(args[1]);

            // 处理超时时间
            string maxWaitText = Base64ToString(args[2]);
            // When the decoded wait text is not an integer, for example "abc" or "", TryParse
            // fails and 60 seconds is used.
            int sec_maxwait = 60;
            if (!int.TryParse(maxWaitText, out sec_maxwait))
                sec_maxwait = 60;

            // 消息体字符串
            string jsonstr = Base64ToString(args[3]);

            // 原始图片路径
            string srcFile = Base64ToString(args[0]);

            // 输出图片路径
            string outLocalFile = AppDomain.CurrentDomain.BaseDirectory + "cache";
            if (!System.IO.Directory.Exists(outLocalFile))
                System.IO.Directory.CreateDirectory(outLocalFile);
            // A new GUID per run gives each run its own output file under the cache folder.
            outLocalFile = AppDomain.CurrentDomain.BaseDirectory + "cache" + "\\rst-" + Guid.NewGuid().ToString() + ".png";

            // 加载图片
            Image img = Image.FromFile(srcFile);

            // 判断参数
            string enabledWorkflowFile = AppDomain.CurrentDomain.BaseDirectory + "enable.workflow.txt";
            bool enable_workflow = false;
            // Workflow mode is used only when this file exists and its first line, trimmed, is
            // exactly "1". A missing file, an empty file or any other value keeps plain mode.
            if (System.IO.File.Exists(enabledWorkflowFile))
            {
                string[] conts = System.IO.File.ReadAllLines(enabledWorkflowFile);
                if (conts.Any())
                {
                    enable_workflow = conts.First().Trim() == "1"; 
                }
            }

            // 解析json
            dynamic jp = JsonConvert.DeserializeObject<dynamic>(jsonstr);

            Size imgSize;
            int reqW;
            int reqH;

            // Plain mode needs numeric top-level width and height in the body. Casting a missing
            // one from the dynamic object throws outside the try block.
            if (!enable_workflow)
            {
                reqW = (int)jp.width;
                reqH = (int)jp.height;
            }
            else
            {
                // 重新解析 json
                int[] workflowSize = GetWidthAndHeight(jsonstr);

                // Length 2 means the JSON parsed; a size of 0 (entry missing) falls back to the
                // default below.
                if (workflowSize.Length == 2 && workflowSize[0] > 0 && workflowSize[1] > 0)
                {
                    reqW = workflowSize[0];
                    reqH = workflowSize[1];

                    Loger.info("从工作流参数解析到有效的尺寸为：" + reqW + "," + reqH);
                }
                else
                {
                    // This default is used when GetWidthAndHeight returned an empty array or a
                    // width or height of 0 or less.
                    reqW = 900;
                    reqH = 900;

                    Loger.info("未从工作流参数解析到有效的尺寸，因此使用默认入参 900*900");
                }
            }

            // 矫正尺寸
            imgSize = GetScaledRectangle(new Rectangle(0, 0, reqW, reqH), new Rectangle(0, 0, img.Width * 100000, img.Height * 100000)).Size;
            
            // The preceding step gave the largest box with the source's aspect ratio inside the
            // requested one. For example, a 900x900 request with a 1920x1080 source gives 900x506.
            // A box still taller than 2048 is refitted into one of unlimited width and height
            // 2048, so 1000x3000 becomes 682x2048.
            if(imgSize.Height > 2048)
            {
                imgSize = GetScaledRectangle(new Rectangle(0, 0, int.MaxValue, 2048), new Rectangle(0, 0, imgSize.Width * 100000, imgSize.Height * 100000)).Size;

                Loger.info("高度超过2048，正在矫正");
            }

            // 将修正 jsonstr
            bool needFix = imgSize.Width != reqW || imgSize.Height != reqH;
            // Whenever the fitted size differs from the request, the body is rewritten so the
            // service receives the size the image is actually resized to.
            if (needFix)
            {
                Loger.info(string.Format(@"入参尺寸与原图片比例({0}:{1})不一致，从{2},{3}修正为：{4},{5}", img.Width, img.Height, jp.width, jp.height, imgSize.Width, imgSize.Height));

                // The corrected size is written as top-level width and height in plain mode, or
                // into the inputs entries in workflow mode, and then the body is serialised again.
                if (!enable_workflow)
                {
                    jp.width = imgSize.Width;
                    jp.height = imgSize.Height;
                }
                else
                {
                    // Each entry whose paramName is width or height gets the new value. A body
                    // without an inputs array is only serialised again.
                    JArray inputs = jp["inputs"] as JArray;
                    if (inputs != null)
                    {
                        foreach (JToken input in inputs)
                        {
                            string paramName = (string)input["paramName"];
                            if (paramName == "width")
                                input["value"] = imgSize.Width;
                            else if (paramName == "height")
                                input["value"] = imgSize.Height;
                        }
                    }
                }
                jsonstr = JsonConvert.SerializeObject(jp);
            }

            //转换尺寸，确保上传的图小于4m
            img = ResizeImg(img, imgSize);

            Loger.info("将图片尺寸压缩为：" + imgSize);

            // The image is stretched to exactly imgSize and encoded as JPEG at quality 100. These
            // bytes feed both the test branch and the service call.
            byte[] imgBytes = CompressImage(img);

            // 输出原始图片
            if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "test"))
            {
                // The first line of the test file is a delay in milliseconds, and int.Parse throws
                // if it is not a number. An empty file waits 1000 ms.
                string[] conts = System.IO.File.ReadAllLines(AppDomain.CurrentDomain.BaseDirectory + "test");
                Image rstImg2 = Image.FromStream(new MemoryStream(imgBytes));

                // 写上当前对应分身的时间
                Graphics g = Graphics.FromImage(rstImg2);

                // 显示白板信息
                var textSize = g.MeasureString(DateTime.Now.ToString("yyyy-MM-dd  HH:mm:ss.fff"), new Font("宋体", 30, FontStyle.Bold));
                // The current time is drawn in red at mid-height, centred horizontally by
                // subtracting half of its measured width.
                g.DrawString(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), new Font("宋体", 30, FontStyle.Bold), Brushes.Red, new System.Drawing.PointF(rstImg2.Width / 2 - textSize.Width / 2, rstImg2.Height / 2));
                g.Dispose();

                // 保存回本地缓存文件
                rstImg2.Save(outLocalFile);

                // 返回
                if (conts.Length > 0)
                    System.Threading.Thread.Sleep(int.Parse(conts[0]));
                else
                    System.Threading.Thread.Sleep(1000);

                // Gives the same three-line result as a service success, with OK as the message.
                Console.WriteLine(StringToBase64("true"));
                Console.WriteLine(StringToBase64(outLocalFile));
                Console.WriteLine(StringToBase64("OK"));
                return;
            }


            // 使用api
            try
            {
                // 准备参数

                // 图片base64
                Loger.info("任务图片字节数：" + imgBytes.Length.ToString());

                // 图片base64插值入参消息体中
                jsonstr = jsonstr.Replace("任务图片", Convert.ToBase64String(imgBytes));

                // 调用代理方法
                string reason = "";
                bool ok = false;


                // At this point every occurrence of the placeholder text in the body holds the
                // base64 JPEG. Both helpers receive identical parameters, and imgSize is left at
                // its default.
                if (!enable_workflow)
                {
                    ok = new DrawHelper(new DrawParamInfo()
                    {
                        key = key,
                        outLocalFile = outLocalFile,
                        jsonstr = jsonstr,
                        sec_maxwait = sec_maxwait
                    }).DrawImg(out reason);
                }
                else
                {
                    ok = new GALNEVIA.DrawHelperCustomer(new DrawParamInfo()
                    {
                        key = key,
                        outLocalFile = outLocalFile,
                        jsonstr = jsonstr,
                        sec_maxwait = sec_maxwait
                    }).DrawImg(out reason);
                }

                // Every branch that writes a result puts "true" first and the path second. Only
                // the third line, OK or a reason, tells success from failure.
                if (ok)
                {
                    Console.WriteLine(StringToBase64("true"));
                    Console.WriteLine(StringToBase64(outLocalFile));
                    Console.WriteLine(StringToBase64("OK"));
                }
                else
                {
                    // The source image is copied to the output path only if the helper did not
                    // create the file, so the reported path points at the original image. Copy
                    // errors are ignored.
                    try
                    {
                        // 这里写入原始图片
                        if (!System.IO.File.Exists(outLocalFile))
                            System.IO.File.Copy(srcFile, outLocalFile, true);
                    }
                    catch (Exception) { }


                    Console.WriteLine(StringToBase64("true"));
                    Console.WriteLine(StringToBase64(outLocalFile));
                    Console.WriteLine(StringToBase64(reason));
                }
            }
            catch (Exception e)
            {
                // Exceptions from the service call are logged and get the same fallback copy, and
                // the exception message becomes the third line.
                try
                {
                    // 这里写入原始图片
                    Loger.error("处理发生了异常：" + e);

                    if (!System.IO.File.Exists(outLocalFile))
                        System.IO.File.Copy(srcFile, outLocalFile, true);
                }
                catch (Exception) { }

                Console.WriteLine(StringToBase64("true"));
                Console.WriteLine(StringToBase64(outLocalFile));                
                Console.WriteLine(StringToBase64(e.Message));
            }
        }

        /// <summary>
        /// 获取绘图参数中的width和height
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static int[] GetWidthAndHeight(string json)
        {
            // Returns {width, height}, with 0 for an entry that was not found. Unparsable JSON, a
            // missing inputs array, an entry without paramName or a value that cannot become an
            // int all throw into the catch, which returns an empty array.
            try
            {
                JObject jsonObject = JObject.Parse(json);

                JToken inputsArray = jsonObject["inputs"];
                int width = 0;
                int height = 0;

                foreach (JToken input in inputsArray)
                {
                    string paramName = input["paramName"].ToString();
                    JToken value = input["value"];

                    if (paramName == "width")
                    {
                        width = (int)value;
                    }
                    else if (paramName == "height")
                    {
                        height = (int)value;
                    }

                    // The loop stops once both are positive. Until then a later entry with the
                    // same paramName overwrites an earlier one.
                    if (width > 0 && height > 0)
                    {
                        break;
                    }
                }

                return new int[] { width, height };
            }
            catch (Exception ex)
            {
                Loger.error(ex);

                return new int[] { };
            }
        }

        /// <summary>
        /// 调整图片大小
        /// </summary>
        /// <param name="m"></param>
        /// <param name="size"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static Bitmap ResizeImg(Image m, Size size, System.Drawing.Drawing2D.InterpolationMode mode = InterpolationMode.Default)
        {
            // Builds a 96 dpi bitmap of the target size and stretches the whole source into it, so
            // proportions are kept only when size already matches the source ratio. The input
            // image is not disposed, and the caller owns the returned bitmap.
            var bmp = new Bitmap(size.Width, size.Height);
            bmp.SetResolution(96, 96);
            var g = Graphics.FromImage(bmp);
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            //设置高质量,低速度呈现平滑程度
            g.InterpolationMode = mode;
            g.DrawImage(m, new Rectangle(0, 0, bmp.Width, bmp.Height), new Rectangle(0, 0, m.Width, m.Height), GraphicsUnit.Pixel);
            g.Dispose();
            return bmp;
        }

        /// <summary>
        /// 缩放容器内的矩形内容
        /// </summary>
        /// <param name="container"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static Rectangle GetScaledRectangle(Rectangle container, Rectangle content)
        {
            // Only the content's aspect ratio matters, not its absolute size, so Main's enlarged
            // content rectangles give the same result as the plain image size. The container side
            // that is relatively narrower sets the scale.
            double containerRatio = (double)container.Width / (double)container.Height;
            double contentRatio = (double)content.Width / (double)content.Height;

            int newWidth, newHeight;
            double scale = 1;
            if (containerRatio <= contentRatio)
            {
                // 容器的宽高比小于等于内容的宽高比，按照宽度进行缩放
                newWidth = container.Width;
                // The result is truncated. For example, 900 / 1.7778 = 506.25 becomes 506.
                newHeight = (int)(newWidth / contentRatio);
                scale = container.Height / (double)content.Height;
            }
            else
            {
                // 容器的宽高比大于内容的宽高比，按照高度进行缩放
                newHeight = container.Height;
                newWidth = (int)(newHeight * contentRatio);
                scale = container.Width / (double)content.Width;
            }

            // 调整矩形位置以适应容器大小
            int newLeft = container.Left + (container.Width - newWidth) / 2;
            // These offsets centre the result inside the container. Main uses only the Size of the
            // result, so the position has no effect there.
            int newTop = container.Top + (container.Height - newHeight) / 2;

            // 返回缩放和调整位置后的矩形
            return new Rectangle(newLeft, newTop, newWidth, newHeight);
        }

        /// <summary>
        /// 压缩图片
        /// </summary>
        /// <param name="imagePath"></param>
        /// <param name="quality"></param>
        /// <returns></returns>
        static byte[] CompressImage(string imagePath, out Size imgSize, long quality = 100L)
        {
            // Loads the file into a bitmap, reports its original pixel size through imgSize and
            // disposes the bitmap once it is encoded.
            imgSize = default(Size);

            byte[] buffer = new byte[0];

            using (Image image = new Bitmap(imagePath))
            {
                imgSize = image.Size;

                buffer = CompressImage(image, quality);
            }

            return buffer;
        }

        /// <summary>
        /// 压缩图片
        /// </summary>
        /// <param name="image"></param>
        /// <param name="quality"></param>
        /// <returns></returns>
        static byte[] CompressImage(Image image, long quality = 100L)
        {
            byte[] buffer = new byte[0];

            EncoderParameters encoderParameters = new EncoderParameters(1);
            // The quality value goes to the JPEG encoder as a single parameter, and the default is
            // 100.
            encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);

            ImageCodecInfo codecInfo = GetEncoder(ImageFormat.Jpeg);
            MemoryStream outMs = new MemoryStream();

            image.Save(outMs, codecInfo, encoderParameters);

            buffer = outMs.ToArray();

            outMs.Dispose();

            return buffer;
        }

        static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            // Returns the registered codec whose FormatID matches the format's Guid, or null when
            // none does.
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        /// <summary>
        /// The service address: the first line of api.base.txt beside the exe (for example
        /// http://127.0.0.1:5005) replaces the scheme and host of the address in the code.
        /// </summary>
        public static string ApiUrl(string url)
        {
            string apiBaseFile = AppDomain.CurrentDomain.BaseDirectory + "api.base.txt";
            string apiBase = System.IO.File.Exists(apiBaseFile) ? System.IO.File.ReadAllLines(apiBaseFile).FirstOrDefault()?.Trim() : null;
            // A blank or missing first line leaves url unchanged. Otherwise trailing slashes are
            // trimmed so the path's leading slash is not doubled. When a base is set, url must be
            // absolute, because new Uri throws on a relative address.
            return string.IsNullOrEmpty(apiBase) ? url : apiBase.TrimEnd('/') + new Uri(url).PathAndQuery;
        }

        /// <summary>
        /// 从Base64转为对于的字符串
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Base64ToString(string input)
        {
            // Throws FormatException on invalid base64 and decodes the bytes as UTF-8.
            byte[] bytes = Convert.FromBase64String(input);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// 从字符串转到Base64
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string StringToBase64(string input)
        {
            // Reverses Base64ToString. Encoding each result line this way keeps messages that
            // contain line breaks on a single stdout line.
            byte[] bytes = Encoding.UTF8.GetBytes(input);
            return Convert.ToBase64String(bytes);
        }

       
    }
}
