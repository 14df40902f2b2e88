namespace PhotoApp.Enums
{
    /// <summary>
    /// Where a style's AR video comes from: its style setting "arVideoSource" (0 = not set, then
    /// Step_AfterLastfileUploaded picks one). 2 is the recorded preview, the value MainWindow reads
    /// as "this session has a video".
    /// </summary>
    public enum SourceVideoOption
    {
        AI = 1,
        Preview = 2,
        Synthesis = 3
    }
}
