/*
 * Declares five internal phase values, Idle through DoneBanner, numbered zero to four.
 */
namespace Lib.MultiInput.ClothChoose
{
    internal enum ClothChooseGuidePhase
    {
        Idle,
        Banner,
        Items,
        DoneDelay,
        DoneBanner
    }
}
