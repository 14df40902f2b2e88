namespace System
{
    /// <summary>
    /// An element that shows a text that can be replaced at run time.
    /// </summary>
    public interface IText
    {
        void UpdateText(string text);
    }
}
