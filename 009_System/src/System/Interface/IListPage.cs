namespace System
{
    /// <summary>
    /// A paged list element: refresh, previous page, next page.
    /// </summary>
    public interface IListPage
    {
        void refresh();
        void page_lower();
        void page_upper();
    }
}
