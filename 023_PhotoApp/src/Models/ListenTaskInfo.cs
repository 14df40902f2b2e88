namespace PhotoApp.Models
{
    /// <summary>
    /// An entry of the task_lst_make lists (MainWindow, WinUwp800, WinUwpHist, winuwp); no code
    /// reads a member of it.
    /// </summary>
    public class ListenTaskInfo
    {
    }
}
