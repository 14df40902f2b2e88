namespace Lib.Model.PhoSet
{
    /// <summary>
    /// Resolution with a kind and separate horizontal and vertical dpi values.
    /// </summary>
    public class PrinterResolution
    {
        public PrinterResolutionKind Kind { get; set; }
        /// <summary>
        /// 横向分辨率
        /// </summary>
        public int X { get; set; }
        /// <summary>
        /// 纵向分辨率
        /// </summary>
        public int Y { get; set; }
    }
}
