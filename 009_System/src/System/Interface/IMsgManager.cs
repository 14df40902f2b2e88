namespace System
{
    /// <summary>
    /// An element that subscribes to app messages; SubscribeRemove drops its subscriptions when the
    /// element is removed from the page (StaticTool.FindAllIMsgManager, winuwp, MainWindow.WindowMode).
    /// </summary>
    public interface IMsgManager
    {
        void SubscribeRemove();
    }
}
