namespace System
{
    /// <summary>
    /// A container element (UC_Viewbox_Corner_Visual, UC_CutArea) that wraps the element of a layout item.
    /// </summary>
    public interface IViewContainer
    {
        /// <summary>The wrapped element.</summary>
        object ContentEle { get; }

        /// <summary>Puts position, scale and visibility back to those of the given layout item.</summary>
        void reset_operate(object itnew);
    }
}
