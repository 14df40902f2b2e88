/*
 * Declares three internal badge values, None, Required and Done, numbered zero to two.
 */
namespace Lib.MultiInput.ClothChoose
{
    internal enum ClothRequiredBadgeKind
    {
        None,
        Required,
        Done
    }
}
