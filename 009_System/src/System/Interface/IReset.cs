namespace System
{
    /// <summary>
    /// An element that redraws itself from a layout item (uiitem_base); a null argument keeps its current item.
    /// </summary>
    public interface IReset
    {
        void UpdateToItemVal(object p_uiitem);
    }
}
