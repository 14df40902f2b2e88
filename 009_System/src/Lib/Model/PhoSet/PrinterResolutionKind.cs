/*
 * Print resolution presets as negative codes, with Custom at zero.
 */
namespace Lib.Model.PhoSet
{
    public enum PrinterResolutionKind
    {
        High = -4,
        Medium = -3,
        Low = -2,
        Draft = -1,
        Custom = 0
    }
}
