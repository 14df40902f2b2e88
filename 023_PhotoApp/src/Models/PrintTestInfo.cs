namespace PhotoApp.Models
{
    /// <summary>
    /// 打印测试信息描述
    /// </summary>
    public class PrintTestInfo
    {
        /// <summary>
        /// 模板
        /// </summary>
        public string PrtFile
        { get; set; }

        /// <summary>
        /// 切割模式
        /// </summary>
        public int CutType
        { get; set; }
    }
}
