namespace System
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum PubMsgTypeUv
    {
        /// <summary>
        /// Imported with using static, so Message can be used unqualified.
        /// </summary>
        Message = 0,
    }
}
