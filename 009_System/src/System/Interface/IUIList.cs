namespace System
{
    /// <summary>
    /// Marks a list element (uc_list, UC_ListTemplt*); callers use no member.
    /// </summary>
    public interface IUIList
    {
    }
}
