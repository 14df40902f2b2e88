namespace Demo.BadgePrint.WPF
{
    public enum ConnectionStatus
    {
        /// <summary>
        /// Reconnecting and ManualDisconnect separate a lost link from one the user closed on
        /// purpose.
        /// </summary>
        Disconnected,
        Connected,
        /// <summary>
        /// 断了线，正在尝试连接
        /// </summary>
        Reconnecting,
        /// <summary>
        /// 手动点击断开连接
        /// </summary>
        ManualDisconnect
    }
}
