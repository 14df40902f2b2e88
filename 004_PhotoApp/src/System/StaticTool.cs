/*
 * Extension and helper methods shared across a WPF photo application. They cover loose conversion
 * of boxed values into strings, numbers, dates and booleans, and parsing of comma- and
 * semicolon-separated text into colours, brushes and thicknesses. They also start work on
 * background threads or the UI dispatcher, walk object trees whose types carry an attribute, and
 * look items up in the UI_INST dictionaries that map item ids and codes to live elements. The
 * ValStr, ValDate, ValBool, ValInt, ValDb and ValFlt converters turn null or unparsable input into
 * a default value instead of throwing. The thread and dispatcher helpers pass most exceptions from
 * the queued work to Loger.error instead of rethrowing them.
 */
using Lib.Model;

using Newtonsoft.Json;

using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;

namespace System
{

    /// <summary>
    /// Because it is declared in namespace System, these extension methods are in scope in any file
    /// that has using System.
    /// </summary>
    public static class StaticTool
    {



        /// <summary>
        /// An empty table shared by Calc and CalcStr, which use it only to evaluate expressions
        /// through DataTable.Compute; no rows or columns are ever added to it.
        /// </summary>
        private static DataTable dt = new DataTable();

        /// <summary>
        /// Looks only at the first table: a set whose first table is empty returns false even if a
        /// later table has rows.
        /// </summary>
        public static bool HasData(this DataSet dt)
        {
            return dt != null && dt.Tables.Count > 0 && dt.Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// A null table returns false instead of throwing, so callers can test a query result
        /// directly.
        /// </summary>
        public static bool HasData(this DataTable dt)
        {
            return dt != null && dt.Rows.Count > 0;
        }

        /// <summary>
        /// Null becomes an empty string, so ValStr can be chained (for example ValStr().ToLower())
        /// without a null check.
        /// </summary>
        public static string ValStr(this object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }

            return obj.ToString();
        }


        /// <summary>
        /// Returns null both for a null input and for text that DateTime.TryParse rejects, so
        /// callers cannot tell the two cases apart.
        /// </summary>
        public static DateTime? ValDate(this object obj)
        {
            if (obj == null)
            {
                return null;
            }

            var b = DateTime.MinValue;
            // Parsing goes through ToString, so a boxed DateTime round-trips through its
            // culture-formatted text rather than being unboxed directly.
            if (DateTime.TryParse(obj.ToString(), out b) == false)
            {
                return null;
            }

            return b;
        }

        /// <summary>
        /// 格式化时间
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string FrmDate(this DateTime obj)
        {
            return obj.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// 格式化时间
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string FrmDateTime(this DateTime obj)
        {
            return obj.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Null stays null, which makes the result a three-state value for callers.
        /// </summary>
        public static bool? ValBool(this object obj)
        {
            if (obj == null)
            {
                return null;
            }

            // Only the text "true" in any letter case gives true; "1", "yes" or "" give false
            // rather than null.
            return ValStr(obj).ToLower() == "true";
        }

        public static string FrmStr(this DateTime obj)
        {
            return obj.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Null or text that is not a whole number gives 0; for example "12.7" or "abc" both return
        /// 0, because int.TryParse leaves the out value at 0 on failure.
        /// </summary>
        public static int ValInt(this object obj)
        {
            if (obj == null)
            {
                return 0;
            }

            int a = 0;
            int.TryParse(obj.ToString(), out a);
            return a;
        }

        /// <summary>
        /// Evaluates the object's text as a DataTable expression, for example "2*3+1" gives 7. A
        /// malformed expression makes Compute throw, and that exception is not caught here.
        /// </summary>
        public static int Calc(this object obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // The result goes through ValInt, so a result whose text is not a plain integer, such
            // as 3.5, comes back as 0.
            return dt.Compute(obj.ToString(), "").ValInt();
        }

        /// <summary>
        /// Like Calc but returns the raw result text, so a fractional result such as 3.5 is kept
        /// instead of collapsing to 0.
        /// </summary>
        public static string CalcStr(this object obj)
        {
            if (obj == null)
            {
                return "";
            }

            return dt.Compute(obj.ToString(), "").ToString();
        }

        /// <summary>
        /// Rounds through ValDb and Math.Round with its default midpoint rule, which rounds halves
        /// to the even neighbour: 2.5 gives 2 and 3.5 gives 4. Unparsable text gives 0.
        /// </summary>
        public static int RoundInt(this object obj)
        {
            if (obj == null)
            {
                return 0;
            }

            return (int)Math.Round(ValDb(obj));
        }

        /// <summary>
        /// Null or text double.TryParse cannot read gives 0. Parsing uses the current culture, so
        /// "3.14" is read correctly only where '.' is the decimal separator.
        /// </summary>
        public static double ValDb(this object obj)
        {
            if (obj == null)
            {
                return 0;
            }

            double a = 0;
            double.TryParse(obj.ToString(), out a);
            return a;
        }

        public static RectangleF Copy(this RectangleF rect)
        {
            return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Each float is boxed and parsed back through RoundInt, so X = 2.5f becomes 2 and X = 3.5f
        /// becomes 4 under round-half-to-even.
        /// </summary>
        public static Rectangle ToInt(this RectangleF rect)
        {
            return new Rectangle(RoundInt(rect.X), RoundInt(rect.Y), RoundInt(rect.Width), RoundInt(rect.Height));
        }

        public static Rectangle Copy(this Rectangle rect)
        {
            return new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Scales each field, then rounds. For example (10, 10, 25, 15) scaled by 0.5 gives (5, 5,
        /// 12, 8), since 12.5 rounds down to the even 12 and 7.5 rounds up to the even 8.
        /// </summary>
        public static Rectangle Scale(this Rectangle rect, double scl)
        {
            return new Rectangle(RoundInt(rect.X * scl), RoundInt(rect.Y * scl), RoundInt(rect.Width * scl), RoundInt(rect.Height * scl));
        }

        /// <summary>
        /// Unlike the Rectangle overload, the WPF Size keeps fractional values and is not rounded.
        /// </summary>
        public static System.Windows.Size Scale(this System.Windows.Size sz, double scl)
        {
            return new System.Windows.Size(sz.Width * scl, sz.Height * scl);
        }

        public static Rect Copy(this Rect rect)
        {
            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Same rules as ValDb but parsed as float; null or unparsable text gives 0.
        /// </summary>
        public static float ValFlt(this object obj)
        {
            if (obj == null)
            {
                return 0;
            }

            float a = 0;
            float.TryParse(obj.ToString(), out a);
            return a;
        }

        /// <summary>
        /// The extended object is not used; this overload only lets the call be written as
        /// this.do_thread_new(...). It creates a dedicated thread rather than a pool thread and
        /// returns it so the caller can Join or inspect it.
        /// </summary>
        public static Threading.Thread do_thread_new(this object obj, Action act, int delayMillSec = 0)
        {
            // The delay is slept on the new thread, so the caller is never blocked. Exceptions
            // from act are caught and logged, so they do not end the process from an unhandled
            // thread exception.
            var thread = new Threading.Thread(() =>
          {
              if (delayMillSec > 0) { Threading.Thread.Sleep(delayMillSec); }

              try
              {
                  act();
              }
              catch (Exception ex)
              {
                  Loger.error(ex);
              }
          })
            { IsBackground = true };
            // IsBackground is set before Start, so a still-running or still-sleeping thread does
            // not keep the application alive at shutdown.
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Static form of the same helper for callers without an object to extend; its behaviour
        /// matches the extension overload.
        /// </summary>
        public static Threading.Thread do_thread_new(Action act, int delayMillSec = 0)
        {
            var thread = new Threading.Thread(() =>
            {
                if (delayMillSec > 0) { Threading.Thread.Sleep(delayMillSec); }

                try
                {
                    act();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            })
            { IsBackground = true };
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Fire-and-forget: the body runs asynchronously through the delegate's BeginInvoke, so
        /// this returns at once and the caller gets no handle to wait on.
        /// </summary>
        public static void do_thread_action(this object obj, Action act, int delayMillSec = 0)
        {
            // Sleep is called even when the delay is 0, which only yields the time slice; the
            // try/catch covers act but not the sleep.
            new Action(() =>
            {
                Threading.Thread.Sleep(delayMillSec);
                try
                {
                    act();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Static counterpart of the extension overload above, with the same sleep-then-run order
        /// and the same logging of exceptions from act.
        /// </summary>
        public static void do_thread_action(Action act, int delayMillSec = 0)
        {
            new Action(() =>
            {
                Threading.Thread.Sleep(delayMillSec);
                try
                {
                    act();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Runs act as a thread-pool Task. With a positive delay the wait happens on a separate
        /// asynchronous delegate first, so no pool task sits sleeping during the delay.
        /// </summary>
        public static void do_thread_from_pool(this object obj, Action act, int delayMillSec = 0)
        {
            // With no delay the Task is started directly and its exceptions are caught and logged
            // inside the task.
            if (delayMillSec > 0)
            {
                new Action(() =>
                {
                    Threading.Thread.Sleep(delayMillSec);
                    Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            act();
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    });
                }).BeginInvoke(null, null);
            }
            else
            {
                Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        act();
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                });
            }
        }

        /// <summary>
        /// Static counterpart of the pool helper; the delayed path wraps act in the same try/catch
        /// as the extension overload.
        /// </summary>
        public static void do_thread_from_pool(Action act, int delayMillSec = 0)
        {
            if (delayMillSec > 0)
            {
                new Action(() =>
                {
                    Threading.Thread.Sleep(delayMillSec);
                    Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            act();
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    });
                }).BeginInvoke(null, null);
            }
            else
            {
                // In this no-delay path act is handed to Task.Run as is, so an exception it throws
                // stays in the discarded Task instead of reaching Loger.error.
                Threading.Tasks.Task.Run(act);
            }
        }

        /// <summary>
        /// Runs act on the dispatcher that owns obj. With no delay this is synchronous: it runs
        /// inline on the UI thread, or blocks in Dispatcher.Invoke until the UI thread has run it.
        /// </summary>
        public static void do_ui(this FrameworkElement obj, System.Action act, int delayMillSec = 0)
        {
            // The delayed path sleeps off the UI thread and then marshals, and it catches and logs
            // exceptions from act.
            if (delayMillSec > 0)
            {
                new Action(() =>
                {
                    Threading.Thread.Sleep(delayMillSec);
                    if (obj.Dispatcher.CheckAccess())
                    {
                        try
                        {
                            act();
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        try
                        {
                            obj.Dispatcher.Invoke(() => { act(); });
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                }).BeginInvoke(null, null);
            }
            else
            {
                // In the no-delay path exceptions from act are not caught, so they reach the
                // caller, including ones rethrown out of Dispatcher.Invoke.
                if (!obj.Dispatcher.CheckAccess())
                {
                    obj.Dispatcher.Invoke(() => { act(); });
                }
                else
                {
                    act();
                }
            }
        }



        /// <summary>
        /// Works on Application.Current's dispatcher instead of a given element. The UI work is
        /// done only when the delay is zero or less and GlobalInfo.IsUwp is false.
        /// </summary>
        public static async Task begin_do_ui(this System.Action act, int delayMillSec = 0)
        {
            if (delayMillSec <= 0)
            {
                // Off the UI thread the returned Task completes only after the queued action has
                // run, because the DispatcherOperation from BeginInvoke is awaited.
                if (GlobalInfo.IsUwp == false)
                {
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        act();
                    }
                    else
                    {
                        // 切换到UI线程上下文
                        await Application.Current.Dispatcher.BeginInvoke(act);
                    }
                }
            }
        }

        /// <summary>
        /// Queues act on obj's dispatcher without blocking the calling thread; awaiting the
        /// returned Task waits for the UI work only in the no-delay path.
        /// </summary>
        public static async Task begin_do_ui(this FrameworkElement obj, System.Action act, int delayMillSec = 0)
        {
            // On the UI thread act runs inline and the Task is already complete when returned.
            if (delayMillSec <= 0)
            {
                if (obj.Dispatcher.CheckAccess())
                {
                    act();
                }
                else
                {
                    // 切换到UI线程上下文
                    await obj.Dispatcher.BeginInvoke(act);
                }
            }
            else
            {
                // The async lambda becomes an async void Action, so the Task returned to the
                // caller completes right away. The sleep and the later UI work happen on their
                // own, with exceptions logged.
                new Action(async () =>
                {
                    Threading.Thread.Sleep(delayMillSec);
                    if (obj.Dispatcher.CheckAccess())
                    {
                        try
                        {
                            act();
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        try
                        {
                            await obj.Dispatcher.BeginInvoke(act);
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                }).BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// Same rules as the FrameworkElement overload, using the Application's dispatcher:
        /// synchronous with no delay, fire-and-forget with exceptions logged when delayed.
        /// </summary>
        public static void do_ui(this Application obj, System.Action act, int delayMillSec = 0)
        {
            if (delayMillSec > 0)
            {
                new Action(() =>
                {
                    Threading.Thread.Sleep(delayMillSec);
                    if (obj.Dispatcher.CheckAccess())
                    {
                        try
                        {
                            act();
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        try
                        {
                            obj.Dispatcher.Invoke(() => { act(); });
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                }).BeginInvoke(null, null);
            }
            else
            {
                if (!obj.Dispatcher.CheckAccess())
                {
                    obj.Dispatcher.Invoke(() => { act(); });
                }
                else
                {
                    act();
                }
            }
        }

        /// <summary>
        /// Differs from do_ui(Application) only in the no-delay path, where an off-thread call is
        /// queued with BeginInvoke and returns without waiting for act.
        /// </summary>
        public static void begin_do_ui(this Application obj, System.Action act, int delayMillSec = 0)
        {
            if (delayMillSec > 0)
            {
                new Action(() =>
                {
                    Threading.Thread.Sleep(delayMillSec);
                    if (obj.Dispatcher.CheckAccess())
                    {
                        try
                        {
                            act();
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        try
                        {
                            obj.Dispatcher.Invoke(() => { act(); });
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                }).BeginInvoke(null, null);
            }
            else
            {
                // Because this is a non-blocking BeginInvoke, code after the call cannot assume
                // act has already run.
                if (!obj.Dispatcher.CheckAccess())
                {
                    obj.Dispatcher.BeginInvoke(act);
                }
                else
                {
                    act();
                }
            }
        }

        /// <summary>
        /// 获取枚举类型描述
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetEnumDescription(this Enum enumValue)
        {
            // Reads the DescriptionAttribute from the enum field named by the value. For example a
            // member marked [Description("Red colour")] returns "Red colour", while an unmarked
            // member returns its own name.
            try
            {
                // For a combined flags value such as "A, B" no member has that name, so the array
                // is empty and the name text is returned.
                var verify = enumValue.GetType().GetMember(enumValue.ToString());
                if (verify != null && verify.Length > 0)
                {
                    //在特性中查找对应的属性
                    var f = verify[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                    if (f != null && f.Length > 0)
                    {
                        return (f[0] as System.ComponentModel.DescriptionAttribute).Description;
                    }
                }
                // Fallback when the member has no DescriptionAttribute.
                return enumValue.ToString();
            }
            catch (Exception)
            {
                // Any exception during the reflection lookup yields the fixed text "Unknown"
                // instead of propagating.
                return "Unknown";
            }
        }



        /// <summary>
        /// Collects every IMsgManager reachable from the element through FindAllIMsgManager, then
        /// calls SubscribeRemove on each in the order found, depth first.
        /// </summary>
        public static void SubscriptRemove(this FrameworkElement uc_to_remove)
        {
            List<IMsgManager> lstm = new List<IMsgManager>();
            FindAllIMsgManager(uc_to_remove, ref lstm);
            foreach (var m in lstm)
            {
                m.SubscribeRemove();
            }
        }

        /// <summary>
        /// 查找所有所有MsgManager
        /// </summary>
        /// <param name="uc_to_remove"></param>
        /// <param name="lstm"></param>
        private static void FindAllIMsgManager(FrameworkElement uc_to_remove, ref List<IMsgManager> lstm)
        {
            // Null ends the branch, which also covers children that are not FrameworkElements,
            // since the recursive calls pass "item as FrameworkElement".
            if (uc_to_remove == null) { return; }
            // An element that is an IMsgManager is added and its own children are not searched, so
            // managers nested inside another manager are not reached.
            if (uc_to_remove is IMsgManager)
            {
                lstm.Add(uc_to_remove as IMsgManager);
            }
            else if (uc_to_remove is Panel)
            {
                foreach (var item in (uc_to_remove as Panel).Children)
                {
                    FindAllIMsgManager(item as FrameworkElement, ref lstm);
                }
            }
            else if (uc_to_remove is IViewContainer)
            {
                // A view container is followed through its single ContentEle rather than through a
                // children list.
                FindAllIMsgManager((uc_to_remove as IViewContainer).ContentEle as FrameworkElement, ref lstm);
            }
            else if (uc_to_remove is UserControl && (uc_to_remove as UserControl).Content is Panel)
            {
                // A UserControl is searched only when its Content is a Panel. Other element types,
                // such as a UserControl whose content is a single control, end the walk at that
                // point.
                foreach (var item in ((uc_to_remove as UserControl).Content as Panel).Children)
                {
                    FindAllIMsgManager(item as FrameworkElement, ref lstm);
                }
            }
        }

        /// <summary>
        /// 查找所有所有uiitem_base
        /// </summary>
        /// <param name="uiitem"></param>
        /// <param name="lstm"></param>
        public static void FindAllUIItem(this uiitem_base uiitem, ref List<uiitem_base> lstm)
        {
            // Pre-order walk: the item itself is added before its ele_childs, so the first list
            // entry is always the starting item.
            if (uiitem == null) { return; }
            // The list is passed by ref so that when the caller passes null, the list created here
            // is handed back to it.
            if (lstm == null) { lstm = new List<uiitem_base>(); }
            lstm.Add(uiitem);
            if (uiitem.ele_childs != null)
            {
                foreach (var item in uiitem.ele_childs)
                {
                    FindAllUIItem(item, ref lstm);
                }
            }
        }

        /// <summary>
        /// 颜色扩展
        /// </summary>
        /// <param name="uiitem"></param>
        /// <returns></returns>
        public static Color ToColor(this Byte[] uiitem)
        {
            // Fewer than three bytes, or a null array, gives a fully transparent colour.
            if (uiitem == null || uiitem.Length < 3)
            {
                return Colors.Transparent;
            }
            else if (uiitem.Length == 3)
            {
                // Three bytes are red, green and blue, giving a fully opaque colour.
                return Color.FromRgb(uiitem[0], uiitem[1], uiitem[2]);
            }
            else if (uiitem.Length == 4)
            {
                // Four bytes put alpha first: {128, 255, 0, 0} is half-transparent red. This
                // matches the A,R,G,B order written by ToJoinStr, so the two round-trip.
                return Color.FromArgb(uiitem[0], uiitem[1], uiitem[2], uiitem[3]);
            }
            return Colors.Transparent;
        }

        /// <summary>
        /// GDI+ counterpart of ToColor. Short or null input gives Black rather than Transparent,
        /// while more than four bytes gives Transparent.
        /// </summary>
        public static System.Drawing.Color ToColorGdi(this Byte[] uiitem)
        {
            if (uiitem == null || uiitem.Length < 3)
            {
                return System.Drawing.Color.Black;
            }
            else if (uiitem.Length == 3)
            {
                return System.Drawing.Color.FromArgb(255, uiitem[0], uiitem[1], uiitem[2]);
            }
            else if (uiitem.Length == 4)
            {
                return System.Drawing.Color.FromArgb(uiitem[0], uiitem[1], uiitem[2], uiitem[3]);
            }
            return System.Drawing.Color.Transparent;
        }

        /// <summary>
        /// 颜色扩展
        /// </summary>
        /// <param name="uiitem"></param>
        /// <returns></returns>
        public static Color ToColor(this string uiitem)
        {
            // Strings shorter than three characters give Transparent. Otherwise each comma part
            // must parse as a byte, so a part such as "256", " " or "x" makes byte.Parse throw.
            if (uiitem == null || uiitem.Length < 3)
            {
                return Colors.Transparent;
            }
            // For example "255,0,0" becomes opaque red and "128,255,0,0" becomes half-transparent
            // red, through the byte-array overload.
            return uiitem.Split(',').Select(a => byte.Parse(a)).ToArray().ToColor();
        }

        /// <summary>
        /// Accepts three forms. A comma colour gives a solid brush. Text without commas or
        /// semicolons is treated as an image path. Two to four semicolon parts give a two-stop
        /// linear gradient.
        /// </summary>
        public static Brush ToBrush(this string uiitem)
        {
            if (uiitem == null || uiitem.Length < 3)
            {
                return Brushes.Transparent;
            }

            // The segment count picks the brush kind: one segment means a solid or image brush,
            // two or more mean a gradient.
            var arr = uiitem.Split(';');
            if (arr.Length == 1)
            {
                // A single segment with a comma is parsed as a colour; anything else falls through
                // to the image branch.
                if (string.IsNullOrEmpty(arr[0]) || arr[0].Contains(","))
                {
                    return new SolidColorBrush(arr[0].ToColor());
                }
                else
                {
                    // Segment text without a comma is passed to UI_INST.ToBitmapImg_Static, and
                    // the bitmap it returns fills the brush with UniformToFill, keeping its aspect
                    // ratio and cropping any overflow.
                    var img = UI_INST.ToBitmapImg_Static(arr[0]);
                    var b = new ImageBrush(img)
                    {
                        Stretch = Stretch.UniformToFill
                    };
                    return b;
                }
            }

            // The first two segments are the colours at offsets 0 and 1; any extra parts beyond
            // the fourth are ignored.
            var lcr = arr[0].ToColor();
            var rcr = arr[1].ToColor();
            var ss = new Point(0, 0);
            var se = new Point(0, 0);
            // Optional third and fourth segments give start and end points as "x,y". For example
            // "255,0,0;0,0,255;0,0;1,0" fades from red on the left to blue on the right. With only
            // two segments both points stay (0,0).
            if (arr.Length > 2)
            {
                var its = arr[2].Split(',');
                ss = new Point(its[0].ValDb(), its[1].ValDb());
            }
            if (arr.Length > 3)
            {
                var its = arr[3].Split(',');
                se = new Point(its[0].ValDb(), its[1].ValDb());
            }

            // The brush's own GradientStops collection is replaced with a new empty one before the
            // two stops are added.
            var bs = new LinearGradientBrush() { StartPoint = ss, EndPoint = se, GradientStops = new GradientStopCollection() };
            bs.GradientStops.Add(new GradientStop() { Offset = 0, Color = lcr });
            bs.GradientStops.Add(new GradientStop() { Offset = 1, Color = rcr });

            return bs;

        }

        /// <summary>
        /// Null gives a zero Thickness, but an empty string is not special-cased and makes
        /// int.Parse throw.
        /// </summary>
        public static Thickness ToThickness(this string uiitem)
        {
            if (uiitem == null)
            {
                return new Thickness();
            }

            // Every comma part must be an integer; decimals such as "1.5" throw here.
            var bui = uiitem.Split(',').Select(a => int.Parse(a)).ToArray();

            // One value applies to all four sides, for example "5" gives a uniform 5.
            if (bui.Length == 1)
            {
                return new Thickness(bui[0]);
            }
            else
            {
                // Otherwise the first four values are left, top, right and bottom, as in
                // "1,2,3,4"; two or three parts throw when index 3 is read.
                return new Thickness(bui[0], bui[1], bui[2], bui[3]);
            }

        }

        /// <summary>
        /// String form of ToColorGdi, with the same byte.Parse rules and length rules as the WPF
        /// ToColor string overload.
        /// </summary>
        public static System.Drawing.Color ToColorGdi(this string uiitem)
        {
            if (uiitem == null || uiitem.Length < 3)
            {
                return System.Drawing.Color.Black;
            }
            return uiitem.Split(',').Select(a => byte.Parse(a)).ToArray().ToColorGdi();
        }

        /// <summary>
        /// Writes alpha first, for example "255,255,0,0" for opaque red, which is the four-part
        /// form that ToColor and ToColorGdi read back.
        /// </summary>
        public static string ToJoinStr(this Color cr)
        {
            return cr.A + "," + cr.R + "," + cr.G + "," + cr.B;
        }

        public static string ToJoinStr(this System.Drawing.Color cr)
        {
            return cr.A + "," + cr.R + "," + cr.G + "," + cr.B;
        }

        /// <summary>
        /// Produces the same A,R,G,B text as ToJoinStr, using interpolation.
        /// </summary>
        public static string ToBytes(this Color cr)
        {
            return $"{cr.A},{cr.R},{cr.G},{cr.B}";
        }

        /// <summary>
        /// Copies through a Newtonsoft JSON round trip, so only members the serializer writes
        /// survive, and T may differ from the source type as long as the JSON fits it. Null gives
        /// default(T).
        /// </summary>
        public static T DeepCopy<T>(this object obj)
        {

            if (obj == null)
            {
                return default(T);
            }
            // Default settings are used here, so a reference loop in obj makes SerializeObject
            // throw, unlike ToJsonStr, which ignores loops.
            var text = JsonConvert.SerializeObject(obj);

            var cp = JsonConvert.DeserializeObject<T>(text);
            return cp;
        }

        /// <summary>
        /// 搜索具有指定特性的对象（需满足指定属性值）
        /// </summary>
        /// <typeparam name="TAttribute">特性类型</typeparam>
        /// <param name="obj">搜索的对象</param>
        /// <param name="propertyName">属性名</param>
        /// <param name="ids">满足值的Id列表</param>
        /// <returns>具有指定特性且id包含在 ids 列表中的对象列表</returns>
        public static List<object> SearchObjectsWithAttribute_ByProperty<TAttribute>(this object obj, string propertyName, List<string> ids) where TAttribute : Attribute
        {
            // Matches are gathered depth first: the object itself, then matches found under each
            // property in reflection order.
            List<object> foundObjects = new List<object>();

            var ps = obj.GetType().GetProperties();

            // Property names are lowercased before comparison but propertyName is not, so it must
            // be passed in lower case; "id" finds a property named Id, while "Id" finds nothing.
            var p_id = ps.FirstOrDefault(a => a.Name.ToLower() == propertyName);
            if (p_id != null)
            {
                var val = p_id.GetValue(obj);
                // A null property value becomes "" through ValStr, so it matches only if ids
                // contains an empty string.
                if (ids.Contains(val.ValStr()))
                {
                    foundObjects.Add(obj);
                }
            }

            // Objects whose type lacks TAttribute return the match found above, without searching
            // their children.
            if (obj.GetType().GetCustomAttributes(typeof(TAttribute), true).Length == 0) { return foundObjects; }

            // 遍历所有属性
            foreach (var property in ps)
            {
                // 检查属性是否为类类型，并且是否不是字符串类型
                if (property.PropertyType.IsClass && property.PropertyType != typeof(string) && property.GetGetMethod() != null)
                {
                    // 获取属性值
                    var propertyValue = property.GetValue(obj);

                    // 检查属性值是否为IEnumerable<T1>
                    if (propertyValue is IEnumerable<object> collection)
                    {
                        // 遍历属性值的集合
                        foreach (var item in collection)
                        {
                            // Only collections typed as IEnumerable<object> are walked; through
                            // covariance this covers lists of reference types, but a List<int> is
                            // skipped.
                            List<object> xx = item.SearchObjectsWithAttribute_ByProperty<TAttribute>(propertyName, ids);
                            foundObjects.AddRange(xx);
                        }
                    }
                    else if (property.PropertyType.GetCustomAttributes(typeof(TAttribute), true).Length > 0 && propertyValue != null)
                    {
                        List<object> xz = propertyValue.SearchObjectsWithAttribute_ByProperty<TAttribute>(propertyName, ids);
                        foundObjects.AddRange(xz);
                    }
                }
            }

            return foundObjects;
        }

        /// <summary>
        /// 在具有SearchableAttribute特性的对象中搜索指定类型的对象
        /// </summary>
        /// <typeparam name="T">要查找的对象类型</typeparam>
        /// <param name="obj">搜索的对象</param>
        /// <returns>找到的对象列表</returns>
        public static List<T> SearchObjectsWithAttribute<T>(this Object obj)
        {
            return obj.SearchObjectsWithAttribute<T, SearchableAttribute>();
        }

        /// <summary>
        /// Walks a model graph and collects every reachable object of type T. It descends only into
        /// objects whose runtime type carries TAttribute, following collection properties and
        /// single properties whose declared type carries TAttribute.
        /// </summary>
        public static List<T> SearchObjectsWithAttribute<T, TAttribute>(this Object obj) where TAttribute : Attribute
        {
            List<T> foundObjects = new List<T>();
            // The type test comes before the attribute test, so a T without TAttribute is still
            // returned, just not searched further.
            if (obj is T)
            {
                T v1 = (T)obj;
                foundObjects.Add(v1);
            }

            // An object whose type lacks TAttribute returns only its own match; its children are
            // not searched.
            if (obj == null || obj.GetType().GetCustomAttributes(typeof(TAttribute), true).Length == 0) { return foundObjects; }

            // 获取对象的所有属性
            var properties = obj.GetType().GetProperties();

            // 遍历所有属性
            foreach (var property in properties)
            {
                // 检查属性是否为类类型，并且是否不是字符串类型
                if (property.PropertyType.IsClass && property.PropertyType != typeof(string) && property.GetGetMethod() != null)
                {
                    // 获取属性值
                    var propertyValue = property.GetValue(obj);

                    // 检查属性值是否为IEnumerable<T1>
                    if (propertyValue is IEnumerable<object> collection)
                    {
                        // 遍历属性值的集合
                        foreach (var item in collection.ToList())
                        {
                            // The collection is copied with ToList before the loop, so iteration
                            // is over a snapshot even if the live collection changes meanwhile.
                            List<T> xx = item.SearchObjectsWithAttribute<T, TAttribute>();
                            foundObjects.AddRange(xx);
                        }
                    }
                    else if (property.PropertyType.GetCustomAttributes(typeof(TAttribute), true).Length > 0 && propertyValue != null)
                    {
                        List<T> xz = propertyValue.SearchObjectsWithAttribute<T, TAttribute>();
                        foundObjects.AddRange(xz);
                    }
                }
            }

            return foundObjects;
        }

        /// <summary>
        /// Builds a map from each searchable object's "id" to a list holding that object and
        /// everything found beneath it, and returns the list for obj. Objects without
        /// SearchableAttribute give an empty list and are left out of both the result and the map.
        /// </summary>
        public static List<object> SearchObjectsWithAttribute(this object obj, ref Dictionary<string, List<object>> id_objs)
        {
            List<object> foundObjects = new List<object>();
            // obj is placed first, so each list in id_objs starts with the object whose id keys
            // it.
            foundObjects.Add(obj);
            // obj must not be null here, since its type is read.
            if (obj.GetType().GetCustomAttributes(typeof(SearchableAttribute), true).Length == 0) { return new List<object>(); }

            // 获取对象的所有属性
            var properties = obj.GetType().GetProperties();
            // The id is read through GetPropertyValue before the recursion, but the map entry is
            // written after it, so nested objects' entries are stored before their parent's.
            string _id = obj.GetPropertyValue<string>("id");

            // 遍历所有属性
            foreach (var property in properties)
            {
                // 检查属性是否为类类型，并且是否不是字符串类型
                if (property.PropertyType.IsClass && property.PropertyType != typeof(string) && property.GetGetMethod() != null)
                {
                    // 获取属性值
                    var propertyValue = property.GetValue(obj);

                    // 检查属性值是否为IEnumerable<T>
                    if (propertyValue is IEnumerable<object> collection)
                    {
                        // 遍历属性值的集合
                        foreach (var item in collection.ToList())
                        {
                            // Each child's own list is appended to the parent's, so an ancestor's
                            // list contains every descendant. For example a page with two
                            // searchable items maps the page id to three objects and each item id
                            // to one.
                            var xx = SearchObjectsWithAttribute(item, ref id_objs);
                            foundObjects.AddRange(xx);
                        }
                    }
                    else if (property.PropertyType.GetCustomAttributes(typeof(SearchableAttribute), true).Length > 0 && propertyValue != null)
                    {
                        var xz = SearchObjectsWithAttribute(propertyValue, ref id_objs);
                        foundObjects.AddRange(xz);
                    }
                }
            }
            // Objects with a blank or missing id are still included in their ancestors' lists but
            // get no entry of their own. A repeated id overwrites the earlier entry.
            if (!string.IsNullOrWhiteSpace(_id))
            {
                id_objs[_id] = foundObjects;
            }
            return foundObjects;
        }

        /// <summary>
        /// Matches by the short type name only, as Type.Name, so namespaces are ignored and
        /// subclasses of a listed type are not matched unless their own name is listed.
        /// </summary>
        public static List<object> SearchObjectsWithAttribute<TAttribute>(this Object obj, List<string> typenames) where TAttribute : Attribute
        {
            List<object> foundObjects = new List<object>();
            // The name test comes before the attribute test, so a matching object without
            // TAttribute is returned but its properties are not searched.
            if (typenames.Contains(obj.GetType().Name))
            {
                foundObjects.Add(obj);
            }
            // Traversal follows the same rules as the other searches: collections typed as
            // IEnumerable<object>, plus single properties whose declared type carries TAttribute.
            if (obj.GetType().GetCustomAttributes(typeof(TAttribute), true).Length == 0) { return foundObjects; }

            // 获取对象的所有属性
            var properties = obj.GetType().GetProperties();

            // 遍历所有属性
            foreach (var property in properties)
            {
                // 检查属性是否为类类型，并且是否不是字符串类型
                if (property.PropertyType.IsClass && property.PropertyType != typeof(string) && property.GetGetMethod() != null)
                {
                    // 获取属性值
                    var propertyValue = property.GetValue(obj);

                    // 检查属性值是否为IEnumerable<T1>
                    if (propertyValue is IEnumerable<object> collection)
                    {
                        // 遍历属性值的集合
                        foreach (var item in collection)
                        {
                            List<object> xx = item.SearchObjectsWithAttribute<TAttribute>(typenames);
                            foundObjects.AddRange(xx);
                        }
                    }
                    else if (property.PropertyType.GetCustomAttributes(typeof(TAttribute), true).Length > 0 && propertyValue != null)
                    {
                        List<object> xz = propertyValue.SearchObjectsWithAttribute<TAttribute>(typenames);
                        foundObjects.AddRange(xz);
                    }
                }
            }

            return foundObjects;
        }

        /// <summary>
        /// Produces one "name : value" line per public property, with null values shown as empty,
        /// sorted so that the more informative values come first.
        /// </summary>
        public static string ToPropertyValueString(this object obj)
        {
            var properties = obj.GetType().GetProperties();
            string str = "";
            // Projecting an empty list only fixes the element type of ps; it starts empty.
            var ps = new List<string>().Select(a => new f<string, string>("", "")).ToList();
            foreach (var property in properties)
            {
                var name = property.Name;
                var val1 = property.GetValue(obj);
                var val = val1 == null ? "" : val1.ToString();

                var str1 = string.Format("{0}: {1}{2}", name, val, Environment.NewLine);

                str += str1;

                ps.Add(new f<string, string>(name, val.ToString()));
            }
            // Entries with non-blank values come first, then longer values before shorter ones,
            // then alphabetical order. For example values "abc", "" and "z" come out as "abc",
            // "z", "".
            ps = ps.OrderBy(a => string.IsNullOrWhiteSpace(a.pvalue) ? 2 : 1).ThenByDescending(a => a.pvalue.Length).ThenBy(a => a.pvalue).ToList();

            // The returned text is the sorted, joined list; the lines accumulated in str during
            // the loop are replaced here.
            str = string.Join("\r\n", ps.Select(a => a.pname + " : " + a.pvalue));
            return str;
        }

        /// <summary>
        /// Decodes image bytes with GDI+. Image.FromStream needs its stream to stay open for as
        /// long as the returned image is used, and the MemoryStream here is never disposed.
        /// </summary>
        public static System.Drawing.Image ToBitmap(this byte[] bs)
        {
            return System.Drawing.Image.FromStream(new System.IO.MemoryStream(bs));
        }

        /// <summary>
        /// Creates a new T and copies each public property of the source whose name exists on T
        /// with exactly the same type and a setter. Other properties keep T's defaults. Values are
        /// assigned as is, so reference-type values are shared rather than cloned.
        /// </summary>
        public static T ConvertTo<T>(this object paramInstance) where T : new()
        {
            Type typeDest = typeof(T);
            Type typeSource = paramInstance.GetType();
            var result = new T();
            var sourceProps = typeSource.GetProperties();
            foreach (var soucrePropertyInfo in sourceProps)
            {
                var pi = typeDest.GetProperty(soucrePropertyInfo.Name);
                // The types must be equal, so an int source property is not copied into a long or
                // nullable target.
                if (pi != null && pi.CanWrite && pi.PropertyType == soucrePropertyInfo.PropertyType)
                {
                    object sourceValue = soucrePropertyInfo.GetValue(paramInstance);//获取参数实例的该属性的值
                    pi.SetValue(result, sourceValue);
                }
            }
            return result;
        }

        /// <summary>
        /// Works on the serialized JSON text, so str1 is replaced wherever it appears, in property
        /// names as well as values, and the result must still be valid JSON to deserialize.
        /// </summary>
        public static uiitem_base Replace(this uiitem_base item, string str1, string str2)
        {
            var str = JsonConvert.SerializeObject(item).Replace(str1, str2);
            return JsonConvert.DeserializeObject<uiitem_base>(str);
        }

        /// <summary>
        /// Takes old/new pairs: { "a", "b", "c", "d" } replaces a with b, then c with d, applied in
        /// that order so a later pair also sees earlier replacements. An odd trailing element has
        /// no partner and is ignored.
        /// </summary>
        public static uiitem_base Replace(this uiitem_base item, params string[] strs)
        {
            var str = JsonConvert.SerializeObject(item);
            // With three strings the loop runs only for i = 0, because 0 < 2 holds but 2 < 2 does
            // not.
            for (int i = 0; i < strs.Length - 1; i = i + 2)
            {
                // Backslashes in the replacement are doubled so that they stay valid JSON escapes;
                // for example a path C:\a is written as C:\\a in the JSON and reads back as C:\a.
                // A null replacement becomes an empty string.
                str = str.Replace(strs[i], (strs[i + 1] ?? "").Replace("\\", "\\\\"));
            }
            return JsonConvert.DeserializeObject<uiitem_base>(str);
        }

        /// <summary>
        /// Gives the item and every uiitem_base reachable through SearchableAttribute-marked
        /// objects a new GUID id. The item is changed in place and the same instance is returned,
        /// so copy it first, for example with DeepCopy or Replace, if the original ids must
        /// survive.
        /// </summary>
        public static uiitem_base Replace_all_ui_id(this uiitem_base item)
        {
            var uis = item.SearchObjectsWithAttribute<uiitem_base, SearchableAttribute>();

            foreach (var uiitem in uis)
            {
                // Each id is replaced independently, so two items that shared an id end up with
                // different ids.
                uiitem.id = Guid.NewGuid().ToString();
            }
            return item;
        }

        /// <summary>
        /// A null object or a missing public property gives default(T). A value of another type
        /// makes the cast throw InvalidCastException, and a null value with a value-type T throws
        /// as well.
        /// </summary>
        public static T GetPropertyValue<T>(this object obj, string propertyName)
        {
            if (obj == null) { return default; }
            var property = obj.GetType().GetProperty(propertyName);
            if (property == null) { return default; }
            // The name is matched with GetProperty's default case-sensitive lookup, so "id" does
            // not find a property named Id.
            return (T)property.GetValue(obj);
        }

        /// <summary>
        /// 获取父窗体
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static Window ParentWindow(this FrameworkElement grid)
        {
            // Climbs the logical Parent chain until it meets a Window; it returns null when the
            // chain ends, or when a parent is not a FrameworkElement and the "as" cast yields
            // null.
            if (grid == null) { return null; }
            if (grid.Parent is Window)
            {
                return (Window)(grid.Parent);
            }
            else
            {
                return (grid.Parent as FrameworkElement).ParentWindow();
            }
        }



        /// <summary>
        /// 按实时画面的旋转设置交换宽高
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static System.Drawing.Size RotateFlipSizeLive(this System.Drawing.Size size)
        {
            // Swaps width and height when the live-view rotation setting in
            // GlobalInfo.curr_localcfg asks for it; for example 1920x1080 becomes 1080x1920.
            // Otherwise the size is returned unchanged.
            System.Drawing.Size rss = size;
            if (GlobalInfo.curr_localcfg.curr_live_rotate_needchange)
            {
                rss = new System.Drawing.Size(size.Height, size.Width);
            }
            return rss;
        }

        /// <summary>
        /// 按拍照的旋转设置交换宽高
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static System.Drawing.Size RotateFlipSizePho(this System.Drawing.Size size)
        {
            // Same swap as RotateFlipSizeLive, but driven by the photo-capture rotation setting.
            System.Drawing.Size rss = size;
            if (GlobalInfo.curr_localcfg.curr_pho_rotate_needchange)
            {
                rss = new System.Drawing.Size(size.Height, size.Width);
            }
            return rss;
        }

        // 计算最大公约数
        static int GreatestCommonDivisor(int a, int b)
        {
            // Euclid's algorithm: for 1920 and 1080 the remainders are 840, 240, 120 and then 0,
            // so the result is 120.
            while (b != 0)
            {
                int temp = b;
                b = a % b;
                a = temp;
            }
            return a;
        }

        // 计算两个数的比值并返回最简整数对
        public static int[] CalculateRatio(int num1, int num2)
        {
            // A zero second number is returned unchanged, signs included, because dividing by the
            // divisor would not work; for example (5, 0) gives [5, 0].
            if (num2 == 0)
            {
                return new int[] { num1, num2 };
            }

            // Signs are dropped, so (-4, 6) gives [2, 3]. With 1920 and 1080 the divisor 120 gives
            // [16, 9]; with 0 and 5 the divisor is 5, giving [0, 1].
            int gcd = GreatestCommonDivisor(Math.Abs(num1), Math.Abs(num2));

            int simplifiedNum1 = Math.Abs(num1) / gcd;
            int simplifiedNum2 = Math.Abs(num2) / gcd;

            return new int[] { simplifiedNum1, simplifiedNum2 };
        }

        /// <summary>
        /// Removes every handler registered for the button's Click routed event, whether added with
        /// Click += or AddHandler, by reading WPF's non-public handler store through reflection.
        /// </summary>
        public static void RemoveClickEvent(this Button b)
        {
            // EventHandlersStore is a non-public instance property on UIElement; it is null when
            // no handlers of any kind have been added, which is handled next.
            object store = typeof(UIElement).GetProperty("EventHandlersStore",
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic).GetValue(b, null);
            if (store == null) { return; }

            // GetRoutedEventHandlers returns the registered handler infos for Button.ClickEvent
            // only, so handlers for other events stay attached.
            var handlers = (RoutedEventHandlerInfo[])store.GetType().GetMethod("GetRoutedEventHandlers",
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public).Invoke(store, new object[] { Button.ClickEvent });
            if (handlers == null) { return; }

            foreach (var h in handlers)
            {
                // Handlers are removed from the array obtained before the loop, so removal does
                // not disturb the iteration.
                b.RemoveHandler(Button.ClickEvent, h.Handler);
            }
        }
        /// <summary>
        /// Blank or null input is returned as is. If both flags are set, upper case wins because
        /// ToUpper runs last.
        /// </summary>
        public static string UpperLower(this string str, bool is_lower, bool is_upper)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }
            if (is_lower)
            {
                str = str.ToLower();
            }
            if (is_upper)
            {
                str = str.ToUpper();
            }
            return str;
        }

        /// <summary>
        /// 获取当前元素到另一个元素之间所有的RenderTransform的缩放值
        /// </summary>
        /// <param name="element"></param>
        /// <param name="stopAtElementName"></param>
        /// <returns></returns>
        public static double GetScaleXToTargetByRenderTransform(this FrameworkElement element, string stopAtElementName = "gridroot")
        {
            // Multiplies the ScaleX values found along the logical Parent chain, starting at
            // element and stopping before the element with the given name. For example a child
            // scaled 0.5 inside a parent scaled 2 gives 1.0.
            double scale = 1;

            
            // The stop element's own transform is not included; if no ancestor has that name, the
            // walk runs to the top of the chain.
            if (element.Name == stopAtElementName)
            {
                return scale;
            }

            
            if (element.RenderTransform != null)
            {
                if (element.RenderTransform is TransformGroup groupTransform)
                {
                    // Within a TransformGroup only the first ScaleTransform counts; the break
                    // skips any later ones.
                    foreach (var transform in groupTransform.Children)
                    {
                        if (transform is ScaleTransform scaleTransform)
                        {
                            scale *= scaleTransform.ScaleX;

                            break;
                        }
                    }
                }
                else if (element.RenderTransform is ScaleTransform scaleTransform)
                {
                    scale *= scaleTransform.ScaleX;
                }
            }

            // Recursion stops where Parent is null or not a FrameworkElement, and contributes
            // nothing further.
            if (element.Parent is FrameworkElement parentElement)
            {
                scale *= parentElement.GetScaleXToTargetByRenderTransform(stopAtElementName);
            }

            return scale;
        }

        /// <summary>
        /// 获取当前元素到另一个元素之间所有的RenderTransform的缩放值
        /// </summary>
        /// <param name="element"></param>
        /// <param name="stopAtElementName"></param>
        /// <returns></returns>
        public static double GetScaleXToTargetByViewbox(this FrameworkElement element, string stopAtElementName = "gridroot")
        {
            // Follows the same steps as GetScaleXToTargetByRenderTransform: it multiplies the
            // first ScaleTransform's ScaleX on each element up the logical Parent chain until the
            // named element.
            double scale = 1;

            if (element.Name == stopAtElementName)
            {
                return scale;
            }

            if (element.RenderTransform != null)
            {
                if (element.RenderTransform is TransformGroup groupTransform)
                {
                    foreach (var transform in groupTransform.Children)
                    {
                        if (transform is ScaleTransform scaleTransform)
                        {
                            scale *= scaleTransform.ScaleX;

                            break;
                        }
                    }
                }
                else if (element.RenderTransform is ScaleTransform scaleTransform)
                {
                    scale *= scaleTransform.ScaleX;
                }
            }

            if (element.Parent is FrameworkElement parentElement)
            {
                scale *= parentElement.GetScaleXToTargetByViewbox(stopAtElementName);
            }

            return scale;
        }

        /// <summary>
        /// Drops the cached bitmap for the item's background image from
        /// UI_INST.bitmap_img_dict_cache, then refreshes the image through do_update_imgsource and
        /// returns its result and message.
        /// </summary>
        public static bool do_update_imgsource_nocache(this uiitem_base ui, out string msg)
        {
            var _filename = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(UI_INST.GetBgImgPath(ui, null), ""));
            // The key is the absolute, formatted path of the background image. Removing it first
            // means the following update cannot find a bitmap under this key in the cache.
            UI_INST.bitmap_img_dict_cache.Remove(_filename);
            return ui.do_update_imgsource(out msg);
        }

        /// <summary>
        /// A null ginfo falls back to GlobalInfo.Instance before the image path is built and before
        /// do_update_imgsource_uwp is awaited.
        /// </summary>
        public static async Task<bool> do_update_imgsource_nocache_uwp(this uiitem_base ui, GlobalInfoInst ginfo =null)
        {
            if (ginfo == null) { ginfo = GlobalInfo.Instance; }
            var _filename = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(UI_INST.GetBgImgPath(ui, ginfo), "", ginfo));
            
            return await ui.do_update_imgsource_uwp(ginfo);
        }

        /// <summary>
        /// Finds the element shown for the item's id and reloads its background image through
        /// UI_INST.GetBgImg. It returns false with msg set when the element cannot be resolved, and
        /// returns true otherwise.
        /// </summary>
        public static bool do_update_imgsource(this uiitem_base ui, out string msg)
        {
            msg = "";
            try
            {
                // An id with no registered element returns false and leaves msg empty.
                if (UI_INST.uielement_uiitem_id_fe.ContainsKey(ui.id) == false)
                {
                    return false;
                }
                var fe = UI_INST.uielement_uiitem_id_fe[ui.id];
                // Only the element dictionary was checked, so an id missing from
                // uielement_uiitem_id_item throws here; the catch below turns that into false with
                // the exception text in msg.
                var uiitem = UI_INST.uielement_uiitem_id_item[ui.id];

                IViewContainer vc = null;
                // Containers are handled after the branch chain, by pulling their Image through
                // GetContent_Image.
                if (fe is IViewContainer)
                {
                    vc = fe as IViewContainer;
                }
                else if (vc == null && fe is IViewContainer)
                {
                    vc = (fe as IViewContainer).ContentEle as IViewContainer;
                }
                else if (fe is Image)
                {
                    // An element that is itself an Image is refreshed directly.
                    UI_INST.GetBgImg(uiitem, fe as Image);
                    return true;
                }
                else
                {
                    // Any other element falls back to the first content element registered for the
                    // item's uicode, cast as an Image.
                    var _img = UI_INST.GetFeContent(ui.uicode).FirstOrDefault() as Image;
                    UI_INST.GetBgImg(uiitem, _img);
                    return true;
                }
                // GetContent_Image looks at most two container levels deep, so an Image nested
                // further down is reported as not found.
                var imgggg = vc.GetContent_Image();
                if (imgggg == null)
                {
                    msg = "对象未找到";
                    return false;
                }
                UI_INST.GetBgImg(uiitem, imgggg);
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                msg = ex.Message;
                return false;
            }
        }

        public static async Task<bool> do_update_imgsource_uwp(this uiitem_base ui, GlobalInfoInst ginfo=null)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the Image held by a view container, either as its direct ContentEle or one
        /// nested container further in; anything else gives null, and exceptions are logged and
        /// give null.
        /// </summary>
        public static Image GetContent_Image(this IViewContainer vc)
        {
            try
            {
                if (vc == null)
                {
                    return null;
                }
                Image img = null;
                // The check is done in this order so a direct Image is used before any nested
                // container is examined.
                if (vc.ContentEle is Image)
                {
                    img = vc.ContentEle as Image;
                }
                else if (vc.ContentEle is IViewContainer)
                {
                    img = (vc.ContentEle as IViewContainer).ContentEle as Image;
                }
                return img;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the text from the last dot onward, dot included: "photo.final.jpg" gives ".jpg".
        /// Blank input or text without a dot gives an empty string.
        /// </summary>
        public static string GetDotTail(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            int lastDotIndex = input.LastIndexOf(".");

            if (lastDotIndex == -1)
            {
                return string.Empty;
            }

            return input.Substring(lastDotIndex);
        }

        /// <summary>
        /// Serializes to compact JSON, ignoring reference loops, with up to three attempts 500 ms
        /// apart. Null input or three failed attempts give an empty string, and the last error
        /// message is logged.
        /// </summary>
        public static string ToJsonStr(this object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }

            // ReferenceLoopHandling.Ignore skips a property that would point back into an object
            // being written, instead of throwing as the default settings do.
            var jsonSerializerSettings = new JsonSerializerSettings() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, Formatting = Newtonsoft.Json.Formatting.None };
            string err = "";
            // Attempt 0 runs immediately; attempts 1 and 2 each wait 500 ms first, so a failing
            // call blocks its thread about one second in total.
            for (int i = 0; i < 3; i++)
            {
                if (i > 0)
                {
                    Loger.info("序列化发生了错误，500ms后将重试");
                    Threading.Thread.Sleep(500);
                }


                try
                {
                    return JsonConvert.SerializeObject(obj, jsonSerializerSettings);
                }
                catch (Exception ex)
                {
                    err = ex.Message;
                }
            }

            Loger.error("序列化失败，重试后仍然失败：" + err);

            return string.Empty;
        }


        /// <summary>
        /// Shows or hides the element registered under an id or every element registered under a
        /// uicode. Hiding uses Collapsed, so hidden elements also give up their layout space.
        /// </summary>
        public static async Task UpdateUI_Visible(this string idOrCode, bool visible)
        {
            var uiitem_id = idOrCode;
            // The id dictionary is checked first, so a string that is both an id and a uicode only
            // affects the single element.
            if (UI_INST.uielement_uiitem_id_fe.ContainsKey(uiitem_id))
            {
                var fe = UI_INST.uielement_uiitem_id_fe[uiitem_id];
                await fe.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        fe.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }));
            }
            else if (UI_INST.uielement_uiitem_uicode_fe.ContainsKey(uiitem_id))
            {
                // The elements are updated one after another, each on its own dispatcher, and each
                // change is awaited before the next is queued.
                var fes = UI_INST.uielement_uiitem_uicode_fe[uiitem_id];
                foreach (var fe in fes)
                {
                    // The lambda captures the foreach variable, which is a new variable per
                    // iteration in C# 5 and later, so each queued action changes its own element.
                    await fe.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            fe.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }));
                }
            }
        }



        /// <summary>
        /// The Get overloads below return the stored value when present and a fallback otherwise:
        /// null here, instead of throwing KeyNotFoundException for missing keys, null keys or a
        /// null dictionary.
        /// </summary>
        public static uiitem_base Get(this Dictionary<string, uiitem_base> dict, string key)
        {
            if (key == null) { return null; }
            if (dict == null) { return null; }
            if (dict.ContainsKey(key) == false)
            {
                return null;
            }
            else
            {
                return dict[key];
            }
        }


        /// <summary>
        /// Returns null on a null key, a null dictionary or a missing key.
        /// </summary>
        public static FrameworkElement Get(this Dictionary<FrameworkElement, FrameworkElement> dict, FrameworkElement key)
        {
            if (key == null) { return null; }
            if (dict == null) { return null; }
            if (dict.ContainsKey(key) == false)
            {
                return null;
            }
            else
            {
                return dict[key];
            }
        }

        /// <summary>
        /// Fallback is 0, so a stored 0 and a missing key look the same to the caller.
        /// </summary>
        public static int Get(this Dictionary<string, int> dict, string key)
        {
            if (key == null) { return 0; }
            if (dict == null) { return 0; }
            if (dict.ContainsKey(key) == false)
            {
                return 0;
            }
            else
            {
                return dict[key];
            }
        }

        /// <summary>
        /// Fallback is a new empty array, so callers can iterate the result without a null check.
        /// </summary>
        public static int[] Get(this Dictionary<string, int[]> dict, string key)
        {
            if (key == null) { return new int[0]; }
            if (dict == null) { return new int[0]; }
            if (dict.ContainsKey(key) == false)
            {
                return new int[0];
            }
            else
            {
                return dict[key];
            }
        }

        /// <summary>
        /// dict must be non-null here, since it is not checked; a missing key gives false, the same
        /// as a stored false.
        /// </summary>
        public static bool Get(this Dictionary<int, bool> dict, int key)
        {
            if (dict.ContainsKey(key) == false)
            {
                return false;
            }
            else
            {
                return dict[key];
            }
        }

        public static object Get(this Dictionary<string, object> dict, string key)
        {
            if (key == null) { return null; }
            if (dict == null) { return null; }
            if (dict.ContainsKey(key) == false)
            {
                return null;
            }
            else
            {
                return dict[key];
            }
        }

        /// <summary>
        /// A found list is the stored instance, so changes to it change the dictionary's contents,
        /// while a fallback list is a fresh one that is not added to the dictionary.
        /// </summary>
        public static List<FrameworkElement> Get(this Dictionary<string, List<FrameworkElement>> dict, string key)
        {
            if (key == null) { return new List<FrameworkElement>(); }
            if (dict == null) { return new List<FrameworkElement>(); }
            if (dict.ContainsKey(key) == false)
            {
                return new List<FrameworkElement>();
            }
            else
            {
                // The stored list is returned as is, with no copy.
                return dict[key];
            }
        }

        public static FrameworkElement Get(this Dictionary<string, FrameworkElement> dict, string key)
        {
            if (key == null) { return null; }
            if (dict == null) { return null; }
            if (dict.ContainsKey(key) == false)
            {
                return null;
            }
            else
            {
                return dict[key];
            }
        }

        public static string Get(this Dictionary<string, string> dict, string key)
        {
            if (key == null) { return string.Empty; }
            if (dict == null) { return string.Empty; }
            if (dict.ContainsKey(key) == false)
            {
                return string.Empty;
            }
            else
            {
                return dict[key];
            }
        }

        public static List<uiitem_base> Get(this Dictionary<string, List<uiitem_base>> dict, string key)
        {
            if (key == null) { return new List<uiitem_base>(); }
            if (dict == null) { return new List<uiitem_base>(); }
            if (dict.ContainsKey(key) == false)
            {
                return new List<uiitem_base>();
            }
            else
            {
                return dict[key];
            }
        }


        /// <summary>
        /// Moves or renames a file with up to tryTime attempts, waiting trySleep milliseconds
        /// before each retry and logging each failure. It returns true on the first success and
        /// false when every attempt fails; a tryTime of 0 or less returns false without trying.
        /// </summary>
        public static bool Try_Move_To(this string fFrom, string fTo, int tryTime = 3, int trySleep = 500)
        {
            // With the defaults the attempts start at about 0, 500 and 1000 ms, all on the calling
            // thread.
            for (int i = 0; i < tryTime; i++)
            {
                if (i > 0)
                {
                    Loger.info($"文件重命名时发生了异常，准备{trySleep}ms后重新尝试");
                    Threading.Thread.Sleep(trySleep);
                }

                try
                {
                    // File.Move throws if the destination already exists, and that case is retried
                    // like any other failure.
                    System.IO.File.Move(fFrom, fTo);
                    Loger.info($"第{i + 1}次尝试文件重命名成功，到目标文件：" + fTo);
                    return true;
                }
                catch (Exception ex)
                {
                    Loger.info("文件重命名时发生了异常：" + ex);
                    continue;
                }
            }

            return false;

        }

        /// <summary>
        /// Deletes a file with the same retry rules as Try_Move_To, blocking the calling thread
        /// between attempts.
        /// </summary>
        public static bool Try_Delete(this string fFrom, int tryTime = 3, int trySleep = 500)
        {
            // A blank path or a file that does not exist counts as success, so callers can treat
            // true as meaning the file is no longer there.
            if (string.IsNullOrWhiteSpace(fFrom) || System.IO.File.Exists(fFrom) == false)
            {
                Loger.info("文件不存在，不需要删除：" + fFrom);
                return true;
            }
            for (int i = 0; i < tryTime; i++)
            {
                if (i > 0)
                {
                    Loger.info($"文件删除时发生了异常，准备{trySleep}ms后重新尝试");
                    Threading.Thread.Sleep(trySleep);
                }

                try
                {
                    System.IO.File.Delete(fFrom);
                    Loger.info($"第{i + 1}次尝试文件删除成功：" + fFrom);
                    return true;
                }
                catch (Exception ex)
                {
                    Loger.info("文件删除时发生了异常：" + ex);
                    continue;
                }
            }

            return false;

        }

        /// <summary>
        /// 比较运算符
        /// </summary>
        private static List<comppare_type> compare_type_arr = new List<comppare_type>()
        {
            comppare_type.Same,
            comppare_type.SameNot,
            comppare_type.Larger,
            comppare_type.LargerSame,
            comppare_type.Smaller,
            comppare_type.SmallerSame
        };

        /// <summary>
        /// 字符串比较符
        /// </summary>
        private static List<string> compare_type_arr_sign = new List<string>()
        {
            "=",
            "<>",
            ">",
            ">=",
            "<",
            "<="
        };

    }


}
