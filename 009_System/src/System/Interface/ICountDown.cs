namespace System
{
    /// <summary>
    /// A page count-down element (UC_PageCountDown*), started and stopped by events.
    /// </summary>
    public interface ICountDown
    {
        void Count_Start();
        void Count_Stop();
    }
}
