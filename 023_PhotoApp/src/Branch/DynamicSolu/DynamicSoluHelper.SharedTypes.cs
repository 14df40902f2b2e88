/*
 * Gathers small shared declarations under several namespaces: an empty hook on a partial helper
 * class, a print-item value type, Win32 GDI and user32 signatures, a pixel struct and a set of
 * enums. The enums cover payment, dialogs, messages, layers, filters, network and version-check
 * status. Apart from the P/Invoke methods, which bind straight to Windows system libraries,
 * nothing here has logic or shared state. The numbers behind several enums matter because they are
 * cast to and from WPF types or default to zero.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace PhotoApp.Branch.DynamicSolu
{
    /// <summary>
    /// DynamicSoluHelper  动态方案
    /// </summary>
    partial class DynamicSoluHelper
    {
        /// <summary>
        /// The body is empty, so calling it has no effect and there is no order of calls to keep.
        /// </summary>
        internal void init()
        {
        }
    }
}

namespace PhotoApp
{
    /// <summary>
    /// A mutable struct, so assignment copies all three fields; changing a field on a copy read
    /// from a list or array leaves the stored element unchanged.
    /// </summary>
    public struct PrintItemInfo
    {

        public string f;

        /// <summary>
        /// 项目下模板列表 _dq
        /// </summary>
        public string name;

        /// <summary>
        /// 本地缓存路径下 模板的 唯一标记
        /// </summary>
        public string code;
    }
}

namespace PhotoApp.Models
{

    /// <summary>
    /// The usual Win32 pairing rules apply to these handles: a DC from GetDC is returned with
    /// ReleaseDC, and one from CreateCompatibleDC is freed with DeleteDC. A bitmap from
    /// CreateCompatibleBitmap is freed with DeleteObject, after the object that SelectObject
    /// returned has been selected back into the DC.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// 13369376 is 0x00CC0020, the raster operation that copies source pixels to the
        /// destination unchanged when passed as dwRop to BitBlt.
        /// </summary>
        public const int SRCCOPY = 13369376;

        /// <summary>
        /// Returns false when the copy fails; the source and destination DCs must both be valid for
        /// the whole call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "BitBlt")]
        public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateCompatibleBitmap")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
        public static extern bool DeleteDC(IntPtr hdc);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Passing IntPtr.Zero as hWnd returns a DC for the whole screen, which still has to be
        /// released with ReleaseDC.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetDC")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);

        /// <summary>
        /// Can return IntPtr.Zero, so callers must check the handle before using it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        public static extern IntPtr GetForegroundWindow();


    }


}

namespace PhotoApp.Enums
{

    /// <summary>
    /// 支付类型 解决某支付 本没有微信支付 却存在的问题 2025.7.4 add
    /// </summary>
    public enum DevicePayType
    {
        /// <summary>
        /// 人脸 微信支付
        /// </summary>
        SltStyle = 1,

        /// <summary>
        /// 人脸 扫码支付
        /// </summary>
        Prt = 2,

        /// <summary>
        /// The values start at 1, so a zero-initialised field of this type holds 0, which matches
        /// no named member.
        /// </summary>
        ReGc = 3


    }




    /// <summary>
    /// Warning (48) and Error (16) have the same numbers as the WPF MessageBoxImage members of
    /// those names, so a cast between the two types keeps their meaning.
    /// </summary>
    public enum CustomMessageBoxIcon
    {
        None = 0,
        Warning = 0x30,
        Error = 0x10,
        Success = 0x6f,
    }

    /// <summary>
    /// OKCancel and YesNo take their values from the WPF MessageBoxButton, so a cast back gives the
    /// same button set; None (-1) has no WPF counterpart.
    /// </summary>
    public enum CustomMessageBoxButton
    {
        None = -1,
        OKCancel = (int)MessageBoxButton.OKCancel,
        YesNo = (int)MessageBoxButton.YesNo
    }


    /// <summary>
    /// The numbers 0, 1, 2, 6 and 7 equal the WPF MessageBoxResult values None, OK, Cancel, Yes and
    /// No, so casts between the two types work in either direction.
    /// </summary>
    public enum CustomDialogResult
    {
        None,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }



    public enum LogMessageType
    {
        UI_OK,
        UI_Warning,
        UI_Error,
        Back_OK,
        Back_Warning,
        Back_Error
    }


    /// <summary>
    /// Members take implicit sequential values from 0, so inserting one in the middle renumbers
    /// every later member and shifts any integer value that has been stored or compared.
    /// </summary>
    public enum PubMsgType
    {
        CameraConnected,
        VideoFrameCome,
        StartCapturePhoTimer,
        StartCapturePho,
        FinishCapturePho,
        PhoDoneCountChanged,

        DoEventCommon,

        GoToNextPhoTake,
        DoAnimation,
        save_sign,
        savedone_sign,

        SltPenBrushChanged,
        SltPenThickChanged,
        SltFaceChanged,
        save_face,
        savedone_face,
        SltPrintTmpltChanged,
        PrintCountChanged,
        TextChanged,
        ResetDraw,
        Stop_LiveView,
        Start_LiveView,
        CameraListChanged,
        Resume_LiveView,
        Pause_LiveView,
        SysDataChanged_FileName,
        SysDataChanged_Prt,
        SysDataChanged_SetLock,
        PressKeyChanged,
        //解锁密码验证结果
        UnLockResult,
        Cut_Area_Changed,
        MouseScaleRotateStart,
        MouseScaleRotateStop,
        MouseScaleRotate_ResultChanged,

        MouseDragStart,
        MouseDragStop,
        MouseDrag_ResultChanged,

        ListenFileChanged,
        SysDataChanged_WatchDir,
        Message,

        LstSltItem,


        FinishCapturePhoSmall,

        TestCameraPhoChanged,

        TestCameraLiveChanged,

        Ext,

        MouseUp,
        MouseDn,
        MouseMove,

        StartCaptureVideo,
        StartCaptureVideo_Mode,
        StartCaptureVideo_Record,
        StopCaptureVideo,
        StopCaptureVideo_Record,
        StopCaptureVideo_Mode,
        //拍照索引变化（pho_idx_changed / pho_idx_set）
        PIdxChange
    }

    /// <summary>
    /// None is -1 and Image is 0, so default(LayerType) is Image, not None.
    /// </summary>
    public enum LayerType
    {
        None = -1,
        Image,
        Gif,
        Video,
        Audio,
        VideoLive,
        VideoAI,
        VideoCutout,
        PhotoInit,
        PhotoAI,
        PhotoResult
    }


    /// <summary>
    /// WriteReady is 0, so an uninitialised field of this type reads as WriteReady rather than
    /// None.
    /// </summary>
    public enum DataStatus
    {
        None = -1,


        WriteReady = 0,
        WriteDone = 1,

        ReadReady = 2,
        ReadDone = 3
    }


    public enum PageOperateType
    {
        None,
        Next,
        Pre
    }


    /// <summary>
    /// Lists the four corners, then the four edges, then AreaAll; None is 0 and is the default.
    /// </summary>
    public enum LocType
    {
        None,
        UpLeft,
        UpRight,
        DownRight,
        DownLeft,
        Left,
        Up,
        Right,
        Down,

        AreaAll

    }



    public enum speedtype
    {
        easing,
        liner
    }


    /// <summary>
    /// CameraNone is 0 and is therefore the default result.
    /// </summary>
    public enum ResultState
    {
        CameraNone,

        ValueOK,

        ValueError
    }

    /// <summary>
    /// The Description texts are separate strings read through reflection, so renaming a member
    /// leaves its display text unchanged.
    /// </summary>
    public enum RecordingType
    {
        /// <summary>
        /// 不录制
        /// </summary>
        [Description("不录制")]
        None,

        /// <summary>
        /// 非AR签的 预览录制
        /// </summary>
        [Description("非AR签的 预览录制")]
        ARPreview,

        /// <summary>
        /// AR签 原生录制
        /// </summary>
        [Description("AR签 原生录制")]
        ARSignInit,


        /// <summary>
        /// AR签的 预览录制
        /// </summary>
        [Description("AR签的 预览录制")]
        ARSignPreview,
    }
    public enum ContextProcessState
    {
        Unknown,
        AigcDoing,      // AIGC正在处理
        AigcDone,       // AIGC处理完成
        LayoutMergeDone,// 布局合并完成
        ArVideoUploadDone,
        AllDone
    }

}

namespace PhotoApp.ModelsServer
{

    /// <summary>
    /// 报告类级
    /// //0:正确的信息   1:警告   2:致命错误
    /// </summary>
    public enum ReportType
    {
        /// <summary>
        /// The ordinals 0, 1 and 2 match the numbering given in the summary above.
        /// </summary>
        Info,
        Warning,
        Error
    }


    /// <summary>
    /// gif-->视频 设置格式
    /// </summary>
    public enum Gif2VdFmt
    {

        /// <summary>
        /// The members are lower case, so ToString gives "mp4" or "gif" exactly.
        /// </summary>
        mp4,

        gif
    }

}


namespace PhotoApp.Tool
{
    /// <summary>
    /// An implementer must provide both members.
    /// </summary>
    public interface IStandbyScreenHelper
    {
        /// <summary>
        /// 刷新 
        /// </summary>
        void standby_screen_refresh();

        void EnterMode_Init();
    }

    /// <summary>
    /// 滤镜类型枚举
    /// </summary>
    public enum FilterType
    {
        // 基础滤镜
        [Description("无滤镜")]
        None,

        /// <summary>
        /// Members count up by one from None (0), so Grayscale is 1 and SoftFocus is 30; Ext_1 is
        /// pinned at 1000, which leaves a gap that Enum.GetValues still reports.
        /// </summary>
        [Description("灰色")]
        Grayscale,

        [Description("黑白增强")]
        BlackWhite,

        [Description("复古棕褐")]
        Sepia,

        // 颜色调整滤镜
        [Description("亮度调节")]
        Brightness,

        [Description("负片")]
        Negative,

        // 艺术效果滤镜
        [Description("边缘检测")]
        EdgeDetection,

        [Description("素描")]
        Sketch,

        [Description("暖色调")]
        WarmTone,

        [Description("冷色调")]
        CoolTone,

        // 复古滤镜
        [Description("胶片效果")]
        Film,

        [Description("LOMO效果")]
        Lomo,

        [Description("复古效果")]
        Vintage,

        // 高级滤镜
        [Description("故障艺术")]
        Glitch,

        [Description("热成像")]
        Thermal,

        [Description("水彩画")]
        Watercolor,

        [Description("油画")]
        OilPaint,

        // 天气氛围滤镜
        [Description("春天")]
        Spring,

        [Description("夏天")]
        Summer,

        [Description("秋天")]
        Autumn,

        [Description("冬天")]
        Winter,

        [Description("日落")]
        Sunset,

        // 社交媒体流行滤镜
        [Description("交叉冲洗")]
        CrossProcessing,

        [Description("Valencia滤镜")]
        Valencia,

        [Description("Nashville滤镜")]
        Nashville,

        [Description("VSCO滤镜")]
        VSCO,

        // 专业摄影滤镜
        [Description("极简风格")]
        Minimalist,

        [Description("建筑摄影")]
        Architecture,

        [Description("哑光效果")]
        Matte,

        // 更多扩展滤镜
        [Description("柔焦效果")]
        SoftFocus,

        //  相纸标签滤镜
        [Description("扩展1")]
        Ext_1 = 1000,
    }



    /// <summary>
    /// The ordinals rise with quality from Poor (1) to Excellent (4), with Unknown at 0, so a
    /// numeric comparison ranks Unknown below Poor.
    /// </summary>
    public enum NetworkQuality
    {
        /// <summary>
        /// 未知或未监测
        /// </summary>
        Unknown,
        /// <summary>
        /// 网络质量差，速度慢可能有丢包
        /// </summary>
        Poor,
        /// <summary>
        /// 网络质量一般
        /// </summary>
        Fair,
        /// <summary>
        /// 网络质量好
        /// </summary>
        Good,
        /// <summary>
        /// 网络质量很好
        /// </summary>
        Excellent
    }

    /// <summary>
    /// Unknown is 0, so a new field of this type starts as Unknown.
    /// </summary>
    public enum NetworkState
    {
        /// <summary>
        /// 状态未知
        /// </summary>
        Unknown,
        /// <summary>
        /// 网络已连接
        /// </summary>
        Connected,
        /// <summary>
        /// 网络已断开
        /// </summary>
        Disconnected,
        /// <summary>
        /// 受限的网络连接（可能有流量限制）
        /// </summary>
        Limited
    }


    /// <summary>
    /// With the default sequential layout this struct is 4 bytes in B, G, R, A order, which matches
    /// the memory layout of 32-bit BGRA pixels.
    /// </summary>
    public struct RgbPixel
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;
    }

    /// <summary>
    /// app版本号接口
    /// </summary>
    internal enum VersionApiStatus
    {
        /// <summary>
        /// 处理完成
        /// </summary>
        Ok,

        /// <summary>
        /// 返回数据为空
        /// </summary>
        NoData,

        /// <summary>
        /// 返回数据格式错误
        /// </summary>
        FormatError,

        /// <summary>
        /// 发生网络错误
        /// </summary>
        NetError
    }



}
