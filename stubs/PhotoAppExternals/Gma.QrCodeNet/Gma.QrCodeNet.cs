// Stand-in for Gma.QrCodeNet (QrCode.Net, not served): the encoder and the GDI+ renderer PhotoApp's
// System/QR.cs calls. Encoding hands on to the served QRCoder; rendering draws the module matrix with
// System.Drawing as QrCode.Net's GraphicsRenderer does (fixed code width, quiet zone in modules).
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel { L, M, Q, H }

    /// <summary>Square module matrix; true is a dark module.</summary>
    public class BitMatrix
    {
        private readonly bool[,] m;
        public BitMatrix(int width) { m = new bool[width, width]; }
        public int Width => m.GetLength(0);
        public int Height => m.GetLength(1);
        public bool this[int x, int y] { get => m[x, y]; set => m[x, y] = value; }
    }

    public class QrCode
    {
        public QrCode() { }
        public QrCode(BitMatrix matrix) { Matrix = matrix; }
        public BitMatrix Matrix { get; private set; }
    }

    public class QrEncoder
    {
        public QrEncoder() : this(ErrorCorrectionLevel.M) { }
        public QrEncoder(ErrorCorrectionLevel level) { ErrorCorrectionLevel = level; }
        public ErrorCorrectionLevel ErrorCorrectionLevel { get; set; }

        public QrCode Encode(string content)
        {
            using (var gen = new QRCodeGenerator())
            using (QRCodeData data = gen.CreateQrCode(content, (QRCodeGenerator.ECCLevel)(int)ErrorCorrectionLevel))
            {
                // QRCoder's matrix carries a 4-module quiet zone on each side; QrCode.Net's doesn't.
                const int qz = 4;
                int w = data.ModuleMatrix.Count - 2 * qz;
                var bm = new BitMatrix(w);
                for (int y = 0; y < w; y++)
                {
                    BitArray row = data.ModuleMatrix[y + qz];
                    for (int x = 0; x < w; x++) bm[x, y] = row[x + qz];
                }
                return new QrCode(bm);
            }
        }

        public bool TryEncode(string content, out QrCode qrCode)
        {
            try
            {
                qrCode = Encode(content);
                return true;
            }
            catch (Exception)
            {
                qrCode = new QrCode();
                return false;
            }
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules { Zero = 0, Two = 2, Four = 4 }

    public struct DrawingSize
    {
        public DrawingSize(int moduleSize, int codeWidth, QuietZoneModules quietZoneModules)
        { ModuleSize = moduleSize; CodeWidth = codeWidth; QuietZoneModules = quietZoneModules; }
        public int ModuleSize { get; }
        public int CodeWidth { get; }
        public QuietZoneModules QuietZoneModules { get; }
    }

    public interface ISizeCalculation
    {
        DrawingSize GetSize(int matrixWidth);
    }

    /// <summary>The whole code (modules and quiet zone) is drawn QrCodeWidth pixels wide.</summary>
    public class FixedCodeSize : ISizeCalculation
    {
        public FixedCodeSize(int qrCodeWidth, QuietZoneModules quietZone) { QrCodeWidth = qrCodeWidth; QuietZoneModules = quietZone; }
        public int QrCodeWidth { get; set; }
        public QuietZoneModules QuietZoneModules { get; set; }
        public DrawingSize GetSize(int matrixWidth)
        {
            int moduleSize = Math.Max(1, QrCodeWidth / (matrixWidth + 2 * (int)QuietZoneModules));
            return new DrawingSize(moduleSize, Math.Max(QrCodeWidth, moduleSize * matrixWidth), QuietZoneModules);
        }
    }

    public class GraphicsRenderer
    {
        private readonly ISizeCalculation size;
        private readonly Brush dark, light;
        public GraphicsRenderer(ISizeCalculation sizeCalculator, Brush darkBrush, Brush lightBrush)
        { size = sizeCalculator; dark = darkBrush; light = lightBrush; }

        public void Draw(Graphics g, BitMatrix matrix)
        {
            DrawingSize ds = size.GetSize(matrix.Width);
            int pad = (ds.CodeWidth - ds.ModuleSize * matrix.Width) / 2;
            g.FillRectangle(light, 0, 0, ds.CodeWidth, ds.CodeWidth);
            for (int y = 0; y < matrix.Width; y++)
                for (int x = 0; x < matrix.Width; x++)
                    if (matrix[x, y]) g.FillRectangle(dark, pad + x * ds.ModuleSize, pad + y * ds.ModuleSize, ds.ModuleSize, ds.ModuleSize);
        }

        public void WriteToStream(BitMatrix matrix, ImageFormat imageFormat, Stream stream)
        {
            DrawingSize ds = size.GetSize(matrix.Width);
            using (var bmp = new Bitmap(ds.CodeWidth, ds.CodeWidth, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bmp)) Draw(g, matrix);
                bmp.Save(stream, imageFormat);
            }
            stream.Position = 0;
        }
    }
}
