namespace PhotoApp
{
    /// <summary>
    /// A loading animation element (Tool.Ani UC_Loading*, PhotoApp UC_Loading*_Uwp).
    /// </summary>
    public interface ILoading
    {
        void StopAni();
        void PauseAni();
        void ResumeAni();
    }
}
