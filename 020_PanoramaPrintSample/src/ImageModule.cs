using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

namespace PanoramaPrintSample
{
    /// <summary>
    /// The sample's image module: shows a bitmap in a picture box.
    /// </summary>
    [StandardModule]
    internal sealed class ImageModule
    {
        // The box gets its own copy, since the caller disposes its bitmap on the next load.
        public static void ImgShowPicture(ref PictureBox box, ref Bitmap bmp)
        {
            Image old = box.Image;
            box.SizeMode = PictureBoxSizeMode.Zoom;
            box.Image = bmp == null ? null : new Bitmap(bmp);
            if (old != null)
            {
                old.Dispose();
            }
        }
    }
}
