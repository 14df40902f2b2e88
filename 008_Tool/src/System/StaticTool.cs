/*
 * Extension helpers for a WPF application. They turn loosely typed values (objects, strings, byte
 * arrays) into numbers, dates, booleans, colours and margins, falling back to 0, empty or null
 * instead of throwing wherever TryParse or a null check allows. Arithmetic strings are evaluated
 * through one shared private DataTable used only by Calc and CalcStr. Work can be pushed onto
 * background threads, pool tasks or the element's or application's Dispatcher, mostly with
 * exceptions swallowed. Reflection helpers walk object graphs recursively, descending only through
 * types that carry a given attribute, and copy, read or dump public properties. The remaining
 * helpers cover safe dictionary lookups, retried file moves and deletes, directory creation and
 * ScaleX accumulation up the logical parent chain.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace System
{
    /// <summary>
    /// Declared in namespace System, so these extension methods are in scope in any file that
    /// imports System, with no extra using directive.
    /// </summary>
    public static class StaticTool
    {
        #region base
        public static bool HasData(this DataSet dt) 
        {
            // Only Tables[0] is checked: a set whose first table is empty but whose second table
            // has rows still returns false.
            return dt != null && dt.Tables.Count > 0 && dt.Tables[0].Rows.Count > 0;
        }
        public static bool HasData(this DataTable dt) 
        {
            return dt != null && dt.Rows.Count > 0 ;
        }
        /// <summary>
        /// Maps null to an empty string rather than null; several converters below call it so they
        /// never have to handle a null string.
        /// </summary>
        public static string ValStr(this object obj) 
        {
            if(obj != null)
                return obj.ToString();
            return string.Empty;
        }
        public static Nullable<DateTime> ValDate(this object obj)
        {
            if (obj == null)
                return null;
            // The initial value is irrelevant, because TryParse overwrites it on both success and
            // failure.
            DateTime dt= DateTime.MinValue;
            // Parses the object's ToString() with the current culture. A DateTime argument
            // therefore round-trips through its default text form, which drops fractional seconds;
            // unparsable text yields null, not MinValue.
            if (!DateTime.TryParse(obj.ToString(),out dt)) 
                return null;
            return dt;
        }
        public static string FrmDate(this DateTime obj) 
        {
           return obj.ToString("yyyy-MM-dd");
        }
        /// <summary>
        /// Uses the 24-hour HH pattern, so 3 pm prints as 15:00:00; FrmStr below produces exactly
        /// the same text.
        /// </summary>
        public static string FrmDateTime(this DateTime obj)
        {
            return obj.ToString("yyyy-MM-dd HH:mm:ss");
        }
        public static Nullable<bool> ValBool(this object obj)
        {
            if (obj == null) return null;
            // A non-null value gives true only for the text "true" in any letter case; "1", "yes"
            // or "abc" give false, so null is returned only for a null input.
            return ValStr(obj).ToLower() == "true" ;
        }
        public static string FrmStr(this DateTime obj)
        {
          return  obj.ToString("yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// 转换 int
        /// </summary>
        public static int ValInt(this object obj)
        {
            // Null and any text int.TryParse rejects both give 0, so a caller cannot tell a failed
            // conversion from a real zero.
            if (obj == null) return 0;
            int p = 0;
            // The return value of TryParse is ignored; on failure p is set to 0. Decimal text such
            // as "12.5" fails here and becomes 0, so use RoundInt for values with fractions.
            int.TryParse(obj.ToString(), out p);
            return p;
        }
        /// <summary>
        /// 计算结果
        /// </summary>
        public static int Calc(this object obj)
        {
            // A null expression short-circuits to 0 before the shared DataTable is touched.
            if (obj == null) return 0;
            // DataTable.Compute evaluates the text as a DataTable expression, e.g. "2+3*4" gives
            // 14. The result goes through ValInt, so "1.5*3" computes 4.5 but returns 0, because
            // int.TryParse rejects "4.5". A malformed expression makes Compute throw, and nothing
            // here catches it.
            return dt.Compute(obj.ToString(), "").ValInt();
        }
        /// <summary>
        /// 计算结果
        /// </summary>
        public static string CalcStr(this object obj)
        {
            if (obj == null) return "";

            // Returns the computed value's own text, so "1.5*3" yields "4.5" where Calc yields 0;
            // number formatting follows the current culture.
            return dt.Compute(obj.ToString(), "").ToString();
        }
        /// <summary>
        /// 四舍五入到整数
        /// </summary>

        public static int RoundInt(this object obj)
        {
            if (obj == null) return 0;
            // Goes through ValDb, so unparsable text rounds from 0.
            double rtn = obj.ValDb();
            // Math.Round without a mode rounds halves to the even neighbour: 2.5 gives 2 and 3.5
            // gives 4.
            return (int)Math.Round(rtn);
        }
        public static double ValDb(this object obj)
        {
            if (obj == null) return 0;
            double p = 0;
            // Parses with the current culture; on failure p becomes 0, the same fallback as
            // ValInt.
            double.TryParse(obj.ToString(), out p);
            return p;
        }
        /// <summary>
        /// 乘法
        /// </summary>
        /// <param name="sz"></param>
        /// <param name="scl"></param>
        /// <returns></returns>
        public static Size Scale(this Size sz, double scl)
        {
            // Width and height are multiplied by the same factor, e.g. 200x100 at 1.5 gives
            // 300x150. With a positive size, a negative factor makes the Size constructor throw,
            // because Size rejects negative dimensions.
            return new Size(sz.Width * scl, sz.Height * scl);
        }
        /// <summary>
        /// 复制  
        /// </summary>
        public static Rect Copy(this Rect rect)
        {
            // Rect is a value type, so the constructor rebuilds it from its four fields.
            // Rect.Empty has negative-infinite width, so passing it makes this constructor throw.
            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }
        /// <summary>
        /// 浮点
        /// </summary>
        public static float ValFlt(this object obj)
        {
            if (obj == null) return 0;
            float p = 0;
            // Same zero fallback as ValInt and ValDb, parsed as a single-precision value.
            float.TryParse(obj.ToString(), out p);
            return p;
        }
        #endregion
        #region 线程

        /// <summary>
        /// do
        /// </summary>
        public static System.Threading.Thread do_thread_new(this object obj,  Action act, int delayMillSec = 0)
        {

            // obj is never read; it only lets the call be written as an extension on any object. A
            // dedicated thread is created rather than a pool thread, so a long delay does not
            // occupy the thread pool.
            var ath = new System.Threading.Thread(() =>
            {
                // A delay of 0 or less skips the sleep entirely.
                if (delayMillSec > 0)
                    System.Threading.Thread.Sleep(delayMillSec);
                // Every exception from act is caught and discarded, so a failing action leaves no
                // trace.
                try { act(); } catch (Exception) { }
            });
            // A background thread does not keep the process alive once all foreground threads have
            // ended.
            ath.IsBackground = true;
            ath.Start();
            // The started thread is returned, so the caller can Join it or check whether it is
            // still running.
            return ath;
        }
        /// <summary>
        /// do
        /// </summary>
        public static System.Threading.Thread do_thread_new(Action act, int delayMillSec = 0)
        {
            // Same as the extension overload above, callable without a receiver object.
            var ath = new System.Threading.Thread(() =>
            {
                if (delayMillSec > 0)
                    System.Threading.Thread.Sleep(delayMillSec);
                try { act(); } catch (Exception) { }
            });
            ath.IsBackground = true;
            ath.Start();
            return ath;
        }
        /// <summary>
        /// do
        /// </summary>
        public static void do_thread_action(this object obj,  Action act, int delayMillSec = 0)
        {
            Action ath = new Action(() =>
            {
                // The sleep runs even for a delay of 0. Task.Run runs the lambda on a
                // thread-pool thread, so a long delay holds that thread.
                System.Threading.Thread.Sleep(delayMillSec);
                // Exceptions from act are discarded, but a negative delay other than -1 makes
                // Thread.Sleep throw before the try, and that exception ends up in the discarded
                // task.
                try { act(); } catch (Exception) { };
            });
            // The Task is not returned, so the caller cannot await completion or see a failure.
            Task.Run(ath);
        }
        /// <summary>
        /// do
        /// </summary>
        public static void do_thread_action(Action act, int delayMillSec = 0)
        {
            Action ath = new Action(() =>
            {
                // Sleep(0) only yields the time slice, and -1 sleeps indefinitely, so that action
                // never runs.
                System.Threading.Thread.Sleep(delayMillSec);
                try { act(); } catch (Exception) { };
            });
            Task.Run(ath);
        }
        /// <summary>
        /// do
        /// </summary>
        public static void do_thread_from_pool(this object obj, Action act, int delayMillSec = 0)
        {
            // A positive delay uses two pool tasks: the first only sleeps, then queues a second
            // task that runs act.
            if (delayMillSec > 0)
            {
                Action ath = () =>
                {
                    System.Threading.Thread.Sleep(delayMillSec);
                    Task.Run(() =>
                    {
                        // Exceptions from act are discarded inside the inner task.
                        try { act(); } catch (Exception) { }
                    });
                };
                Task.Run(ath);
            }
            else
            {

                // With no delay, act is queued at once and still wrapped, so its exceptions are
                // swallowed.
                Task.Run(() =>
                {
                    try { act(); } catch (Exception) { }
                });
            }
        }
        /// <summary>
        /// do
        /// </summary>
        public static void do_thread_from_pool(Action act, int delayMillSec = 0)
        {
            if (delayMillSec > 0)
            {
                Action ath = () =>
                {
                    // The delay blocks a pool thread for its full length before act is queued.
                    System.Threading.Thread.Sleep(delayMillSec);
                    Task.Run(() =>
                    {
                        try { act(); } catch (Exception) { }
                    });
                };
                Task.Run(ath);
            }
            else
            {
                // Unlike the extension overload, act is queued without a try/catch here: an
                // exception stays on the discarded Task instead of being caught inside it.
                Task.Run(act);
            }

        }
        /// <summary>
        /// UI线程
        /// </summary>
        public static void do_ui(this FrameworkElement obj, Action act, int delayMillSec = 0)
        {
            // A delay of 0 or less runs act synchronously. With no try/catch on this path, an
            // exception from act reaches the caller.
            if (delayMillSec <= 0)
            {
                // On the element's own UI thread act is called directly; calling Invoke there
                // would also run it, but would go through the dispatcher.
                if (obj.Dispatcher.CheckAccess())
                {
                    act();
                }
                else
                {
                    // Invoke blocks the calling thread until the UI thread has finished act.
                    obj.Dispatcher.Invoke(act);
                }
            }
            else
            {
                // The delay runs on a pool thread, so the UI thread stays responsive while it
                // waits.
                Action ath = () =>
                {
                    System.Threading.Thread.Sleep(delayMillSec);
                    // On a pool thread this check normally fails, so act usually goes through
                    // Invoke, which holds the pool thread until the UI thread has run it.
                    if (obj.Dispatcher.CheckAccess()) 
                    {
                        try { act(); } catch (Exception) { }
                    }
                    else
                    {
                        // Exceptions from the delayed action are swallowed on both paths.
                        try { obj.Dispatcher.Invoke(act); } catch (Exception) { }
                    }
                };
                Task.Run(ath);
            }
        }
        /// <summary>
        /// UI 线程
        /// </summary>
        public static async void begin_do_ui(this FrameworkElement obj, Action act, int delayMillSec = 0)
        {
            // The method is async void, so a caller cannot await it and returns as soon as the
            // first await is reached.
            if (delayMillSec <= 0)
            {
                if (obj.Dispatcher.CheckAccess())
                {
                    act();
                }
                else
                {
                    // BeginInvoke queues act on the UI thread; awaiting the DispatcherOperation
                    // only makes the rest of this method wait, not the caller.
                    await obj.Dispatcher.BeginInvoke(act);
                }
            }
            else
            {
                // The async lambda is stored as an Action, so Task.Run only runs it up to its
                // first await and does not track the rest.
                Action ath = async () =>
                {
                    // Thread.Sleep blocks the pool thread for the whole delay; nothing here awaits
                    // the delay asynchronously.
                    System.Threading.Thread.Sleep(delayMillSec);
                    if (obj.Dispatcher.CheckAccess())
                    {
                        try
                        {
                            act();
                        }
                        catch (Exception)
                        {

                        }
                    }
                    else
                    {
                        try
                        {
                            // Here, unlike the undelayed branch above, the queued operation is
                            // awaited inside a try/catch.
                            await obj.Dispatcher.BeginInvoke(act);
                        }
                        catch (Exception)
                        {

                        }
                    }
                };
                Task.Run(ath);
            }
        }
        /// <summary>
        /// UI 线程
        /// </summary>
        public static void do_ui(this Application obj, Action act, int delayMillSec = 0)
        {
            // Same routing as the FrameworkElement overload, but through the Application's
            // dispatcher, which suits callers that have no element at hand.
            if (delayMillSec <= 0)
            {
                if (obj.Dispatcher.CheckAccess())
                {
                    act();
                }
                else
                {
                    // Blocks until the application's UI thread has run act; there is no try/catch
                    // on this path.
                    obj.Dispatcher.Invoke(act);
                }
            }
            else
            {
                Action ath = () =>
                {
                    // The sleep happens on a pool thread, so the application's UI thread is not
                    // held during the delay.
                    System.Threading.Thread.Sleep(delayMillSec);
                    if (obj.Dispatcher.CheckAccess())
                    {
                        try
                        {
                            act();
                        }
                        catch (Exception)
                        {

                        }
                    }
                    else
                    {
                        try 
                        {
                            // Invoke holds the pool thread until act has finished on the UI
                            // thread.
                            obj.Dispatcher.Invoke(act);
                        }
                        catch (Exception)
                        {

                        }
                    }
                };
                Task.Run(ath);
            }
        }
        /// <summary>
        /// UI 线程
        /// </summary>
        public static void begin_do_ui(this Application obj, Action act, int delayMillSec = 0)
        {
            // Only the undelayed path is asynchronous: act is queued and this method returns at
            // once.
            if (delayMillSec <= 0)
            {
                if (obj.Dispatcher.CheckAccess())
                {
                    act();
                }
                else
                {
                    // The DispatcherOperation is discarded, so the caller learns neither when act
                    // ran nor whether it failed.
                    obj.Dispatcher.BeginInvoke(act);
                }
            }
            else
            {
                Action ath = () =>
                {
                    // The delayed path sleeps on a pool thread before dispatching.
                    System.Threading.Thread.Sleep(delayMillSec);
                    if (obj.Dispatcher.CheckAccess())
                    {
                        try
                        {
                            act();
                        }
                        catch (Exception)
                        {

                        }
                    }
                    else
                    {
                        try
                        {
                            // After the delay this branch uses Invoke, not BeginInvoke, so the
                            // pool thread waits for act to finish on the UI thread.
                            obj.Dispatcher.Invoke(act);
                        }
                        catch (Exception)
                        {

                        }
                    }
                };
                Task.Run(ath);
            }
        }
        #endregion ui
        /// <summary>
        /// 获取枚举值的描述
        /// </summary>
        public static string GetEnumDescription(this Enum enumValue)
        {
            
            // Any exception inside, including a null enumValue failing at GetType, ends in the
            // "Unknown" result below.
            try
            {
                var enumType = enumValue.GetType();
                // Looks up the field named by the value's text. A combined flags value such as "A,
                // B" or an undefined number such as "5" has no matching member, so its plain text
                // is returned.
                var members = enumType.GetMember(enumValue.ToString());
                if (members != null && members.Length > 0)
                {
                    var attrs = members[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    // Only the first DescriptionAttribute on the member is used; attributes
                    // inherited through the member are not searched.
                    if (attrs != null && attrs.Length > 0) return ((DescriptionAttribute)(attrs[0])).Description;
                }
                return enumValue.ToString();
            }
            catch (Exception )
            {
                // "Unknown" is a fixed fallback; a real member named Unknown cannot be told apart
                // from a failure.
                return "Unknown";
            }
        }
        #region convert

        /// <summary>
        /// to color
        /// </summary>
        public static Color ToColor(this byte[] uiitem)
        {
            // Null, fewer than three bytes, or more than four bytes all give Transparent rather
            // than an exception.
            if (uiitem == null || uiitem.Length < 3) return Colors.Transparent;
            // Three bytes are read as R, G, B with alpha fixed at 255.
            if (uiitem.Length == 3) return Color.FromRgb(uiitem[0], uiitem[1], uiitem[2]);
            // Four bytes are read as A, R, G, B, the same order ToBytes writes, e.g. {255,0,128,0}
            // is opaque with green 128.
            if (uiitem.Length == 4) return Color.FromArgb(uiitem[0], uiitem[1], uiitem[2], uiitem[3]);
            return Colors.Transparent;
        }
        /// <summary>
        /// to color
        /// encoding string
        /// </summary>
        public static Color ToColor(this string uiitem)
        {
            // The length check counts characters, not parts: "1,2" passes it and then yields two
            // bytes, which ToColor turns into Transparent.
            if (uiitem == null || uiitem.Length < 3) return Colors.Transparent;
            // byte.Parse throws on non-numeric parts, spaces aside, and on values above 255, so
            // only the too-short case is guarded. "255,0,0" gives opaque red.
            return uiitem.Split(',').Select(a => byte.Parse(a)).ToArray().ToColor();
        }
        /// <summary>
        /// to Thickness
        /// encoding string
        /// </summary>
        public static Thickness ToThickness(this string uiitem)
        {
            // Null gives a zero Thickness on all four sides.
            if (uiitem == null) return default(Thickness);
            // int.Parse throws on text such as "1.5" or an empty part, so the input must be
            // comma-separated integers.
            var bytes = uiitem.Split(',').Select(a => int.Parse(a)).ToArray();
            // One value sets all four sides, e.g. "5" gives 5,5,5,5.
            if (bytes.Length == 1) return new Thickness(bytes[0]);
            // Otherwise the first four values map to left, top, right, bottom, e.g. "1,2,3,4". Two
            // or three values throw IndexOutOfRangeException, and any values past the fourth are
            // ignored.
            return new Thickness(bytes[0], bytes[1], bytes[2], bytes[3]);
        }
        /// <summary>
        /// color to bytes
        /// </summary>
        public static string ToBytes(this Color cr)
        {
            // Writes alpha first, as "A,R,G,B", so the string ToColor overload reads it back
            // through its four-byte branch, e.g. opaque red is "255,255,0,0".
            return string.Format("{0},{1},{2},{3}", cr.A, cr.R, cr.G, cr.B);
        }
        /// <summary>
        /// 获取有特性 &lt;T&gt; 的对象    T get property  == param  
        /// </summary>
        public static List<object> SearchObjectsWithAttribute_ByProperty<TAttribute>(this object obj ,string propertyName, List<string> ids) where TAttribute : Attribute
        {
            // Matches from the whole subgraph are appended to this one list, with obj itself ahead
            // of its descendants.
            List<object> rtn = new List<object>();
            PropertyInfo[] properties = obj.GetType().GetProperties();
            // Only the property's name is lower-cased, so propertyName must be passed in lower
            // case: "id" matches a property Id, but "Id" never matches anything.
            var v = properties.FirstOrDefault(a => a.Name.ToLower()== propertyName);
            if(v!= null)
            {
                var p = v.GetValue(obj);
                // The value goes through ValStr, so a null property value compares as "", and an
                // empty string in ids matches it; the comparison is case-sensitive.
                if (ids.Contains(p.ValStr()))
                {
                    rtn.Add(obj);
                }
            }
            // A type without TAttribute returns what was matched so far, without searching its
            // children.
            if (obj.GetType().GetCustomAttributes(typeof(TAttribute), true).Length == 0)
            {
                return rtn; // 如果对象本身没有 Root 特性，则不需要检查子属性
            }


            // The match test above runs on every object, but this child walk runs only when obj's
            // own type carries TAttribute.
            foreach (var property in properties) // 遍历每一个字段
            {
                // IsClass excludes interface-typed properties, so a property declared as IList<T>
                // is never walked even when its value is a list.
                if (property.PropertyType.IsClass && property.PropertyType != typeof(string) && property.GetGetMethod() != null) //是类，非字符串，有 get 方法
                {
                    object propertyValue = property.GetValue(obj);
                    // IEnumerable<object> matches collections of reference types through
                    // covariance, e.g. List<Node>, but not List<int> or non-generic collections.
                    // Each element is recursed into whatever its type, and a null element makes
                    // the recursive call throw at GetType.
                    if (propertyValue is IEnumerable<object> enumerableValue) // 有IE，肯定是 list 递归到下一层，并加入返回值
                    {
                        foreach (var item in enumerableValue)
                        {
                            List<object> deeperRootObjects = SearchObjectsWithAttribute_ByProperty<TAttribute>(item , propertyName, ids);
                            rtn.AddRange(deeperRootObjects);
                        }
                    }
                    else // 否则判断是否有 node特性，递归到下一层，并加入返回值
                    {
                        // Single objects are followed only when the declared property type carries
                        // TAttribute. No visited set is kept, so the graph must have no cycles
                        // through such types.
                        if (property.PropertyType.GetCustomAttributes(typeof(TAttribute), true).Length > 0 && propertyValue != null)
                        {
                            List<object> deeperRootObjects = SearchObjectsWithAttribute_ByProperty<TAttribute>(propertyValue, propertyName, ids);
                            rtn.AddRange(deeperRootObjects);
                        }
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// 获取有特性 &lt;T&gt; 的对象     T get  target type
        /// </summary>
        public static List<T> SearchObjectsWithAttribute<T, TAttribute>(this object obj) where TAttribute : Attribute
        {
            List<T> rtn = new List<T>();
            T node = default(T);
            // obj is T is false for null, so a null object adds nothing.
            if (obj is T) {  // 如果对象是指定类型，则加入返回值

                node = (T)obj; rtn.Add(node);
            }

            // The null check here lets null list elements and null values end the recursion
            // quietly instead of throwing at GetType.
            if (obj == null || obj.GetType().GetCustomAttributes(typeof(TAttribute), true).Length == 0)
            {
                // When the object's type lacks TAttribute, only a match added at the top is
                // returned and its children are not searched.
                return rtn; // 如果对象本身没有 Root 特性，则不需要检查子属性
            }
            PropertyInfo[] properties = obj.GetType().GetProperties();

            foreach (var property in properties) // 遍历每一个字段
            {
                if (property.PropertyType.IsClass && property.PropertyType != typeof(string) && property.GetGetMethod() != null) //是类，非字符串，有 get 方法
                {
                    object propertyValue = property.GetValue(obj);
                    if (propertyValue is IEnumerable<object> enumerableValue) // 有IE，肯定是 list 递归到下一层，并加入返回值
                    {
                        // The sequence is copied to a list first, so the recursion below walks a
                        // fixed snapshot of the elements.
                        List<object> tmp = enumerableValue.ToList();
                        foreach (var item in tmp)
                        {
                            // Matches are collected by static type T, so any object assignable to
                            // T is returned, including subclasses.
                            List<T> deeperRootObjects = SearchObjectsWithAttribute<T, TAttribute>(item );
                            rtn.AddRange(deeperRootObjects);
                        }
                    }
                    else // 否则判断是否有 node特性，递归到下一层，并加入返回值
                    {
                        // As in the other searches, non-collection values are followed only when
                        // the declared property type has TAttribute and the value is not null.
                        if (property.PropertyType.GetCustomAttributes(typeof(TAttribute), true).Length > 0 && propertyValue != null)
                        {
                            List<T> deeperRootObjects = SearchObjectsWithAttribute<T, TAttribute>(propertyValue);
                            rtn.AddRange(deeperRootObjects);
                        }
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// 获取有特性 &lt;T&gt; 的对象   T get type  List &lt; string &gt; param
        /// </summary>
        public static List<object> SearchObjectsWithAttribute<TAttribute>(this object obj, List<string> typenames) where TAttribute : Attribute
        {
            List<object> rtn = new List<object>();
            // Compares the type's short Name only, so two types with the same name in different
            // namespaces both match; a null obj throws here.
            if (typenames.Contains(obj.GetType().Name))
            {  //判断是否为指定类型
                rtn.Add(obj);
            }

            if (obj.GetType().GetCustomAttributes(typeof(TAttribute), true).Length == 0)
            {
                return rtn; // 如果对象本身没有 Root 特性，则不需要检查子属性
            }
             
            PropertyInfo[] properties = obj.GetType().GetProperties();

            foreach (var property in properties) // 遍历每一个字段
            {
                if (property.PropertyType.IsClass && property.PropertyType != typeof(string) && property.GetGetMethod() != null) //是类，非字符串，有 get 方法
                {
                    object propertyValue = property.GetValue(obj);
                    // Same covariance rule as the other searches: only collections of reference
                    // types are walked.
                    if (propertyValue is IEnumerable<object> enumerableValue) // 有IE，肯定是 list 递归到下一层，并加入返回值
                    {
                        foreach (var item in enumerableValue)
                        {
                            List<object> deeperRootObjects = SearchObjectsWithAttribute<TAttribute>(item, typenames);
                            rtn.AddRange(deeperRootObjects);
                        }
                    }
                    else // 否则判断是否有 node特性，递归到下一层，并加入返回值
                    {
                        // Single values are followed only through property types marked with
                        // TAttribute.
                        if (property.PropertyType.GetCustomAttributes(typeof(TAttribute), true).Length > 0 && propertyValue != null)
                        {
                            List<object> deeperRootObjects = SearchObjectsWithAttribute<TAttribute>(propertyValue, typenames);
                            rtn.AddRange(deeperRootObjects);
                        }
                    }
                }
            }

            return rtn;
        }

        public static string ToPropertyValueString(this object obj) 
        {
            // A null obj throws here; there is no null guard.
            Type classType = obj.GetType();
            PropertyInfo[] propertyInfos = classType.GetProperties();
            string rtn = "";

            // pvs starts empty. The Select only fixes its element type (an anonymous pname/pvalue pair).
            var pvs = new List<string>().Select((a)=> new { pname = "", pvalue = "" }).ToList();
           foreach(PropertyInfo p in propertyInfos) 
           {
                String pname = p.Name;
                var v = p.GetValue(obj);
                // A null value shows as an empty string and so is sorted to the end below.
                object pvalue = v == null ? "" : v.ToString();
                string msg = string.Format("{0}: {1}{2}", pname, pvalue, Environment.NewLine);
                rtn += msg;
                pvs.Add( new { pname = pname, pvalue = pvalue.ToString() } );
           }
           // Entries with non-blank values come first, then longer values before shorter ones,
           // then values in alphabetical order. E.g. A="x", B="", C="abc" orders as C, A, B.
           pvs = pvs
               .OrderBy((a) => string.IsNullOrWhiteSpace(a.pvalue) ? 2 : 1)
               .ThenByDescending((a) => a.pvalue.Length)
               .ThenBy((a) => a.pvalue)
               .ToList();
           // Each entry renders as "name : value" on its own line joined by "\r\n", so the blank B
           // above ends as "B : ".
           rtn = string.Join("\r\n" ,pvs.Select((a)=>a.pname+" : "+a.pvalue));
            return rtn;
        }
        #endregion
         
         

        public static T ConvertTo<T>(this object paramInstance) where T : new()
        {
            // 获取两个对象的类型
            Type targetType = typeof(T);
            // A null paramInstance throws here.
            Type sourceType = paramInstance.GetType();

            // 创建目标对象的实例
            T newObject = new T();

            // 获取源对象的所有属性
            foreach (PropertyInfo prop in sourceType.GetProperties())
            {
                // 获取目标对象中的同名属性
                PropertyInfo targetProp = targetType.GetProperty(prop.Name);

                // 如果找到同名属性且类型匹配，则赋值
                if (targetProp != null && targetProp.CanWrite && targetProp.PropertyType == prop.PropertyType)
                {
                    // Only writable target properties with the same name and exactly the same type
                    // are copied: int to int? is skipped. Reference-typed values end up shared
                    // between source and result.
                    object value = prop.GetValue(paramInstance); // 获取源对象的属性值
                    targetProp.SetValue(newObject, value);       // 设置目标对象的属性值
                }
            }

            return newObject;
        }

        public static T GetPropertyValue<T>(this object obj, string propertyName) 
        {
            // A null source returns default(T) instead of throwing.
            if (obj == null)
            {
                return default(T);
            }

            // 获取对象的类型
            Type type = obj.GetType();

            // 获取指定名称的属性
            PropertyInfo propertyInfo = type.GetProperty(propertyName);
            // The name lookup is case-sensitive and public-only, so a wrong case also gives
            // default(T).
            if (propertyInfo == null)
            {
                return default(T);
            }

            // 获取属性的值
            object value = propertyInfo.GetValue(obj);

            // 将值转换为指定的类型 T
            return (T)value;
        }

        /// <summary>
        /// Follows the logical Parent chain, not the visual tree. Passing a Window returns null,
        /// because its own Parent is null.
        /// </summary>
        public static Window ParentWindow(this FrameworkElement grid)
        {
            if (grid == null) return null;
            // The parent is tested before recursing, so the first Window ancestor is returned; a
            // chain that reaches a parent which is not a FrameworkElement ends in null.
            if (grid.Parent is Window w) return w;
            return ParentWindow(grid.Parent as FrameworkElement);
        }

        /// 求最大公约数
        private static int GreatestCommonDivisor(int a, int b)
        {
            // Euclid's algorithm: (12,18) goes to (18,12), then (12,6), then (6,0), returning 6.
            // Both inputs zero return 0.
            while (b != 0)
            {
                int temp = b;
                b = a % b;
                a = temp;
            }
            return a;
        }
        // 获取a与b的最简比数组
        public static int[] CalculateRatio(int num1, int num2)
        {
            // A zero second number returns the pair unchanged with signs kept; this also keeps gcd
            // from becoming 0 when both numbers are zero.
            if (num2 == 0) return new int[] { num1, num2 };
            // Math.Abs throws OverflowException for int.MinValue.
            int gcd = GreatestCommonDivisor(Math.Abs(num1), Math.Abs(num2));
            // Signs are dropped: 1920 and 1080 give gcd 120 and the ratio 16:9, and -4 with 6
            // gives 2:3.
            int ratio1 = Math.Abs(num1) / gcd;
            int ratio2 = Math.Abs(num2) / gcd;
            // 为了得到最简比数组
            return new int[] { ratio1, ratio2 };
        }

        public static void RemoveClickEvent(this System.Windows.Controls.Button b)
        {
            // Reads the non-public routed-event store and removes every Click handler in it.
            object store = typeof(UIElement).GetProperty("EventHandlersStore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b, null);
            // A button that never had any routed handler added has no store, so there is nothing
            // to remove.
            if (store == null) return;
            // Fetches the instance handlers registered for ClickEvent only; handlers for other
            // routed events stay attached.
            var handlers = (RoutedEventHandlerInfo[])store.GetType().GetMethod("GetRoutedEventHandlers", BindingFlags.Public | BindingFlags.Instance).Invoke(store, new object[] { System.Windows.Controls.Button.ClickEvent });
            if (handlers == null) return;
            // Each handler is removed by its delegate, so every instance Click handler, whichever
            // code added it, is detached.
            foreach (var h in handlers) b.RemoveHandler(System.Windows.Controls.Button.ClickEvent, h.Handler);
        }

        /// <summary>
        /// 统一小写大写
        /// </summary>
        public static string UpperLower(this string str , bool is_lower, bool is_upper) 
        {
            // Null, empty or whitespace text is returned unchanged, so null stays null.
            if (string.IsNullOrWhiteSpace(str)) return str;
            if (is_lower) str = str.ToLower();
            // Upper-casing runs last, so with both flags set the result is upper case, e.g. "Ab"
            // gives "AB".
            if (is_upper) str = str.ToUpper();
            return str;
        }

        /// <summary>
        /// 获取w 不包含本身
        /// </summary>
        public static double GetScaleXToTargetByRenderTransform(this FrameworkElement element, string stopAtElementName = "gridroot") 
        {
            double rtn =1;
            // Reaching the element with the stop name ends the walk, and that element's own
            // transform is not counted.
            if (element.Name == stopAtElementName)
            {
                return rtn;
            }
            if(element.RenderTransform!=null)
            {
                var tsfg  = element.RenderTransform as TransformGroup;
                if (tsfg != null)
                {
                    // Only the first ScaleTransform in a group counts; later ones and nested
                    // groups are ignored, as are rotations and skews.
                    foreach (var c in tsfg.Children)
                    { 
                        var t = c as ScaleTransform;
                        if (t != null)
                        {
                            rtn *= t.ScaleX;
                            break;
                        }
                    }
                }
                else
                {
                    // A lone ScaleTransform is used directly; any other transform type contributes
                    // 1.
                    var t = element.RenderTransform as ScaleTransform;
                    if (t != null)
                    {
                        rtn *= t.ScaleX; 
                    }
                }
            }
             
            // Recurses through logical parents; if no ancestor has the stop name, the product runs
            // up to the root. E.g. ScaleX 2 under a parent with ScaleX 0.5 under "gridroot" gives
            // 1.
            var parent = element.Parent as FrameworkElement;
            if (parent != null )
            {
                rtn *= parent.GetScaleXToTargetByRenderTransform(stopAtElementName);
            } 
            return rtn;
        }
        /// <summary>
        /// 获取w 不包含本身
        /// </summary>
        public static double GetScaleXToTargetByViewbox(this FrameworkElement element, string stopAtElementName = "gridroot")
        {
            // The body matches GetScaleXToTargetByRenderTransform: it reads only RenderTransform
            // ScaleX values along the logical parents and never inspects a Viewbox.
            double rtn = 1;
            if (element.Name == stopAtElementName)
            {
                return rtn;
            }
            if (element.RenderTransform != null)
            {
                var tsfg = element.RenderTransform as TransformGroup;
                if (tsfg != null)
                {
                    foreach (var c in tsfg.Children)
                    {
                        var t = c as ScaleTransform;
                        if (t != null)
                        {
                            rtn *= t.ScaleX;
                            break;
                        }
                    }
                }
                else
                {
                    var t = element.RenderTransform as ScaleTransform;
                    if (t != null)
                    {
                        rtn *= t.ScaleX;
                    }
                }
            }

            var parent = element.Parent as FrameworkElement;
            if (parent != null)
            {
                // The product is built from the element outwards, stopping at the ancestor with
                // the stop name.
                rtn *= parent.GetScaleXToTargetByViewbox(stopAtElementName);
            }
            return rtn;
        }

        /// <summary>
        /// Serves only as an expression evaluator for Calc and CalcStr; no columns are added to it,
        /// so expressions can use literals and functions but no column names.
        /// </summary>
        private static DataTable dt = new DataTable();
        /// <summary>
        /// Holds the six comparison operators in DataTable expression spelling, with "&lt;&gt;" for
        /// not-equal.
        /// </summary>
        private static List<string> compare_type_arr_sign = new List<string> { "=", "<>", ">", ">=", "<", "<=" };

        /// <summary>
        /// 取得后器 .xx
        /// </summary>
        public static string GetDotTail(this string input) 
        {
            // Blank input returns an empty string, not null.
            if (string.IsNullOrWhiteSpace(input)) return string.Empty; // null or empty or whitespace 

            // Uses the last dot anywhere in the text, so "dir.v2\\file" gives ".v2\\file", not an
            // extension.
            var lastIndexOf = input.LastIndexOf(".");
            if (lastIndexOf == -1) return string.Empty;
             
            // The dot is kept: "a.b.txt" gives ".txt", and "file." gives ".".
            return input.Substring(lastIndexOf);
        }

        #region safe get dict value
        public static FrameworkElement Get(this Dictionary<FrameworkElement,FrameworkElement> dict,FrameworkElement key)
        {
            // The key is checked before ContainsKey, which would throw on a null key.
            if (key == null) return null;
            if (dict == null) return null;
            if (!dict.ContainsKey(key)) return null;
            return dict[key];
        }
        public static int Get(this Dictionary<string, int> dict, string key)
        {
            if (key == null) return 0;
            if (dict == null) return 0;
            if (!dict.ContainsKey(key)) return 0;
            return dict[key];
        }
        public static int[] Get(this Dictionary<string, int[]> dict, string key)
        {
            // Each miss gives a fresh empty array; a stored array is returned by reference, so
            // changing it changes the dictionary's entry.
            if (key == null) return new int[0];
            if (dict == null) return new int[0];
            if (!dict.ContainsKey(key)) return new int[0];
            return dict[key];
        }
        public static bool Get(this Dictionary<int, bool> dict, int key)
        {
            // This overload has no null check on dict, so a null dictionary throws; a missing key
            // reads as false.
            if (!dict.ContainsKey(key)) return false;
            return dict[key];
        }
        public static object Get(this Dictionary<string, object> dict, string key)
        {
            if (key == null) return null;
            if (dict == null) return null;
            if (!dict.ContainsKey(key)) return null;
            return dict[key];
        }
        public static List<FrameworkElement> Get(this Dictionary<string, List<FrameworkElement>> dict, string key)
        {
            // A miss returns a new list that is not stored, so adding to it does not change the
            // dictionary.
            if (key == null) return new List<FrameworkElement>();
            if (dict == null) return new List<FrameworkElement>();
            if (!dict.ContainsKey(key)) return new List<FrameworkElement>();
            return dict[key];
        }
        public static FrameworkElement Get(this Dictionary<string, FrameworkElement> dict,string key) 
        {
            if (key == null) return null;
            if (dict == null) return null;
            if (!dict.ContainsKey(key)) return null;
            return dict[key];
        }
        public static string Get(this Dictionary<string, string> dict, string key)
        {
            // A miss returns "", which cannot be told apart from a stored empty string.
            if (key == null) return string.Empty;
            if (dict == null) return string.Empty;
            if (!dict.ContainsKey(key)) return string.Empty;
            return dict[key];
        }
        #endregion
        #region file 
        /// <summary>
        /// 尝试移动文件 
        /// </summary>
        /// <param name="fFrom">目标文件</param>
        /// <param name="fTo">修改到的文件</param>
        /// <param name="tryTime">尝试次数</param>
        /// <param name="trySleep">尝试间隔 毫秒</param>
        public static void Try_Move_To(this string fFrom,string fTo ,int tryTime  =3, int trySleep =500)
        { 
            // tryTime of 0 or less means no attempt is made at all.
            for (int i = 0; i < tryTime; i++)
            {
                // The pause comes only between attempts, so the defaults wait at most 2 x 500 =
                // 1000 ms in total.
                if (i > 0)
                {
                    Thread.Sleep(trySleep);
                }
                try
                { 
                    // File.Move throws when fTo already exists, so every retry then fails the same
                    // way.
                    System.IO.File.Move(fFrom,fTo);

                }
                catch (Exception)
                {
                    // After the last failed attempt the loop ends and the method returns silently;
                    // check the file system to learn the outcome.
                    continue;
                }
                return;
            }
        }
        /// <summary>
        /// 尝试删除文件 
        /// </summary>
        /// <param name="fFrom">目标文件</param> 
        /// <param name="tryTime">尝试次数</param>
        /// <param name="trySleep">尝试间隔 毫秒</param>
        public static void Try_Delete(this string fFrom , int tryTime = 3, int trySleep = 500)
        {
            for (int i = 0; i < tryTime; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(trySleep);
                }
                try
                {
                    // File.Delete does not throw for a file that is absent from an existing
                    // directory, so that case counts as success on the first try.
                    System.IO.File.Delete(fFrom);

                }
                catch (Exception)
                {
                    continue;
                }
                // The first successful attempt ends the method; failures fall through to the next
                // attempt.
                return;
            }
        }
        /// <summary>
        /// 检查目录存在性
        /// </summary>
        public static bool CheckDir(this string str)
        {
            // Blank input counts as success without touching the disk.
            if(string.IsNullOrWhiteSpace(str)) return true;
            // Splits on backslashes only, so a path written with forward slashes is one segment
            // and creates nothing.
            var arr = str.Trim().Split('\\');
            if (arr.Length < 2) return true;
            // Builds prefixes from the first two segments up to all but the last, which is treated
            // as a file name. "C:\\a\\b\\f.txt" creates "C:\\a", then "C:\\a\\b".
            for(int i=1;i< arr.Length -1;i++)
            {
                var dirname = string.Join("\\", arr.Take(i+1));
                if (!System.IO.Directory.Exists(dirname))
                    System.IO.Directory.CreateDirectory(dirname);
            }
            // Always returns true: a CreateDirectory failure throws instead of producing false.
            return true;
        }
        #endregion
    }
}
