/*
 * A serializable two-valued flag, with f_static as 0 and therefore the default.
 */
namespace System
{
    [Serializable]
    public enum is_dynamic
    {
        f_static = 0,
        f_dynamic = 1,
    }
}
