namespace System
{
    /// <summary>
    /// A base window that the "close-win-hst" event can close (GlobalInfoInst.curr_base_win).
    /// </summary>
    public interface IWindowOpt
    {
        void Close_win(string param);
    }
}
