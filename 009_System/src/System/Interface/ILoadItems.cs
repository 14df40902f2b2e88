namespace System
{
    /// <summary>
    /// An element that (re)loads its list of child items.
    /// </summary>
    public interface ILoadItems
    {
        void LoadItems();
    }
}
