/*
 * Handles template events that set, lower or raise a print count shown in a count control's text
 * box, and the event that composes the print image. Each count handler resolves the target UI
 * code, takes the first UI item registered under it, and finds the control either directly or as
 * an IViewContainer's ContentEle. The WPF handlers use UI_INST and StaticTool.do_ui, and the _uwp
 * twins use UI_INST_Uwp and begin_do_ui. EVENT_make_pho_result prepares parameters and hands them
 * to EVENT_make_pho_result_actualdo, which runs each is-merge-result merge once per order and
 * group and lets concurrent duplicates share that result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Eventing;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;

using Application = System.Windows.Application;

using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

using MessageBox = System.Windows.MessageBox;
using DrawingPoint = System.Drawing.Point;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Timer = System.Windows.Forms.Timer;
using Label = System.Windows.Controls.Label;
using System.ServiceModel;

using PhotoApp.Enums;

using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

using System.Threading;
using System;
using System.Windows;
using System.Windows.Controls;

using Newtonsoft.Json;
using PhotoApp.Enums;
using PhotoApp;


using System.Data.OleDb;

   
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Shapes;
using PhotoApp.UC;
using System.Windows.Media.Effects;
using uw = System.Windows;
using uc = System.Windows.Controls;
using System.Windows.Shell;
using System.Collections.Concurrent;
using PhotoApp.ModelsServer;

using System.IO;
using Newtonsoft.Json;
using System.Drawing;
using System.Windows;


using System;



using PhotoApp;


using System.ComponentModel;
using CameraControl.Devices;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Eventing;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Text.Json;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;


using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Eventing;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Numerics;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Text.Json;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;




using Lib.CameraRemote;
using Lib.Trans;

using Microsoft.Win32;

using Newtonsoft.Json;



using OpenCvSharp;

using PhotoApp;


using PhotoApp.UC;
using Enums = PhotoApp.Enums;



using PhotoApp;

using PhotoApp.Enums;


using SizeF = System.Drawing.SizeF;
using Size = System.Drawing.Size;


using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using System;
using System.Windows.Controls;
using System.IO;
using PhotoApp;

using System.Windows;
using System.Windows.Controls;
using System.IO;
using PhotoApp;
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using PhotoApp;


using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Windows.Ink;
using System.Linq;

using NAudio.Wave;

using Brush = System.Windows.Media.Brush;
using PhotoApp;


using System.Web;
using System.Net.Http;
using System.IO;
using Newtonsoft.Json;
using PhotoApp.Enums;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Newtonsoft.Json;
using Lib.Model;
using Lib.Trans;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Eventing;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using System.ComponentModel;
using System.Diagnostics.Eventing;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;


using System.Drawing;
using System.Drawing.Drawing2D;

using Lib.Model;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Security.Cryptography;

namespace PhotoApp
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow :System.Windows.Window , INotifyPropertyChanged
    {
        /// <summary>
        /// Sets the count text box of the target control to the event's value. Returns false when
        /// the call gate refuses, the UI code is unknown, or the element is neither the control nor
        /// a container. Otherwise it returns true as soon as the update is handed to
        /// StaticTool.do_ui, so a container whose content is not a count control still yields true
        /// and is only logged.
        /// </summary>
        internal bool EVENT_commoncount_value(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
			/// <summary> 模板元素事件支持 本方法适用与目标是UC控件(PrintCount) 主要是选择张数 </summary>        
            try
            {
                // LogMethodCall acts as a gate: when it returns false, the handler stops before
                // resolving anything and reports failure.
                if (LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info) == false)
                {
                    return false;
                }
				// The event's own global info takes precedence over the argument. Because of the
				// `as` cast, a ginfo of another type sets glbinfo to null even when an argument
				// was passed, and the next line then falls back to GlobalInfo.Instance.
				if(ev_info.ginfo!=null) glbinfo = ev_info.ginfo as GlobalInfoInst;
				if(glbinfo==null) glbinfo = GlobalInfo.Instance;
				var tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);//目标UICode
                // The requested count is clamped to at least 1: a parameter that parses to 0 or -3
                // sets the box to 1, and 4 stays 4.
                int val_count = Math.Max(1, StaticTool.ValInt(ev_info.do_event_param.val));

                // Only the presence of the UI code is checked before the lookups. An exception
                // from the id lookups below is caught at the end of the method and turns into
                // false.
                if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode) == false)
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + tcode + "不存在,无法执行commoncount_value。");
                    return false;
                }
                // Only the first UI item registered under the code is updated, even when several
                // items share that code.
                var uiitem = UI_INST.uielement_uiitem_uicode_item[tcode].FirstOrDefault();

                // Two layouts are accepted: the element stored for the id is the count control
                // itself, or it wraps the control as the ContentEle of an IViewContainer.
                if (UI_INST.uielement_uiitem_id_fe[uiitem.id] is UC.UC_PrintCountValue)
                {
                    // The text box is written inside the UI callback. The control is fetched from
                    // the id map again at that point rather than reusing the result of the type
                    // test above.
                    StaticTool.do_ui(System.Windows.Application.Current, () => {
                    var GrdContent = UI_INST.uielement_uiitem_id_fe[uiitem.id] as UC.UC_PrintCountValue;
                    GrdContent.tb.Text = val_count + "";
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行commoncount_value。");
                    }, 0);
                    // True here only means the update was passed to do_ui, not that the text was
                    // already written.
                    return true;
                }
                else
                {
                    // In the container layout, failing the cast to IViewContainer is the only case
                    // reported as false before anything is dispatched.
                    var winEle = UI_INST.uielement_uiitem_id_fe[uiitem.id] as IViewContainer;
                    if (winEle == null)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "不存在,无法执行commoncount_value。");
                        return false;
                    }
                    StaticTool.do_ui(System.Windows.Application.Current, () => {
                        UC.UC_PrintCountValue GrdContent = winEle.ContentEle as UC.UC_PrintCountValue;
                        // When the container holds something other than a count control, the miss
                        // is only logged inside the callback, because the method has already
                        // committed to returning true.
                        if (GrdContent == null)
                        {
                            Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "找不到对象,无法执行commoncount_value。");
                        }
                        else
                        {
                            GrdContent.tb.Text = val_count + "";
                            Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行commoncount_value。");
                        }
                    }, 0);
                    // Returned regardless of whether the callback found a count control, so
                    // callers cannot use this value to detect a wrong content type.
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed id lookup or a null item from FirstOrDefault,
                // is logged and reported to the caller as false instead of propagating.
                Loger.error(ex);
                return false;
            }
        }
		///<summary>模板元素事件支持 本方法适用与目标是UC控件(PrintCount) 主要是选择张数</summary>
		internal bool EVENT_commoncount_value_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
			/// <summary> 模板元素事件支持 本方法适用与目标是UC控件(PrintCount) 主要是选择张数 </summary>        
            try
            {
                // UWP twin of EVENT_commoncount_value, with the same gate, global-info fallback,
                // lookup and clamping. It works against UI_INST_Uwp and UC_PrintCountValue_Uwp and
                // writes the text through put_Text.
                if (LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info) == false)
                {
                    return false;
                }
				if(ev_info.ginfo!=null) glbinfo = ev_info.ginfo as GlobalInfoInst;
				if(glbinfo==null) glbinfo = GlobalInfo.Instance;
				var tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);//目标UICode
                // The same lower bound applies: a parsed value of 0 still sets the UWP box to 1.
                int val_count = Math.Max(1, StaticTool.ValInt(ev_info.do_event_param.val));

                if (UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tcode) == false)
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + tcode + "不存在,无法执行commoncount_value。");
                    return false;
                }
                var uiitem = UI_INST_Uwp.uielement_uiitem_uicode_item[tcode].FirstOrDefault();

                if (UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id] is UC.UC_PrintCountValue_Uwp)
                {
                    // The update is posted through begin_do_ui with the current UWP window's
                    // gridContainer and CoreDispatcherPriority.Normal, instead of the WPF
                    // Application used by the non-UWP handler.
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () => {
                    var GrdContent = UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id] as UC.UC_PrintCountValue_Uwp;
                    GrdContent.tb.put_Text(val_count + "");
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行commoncount_value。");
                    }, 0,Windows.UI.Core.CoreDispatcherPriority.Normal);
                    return true;
                }
                else
                {
                    // A UWP element that is neither a UC_PrintCountValue_Uwp nor an IViewContainer
                    // ends the handler with false.
                    var winEle = UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id] as IViewContainer;
                    if (winEle == null)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "不存在,无法执行commoncount_value。");
                        return false;
                    }
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () => {
                        UC.UC_PrintCountValue_Uwp GrdContent = winEle.ContentEle as UC.UC_PrintCountValue_Uwp;
                        if (GrdContent == null)
                        {
                            Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "找不到对象,无法执行commoncount_value。");
                        }
                        else
                        {
                            GrdContent.tb.put_Text(val_count + "");
                            Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行commoncount_value。");
                        }
                    }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
                    // As in the WPF version, true means the update was posted, not that a count
                    // control was found in the container.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Decreases the target count by the event's step and never goes below 1. The lookup,
        /// dispatch and return-value rules match EVENT_commoncount_value.
        /// </summary>
        internal bool EVENT_commoncount_lower(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
			/// <summary> 模板元素事件支持 本方法适用与目标是UC控件(PrintCount) 主要是选择张数 </summary>        
            try
            {
                if (LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info) == false)
                {
                    return false;
                }
				if(ev_info.ginfo!=null) glbinfo = ev_info.ginfo as GlobalInfoInst;
				if(glbinfo==null) glbinfo = GlobalInfo.Instance;
				var tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);//目标UICode
                // The step itself is at least 1, so a parameter of 0 or a negative number still
                // subtracts 1.
                int val_count = Math.Max(1, StaticTool.ValInt(ev_info.do_event_param.val));

                if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode) == false)
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + tcode + "不存在,无法执行commoncount_lower。");
                    return false;
                }
                var uiitem = UI_INST.uielement_uiitem_uicode_item[tcode].FirstOrDefault();

                if (UI_INST.uielement_uiitem_id_fe[uiitem.id] is UC.UC_PrintCountValue)
                {
                    StaticTool.do_ui(System.Windows.Application.Current, () => {
                        var GrdContent = UI_INST.uielement_uiitem_id_fe[uiitem.id] as UC.UC_PrintCountValue;
                        // The current value is read from the box inside the callback. Text 5 with
                        // step 2 gives 3; text 2 with step 5 gives -3, which is clamped to 1.
                        GrdContent.tb.Text = Math.Max(1, StaticTool.ValInt(GrdContent.tb.Text) - val_count) + "";
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行commoncount_lower。");
                    }, 0);
                    return true;
                }
                else
                {
                    var winEle = UI_INST.uielement_uiitem_id_fe[uiitem.id] as IViewContainer;
                    if (winEle == null)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "不存在,无法执行commoncount_lower。");
                        return false;
                    }
                    StaticTool.do_ui(System.Windows.Application.Current, () => {
                        UC.UC_PrintCountValue GrdContent = winEle.ContentEle as UC.UC_PrintCountValue;
                        if (GrdContent == null)
                        {
                            // A container without a count control is only logged, and the method
                            // still returns true below.
                            Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "找不到对象,无法执行commoncount_lower。");
                        }
                        else
                        {
                            // Uses the same arithmetic as the direct case, applied to the control
                            // held by the container.
                            GrdContent.tb.Text = Math.Max(1, StaticTool.ValInt(GrdContent.tb.Text) - val_count) + "";
                            Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行commoncount_lower。");
                        }
                    }, 0);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
		///<summary>模板元素事件支持 本方法适用与目标是UC控件(PrintCount) 主要是选择张数</summary>
		internal bool EVENT_commoncount_lower_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // UWP twin of EVENT_commoncount_lower. It reads tb.Text from the UWP control and
                // writes the result with put_Text, posted at Normal priority.
                if (LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info) == false)
                {
                    return false;
                }
				if(ev_info.ginfo!=null) glbinfo = ev_info.ginfo as GlobalInfoInst;
				if(glbinfo==null) glbinfo = GlobalInfo.Instance;
				var tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);//目标UICode
                // A step parameter that parses to 0 or less becomes 1 here before any subtraction.
                int val_count = Math.Max(1, StaticTool.ValInt(ev_info.do_event_param.val));

                if (UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tcode) == false)
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + tcode + "不存在,无法执行commoncount_lower。");
                    return false;
                }
                var uiitem = UI_INST_Uwp.uielement_uiitem_uicode_item[tcode].FirstOrDefault();

                if (UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id] is UC.UC_PrintCountValue_Uwp)
                {
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () => {
                        var GrdContent = UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id] as UC.UC_PrintCountValue_Uwp;
                        // Text 4 with step 1 becomes 3. Text 1 stays 1 because the difference, 0,
                        // is clamped.
                        GrdContent.tb.put_Text(Math.Max(1, StaticTool.ValInt(GrdContent.tb.Text) - val_count) + "");
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行commoncount_lower。");
                    }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
                    return true;
                }
                else
                {
                    var winEle = UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id] as IViewContainer;
                    if (winEle == null)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "不存在,无法执行commoncount_lower。");
                        return false;
                    }
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () => {
                        UC.UC_PrintCountValue_Uwp GrdContent = winEle.ContentEle as UC.UC_PrintCountValue_Uwp;
                        if (GrdContent == null)
                        {
                            Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "找不到对象,无法执行commoncount_lower。");
                        }
                        else
                        {
                            // The contained UWP control gets the same clamped difference. If
                            // ContentEle is not a count control, nothing is written.
                            GrdContent.tb.put_Text(Math.Max(1, StaticTool.ValInt(GrdContent.tb.Text) - val_count) + "");
                            Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行commoncount_lower。");
                        }
                    }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Increases the target count by the event's step. The lookup, dispatch and return-value
        /// rules match EVENT_commoncount_value.
        /// </summary>
        internal bool EVENT_commoncount_upper(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
			/// <summary> 模板元素事件支持 本方法适用与目标是UC控件(PrintCount) 主要是选择张数 </summary>        
            try
            {
                if (LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info) == false)
                {
                    return false;
                }
				if(ev_info.ginfo!=null) glbinfo = ev_info.ginfo as GlobalInfoInst;
				if(glbinfo==null) glbinfo = GlobalInfo.Instance;
				var tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);//目标UICode
                // Because the step is clamped to at least 1, an increase always adds 1 or more.
                int val_count = Math.Max(1, StaticTool.ValInt(ev_info.do_event_param.val));

                if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode) == false)
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + tcode + "不存在,无法执行commoncount_upper。");
                    return false;
                }
                var uiitem = UI_INST.uielement_uiitem_uicode_item[tcode].FirstOrDefault();

                if (UI_INST.uielement_uiitem_id_fe[uiitem.id] is UC.UC_PrintCountValue)
                {
                    StaticTool.do_ui(System.Windows.Application.Current, () => {
                        var GrdContent = UI_INST.uielement_uiitem_id_fe[uiitem.id] as UC.UC_PrintCountValue;
                        // Text 3 with step 2 gives 5. The lower bound matters when the box holds a
                        // value that parses to 0 or less: -4 plus 2 is -2, which is shown as 1.
                        GrdContent.tb.Text = Math.Max(1, StaticTool.ValInt(GrdContent.tb.Text) + val_count) + "";
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行commoncount_upper。");
                    }, 0);
                    return true;
                }
                else
                {
                    var winEle = UI_INST.uielement_uiitem_id_fe[uiitem.id] as IViewContainer;
                    if (winEle == null)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "不存在,无法执行commoncount_upper。");
                        return false;
                    }
                    StaticTool.do_ui(System.Windows.Application.Current, () => {
                        UC.UC_PrintCountValue GrdContent = winEle.ContentEle as UC.UC_PrintCountValue;
                        if (GrdContent == null)
                        {
                            // A container without a count control is logged here, and the method
                            // still returns true.
                            Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "找不到对象,无法执行commoncount_upper。");
                        }
                        else
                        {
                            GrdContent.tb.Text = Math.Max(1, StaticTool.ValInt(GrdContent.tb.Text) + val_count) + "";
                            Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行commoncount_upper。");
                        }
                    }, 0);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
		///<summary>模板元素事件支持 本方法适用与目标是UC控件(PrintCount) 主要是选择张数</summary>
		internal bool EVENT_commoncount_upper_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // UWP twin of EVENT_commoncount_upper. It reads tb.Text and writes with put_Text
                // through begin_do_ui at Normal priority.
                if (LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info) == false)
                {
                    return false;
                }
				if(ev_info.ginfo!=null) glbinfo = ev_info.ginfo as GlobalInfoInst;
				if(glbinfo==null) glbinfo = GlobalInfo.Instance;
				var tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);//目标UICode
                int val_count = Math.Max(1, StaticTool.ValInt(ev_info.do_event_param.val));

                if (UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tcode) == false)
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + tcode + "不存在,无法执行commoncount_upper。");
                    return false;
                }
                var uiitem = UI_INST_Uwp.uielement_uiitem_uicode_item[tcode].FirstOrDefault();

                if (UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id] is UC.UC_PrintCountValue_Uwp)
                {
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () => {
                        var GrdContent = UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id] as UC.UC_PrintCountValue_Uwp;
                        // The sum is computed from the text present when the callback runs. Text 7
                        // with step 3 becomes 10.
                        GrdContent.tb.put_Text(Math.Max(1, StaticTool.ValInt(GrdContent.tb.Text) + val_count) + "");
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行commoncount_upper。");
                    }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
                    return true;
                }
                else
                {
                    var winEle = UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id] as IViewContainer;
                    if (winEle == null)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "不存在,无法执行commoncount_upper。");
                        return false;
                    }
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () => {
                        UC.UC_PrintCountValue_Uwp GrdContent = winEle.ContentEle as UC.UC_PrintCountValue_Uwp;
                        if (GrdContent == null)
                        {
                            Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "找不到对象,无法执行commoncount_upper。");
                        }
                        else
                        {
                            // Uses the same clamped sum for a count control held inside an
                            // IViewContainer.
                            GrdContent.tb.put_Text(Math.Max(1, StaticTool.ValInt(GrdContent.tb.Text) + val_count) + "");
                            Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行commoncount_upper。");
                        }
                    }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Entry point for composing the print image. It builds the parameter list with
        /// EVENT_make_pho_result_prepareparam, then runs the merge with disable_mask_png_gen false.
        /// </summary>
        internal bool EVENT_make_pho_result(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
			/// <summary> 生成打印图，合成打印图 </summary>
			try
            {
                // EVENT_make_pho_result_actualdo repeats this gate and the global-info resolution,
                // so it can also be called directly with a prepared parameter list.
                if (LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info) == false)
                {
                    return false;
                }
				if(ev_info.ginfo!=null) glbinfo = ev_info.ginfo as GlobalInfoInst;
				if(glbinfo==null) glbinfo = GlobalInfo.Instance;
                // Parameters are prepared against the same resolved global info that the merge
                // uses, so both steps read one order context.
                var paramList = EVENT_make_pho_result_prepareparam(ev_info, glbinfo);
                return EVENT_make_pho_result_actualdo(ev_info, glbinfo, paramList, false);
            }
            catch (Exception ex)
            {
                // On failure, the order number is rebuilt from the {mergename} pattern so that the
                // failure is recorded with Step_Watch, shown as a translated message through
                // MsgManager, and logged. Exceptions thrown by the owner of a single-flight merge
                // also reach this catch, because actualdo does not catch them.
                var orderNo = FileNameHelper.GetFmtName("{mergename}", "", glbinfo);
                PhotoApp.ModelsServer.Step_Watch.Failed_Phomaker_Print(orderNo, "合成打印图发生了异常：" + ex);
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.Back_Error, PepeLang.trans("照片合成异常!") + ex.Message);
                Loger.error("照片合成异常!" + ex);
                return false;
            }
        }
        /// <summary>
        /// Runs the merge core, and deduplicates only events whose apiname is is-merge-result. For
        /// those events, calls with the same order number and group uid share one execution. The
        /// first to store a FinalMergeFlight runs the core, and the others wait up to three minutes
        /// for its result.
        /// </summary>
        internal bool EVENT_make_pho_result_actualdo(do_event_info ev_info, GlobalInfoInst glbinfo, Dictionary<int,object> paramList , bool disable_mask_png_gen= false)
        {
            // A null event is rejected before the gate, because every later step reads its fields.
            if (ev_info == null)
            {
                Loger.error("EVENT_make_pho_result_actualdo: ev_info 为 null，已中止。" +
                    "常见原因：1) 方案中 img_real_1_next_tmplt-edit 未配置 id-ev-make-pho-result-merge；" +
                    "2) 首次合成成功后 aigccache_ev_makepho 已清空但又收到重复的组完成通知；" +
                    "3) 从磁盘恢复任务时合成事件未反序列化成功。");
                return false;
            }

            // This gate runs on every path, including waiters that will never execute the core.
            if (LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info) == false)
            {
                return false;
            }

            // Follows the same precedence as the public handlers: the event's ginfo first, then
            // the argument, then GlobalInfo.Instance.
            if (ev_info.ginfo != null)
            {
                glbinfo = ev_info.ginfo as GlobalInfoInst;
            }
            if (glbinfo == null)
            {
                glbinfo = GlobalInfo.Instance;
            }

            // Only apiname is-merge-result takes the single-flight path. Any other apiname runs
            // the core directly with no deduplication and no entry in finalMergeFlights.
            var notRealFile = (ev_info.do_event_param.apiname == "is-merge-result");

            if (notRealFile == false)
            {
                return EVENT_make_pho_result_actualdo_core(ev_info, glbinfo, paramList, disable_mask_png_gen);
            }

            // 同一组只允许一个真实合成执行体。后续重复事件如果拿不到同组执行权，只能等待同一份结果。
            var finalMergeOrderNo = FileNameHelper.GetFmtName("{mergename}", "", glbinfo);
            // The group uid completes the key, so different groups under one order merge
            // independently. For example, order A with groups 1 and 2 gives keys A|1 and A|2,
            // while an empty uid gives A|.
            var finalMergeTaskId = StaticTool.ValStr(glbinfo.curr_group_uid);
            var finalMergeGroupKey = finalMergeOrderNo + "|" + finalMergeTaskId;
            // A fresh flight is built on every call and offered to the map. Only the instance that
            // ends up stored owns the run.
            var flight = new FinalMergeFlight();
            // OwnerSource records which event and extension triggered the run, so waiters can log
            // whose execution they are reusing.
            flight.OwnerSource = StaticTool.ValStr(ev_info.id) + "/" + StaticTool.ValStr(ev_info.event_ext_name);
            // GetOrAdd returns the flight already stored under the key, or stores and returns this
            // one. Only the caller whose own instance comes back proceeds to run the core.
            var currentFlight = finalMergeFlights.GetOrAdd(finalMergeGroupKey, flight);
            // A caller that received another caller's flight does not run the core. It blocks its
            // thread on the owner's Completed signal instead.
            if (object.ReferenceEquals(flight, currentFlight) == false)
            {
                Loger.info("最终合成single-flight复用：key=" + finalMergeGroupKey + "，当前触发=" + flight.OwnerSource + "，执行触发=" + currentFlight.OwnerSource);
                // After three minutes without the signal, the waiter gives up and returns false.
                // The owner's run is left as it is.
                if (currentFlight.Completed.Wait(TimeSpan.FromMinutes(3)) == false)
                {
                    Loger.error("最终合成single-flight等待超时：key=" + finalMergeGroupKey + "，当前触发=" + flight.OwnerSource);
                    return false;
                }
                Loger.info("最终合成single-flight复用完成：key=" + finalMergeGroupKey + "，result=" + currentFlight.Result);
                // The waiter returns the owner's stored Result. If the owner threw, this run never
                // assigned Result, so the flight holds whatever value it had before.
                return currentFlight.Result;
            }

            Loger.info("最终合成single-flight获取执行权：key=" + finalMergeGroupKey + "，触发=" + flight.OwnerSource + "，业务taskId=" + finalMergeTaskId + "，AI taskUid=" + StaticTool.ValStr(glbinfo.curr_aigc_taskuid));
            try
            {
                // Result is stored on the flight before Completed is set in the finally block, so
                // released waiters read the finished value.
                flight.Result = EVENT_make_pho_result_actualdo_core(ev_info, glbinfo, paramList, disable_mask_png_gen);
                return flight.Result;
            }
            finally
            {
                // The finally block also runs when the core throws, so waiters are released
                // instead of hanging until their timeout. Completed is set before the key is
                // removed. Callers that already hold this flight are released, and one arriving in
                // between sees the signal already set and gets the result at once.
                flight.Completed.Set();
                FinalMergeFlight removedFlight;
                // After removal, the next merge event for the same order and group registers a new
                // flight and runs the core again instead of reusing this result.
                finalMergeFlights.TryRemove(finalMergeGroupKey, out removedFlight);
                Loger.info("最终合成single-flight释放：key=" + finalMergeGroupKey + "，result=" + flight.Result);
            }
        }
    }
}
