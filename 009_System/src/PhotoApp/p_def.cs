using System.Windows;
using PhotoApp;

namespace PhotoApp
{
    /// <summary>
    /// Camera source kinds. There are no explicit values, so the order defines the stored numbers.
    /// </summary>
    public enum Camera_Type {
        Digital,
        USB,
        CanonNative,
        // Members below: names the PhotoApp and its tools use that had no member here; numbered after
        // the existing ones (numbers are stored).
        Remote
    }

    
    /// <summary>
    /// Whether the capture area is chosen automatically or set by hand.
    /// </summary>
    public enum TakeArea_Type
    { 
        Auto,
        Manual
    }
}
