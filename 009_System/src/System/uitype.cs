/*
 * A serializable enum of three UI kinds, implicitly numbered 0 to 2.
 */
namespace System
{
    [Serializable]
    public enum uitype
    {
        button,
        bg,
        pho,
    }
}
