using System.IO;

namespace Demo.BadgePrint.WPF.Properties
{
    /// <summary>
    /// The program's resources (its Resources.resx is not in the parts): uv_photo is the default user
    /// photo written to cache-cfg when none is chosen; here a blank placeholder (uv_photo.png, embedded).
    /// </summary>
    internal static class Resources
    {
        internal static byte[] uv_photo
        {
            get
            {
                using (var s = typeof(Resources).Assembly.GetManifestResourceStream("Demo.BadgePrint.WPF.Properties.uv_photo.png"))
                using (var ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }
    }
}
