namespace Tool.Upgrade
{
    /// <summary>
    /// The flag 008's UpgradeHelper (linked into PhotoApp) reads from upgrade.exe's App (008 Tool/Upgrade/App.cs sets it
    /// from its "fromphotoapp" argument). Inside PhotoApp no upgrade.exe is running, so it stays false.
    /// </summary>
    internal static class App
    {
        internal static bool is_start_from_photoapp = false;
    }
}
