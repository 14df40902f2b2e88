/*
 * Static extension helpers shared by the WPF and Windows.UI.Xaml interface code. They cover
 * lenient converters that turn loosely typed values into strings, numbers, dates, colours, brushes
 * and thicknesses, small geometry helpers, thread and dispatcher helpers, reflection walks over
 * attribute-marked object graphs, JSON copying and text replacement for uiitem_base trees,
 * null-tolerant dictionary lookups, and file moves and deletes that retry. The thread and
 * dispatcher helpers run a delegate after an optional sleep and log what it throws instead of
 * rethrowing. For Windows.UI.Xaml elements, begin_do_ui stores the action in a fixed array under
 * lst_fe_to_visible_lock, and a DispatcherTimer created once by check_ui_timer empties that array
 * in enqueue order. Until check_ui_timer has allocated the array, or once it is full, actions go
 * straight to the element's dispatcher through begin_do_ui_notinqueue.
 */
using Lib.CanonNative;
using Lib.Model;
using Lib.Trans;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Windows.UI.Core;

namespace System
{
    public static partial class StaticTool
    {
        /// <summary>
        /// 008's linked Upgrade3 calls StaticTool.CheckDir (its own StaticTool holds it); here it is
        /// FileNameHelper.CheckDir. Not an extension, so "x.CheckDir()" stays FileNameHelper's.
        /// </summary>
        public static bool CheckDir(string str)
        {
            return FileNameHelper.CheckDir(str);
        }

        /// <summary>True for null, empty or blank text (004's UI_INST calls it for texts, colours and paths).</summary>
        public static bool isempty(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }



        /// <summary>
        /// Only the first table is looked at, so a set whose first table is empty gives false even
        /// when a later table has rows; a null set or a set with no tables also gives false.
        /// </summary>
        public static bool HasData(this DataSet dt)
        {
            return dt != null && dt.Tables.Count > 0 && dt.Tables[0].Rows.Count > 0;
        }
        /// <summary>
        /// A null table and a table with zero rows both give false, so callers can index Rows[0]
        /// safely only after a true result.
        /// </summary>
        public static bool HasData(this DataTable dt)
        {
            return dt != null  && dt.Rows.Count > 0;
        }

        /// <summary>
        /// Null becomes an empty string; any other value goes through its own ToString, so numbers
        /// and dates come out in that type's default format under the current culture.
        /// </summary>
        public static string ValStr(this object obj)
        {
            return obj != null ? obj.ToString() : string.Empty;
        }

        /// <summary>
        /// The value is turned into text and parsed with the current culture, so a DateTime
        /// argument round-trips through its default text form and loses any fraction of a second
        /// that form does not print.
        /// </summary>
        public static DateTime? ValDate(this object obj)
        {
            if (obj == null)
                return null;
            // The MinValue seed is never returned: a failed parse returns null before d is read.
            DateTime d = DateTime.MinValue;
            if (!DateTime.TryParse(obj.ToString(), out d)) return null;
            return d;
        }

        /// <summary>
        /// Date part only, with a fixed four-digit year and two-digit month and day joined by
        /// hyphens; the time of day is dropped.
        /// </summary>
        public static string FrmDate(this DateTime obj)
        {
            return obj.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Uses the 24-hour HH pattern, so an afternoon hour prints as 13 to 23 rather than with an
        /// AM/PM marker.
        /// </summary>
        public static string FrmDateTime(this DateTime obj)
        {
            return obj.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Only text equal to "true" after lower-casing gives true, which covers a boxed bool true
        /// whose ToString is "True"; "1", "yes" and any other text give false rather than null, and
        /// only a null argument gives null.
        /// </summary>
        public static bool? ValBool(this object obj)
        {
            if (obj == null)
                return null;
            return ValStr(obj).ToLower() == "true";
        }

        /// <summary>
        /// Produces exactly the same text as FrmDateTime.
        /// </summary>
        public static string FrmStr(this DateTime obj)
        {
            return obj.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// TryParse sets d to 0 on failure, so null, blank and non-integer text all give 0; "3.7"
        /// also gives 0 because it is not integer text, so use RoundInt when fractions must be
        /// rounded.
        /// </summary>
        public static int ValInt(this object obj)
        {
            if (obj == null)
                return 0;
            int d = 0;
            int.TryParse(obj.ToString(), out d);
            return d;
        }

        /// <summary>
        /// Evaluates the text as a DataTable expression on the shared dt field and passes the
        /// result through ValInt. For example, "2*3+1" computes to 7. "7/2" computes to 3.5, which
        /// is not integer text, so ValInt turns it into 0. An expression Compute cannot parse
        /// throws here, because nothing catches it.
        /// </summary>
        public static int Calc(this object obj)
        {
            if (obj == null)
                return 0;
            return dt.Compute(obj.ToString(), "").ValInt();
        }

        /// <summary>
        /// Same evaluation as Calc, but the result's own ToString is returned, so "7/2" gives "3.5"
        /// and a comparison such as "2&gt;1" gives the boolean text "True".
        /// </summary>
        public static string CalcStr(this object obj)
        {
            if (obj == null)
                return "";
            return dt.Compute(obj.ToString(), "").ToString();
        }
        /// <summary>
        /// The value is parsed with ValDb and then rounded with Math.Round's default midpoint rule,
        /// which rounds halves to the even neighbour: 2.5 gives 2 and 3.5 gives 4. Text that does
        /// not parse gives 0.
        /// </summary>
        public static int RoundInt(this object obj)
        {
            if (obj == null)
                return 0;
            double d = ValDb(obj);
            return (int)Math.Round(d);
        }

        /// <summary>
        /// Parses with the current culture's number rules, so the decimal separator expected
        /// depends on that culture; any failure gives 0, which cannot be told apart from a real
        /// zero.
        /// </summary>
        public static double ValDb(this object obj)
        {
            if (obj == null)
                return 0;
            double d = 0;
            double.TryParse(obj.ToString(), out d);
            return d;
        }

        public static Rect Copy(this Rect rect)
        {
            return new Rect(rect.X, rect.Y,rect.Width,rect.Height);
        }


        public static System.Drawing.RectangleF Copy(this System.Drawing.RectangleF rect)
        {
            return new System.Drawing.RectangleF(rect.X,rect.Y,rect.Width,rect.Height);
        }

        /// <summary>
        /// Each float is boxed and goes through RoundInt, so every field is rounded on its own with
        /// the even-neighbour rule. For example, X 0.5 and Width 0.5 become X 0 and Width 0, and
        /// the rounded right edge need not equal the rounded X plus the rounded width.
        /// </summary>
        public static System.Drawing.Rectangle ToInt(this System.Drawing.RectangleF rect)
        {
            return new System.Drawing.Rectangle(rect.X.RoundInt(), rect.Y.RoundInt(), rect.Width.RoundInt(), rect.Height.RoundInt());
        }
        public static System.Drawing.Rectangle Copy(this System.Drawing.Rectangle rect)
        {
            return new System.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Each field is multiplied and then rounded on its own. For example, (10,20,30,40) scaled
        /// by 0.5 gives (5,10,15,20), and a width of 15 at scale 0.5 is 7.5, which rounds to the
        /// even 8.
        /// </summary>
        public static System.Drawing.Rectangle Scale(this System.Drawing.Rectangle rect, double scl)
        {
            return new System.Drawing.Rectangle((rect.X* scl).RoundInt(), (rect.Y * scl).RoundInt(), (rect.Width * scl).RoundInt(), (rect.Height * scl).RoundInt());
        }

        /// <summary>
        /// No rounding is done here, because the WPF Size holds doubles; a negative factor makes
        /// the Size constructor throw, since Size rejects negative dimensions.
        /// </summary>
        public static Size Scale(this Size sz, double scl)
        {
            return new Size(sz.Width * scl, sz.Height * scl);
        }

        /// <summary>
        /// Same lenient rule as ValDb but with float precision: null or text that does not parse
        /// under the current culture gives 0.
        /// </summary>
        public static float ValFlt(this object obj)
        {
            if (obj == null)
                return 0;
            float d = 0;
            float.TryParse(obj.ToString(), out d);
            return d;
        }

        /// <summary>
        /// Starts a dedicated thread rather than using the pool, so a long-running or blocking
        /// action does not hold a pool worker. The receiver is only the extension target. The delay
        /// is slept on the new thread, so the caller never waits. Whatever the action throws is
        /// logged and swallowed. The started Thread is returned so a caller can Join it.
        /// </summary>
        public static Thread do_thread_new(this object obj,  Action act, int delayMillSec = 0)
        {
            Thread th = new Thread(() =>
            {
                if (delayMillSec > 0)
                    Thread.Sleep(delayMillSec);
                try
                {
                    act();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
            // Background threads do not keep the process alive, so pending work on them is
            // abandoned when the application's last foreground thread ends.
            th.IsBackground = true;
            th.Start();
            return th;
        }

        /// <summary>
        /// Same behaviour as the extension form above, callable without a receiver.
        /// </summary>
        public static Thread do_thread_new(Action act, int delayMillSec = 0)
        {
            Thread th = new Thread(() =>
            {
                if (delayMillSec > 0)
                    Thread.Sleep(delayMillSec);
                try
                {
                    act();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
            th.IsBackground = true;
            th.Start();
            return th;
        }
        /// <summary>
        /// Runs on a thread-pool worker through Task.Run.
        /// Sleep(0) with no delay just yields the thread.
        /// </summary>
        public static void do_thread_action(this object obj , Action act, int delayMillSec = 0)
        {
            Action acction = new Action(() =>
            {
                // The sleep runs on the pool worker that Task.Run picked, so a long delay keeps
                // that worker busy for its whole length; Sleep(0) only yields.
                System.Threading.Thread.Sleep(delayMillSec);
                try
                {
                    act();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
            // The returned Task is not kept, so the caller can neither await the action nor see
            // its failures, which the inner catch has already logged.
            Task.Run(acction);
        }

        public static void do_thread_action(Action act, int delayMillSec = 0)
        {
            Action acction = new Action(() =>
            {
                System.Threading.Thread.Sleep(delayMillSec);
                try
                {
                    act();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
            Task.Run(acction);
        }


        /// <summary>
        /// With a delay, the first pool task only sleeps and then starts a second task that runs
        /// the action, so the action itself runs on a fresh pool task. Without a delay, a single
        /// task runs it. In both cases exceptions are logged and the method returns at once.
        /// </summary>
        public static void do_thread_from_pool(this object obj, Action act, int delayMillSec = 0)
        {
            if (delayMillSec > 0)
            {
                Action action111 = delegate()
                {
                    Thread.Sleep(delayMillSec);
                    Task.Run(() =>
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
                };
                Task.Run(action111);
            }
            else
            {
                Task.Run(() =>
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
        /// Same two-step delayed scheduling as the extension overload above.
        /// </summary>
        public static void do_thread_from_pool(Action act, int delayMillSec = 0)
        {
            if (delayMillSec > 0)
            {
                Action action111 = delegate()
                {
                    Thread.Sleep(delayMillSec);
                    Task.Run(() =>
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
                };
                Task.Run(action111);
            }
            else
            {
                Task.Run(() =>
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
        /// Runs the action on the element's WPF dispatcher thread. When the caller is already on
        /// it, the action runs inline; otherwise Dispatcher.Invoke blocks the caller until the
        /// action has finished. With a delay, both the sleep and the blocking Invoke move to a pool
        /// worker and the caller returns immediately. Exceptions from the action are logged in
        /// every branch.
        /// </summary>
        public static void do_ui(this FrameworkElement obj ,Action act, int delayMillSec = 0)
        {
            if (delayMillSec > 0)
            {
                Action action111 = delegate()
                {
                    Thread.Sleep(delayMillSec);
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
                            // Invoke rethrows what the action threw on the dispatcher thread,
                            // which is why the catch sits around the marshalled call.
                            obj.Dispatcher.Invoke(act);
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                };
                Task.Run(action111);
            }
            else
            {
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
                        obj.Dispatcher.Invoke(act);
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }
            }
        }


        /// <summary>
        /// Dispatches against the application-wide dispatcher rather than a particular element. In
        /// UWP mode the action goes to the Windows.UI.Xaml overload with the current UWP window's
        /// gridContainer as the target, which places it in the timer-drained queue instead of
        /// dispatching it directly.
        /// </summary>
        public static async Task begin_do_ui(this Action act, int delayMillSec = 0)
        {
            if (!GlobalInfo.IsUwp)
            {
                if (delayMillSec > 0)
                {
                }
                else
                {
                    // On the interface thread the action runs synchronously; elsewhere, awaiting
                    // the DispatcherOperation from BeginInvoke completes the returned task only
                    // after the dispatcher has run the action, without blocking the calling
                    // thread.
                    if (System.Windows.Application.Current.Dispatcher.CheckAccess())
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
                            await System.Windows.Application.Current.Dispatcher.BeginInvoke(act);
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                }
            }
            else
            {
                // The UWP overload returns void and only enqueues, so this call completes before
                // the action has run.
                begin_do_ui(PhotoApp.UI_INST_Uwp.curr_win_uwp.gridContainer, act, delayMillSec);
            }
        }


        /// <summary>
        /// Elements that currently have a throttled run waiting. The set is also its own lock
        /// object, and an element leaves the set just before its run starts.
        /// </summary>
        private static readonly HashSet<FrameworkElement> once_time_pending = new HashSet<FrameworkElement>();

        public static async Task begin_do_ui(this FrameworkElement obj, Action act, int delayMillSec = 0, int once_time_ms = 0)
        {
            if (once_time_ms > 0)
            {
                // Throttled: while one run for this element waits, further calls are dropped; the
                // waiting run starts after once_time_ms, so it runs at most once per once_time_ms.
                lock (once_time_pending) { if (!once_time_pending.Add(obj)) return; }
                // Throttling is keyed by element, not by action, so when two different actions
                // target the same element inside one window, the second is dropped. For example,
                // with once_time_ms 300, calls at 0, 100 and 200 ms leave one run at about 300 ms
                // that performs the first call's action. Because the wrapper removes the element
                // before invoking, a call made while that action runs schedules the next window.
                Action act_once = act;
                act = () => { lock (once_time_pending) once_time_pending.Remove(obj); act_once(); };
                // The throttle window acts as a minimum delay, so a throttled call always takes
                // the delayed branch below even when delayMillSec is 0.
                delayMillSec = Math.Max(delayMillSec, once_time_ms);
            }
            if (delayMillSec > 0)
            {
                // This async delegate is started with Task.Run, so its await is not observed by
                // anyone and the outer task does not wait for it.
                Action action111 = async delegate ()
                {
                    // A blocking sleep inside the async delegate, so the pool worker is held for
                    // the whole delay.
                    Thread.Sleep(delayMillSec);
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
                };
                Task.Run(action111);
            }
            else
            {
                // No delay: the action runs inline on the dispatcher thread, or is awaited through
                // BeginInvoke from any other thread, so the returned task ends after the action.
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
            }
        }


        /// <summary>
        /// Lazily builds the Windows.UI.Xaml batching queue and its drain timer. It returns without
        /// doing anything until the main window exists, so early callers keep using direct dispatch
        /// and later calls retry. The init flag is set before the timer is created, so the timer is
        /// built at most once even if creation is still pending.
        /// </summary>
        internal static void check_ui_timer()
        {
            if (check_ui_timer_init) return;
            if (PhotoApp.MainWindow.winmain == null)
                return;
            check_ui_timer_init = true;

            // From this point on, begin_do_ui stores actions in these slots instead of dispatching
            // them; until now lst_fe_to_visible was null, which sent every call down the direct
            // path.
            lst_fe_to_visible = new Action[lst_fe_to_visible_idx_max];
            lst_fe_to_visible_tmp = new Action[lst_fe_to_visible_idx_max];

            // The timer is created inside do_ui on the main window, so it belongs to that window's
            // thread and all drained actions run there.
            if (particleTimer == null)
            {
                PhotoApp.MainWindow.winmain.do_ui(new Action(() =>
                {
                    particleTimer = new global::Windows.UI.Xaml.DispatcherTimer();
                    // The interval is 5 ms, which bounds how long a queued action waits after the
                    // queue was last emptied, as long as the interface thread is not busy.
                    particleTimer.Interval = TimeSpan.FromMilliseconds(ui_DispatcherTimer_interval);
                    particleTimer.Tick += (a, b) =>
                    {
                        // Re-entry guard: if a tick arrives while an earlier drain is still
                        // running its actions, that tick does nothing and the later tick picks the
                        // work up.
                        if (check_ui_timer_going)
                            return;
                        try
                        {
                            check_ui_timer_going = true;
                            // Returning inside the try still runs the finally, so the guard flag
                            // is cleared even on this early exit.
                            if (lst_fe_to_visible_idx == 0)
                            {
                                return;
                            }

                            List<Action> lst_action;
                            lock (lst_fe_to_visible_lock)
                            {
                                // Snapshot and reset under the lock, so producers can refill the
                                // array while the copied actions run outside the lock. For
                                // example, with the index at 3, slots 0 to 2 are copied in order
                                // and the index drops to 0, so the next enqueue overwrites slot 0.
                                // Slots past the index are never read.
                                lst_action = lst_fe_to_visible.Take(lst_fe_to_visible_idx).ToList();
                                lst_fe_to_visible_idx = 0;
                            }
                            foreach (var item in lst_action)
                            {
                                // A null action can be enqueued, because begin_do_ui does not
                                // check it, so empty slots in the snapshot are skipped.
                                if (item != null)
                                {
                                    try
                                    {
                                        // Each action has its own catch, so one failing action is
                                        // logged and the rest of the snapshot still runs.
                                        item();
                                    }
                                    catch (Exception ex)
                                    {
                                        Loger.error(ex);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Anything outside the per-action catch, such as a failure while
                            // copying the snapshot, is logged at info level with the tag "test"
                            // and does not stop the timer.
                            Loger.info("test", "==============异常：" + ex);
                        }
                        finally
                        {
                            check_ui_timer_going = false;
                        }
                    };
                    particleTimer.Start();
                }));
            }
        }


        /// <summary>
        /// Enqueues the action for the drain timer instead of dispatching through the element. The
        /// element is only checked for null and for a null Dispatcher; the action itself later runs
        /// on the thread that owns the timer. A null element ignores the call. There is no
        /// completion signal, so callers cannot know when the action has run.
        /// </summary>
        public static void begin_do_ui(this global::Windows.UI.Xaml.FrameworkElement obj, Action act, int delayMillSec = 0, CoreDispatcherPriority pro = CoreDispatcherPriority.Normal)
        {
            if (obj == null)  
                return;
            // Fallback to direct dispatch happens while the queue is not allocated yet or when
            // 2000 actions are already pending; for example, the 2001st call made before a drain
            // goes through begin_do_ui_notinqueue.
            if (lst_fe_to_visible == null || lst_fe_to_visible_idx >= lst_fe_to_visible_idx_max)
            {
                begin_do_ui_notinqueue(obj, act, delayMillSec);
                return;
            }
            // Called on every enqueue so the queue is built as soon as the main window exists; it
            // returns at once after the first successful run.
            check_ui_timer();
            if (delayMillSec > 0)
            {
                Action action111 = delegate ()
                {
                    // The delay is slept on a pool worker before the action is stored, so a
                    // delayed action reaches the queue after the delay and then waits for the next
                    // tick.
                    Thread.Sleep(delayMillSec);
                    try
                    {
                        if (obj.Dispatcher==null)
                        {
                            return;
                        }
                        try
                        {
                            // The slot write and the index increment are made under one lock. Any exception
                            // here, such as a full array, is swallowed and that action is lost.
                            lock (lst_fe_to_visible_lock)
                            {
                                lst_fe_to_visible[lst_fe_to_visible_idx] = act;
                                lst_fe_to_visible_idx += 1;
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                };
                Task.Run(action111);
            }
            else
            {
                // The array is checked again here before the write.
                if (lst_fe_to_visible == null)
                    return;
                if (obj.Dispatcher==null)
                {
                    return;
                }
                try
                {
                    // This is the same locked slot write as the delayed path; a write into a full
                    // array throws inside the try and that action is dropped without a log entry.
                    lock (lst_fe_to_visible_lock)
                    {
                        lst_fe_to_visible[lst_fe_to_visible_idx] = act;
                        lst_fe_to_visible_idx += 1;
                    }
                }
                catch (Exception ex)
                {
                }
            }



        }


        /// <summary>
        /// Enqueues into the same batching queue without any element. When the queue is not
        /// allocated, the no-delay path returns, and the delayed path's write throws and is
        /// swallowed, so the action is dropped in both cases. Unlike begin_do_ui, nothing here
        /// falls back to direct dispatch when the array is full.
        /// </summary>
        public static void begin_do_ui_directly_into_uwpqueue(Action act, int delayMillSec = 0)
        {

            check_ui_timer();
            if (delayMillSec > 0)
            {
                Action action111 = delegate ()
                {
                    Thread.Sleep(delayMillSec);
                    try
                    {
                        try
                        {
                            lock (lst_fe_to_visible_lock)
                            {
                                lst_fe_to_visible[lst_fe_to_visible_idx] = act;
                                lst_fe_to_visible_idx += 1;
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                };
                Task.Run(action111);
            }
            else
            {
                if (lst_fe_to_visible == null) return;
                try
                {
                    lock (lst_fe_to_visible_lock)
                    {
                        lst_fe_to_visible[lst_fe_to_visible_idx] = act;
                        lst_fe_to_visible_idx += 1;
                    }
                }
                catch (Exception ex)
                {
                }


            }



        }


        /// <summary>
        /// Runs the action on a Windows.UI.Xaml element's dispatcher and, without a delay, waits
        /// for it. When the caller already has thread access the action runs inline. Otherwise it
        /// is queued at High priority and the caller blocks for up to checkMaxMillSec, 2000 ms by
        /// default. A null Dispatcher makes the call return without running the action.
        /// </summary>
        public static void do_ui(this global::Windows.UI.Xaml.FrameworkElement obj, Action act,int delayMillSec = 0, int checkFreMillSec = 20, int checkMaxMillSec = 2000)
        {
            if (delayMillSec > 0)
            {
                Action action111 = async delegate ()
               {
                   Thread.Sleep(delayMillSec);
                   try
                   {
                   // An element whose Dispatcher is null makes the delayed call end here without
                   // running the action.
                   if (obj.Dispatcher==null)
                   {
                       return;
                   }
                   if (obj.Dispatcher.HasThreadAccess)
                   {
                       try
                       {
                           act?.Invoke();
                       }
                       catch (Exception ex)
                       {
                           Loger.error(ex);
                       }
                   }
                   else
                   {
                       string uid = Guid.NewGuid().ToString();
                       // On the delayed path the delegate is async void, passed to Task.Run. It
                       // returns at the first await, so nothing waits for the action to finish.
                       await obj.Dispatcher.RunAsync(CoreDispatcherPriority.High, () =>
                       {
                           try
                           {
                               act?.Invoke();
                           }
                           catch (Exception ex)
                           {
                               Loger.error(ex);
                           }
                       });
                   }
                   }
                   catch (Exception ex)
                   {
                       Loger.error(ex);
                   }
               };
                Task.Run(action111);
            }
            else
            {
                if (obj.Dispatcher==null)
                    return;
                if (obj.Dispatcher.HasThreadAccess)
                {
                    try
                    {
                        act?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }
                else
                {

                    string uid = Guid.NewGuid().ToString();
                    // AutoResetEvent lets the calling thread block until the dispatcher signals
                    // that the action has finished.
                    var waitHandle = new AutoResetEvent(false);
                    obj.Dispatcher.RunAsync(CoreDispatcherPriority.High, () =>
                    {
                        try
                        {
                            act?.Invoke();
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                        finally
                        {
                            // Set in finally, so an action that throws still releases the waiting
                            // caller instead of holding it for the full timeout.
                            waitHandle.Set();
                        }
                    });

                    // 等待UI操作完成，最多checkMaxMillSec毫秒
                    if (!waitHandle.WaitOne(checkMaxMillSec))
                    {
                        // A timeout only logs: the queued action is not cancelled and may still
                        // run later, after the caller has already moved on.
                        Loger.error("do_ui timeout");
                    }
                }
            }
        }


        /// <summary>
        /// Dispatches straight to the element's dispatcher at High priority and skips the batching
        /// queue. Without a delay, a caller off the interface thread returns as soon as RunAsync
        /// has queued the action, without waiting for it. With a delay, the sleep happens on a pool
        /// worker first.
        /// </summary>
        public static void begin_do_ui_notinqueue(this global::Windows.UI.Xaml.FrameworkElement obj, Action act, int delayMillSec = 0)
        {

            if (delayMillSec > 0)
            {
                Action action111 = async delegate ()
              {
                  Thread.Sleep(delayMillSec);
                  try
                  {
                      if (obj.Dispatcher == null) return;
                      if (obj.Dispatcher.HasThreadAccess)
                      {
                          try
                          {
                              act?.Invoke();
                          }
                          catch (Exception ex)
                          {
                              Loger.error(ex);
                          }
                      }
                      else
                      {
                          // The await only completes the async delegate, which nothing observes,
                          // so the outer call has already returned by this point.
                          await obj.Dispatcher.RunAsync(CoreDispatcherPriority.High, () =>
                          {
                              try
                              {
                                  act?.Invoke();
                              }
                              catch (Exception ex)
                              {
                                  Loger.error(ex);
                              }
                          });
                      }
                  }
                  catch (Exception ex)
                  {
                      Loger.error(ex);
                  }
              };
                Task.Run(action111);
            }
            else
            {
                if (obj.Dispatcher == null) return;
                if (obj.Dispatcher.HasThreadAccess)
                {
                    try
                    {
                        act?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }
                else
                {
                    // RunAsync is not awaited, so the action runs later on the interface thread
                    // and its exceptions are logged there.
                    obj.Dispatcher.RunAsync(CoreDispatcherPriority.High, () =>
                    {
                        try
                        {
                            act?.Invoke();
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    });
                }
            }
        }


        /// <summary>
        /// Same marshalling as the FrameworkElement overload, but through the application's
        /// dispatcher. In the no-delay, on-thread branch the action runs without a try, so its
        /// exceptions reach the caller instead of being logged.
        /// </summary>
        public static void do_ui(this Application obj, Action act, int delayMillSec = 0)
        {
            if (delayMillSec > 0)
            {
                Action action111 = delegate ()
                {
                    Thread.Sleep(delayMillSec);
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
                            // The worker blocks on Invoke until the dispatcher has run the action.
                            obj.Dispatcher.Invoke(act);
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                };
                Task.Run(action111);
            }
            else
            {
                if (obj.Dispatcher.CheckAccess())
                {
                    act();
                }
                else
                {
                    try
                    {
                        obj.Dispatcher.Invoke(act);
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }
            }
        }


        /// <summary>
        /// Without a delay this queues with Task.Run and returns at once. With a delay, the
        /// worker thread blocks on Invoke after sleeping.
        /// </summary>
        public static void begin_do_ui(this Application obj, Action act, int delayMillSec = 0)
        {
            if (delayMillSec > 0)
            {
                Action action111 = delegate ()
                {
                    Thread.Sleep(delayMillSec);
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
                            obj.Dispatcher.Invoke(act);
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                };
                Task.Run(action111);
            }
            else
            {
                // On the dispatcher thread the action runs synchronously even though the method is
                // named begin_.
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
                        // BeginInvoke only queues the action, so exceptions it throws later happen
                        // on the dispatcher and are not caught by this catch.
                        obj.Dispatcher.BeginInvoke(act);
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }
            }
        }



        /// <summary>
        /// 使用Description特性， 描述枚举值
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetEnumDescription(this Enum enumValue)
        {
            // Looks up the enum member whose name equals ToString(). A value with no named member,
            // such as an undefined number or a combination of flags, finds no member and returns
            // the plain ToString text. A member without a DescriptionAttribute also returns its
            // name. Any exception, including one from a null value, gives "Unknown".
            try
            {
                Type type = enumValue.GetType();
                System.Reflection.MemberInfo[] memberInfos = type.GetMember(enumValue.ToString());
                if (memberInfos != null && memberInfos.Length > 0)
                {
                    object[] attrs = memberInfos[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attrs != null && attrs.Length > 0)
                        return ((DescriptionAttribute)attrs[0]).Description;
                }
                return enumValue.ToString();
            }
            catch (Exception ex)
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// The whole tree is collected first and each manager's SubscribeRemove is called
        /// afterwards, so removals do not run while the tree is still being walked.
        /// </summary>
        public static void SubscriptRemove(this FrameworkElement uc_to_remove)
        {
            List<IMsgManager> mm = new List<IMsgManager>();
            FindAllIMsgManager(uc_to_remove, ref mm);
            foreach (var item in mm)
                item.SubscribeRemove();
        }

        /// <summary>
        /// Depth-first walk over the element tree. An element that is itself an IMsgManager is
        /// added and its own children are not searched. Panels are entered through Children,
        /// IViewContainer through ContentEle, and a UserControl only when its Content is a Panel.
        /// Any other element type ends that branch, and children that are not FrameworkElements
        /// become null and are ignored.
        /// </summary>
        private static void FindAllIMsgManager(FrameworkElement uc_to_remove, ref List<IMsgManager> lstm)
        {
            if (uc_to_remove == null) return;
            if (uc_to_remove is IMsgManager)
                lstm.Add(uc_to_remove as IMsgManager);
            else if (uc_to_remove is Panel)
            {
                foreach (var item in (uc_to_remove as Panel).Children)
                {
                    FindAllIMsgManager(item as FrameworkElement, ref lstm);
                }
            }
            else if (uc_to_remove is IViewContainer)
            {
                FindAllIMsgManager((uc_to_remove as IViewContainer).ContentEle as FrameworkElement, ref lstm);
            }
            else if (uc_to_remove is UserControl && (uc_to_remove as UserControl).Content is Panel)
            {
                foreach (var item in ((uc_to_remove as UserControl).Content as Panel).Children)
                {
                    FindAllIMsgManager(item as FrameworkElement, ref lstm);
                }
            }
            else
            {
            }
        }
        /// <summary>
        /// Pre-order flattening: the item is added before its ele_childs, recursively, so a parent
        /// always precedes its descendants. A null list is created on the first call and handed
        /// back through ref, and a null item adds nothing.
        /// </summary>
        public static void FindAllUIItem(this uiitem_base uiitem, ref List<uiitem_base> lstm)
        {
            if (uiitem == null) return;
            if (lstm == null)
                lstm = new List<uiitem_base>();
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
        /// Three bytes are read as opaque R, G, B; four bytes as A, R, G, B with alpha first. For
        /// example, {255,0,0} is opaque red and {128,255,0,0} is half-transparent red. Null,
        /// shorter or longer arrays give Transparent.
        /// </summary>
        public static System.Windows.Media.Color ToColor(this byte[] uiitem)
        {
            if (uiitem == null || uiitem.Length < 3)
                return Colors.Transparent;
            else if (uiitem.Length == 3)
                return System.Windows.Media.Color.FromRgb(uiitem[0], uiitem[1], uiitem[2]);
            else if (uiitem.Length == 4)
                return System.Windows.Media.Color.FromArgb(uiitem[0], uiitem[1], uiitem[2], uiitem[3]);
            else
                return Colors.Transparent;
        }

        /// <summary>
        /// Three bytes give an opaque colour with alpha 255 and four bytes are read alpha first, as
        /// in ToColor. Null or fewer than three bytes give Black, while five or more give
        /// Transparent.
        /// </summary>
        public static System.Drawing.Color ToColorGdi(this byte[] uiitem)
        {
            if (uiitem == null || uiitem.Length < 3)
                return System.Drawing.Color.Black;
            else if (uiitem.Length == 3)
                return System.Drawing.Color.FromArgb(255, uiitem[0], uiitem[1], uiitem[2]);
            else if (uiitem.Length == 4)
                return System.Drawing.Color.FromArgb(uiitem[0], uiitem[1], uiitem[2], uiitem[3]);
            else
                return System.Drawing.Color.Transparent;
        }
        /// <summary>
        /// Splits on commas and parses each part as a byte, so "255,0,0" gives opaque red. A part
        /// above 255 or not numeric throws. "1,2" passes the length check but yields two bytes,
        /// which the byte overload turns into Transparent.
        /// </summary>
        public static System.Windows.Media.Color ToColor(this string uiitem)
        {
            if (uiitem == null || uiitem.Length<3)
                return System.Windows.Media.Colors.Transparent;

            return uiitem.Split(',').Select(a => byte.Parse(a)).ToArray().ToColor();
        }

        /// <summary>
        /// Accepted forms: a single comma colour such as "255,0,0" gives a solid brush; a single
        /// part without a comma is treated as an image path and loaded through
        /// UI_INST.ToBitmapImg_Static with UniformToFill stretch; two or more parts separated by
        /// ';' give a two-stop linear gradient. For example, "255,0,0;0,0,255;0,0;1,1" fades from
        /// red to blue along the diagonal.
        /// </summary>
        public static System.Windows.Media.Brush ToBrush(this string uiitem)
        {
            if (uiitem == null || uiitem.Length < 3)
                return System.Windows.Media.Brushes.Transparent;
            var lst = uiitem.Split(';');
            if (lst.Length == 1)//如果只有一个就返回单色
            {
                if (string.IsNullOrEmpty(lst[0]) || lst[0].Contains(","))
                {
                    return new System.Windows.Media.SolidColorBrush(lst[0].ToColor());
                }
                else
                {
                    return new System.Windows.Media.ImageBrush(UI_INST.ToBitmapImg_Static(lst[0], -1, false)) { Stretch = System.Windows.Media.Stretch.UniformToFill };
                }
            }
            else
            {
                var c1 = lst[0].ToColor();
                var c2 = lst[1].ToColor();
                // Both points default to (0,0) when they are not supplied, so a string with only
                // two colours gives a gradient whose start and end points coincide.
                Point p1 = new Point(0, 0);
                Point p2 = new Point(0, 0);
                if (lst.Length > 2)
                {
                    // Each point part needs at least two comma-separated numbers. A missing second
                    // number throws IndexOutOfRangeException, and a number that does not parse
                    // becomes 0 through ValDb.
                    var arrpts = lst[2].Split(',');
                    p1 = new Point(arrpts[0].ValDb(), arrpts[1].ValDb());
                }
                if (lst.Length > 3)
                {
                    var arrpts = lst[3].Split(',');
                    p2 = new Point(arrpts[0].ValDb(), arrpts[1].ValDb());
                }
                var  lgb = new System.Windows.Media.LinearGradientBrush() { StartPoint= p1, EndPoint = p2};
                lgb.GradientStops = new GradientStopCollection();
                // Offsets 0 and 1 put the first colour at StartPoint and the second at EndPoint.
                lgb.GradientStops.Add(new GradientStop() { Offset = 0, Color = c1 });
                lgb.GradientStops.Add(new GradientStop() { Offset = 1, Color = c2 });
                return lgb;
            }
        }



        /// <summary>
        /// One number gives a uniform thickness, and four give left, top, right and bottom in WPF's
        /// order, for example "1,2,3,4". Two or three numbers throw IndexOutOfRangeException, and a
        /// non-integer or empty part throws FormatException. Null gives a zero thickness.
        /// </summary>
        public static System.Windows.Thickness ToThickness(this string uiitem)
        {
            if (uiitem == null)
                return new System.Windows.Thickness();

            var lst = uiitem.Split(',').Select(a => int.Parse(a)).ToArray();
            if (lst.Length ==1)
            {
                return new Thickness(lst[0]);
            }
            else
            {
                return new Thickness(lst[0], lst[1], lst[2], lst[3]);
            }
        }


        /// <summary>
        /// Same comma parsing as ToColor(string), but the fallback for null or very short text is
        /// Black instead of Transparent.
        /// </summary>
        public static System.Drawing.Color ToColorGdi(this string uiitem)
        {
            if (uiitem == null || uiitem.Length < 3)
                return System.Drawing.Color.Black;
            return uiitem.Split(',').Select(a => byte.Parse(a)).ToArray().ToColorGdi();
        }

        /// <summary>
        /// Alpha comes first, matching the four-byte input of ToColor, so the text round-trips:
        /// Colors.Red gives "255,255,0,0" and ToColor on that gives red again.
        /// </summary>
        public static string ToJoinStr(this System.Windows.Media.Color cr)
        {
            return $"{cr.A.ToString()},{cr.R.ToString()},{cr.G.ToString()},{cr.B.ToString()}";
        }
        /// <summary>
        /// GDI+ colour in the same alpha-first order, which ToColorGdi(string) reads back.
        /// </summary>
        public static string ToJoinStr(this System.Drawing.Color cr)
        {
            return $"{cr.A.ToString()},{cr.R.ToString()},{cr.G.ToString()},{cr.B.ToString()}";
        }
        /// <summary>
        /// Produces the same text as the Media ToJoinStr above.
        /// </summary>
        public static string ToBytes(this System.Windows.Media.Color cr)
        {
            return $"{cr.A},{cr.R},{cr.G},{cr.B}";
        }




        /// <summary>
        /// Copies by a Newtonsoft JSON round trip, so only members the serializer writes survive.
        /// References shared between branches come back as separate objects, and a reference back
        /// to an object already being written is left out. Because T can differ from the source
        /// type, this also maps between types whose JSON shapes match. Null gives default(T).
        /// </summary>
        public static T DeepCopy<T>(this object obj)
        {
            if (obj == null)
                return default(T);
            var json = JsonConvert.SerializeObject(
                       obj,
                       new JsonSerializerSettings()
                       {
                           ReferenceLoopHandling =
                               ReferenceLoopHandling.Ignore
                       });
            return JsonConvert.DeserializeObject<T>(json,
                  new JsonSerializerSettings()
                  {
                      ReferenceLoopHandling =
                          ReferenceLoopHandling.Ignore
                  });
        }


        /// <summary>
        /// Collects obj when it has a property whose lower-cased name equals propertyName and whose
        /// value's text is in ids. propertyName must therefore be passed in lower case, and a null
        /// value matches only when ids contains the empty string. Descent then happens only through
        /// types marked with TAttribute, following the same rules as SearchObjectsWithAttribute.
        /// </summary>
        public static List<object> SearchObjectsWithAttribute_ByProperty<TAttribute>(this object obj,string propertyName,List<string> ids) where TAttribute : Attribute
        {
            List <object> list = new List<object>();

            PropertyInfo[] properties = obj.GetType().GetProperties();
            PropertyInfo pp = properties.FirstOrDefault(a=>a.Name.ToLower() == propertyName);
            if (pp != null)
            {
                var vv = pp.GetValue(obj);
                if (ids.Contains(vv.ValStr()))
                {
                    list.Add(obj);
                }
            }

            // 检查自身类型是否有指定属性
            if (obj.GetType().GetCustomAttributes(typeof(TAttribute), true).Length == 0)
            {
                return list;
            }

           

            // Only readable class-typed properties other than string are followed. A value seen as
            // IEnumerable of object is walked item by item whatever its type. A single object is
            // followed only when the property's declared type carries TAttribute, and a collection
            // of value types, such as a list of int, is skipped.
            foreach (PropertyInfo propertyt in properties)
            {
                if (propertyt.PropertyType.IsClass && propertyt.PropertyType != typeof(string) &&
                    propertyt.GetGetMethod() != null)
                {
                    var value = propertyt.GetValue(obj);
                    if (value is IEnumerable<object> collection)
                    {
                        foreach (var item in collection)
                        {
                            var r = item.SearchObjectsWithAttribute_ByProperty<TAttribute>(propertyName, ids);
                            list.AddRange(r);
                        }
                    }
                    else
                    {
                        if (propertyt.PropertyType.GetCustomAttributes(typeof(TAttribute), true).Length > 0 &&
                            value != null)
                        {
                            var r = value.SearchObjectsWithAttribute_ByProperty<TAttribute>(propertyName, ids);
                            list.AddRange(r);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Uses Lib.Model.SearchableAttribute as the marker that allows the search to descend into
        /// a type.
        /// </summary>
        public static List<T> SearchObjectsWithAttribute<T>(this object obj)
        {
            return obj.SearchObjectsWithAttribute<T, Lib.Model.SearchableAttribute>();
        }

        /// <summary>
        /// Returns obj and every reachable object of type T, in pre-order. obj is added whenever it
        /// is a T, even when its type lacks the marker, but the search goes below it only when its
        /// type carries TAttribute. A null obj gives an empty list, because null is never a T.
        /// </summary>
        public static List<T> SearchObjectsWithAttribute<T, TAttribute>(this object obj) where TAttribute : Attribute
        {
            List<T> list = new List<T>();

            if (obj is T objT)
            {
                list.Add(objT);
            }

            // 检查自身类型是否有指定属性
            if (obj == null || obj.GetType().GetCustomAttributes(typeof(TAttribute), true).Length == 0)
            {
                return list;
            }

            {
                PropertyInfo[] properties = obj.GetType().GetProperties();

                foreach (PropertyInfo property in properties)
                {
                    if (property.PropertyType.IsClass && property.PropertyType != typeof(string)  
                        && property.GetGetMethod() != null)
                    {
                        var value = property.GetValue(obj);
                        if (value is IEnumerable<object> ) // 对应 List<uiitem_base>
                        {
                            // The collection is copied with ToList before recursing, so the walk
                            // reads a fixed list of items even if the recursion changes the source
                            // collection.
                            var collection = (value as IEnumerable<object>).ToList();
                            foreach (var item in collection)
                            {
                                var itemList = item.SearchObjectsWithAttribute<T,TAttribute>();
                                list.AddRange(itemList);
                            }
                        }
                        else
                        {
                            if (property.PropertyType.GetCustomAttributes(typeof(TAttribute), true).Length > 0 && value != null )
                            {
                                var childList = value.SearchObjectsWithAttribute<T, TAttribute>();
                                list.AddRange(childList);
                            }
                        }
                    }
                }

                return list;
            }
        }


        /// <summary>
        /// Flattens a Searchable-marked object and its marked descendants, and records each object
        /// that has an id. An object whose type lacks the marker gives an empty list, so it does
        /// not even include itself. After the walk, id_objs maps that id to the object plus
        /// everything found beneath it. For example, a parent "p" with a child "c" stores
        /// id_objs["c"] = [c, ...] and id_objs["p"] = [p, c, ...]. A repeated id keeps the entry
        /// written last.
        /// </summary>
        public static List<object> SearchObjectsWithAttribute(this object obj, ref Dictionary<string, List<object>> id_objs)
        {
            List<object> list = new List<object>();

            list.Add(obj);

            // 检查自身类型是否有指定属性
            if (obj.GetType().GetCustomAttributes(typeof(Lib.Model.SearchableAttribute), true).Length == 0)
                return new List<object>();

            {
                PropertyInfo[] properties = obj.GetType().GetProperties();
                // The id is read through GetPropertyValue with a cast to string, so a type whose
                // id property is not a string throws here; a type with no id property gives null
                // and is not recorded.
                string id = obj.GetPropertyValue<string>("id");
                foreach (PropertyInfo property in properties)
                {
                    if (property.PropertyType.IsClass && property.PropertyType != typeof(string)
                        && property.GetGetMethod() != null)
                    {
                        var value = property.GetValue(obj);
                        if (value is IEnumerable<object>) // 对应 List<uiitem_base>
                        {
                            var collection = (value as IEnumerable<object>).ToList();
                            foreach (var item in collection)
                            {
                                var itemList = item.SearchObjectsWithAttribute(ref id_objs);
                                list.AddRange(itemList);
                            }
                        }
                        else
                        {
                            if (property.PropertyType.GetCustomAttributes(typeof(Lib.Model.SearchableAttribute), true).Length > 0 && value != null)
                            {
                                var childList = value.SearchObjectsWithAttribute(ref id_objs);
                                list.AddRange(childList);
                            }
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(id))
                    id_objs[id] = list; //存储ID和对象的字典

                return list;
            }
        }

        /// <summary>
        /// Matches on the short type Name without the namespace, so "Image" matches every class
        /// named Image. As in the other searches, an object can match without the marker, but
        /// descent needs TAttribute on its type.
        /// </summary>
        public static List<object> SearchObjectsWithAttribute<TAttribute>(this object obj,List<string> typenames) where TAttribute : Attribute
        {
            List<object> list = new List<object>();

            if (typenames.Contains(obj.GetType().Name))
            {
                list.Add(obj);
            }

            // 检查自身类型是否有指定属性
            if (obj.GetType().GetCustomAttributes(typeof(TAttribute), true).Length == 0)
            {
                return list;
            }

            {
                PropertyInfo[] properties = obj.GetType().GetProperties();

                foreach (PropertyInfo property in properties)
                {
                    if (property.PropertyType.IsClass && property.PropertyType != typeof(string)
                        && property.GetGetMethod() != null)
                    {
                        var value = property.GetValue(obj);
                        if (value is IEnumerable<object> collection)
                        {
                            foreach (var item in collection)
                            {
                                var itemList = item.SearchObjectsWithAttribute<TAttribute>(typenames);
                                list.AddRange(itemList);
                            }
                        }
                        else
                        {
                            if (property.PropertyType.GetCustomAttributes(typeof(TAttribute), true).Length > 0 && value != null)
                            {
                                var childList = value.SearchObjectsWithAttribute<TAttribute>(typenames);
                                list.AddRange(childList);
                            }
                        }
                    }
                }

                return list;
            }
        }



        /// <summary>
        /// Builds a "name : value" listing of all public properties, joined by CRLF. Non-blank
        /// values come first, then longer values before shorter ones, then text order. For example,
        /// values "abc", "" and "zz" list as abc, zz and then the blank one. A null property value
        /// is shown as empty.
        /// </summary>
        public static string ToPropertyValueString(this object obj)
        {
            Type type = obj.GetType();

            PropertyInfo[] properties = type.GetProperties();

            String strout = "";

            var lst = new List<PropNameValue<string, string>>();

            foreach (PropertyInfo property in properties)
            {
                string propertyName = property.Name;
                object pvalue = property.GetValue(obj);
                var value_text = pvalue == null ? "" : pvalue.ToString();

                string str = $"{propertyName}: {value_text}{Environment.NewLine}";
                strout += str;
                lst.Add(new PropNameValue<string, string>(propertyName, value_text.ToString()));
            }

            // Whitespace-only values fall into the blank group even though they have a length, so
            // they sort after every non-blank value.
            lst = lst.OrderBy(a => string.IsNullOrWhiteSpace(a.pvalue) ? 2 : 1).
                ThenByDescending(a => a.pvalue.Length).
                ThenBy(a => a.pvalue).
                ToList();

            strout = string.Join("\r\n", lst.Select(a => a.pname + " : " + a.pvalue).ToList());

            return strout;
        }

        /// <summary>
        /// The MemoryStream is left open because GDI+ needs the source stream for as long as the
        /// image lives; disposing the returned image is the caller's job. Null bytes throw from the
        /// MemoryStream constructor, and data that is not an image throws from FromStream.
        /// </summary>
        public static System.Drawing.Image ToBitmap(this byte[] bs)
        {
            MemoryStream ms = new MemoryStream(bs);
            var img = System.Drawing.Image.FromStream(ms);
            return img;
        }




        /// <summary>
        /// Copies only public properties whose name and exact type match, and the copy is shallow.
        /// Properties that cannot be read throw; ones that cannot be written are skipped.
        /// </summary>
        public static T ConvertTo<T>(this object paramInstance) where T : new()
        {
            // 获取泛型类型T的类型信息  
            Type typeT = typeof(T);

            // 获取要转换的实例的类型信息  
            Type instanceType = paramInstance.GetType();

            // 创建泛型类型T的新实例  
            T targetInstance = new T();

            // 遍历要转换的实例的所有属性  
            foreach (var prop in instanceType.GetProperties())
            {
                // 获取泛型类型T中与当前属性同名的属性  
                var targetProp = typeT.GetProperty(prop.Name);

                // 如果泛型类型T中存在同名属性且属性类型相同，则进行赋值操作  
                if (targetProp != null && targetProp.CanWrite && targetProp.PropertyType == prop.PropertyType)
                {
                    // 获取当前属性的值  
                    object val = prop.GetValue(paramInstance);

                    // 将当前属性的值赋给泛型类型T的新实例的同名属性  
                    targetProp.SetValue(targetInstance, val);
                }
            }

            // 返回转换后的泛型类型T的新实例  
            return targetInstance;
        }


        /// <summary>
        /// Plain text replacement on the serialized JSON, so str1 can match property names and
        /// punctuation as well as values; for example, replacing "id" would also rename the "id"
        /// key. The result is a new object and item is unchanged. Quote or backslash characters in
        /// str2 go into the JSON unescaped, and JSON that no longer parses throws during
        /// deserialization.
        /// </summary>
        public static System.uiitem_base Replace(this System.uiitem_base item, string str1, string str2)
        {
            var str = Newtonsoft.Json.JsonConvert.SerializeObject(item);
            str = str.Replace(str1, str2);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<System.uiitem_base>(str);


        }

        /// <summary>
        /// Takes the arguments as search and replacement pairs: strs[0] becomes strs[1], strs[2]
        /// becomes strs[3], and so on. A trailing unpaired string is ignored and a null replacement
        /// counts as empty. Pairs run in order, so later pairs see text produced by earlier ones.
        /// </summary>
        public static System.uiitem_base Replace(this System.uiitem_base item, params string[] strs)
        {
            var str = Newtonsoft.Json.JsonConvert.SerializeObject(item);
            int idx = 0;
            while (idx < strs.Length - 1)
            {
                // Backslashes in the replacement are doubled so they stay valid inside JSON
                // strings. For example, a path written as C:\pics is inserted as C:\\pics and
                // reads back with one backslash. A null or empty search string makes
                // string.Replace throw.
                str = str.Replace(strs[idx], (strs[idx + 1]??"").Replace("\\", @"\\"));
                idx += 2;
            }
            return Newtonsoft.Json.JsonConvert.DeserializeObject<System.uiitem_base>(str);


        }

        /// <summary>
        /// Gives every uiitem_base reachable through Searchable-marked types, including item itself
        /// because it is a uiitem_base, a new GUID id. The tree is changed in place and the same
        /// instance is returned, so a copy made with Replace or DeepCopy stops sharing ids with its
        /// source.
        /// </summary>
        public static System.uiitem_base Replace_all_ui_id(this System.uiitem_base item)
        {
            {
                var ll = item.SearchObjectsWithAttribute<uiitem_base, Lib.Model.SearchableAttribute>();
                foreach (var item1 in ll)
                    item1.id = Guid.NewGuid().ToString();
            }
            return item;
        }

        /// <summary>
        /// Finds a public instance property by exact, case-sensitive name; a null object or a
        /// missing property gives default(T). The final cast unboxes, so an int property read as
        /// long throws InvalidCastException, and a null value read as a value type throws
        /// NullReferenceException.
        /// </summary>
        public static T GetPropertyValue<T>(this object obj, string propertyName)
        {
            if (obj == null)
            {
                return default(T);
            }

            Type type = obj.GetType();
            PropertyInfo propertyInfo = type.GetProperty(propertyName);

            if (propertyInfo == null)
            {
                return default(T);
            }

            object value = propertyInfo.GetValue(obj);
            return (T)value;
        }



        /// <summary>
        /// Climbs the logical Parent chain, not the visual tree, so an element inside a template or
        /// hosted where Parent is null gives null. The climb also ends with null at the first
        /// parent that is not a FrameworkElement.
        /// </summary>
        public static Window ParentWindow(this FrameworkElement grid)
        {
            if (grid == null)
            {
                return null;
            }
            if (grid.Parent is Window)
            {
                return (Window)grid.Parent;
            }
            return ParentWindow(grid.Parent as FrameworkElement);
        }

        /// <summary>
        /// Swaps width and height when the live-view rotation flag in the local config is set; for
        /// example, 1920x1080 becomes 1080x1920. Otherwise the size comes back unchanged.
        /// </summary>
        public static System.Drawing.Size RotateFlipSizeLive(this System.Drawing.Size size)
        {
            System.Drawing.Size rsz = size;
            if (GlobalInfo.curr_localcfg.curr_live_rotate_needchange)
            {
                rsz = new System.Drawing.Size(size.Height, size.Width);
            }
            return rsz;
        }
        /// <summary>
        /// Same swap as RotateFlipSizeLive, driven by the photo rotation flag instead.
        /// </summary>
        public static System.Drawing.Size RotateFlipSizePho(this System.Drawing.Size size)
        {
            System.Drawing.Size rsz = size;
            if (GlobalInfo.curr_localcfg.curr_pho_rotate_needchange)
            {
                rsz = new System.Drawing.Size(size.Height, size.Width);
            }
            return rsz;
        }



        /// <summary>
        /// Euclid's algorithm. For example, for 1920 and 1080: 1920 % 1080 = 840, 1080 % 840 = 240,
        /// 840 % 240 = 120 and 240 % 120 = 0, so the result is 120. Both arguments zero give 0.
        /// </summary>
        static int GreatestCommonDivisor(int a, int b) { while (b != 0) { int temp = b; b = a % b; a = temp; } return a; }

        /// <summary>
        /// Reduces two numbers to their simplest ratio, so 1920 and 1080 give {16, 9}. Signs are
        /// dropped, so -4 and 6 give {2, 3}. A zero second value returns the inputs unchanged
        /// before any division, because the divisor could otherwise be 0 when both are zero.
        /// </summary>
        public static int[] CalculateRatio(int num1, int num2)
        {
            if (num2 == 0)
                return new int[] { num1, num2 };
            int gcd = GreatestCommonDivisor(Math.Abs(num1), Math.Abs(num2));
            int ratio1 = Math.Abs(num1) / gcd;
            int ratio2 = Math.Abs(num2) / gcd;
            return new int[]{ratio1, ratio2}; 
        }


        /// <summary>
        /// 使用反射移除按钮单击事件
        /// </summary>
        /// <param name="b"></param>
        public static void RemoveClickEvent(this Button b)
        {
            // Reads UIElement's non-public EventHandlersStore through reflection and asks it for
            // every handler attached to Button.ClickEvent on this button, then removes each one. A
            // null store means no handler was ever added. Handlers on ancestors and class handlers
            // are not touched. The code depends on non-public WPF member names.
            object store = typeof(UIElement).GetProperty("EventHandlersStore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b, null);
            if (store == null) return;
            var handlers = (RoutedEventHandlerInfo[])store.GetType().GetMethod("GetRoutedEventHandlers", BindingFlags.Public | BindingFlags.Instance).Invoke(store, new object[] { Button.ClickEvent });
            if (handlers == null) return;
            foreach (var h in handlers) b.RemoveHandler(Button.ClickEvent, h.Handler);
        }

        /// <summary>
        /// Blank text is returned as it is. When both flags are set, upper case wins because it is
        /// applied last. Both conversions use the current culture's casing rules.
        /// </summary>
        public static string UpperLower(this string str, bool is_lower, bool is_upper)
        {
            if (string.IsNullOrWhiteSpace(str)) return str;
            {
                if (is_lower)
                    str = str.ToLower();
                if (is_upper)
                    str = str.ToUpper();
            }
            return str;
        }
        /// <summary>
        /// 函数功能：限于Canvas内：获取控件的缩放比例，直到指定的控件名
        ///解决1在元素使用scale进行缩放时有用
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static double GetScaleXToTargetByRenderTransform(this FrameworkElement element, string stopAtElementName = "gridroot")
        {
            double scale = 1;

            if (element.Name == stopAtElementName)
                return scale;

            if (element.RenderTransform != null)
            {
                // 检查是否为TransformGroup  
                if (element.RenderTransform is TransformGroup transformGroup)
                {
                    foreach (var transform in transformGroup.Children)
                    {
                        if (transform is ScaleTransform scaleTransform)
                        {
                            scale *= scaleTransform.ScaleX;
                            break;
                        }
                    }
                }
                else if (element.RenderTransform is ScaleTransform scaleTransform) // 检查是否直接为ScaleTransform  
                {
                    scale *= scaleTransform.ScaleX;
                }
            }

            // 检查父元素  
            if (element.Parent is FrameworkElement parentElement)
            {
                scale *= parentElement.GetScaleXToTargetByRenderTransform(stopAtElementName);
            }

            return scale;
        }
        /// <summary>
        /// Computes the same product as GetScaleXToTargetByRenderTransform: it reads
        /// RenderTransform scale factors up the logical Parent chain, and no Viewbox scaling enters
        /// the result.
        /// </summary>
        public static double GetScaleXToTargetByViewbox(this FrameworkElement element, string stopAtElementName = "gridroot")
        {
            double scale = 1;

            if (element.Name == stopAtElementName)
                return scale;

            if (element.RenderTransform != null)
            {
                // 检查是否为TransformGroup  
                if (element.RenderTransform is TransformGroup transformGroup)
                {
                    foreach (var transform in transformGroup.Children)
                    {
                        if (transform is ScaleTransform scaleTransform)
                        {
                            scale *= scaleTransform.ScaleX;
                            break;
                        }
                    }
                }
                else if (element.RenderTransform is ScaleTransform scaleTransform) // 检查是否直接为ScaleTransform  
                {
                    scale *= scaleTransform.ScaleX;
                }
            }

            // 检查父元素  
            if (element.Parent is FrameworkElement parentElement)
            {
                scale *= parentElement.GetScaleXToTargetByViewbox(stopAtElementName);
            }

            return scale;
        }


        /// <summary>
        /// 假装修改图片，然后刷新，不读取cache。
        /// </summary>
        /// <param name="ui"></param>
        /// <returns></returns>
        public static bool do_update_imgsource_nocache(this System.uiitem_base ui,out string msg)
        {
            // The cache entry keyed by the absolute form of the item's formatted background-image
            // path is removed before do_update_imgsource runs, so the refresh comes after the
            // removal.
            var fff = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(ui.GetBgImgPath(null), ""));
            UI_INST.bitmap_img_dict_cache.Remove(fff);

            return do_update_imgsource(ui, out msg);
        }

        /// <summary>
        /// 假装修改图片，然后刷新，不读取cache。
        /// </summary>
        /// <param name="ui"></param>
        /// <returns></returns>
        public static bool do_update_imgsource_nocache_uwp(this System.uiitem_base ui, GlobalInfoInst ginfo = null)
        {
            // With no ginfo, the global instance is used. The key is removed from both UWP caches,
            // the weak and the strong one, before the refresh.
            if (ginfo == null) ginfo = GlobalInfo.Instance;
            var fff = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(ui.GetBgImgPath(ginfo),"", ginfo));
            PhotoApp.UI_INST_Uwp.bitmap_img_dict_cache_uwp.Remove(fff);
            PhotoApp.UI_INST_Uwp.bitmap_img_dict_cache_uwp_strong.Remove(fff);

            return do_update_imgsource_uwp(ui, ginfo);
        }



        /// <summary>
        /// 刷新图片uiitem的imgsource
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool do_update_imgsource(this System.uiitem_base ui, out string msg)
        {
            // Looks up the element and the item registered under ui.id, and loads the image from
            // the registered item, not from ui. An unregistered id gives false with an empty msg.
            // A container element has its image found through GetContent_Image. A plain Image is
            // loaded directly, and for any other element the first element registered under
            // ui.uicode is tried as an Image. Exceptions are logged, copied into msg and give
            // false.
            msg = "";
            try
            {
                if (!UI_INST.uielement_uiitem_id_fe.ContainsKey(ui.id))
                {
                    return false;
                }
                FrameworkElement fe = UI_INST.uielement_uiitem_id_fe[ui.id];
                uiitem_base uichd = UI_INST.uielement_uiitem_id_item[ui.id];
                IViewContainer vc = null;
                if (fe is IViewContainer)
                {
                    vc = fe as IViewContainer;
                }
                else if (vc == null && fe is IViewContainer)
                {
                    vc = (fe as IViewContainer).ContentEle as IViewContainer;
                }
                else
                {
                    if (fe is System.Windows.Controls.Image)
                    {
                        UI_INST.GetBgImg(uichd, fe as System.Windows.Controls.Image);
                    }
                    else
                    {
                        System.Windows.Controls.Image img = UI_INST.GetFeContent(ui.uicode).FirstOrDefault() as System.Windows.Controls.Image;
                        UI_INST.GetBgImg(uichd, img);
                    }
                    return true;
                }

                // A container whose content, at one or two levels, is not an Image gives false
                // with a not-found message.
                var img1 = vc.GetContent_Image();
                if (img1 == null)
                {
                    msg = "对象未找到";
                    return false;
                }
                else
                {
                    UI_INST.GetBgImg(uichd, img1);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                msg = ex.Message;
                return false;
            }
        }





        /// <summary>
        /// 刷新图片uiitem的imgsource
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="ginfo"></param>
        /// <returns></returns>
        public static bool do_update_imgsource_uwp(this System.uiitem_base ui, GlobalInfoInst ginfo = null)
        {
            // UWP counterpart of do_update_imgsource that uses the UI_INST_Uwp registries. A
            // UC_GifImage gets its Source set to the item's absolute file_path instead of being
            // loaded through GetBgImg_Uwp. An unregistered id, a missing uicode element or an
            // unknown content type gives false, and exceptions are logged and give false.
            string msg = "";
            try
            {
                if (ginfo == null) ginfo = GlobalInfo.Instance;
                if (!PhotoApp.UI_INST_Uwp.uielement_uiitem_id_fe.ContainsKey(ui.id))
                {
                    return false;
                }
                global::Windows.UI.Xaml.FrameworkElement fe = PhotoApp.UI_INST_Uwp.uielement_uiitem_id_fe[ui.id];
                uiitem_base uichd = PhotoApp.UI_INST_Uwp.uielement_uiitem_id_item[ui.id];
                IViewContainer vc = null;
                if (fe is IViewContainer)
                {
                    vc = fe as IViewContainer;
                }
                else if (vc == null && fe is IViewContainer)
                {
                    vc = (fe as IViewContainer).ContentEle as IViewContainer;
                }
                else
                {
                    if (fe is global::Windows.UI.Xaml.Controls.Image)
                    {
                        PhotoApp.UI_INST_Uwp.GetBgImg_Uwp(uichd, fe as global::Windows.UI.Xaml.Controls.Image, ginfo);
                    }
                    else
                    {
                        global::Windows.UI.Xaml.FrameworkElement img = PhotoApp.UI_INST_Uwp.GetFeContent_Uwp(ui.uicode).FirstOrDefault();
                        if (img == null) return false;
                        // The first element registered for the uicode is resolved through
                        // try_get_container before its type is tested.
                        img = PhotoApp.UI_INST_Uwp.try_get_container(img);
                        if (img is global::Windows.UI.Xaml.Controls.Image) PhotoApp.UI_INST_Uwp.GetBgImg_Uwp(uichd, img as global::Windows.UI.Xaml.Controls.Image, ginfo);
                        else if (img is PhotoApp.UC_Uwp.UC_GifImage) (img as PhotoApp.UC_Uwp.UC_GifImage).Source = FileNameHelper.absolutePath(ui.file_path);
                    }
                    return true;
                }

                var img1 = vc.GetContent_Image_uwp();
                if (img1 != null)
                {
                    PhotoApp.UI_INST_Uwp.GetBgImg_Uwp(uichd, img1, ginfo);
                    return true;
                }
                else
                {
                    // When the container's content is not an Image at either level, its direct
                    // ContentEle is tried as an Image and then as a UC_GifImage.
                    if (vc.ContentEle is global::Windows.UI.Xaml.Controls.Image)
                    {
                        PhotoApp.UI_INST_Uwp.GetBgImg_Uwp(uichd, vc.ContentEle as global::Windows.UI.Xaml.Controls.Image, ginfo);
                        return true;
                    }
                    else if (vc.ContentEle is PhotoApp.UC_Uwp.UC_GifImage)
                    {
                        (vc.ContentEle as PhotoApp.UC_Uwp.UC_GifImage).Source = FileNameHelper.absolutePath(ui.file_path);
                        return true;
                    }
                    else return false;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                msg = ex.Message;
                return false;
            }
        }



        /// <summary>
        /// Looks at most two levels deep: the container's ContentEle when it is an Image, or the
        /// ContentEle of a nested IViewContainer. Deeper nesting or any other content gives null.
        /// </summary>
        public static System.Windows.Controls.Image GetContent_Image(this IViewContainer vc)
        {
            try
            {
                if (vc == null) return null;
                System.Windows.Controls.Image img = null;
                if (vc.ContentEle is System.Windows.Controls.Image)
                    img = vc.ContentEle as System.Windows.Controls.Image;
                else if (vc.ContentEle is IViewContainer)
                    img = (vc.ContentEle as IViewContainer).ContentEle as System.Windows.Controls.Image;
                else
                {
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
        /// Same two-level lookup as GetContent_Image, for Windows.UI.Xaml Image elements.
        /// </summary>
        public static global::Windows.UI.Xaml.Controls.Image GetContent_Image_uwp(this IViewContainer vc)
        {
            try
            {
                if (vc == null) return null;
                global::Windows.UI.Xaml.Controls.Image img = null;
                if (vc.ContentEle is global::Windows.UI.Xaml.Controls.Image)
                    img = vc.ContentEle as global::Windows.UI.Xaml.Controls.Image;
                else if (vc.ContentEle is IViewContainer)
                    img = (vc.ContentEle as IViewContainer).ContentEle as global::Windows.UI.Xaml.Controls.Image;
                else {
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
        /// 把data字段早json里取出来，用来给initdata赋值
        /// </summary>
        /// <param name="jsonElement"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static JsonElement GetPropertySafe(this JsonElement jsonElement, string key)
        {
            // Never throws for a missing key. Null and Undefined elements come back as they are. A
            // missing key gives a default JsonElement, whose ValueKind is Undefined, so chained
            // calls such as root.GetPropertySafe("data").GetPropertySafe("x") keep yielding
            // Undefined. A non-object element makes TryGetProperty throw
            // InvalidOperationException, and the catch then returns the element itself.
            try
            {
                if (jsonElement.ValueKind == JsonValueKind.Null)
                    return jsonElement;
                if (jsonElement.ValueKind == JsonValueKind.Undefined)
                    return jsonElement;
                JsonElement ele;
                if (!jsonElement.TryGetProperty(key, out ele)) return ele;
                return jsonElement.GetProperty(key);
            }
            catch (Exception ex)
            {
                return jsonElement;
            }
        }



        /// <summary>
        /// 取出文件后缀
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string GetDotTail(this string input)
        {
            // Returns the text from the last dot onward, dot included, so "a.b.jpg" gives ".jpg".
            // Blank input or text without a dot gives an empty string. The search covers the whole
            // string, so a dot in a folder name counts when the file name has none.
            if (string.IsNullOrWhiteSpace(input)) return string.Empty;
            int mmp = input.LastIndexOf(".");
            if (mmp == -1) return string.Empty;
            else return input.Substring(mmp);
        }


        public static string ToJsonStr(this object obj)
        {
            // Null gives an empty string rather than the JSON literal null.
            if (obj == null) return string.Empty;
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// The key is tried first as an id and then as a uicode, so an id match wins. False
        /// collapses the elements, which frees their layout space, rather than hiding them. For a
        /// uicode, each element is awaited in turn on its own dispatcher. A key found in neither
        /// registry does nothing.
        /// </summary>
        public static async Task UpdateUI_Visible(this string idOrCode, bool visible)
        {
            var key = idOrCode;
            if (UI_INST.uielement_uiitem_id_fe.ContainsKey(key))
            {

                FrameworkElement s = UI_INST.uielement_uiitem_id_fe[key];
                await s.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {

                        s.Visibility = visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }));
            }


            else if (UI_INST.uielement_uiitem_uicode_fe.ContainsKey(key))
            {
                var ss = UI_INST.uielement_uiitem_uicode_fe[key];
                foreach (FrameworkElement s in ss)
                {
                    await s.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {

                            s.Visibility = visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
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
        /// The Get overloads read a dictionary without throwing on a null key, a null dictionary or
        /// a missing key; this one returns null in those cases.
        /// </summary>
        public static System.uiitem_base Get(this Dictionary<string, System.uiitem_base> dict, string key)
        {
            if (key == null) return null;
            if (dict == null) return null;
            if (!dict.ContainsKey(key)) return null;
            return dict[key];
        }
        public static FrameworkElement Get(this Dictionary<FrameworkElement, FrameworkElement> dict, FrameworkElement key)
        {
            if (key == null) return null;
            if (dict == null) return null;
            if (!dict.ContainsKey(key)) return null;
            return dict[key];
        }
        public static global::Windows.UI.Xaml.FrameworkElement Get(this Dictionary<global::Windows.UI.Xaml.FrameworkElement, global::Windows.UI.Xaml.FrameworkElement> dict, global::Windows.UI.Xaml.FrameworkElement key)
        {
            if (key == null) return null;
            if (dict == null) return null;
            if (!dict.ContainsKey(key)) return null;
            return dict[key];
        }
        /// <summary>
        /// A missing entry and a stored 0 both give 0 and cannot be told apart.
        /// </summary>
        public static int Get(this Dictionary<string, int> dict, string key)
        {
            if (key == null) return 0;
            if (dict == null) return 0;
            if (!dict.ContainsKey(key)) return 0;
            return dict[key];
        }
        /// <summary>
        /// The fallback is a new empty array on each call, while a found entry returns the stored
        /// array itself, so writes into it change the dictionary's data.
        /// </summary>
        public static int[] Get(this Dictionary<string, int[]> dict, string key)
        {
            if (key == null) return new int[0];
            if (dict == null) return new int[0];
            if (!dict.ContainsKey(key)) return new int[0]; 
            return dict[key];
        }
        /// <summary>
        /// Unlike the other overloads, there is no null check on the dictionary, so a null
        /// dictionary throws NullReferenceException; a missing key gives false.
        /// </summary>
        public static bool Get(this Dictionary<int, bool> dict, int key)
        {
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



        /// <summary>
        /// A found entry returns the stored list, so adding to it changes the dictionary's
        /// contents. The empty fallback is a new list that is not stored, so items added to it are
        /// lost.
        /// </summary>
        public static List<FrameworkElement> Get(this Dictionary<string, List<FrameworkElement>> dict, string key)
        {
            if (key == null) return new List<FrameworkElement>();
            if (dict == null) return new List<FrameworkElement>();
            if (!dict.ContainsKey(key)) return new List<FrameworkElement>();
            return dict[key];
        }
        public static List<global::Windows.UI.Xaml.FrameworkElement> Get(this Dictionary<string, List<global::Windows.UI.Xaml.FrameworkElement>> dict, string key)
        {
            if (key == null) return new List<global::Windows.UI.Xaml.FrameworkElement>();
            if (dict == null) return new List<global::Windows.UI.Xaml.FrameworkElement>();
            if (!dict.ContainsKey(key)) return new List<global::Windows.UI.Xaml.FrameworkElement>();
            return dict[key];
        }

        public static FrameworkElement Get(this Dictionary<string, FrameworkElement> dict, string key)
        {
            if (key == null) return null;
            if (dict == null) return null;
            if (!dict.ContainsKey(key)) return null;
            return dict[key];
        }
        public static global::Windows.UI.Xaml.FrameworkElement Get(this Dictionary<string, global::Windows.UI.Xaml.FrameworkElement> dict, string key)
        {
            if (key == null) return null;
            if (dict == null) return null;
            if (!dict.ContainsKey(key)) return null;
            return dict[key];
        }


        /// <summary>
        /// A missing key gives an empty string rather than null, so the result can be used without
        /// a null check.
        /// </summary>
        public static string Get(this Dictionary<string, string> dict, string key)
        {
            if (key == null) return string.Empty;
            if (dict == null) return string.Empty;
            if (!dict.ContainsKey(key)) return string.Empty;
            return dict[key];
        }

        /// <summary>
        /// Same rule as the other list overloads: the stored list on a hit, a fresh empty list that
        /// is not stored on a miss.
        /// </summary>
        public static List<uiitem_base> Get(this Dictionary<string, List<uiitem_base>> dict, string key)
        {
            if (key == null) return new List<uiitem_base>();
            if (dict == null) return new List<uiitem_base>();
            if (!dict.ContainsKey(key)) return new List<uiitem_base>();
            return dict[key];
        }

        /// <summary>
        /// 尝试移动文件，尝试times次
        /// log info
        /// </summary>
        /// <param name="fFrom"></param>
        /// <param name="fTo"></param>
        /// <param name="tryTime"></param>
        /// <param name="trySleep"></param>
        /// <returns></returns>
        public static bool Try_Move_To(this string fFrom, string fTo, int tryTime = 3, int trySleep = 500)
        {
            // Blocks the calling thread. An existing target is deleted first through Try_Delete,
            // which has its own retries and sleeps, then the target folder is ensured and
            // File.Move runs. Any failure is logged at info level and retried after trySleep. With
            // the defaults, that is 3 tries with up to 1000 ms of sleeping between them. A tryTime
            // of 0 returns false without trying.
            for (int i = 0; i < tryTime; i++)
            {
                if (i > 0)
                {
                    Loger.info($"文件重命名时发生了异常，准备{trySleep}ms后重新尝试");
                    Thread.Sleep(trySleep);
                }
                try
                {
                    if (File.Exists(fTo))
                    {
                        fTo.Try_Delete();
                    }
                    FileNameHelper.CheckDir(fTo);
                    File.Move(fFrom, fTo);
                    Loger.info($"第{i + 1}次尝试文件重命名成功，到目标文件：" + fTo);
                    return true;
                }
                catch (Exception ex)
                {
                    Loger.info("文件重命名时发生了异常：" + ex);
                }
            }
            return false;
        }

        /// <summary>
        /// 尝试删除文件，尝试times次
        /// log info
        /// </summary>
        /// <param name="fFrom"></param>
        /// <param name="tryTime"></param>
        /// <param name="trySleep"></param>
        /// <returns></returns>
        public static bool Try_Delete(this string fFrom, int tryTime = 3, int trySleep = 500)
        {
            // A blank path or a file that does not exist counts as success: the call logs and
            // returns true without any deletion.
            if (string.IsNullOrWhiteSpace(fFrom) || !File.Exists(fFrom))
            {
                Loger.info("文件不存在，不需要删除：" + fFrom);
                return true;
            }
            // Each failure is logged at error level and retried after trySleep. The method returns
            // false only after all tryTime attempts have failed, so the defaults sleep up to 1000
            // ms in total.
            for (int i = 0; i < tryTime; i++)
            {
                if (i > 0)
                {
                    Loger.info($"文件删除时发生了异常，准备{trySleep}ms后重新尝试");
                    Thread.Sleep(trySleep);
                }
                try
                {
                    File.Delete(fFrom);
                    Loger.info($"第{i + 1}次尝试文件删除成功：" + fFrom);
                    return true;
                }
                catch (Exception ex)
                {
                    Loger.error("文件删除时发生了异常：" + ex);
                }
            }
            return false;
        }



        /// <summary>
        /// 把对象中的字符串取出来
        /// 例如：var bgimgName = uiitem_sample.GetValueByJsonKey("file_name");
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetValueByJsonKey(this object ele , string key)
        {
            // Serializes the object as indented JSON and finds the first line, at any depth, that
            // contains the quoted key followed by a colon. It returns the text after the first
            // colon with the trailing comma and surrounding quotes trimmed. For example,
            // "file_name": "a.png", gives a.png. No matching line gives null.
            var strArr = Regex.Split(JsonConvert.SerializeObject(ele, Newtonsoft.Json.Formatting.Indented),
    "\r\n");
            var lllineBgImg = strArr.FirstOrDefault(a => a.Contains("\"" + key + "\":"));

            if (!string.IsNullOrWhiteSpace(lllineBgImg))
            {
                var idx = lllineBgImg.IndexOf(':');
                if (idx > -1)
                {
                    // The value is cut out of raw JSON text, so escapes stay escaped: a stored
                    // path shows its backslashes doubled. A key whose value is an object or an
                    // array gives just "{" or "[".
                    lllineBgImg = lllineBgImg.Substring(idx).Trim().TrimStart(':').Trim().TrimEnd(',').Trim().Trim('"');
                }
            }
            return lllineBgImg;
        }





        #region checkUi_DispatcherTimer


        /// <summary>
        /// State for the modern UI batching queue. It is written from worker threads and drained by
        /// the timer on the interface thread, under lst_fe_to_visible_lock.
        /// </summary>
        private static readonly object lst_fe_to_visible_lock = new object();
        /// <summary>
        /// The drain timer; it is created once, inside check_ui_timer, on the main window's thread.
        /// </summary>
        private static global::Windows.UI.Xaml.DispatcherTimer particleTimer = null;
        /// <summary>
        /// Tick period of the drain timer, in milliseconds.
        /// </summary>
        private static int ui_DispatcherTimer_interval = 5;
        /// <summary>
        /// Slots for queued actions. It stays null until check_ui_timer runs, and that null is what
        /// sends begin_do_ui to direct dispatch.
        /// </summary>
        private static Action[] lst_fe_to_visible = null;
        private static Action[] lst_fe_to_visible_tmp = null;
        /// <summary>
        /// Number of filled slots, which is also the next slot to write. Producers raise it and the
        /// drain resets it to 0, both under lst_fe_to_visible_lock.
        /// </summary>
        private static int lst_fe_to_visible_idx = 0;
        /// <summary>
        /// Capacity of the queue arrays. begin_do_ui falls back to direct dispatch once the index
        /// reaches it.
        /// </summary>
        private static int lst_fe_to_visible_idx_max = 2000;
        /// <summary>
        /// True while a tick is running queued actions; it makes overlapping ticks return early.
        /// </summary>
        private static bool check_ui_timer_going = false;
        /// <summary>
        /// Set once check_ui_timer has passed its main-window check, so later calls return
        /// immediately.
        /// </summary>
        private static bool check_ui_timer_init = false;
        #endregion
        /// <summary>
        /// Shared table used only as an evaluator through Compute in Calc and CalcStr; it never
        /// holds rows.
        /// </summary>
        private static DataTable dt = new DataTable();


        /// <summary>
        /// Paired by position with compare_type_arr_sign: Same with "=", SameNot with "&lt;&gt;",
        /// Larger with "&gt;", LargerSame with "&gt;=", Smaller with "&lt;" and SmallerSame with
        /// "&lt;=".
        /// </summary>
        private static List<comppare_type> compare_type_arr = new List<comppare_type>() { 
            comppare_type.Same, comppare_type.SameNot,comppare_type.Larger,
            comppare_type.LargerSame,comppare_type.Smaller,comppare_type.SmallerSame };
        /// <summary>
        /// Operator strings in the same order as compare_type_arr, so the same index gives a type
        /// and its sign; "&lt;&gt;" is the not-equal operator of DataTable expression syntax.
        /// </summary>
        private static List<string> compare_type_arr_sign = new List<string>() { "=", "<>", ">",">=","<","<=" };

    }



}
