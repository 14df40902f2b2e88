namespace PhotoApp.Pages
{
    /// <summary>
    /// The folder picker the settings pages open (Page_Set_Background, Page_Set_FileNameLimit): WPF's
    /// OpenFolderDialog, with ShowDialog() true only when a folder was chosen and the folder in FileName.
    /// </summary>
    public class FolderSelectDialog
    {
        public string Title { get; set; }
        public bool Multiselect { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; private set; }

        public bool ShowDialog()
        {
            var dialog = new Microsoft.Win32.OpenFolderDialog
            {
                Title = Title,
                Multiselect = Multiselect,
                InitialDirectory = InitialDirectory,
            };
            if (dialog.ShowDialog() != true) return false;
            FileName = dialog.FolderName;
            return true;
        }
    }
}
