namespace PhotoApp.Tool
{
    /// <summary>
    /// Payment data for one charge.
    /// </summary>
    public class PayInfo
    {
        /// <summary>
        /// 服务器端的撤销码（撤销一次扣款）
        /// </summary>
        public string payTicketCode { get; set; }

        /// <summary>
        /// 二维码内容
        /// </summary>
        public string payQrCode { get; set; }

        /// <summary>
        /// 总人民币价格（单位：元）
        /// </summary>
        public float sumPrice { get; set; }
    }
}
