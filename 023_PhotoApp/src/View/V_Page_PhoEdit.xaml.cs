using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using LibCfgSet;
using LibImg;
using LibInterface;
using LibModel;
using LibMultiInput;
using LibTrans;
using OpenCvSharp.Extensions;
using ToolDevice;
using static PhotoApp.View.ImageSKBuffer;
using static PhotoApp.View.MyCanvasText;
using static ToolPrt.PrtUv;
using Point = System.Windows.Point;
using ReconNumEnum = LibModel.ReconNumEnum;

namespace PhotoApp.View;

public partial class V_Page_PhoEdit
{
        /// <summary>
        /// Parameterless and empty: it does not call InitializeComponent, so constructing the page
        /// this way loads no XAML-defined controls.
        /// </summary>
        public V_Page_PhoEdit()
        {
        }
}
