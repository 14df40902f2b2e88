/*
 * Plain data for printing: a printer resolution, a found pattern with its bounds and cropped
 * image, and the position, size and image path of a seal model.
 */
using System.Windows.Media.Imaging;

namespace Lib.Model.PhoSet
{
    public class PrinterResolution
    {
        public PrinterResolutionKind Kind { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }
    public class PatternInfo
    {
        public System.Windows.Int32Rect Bounds { get; set; }


        public System.Windows.Media.Imaging.BitmapSource CroppedImage { get; set; }


        /// <summary>
        /// Rebuilt from Bounds on every read; Bounds at 10,20 with size 100x50 gives X=10 Y=20 and
        /// 100x50 in the text.
        /// </summary>
        public string Info { get { return string.Format("图案位置: X={0} Y={1} 尺寸: {2}x{3}",
            Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height); } }

    }


    public class SealPrintInfo
    {
        public int ModelX { get; set; }
        public int ModelY { get; set; }
        public int ModelWidth { get; set; }
        public int ModelHeight { get; set; }
        public string ModelImgPath { get; set; }
    }
}
