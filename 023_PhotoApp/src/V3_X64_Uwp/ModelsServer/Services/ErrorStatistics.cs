namespace PhotoApp.V3_X64_Uwp.ModelsServer.Services {
    /// <summary>
    /// 错误统计信息
    /// </summary>
    public class ErrorStatistics {
        /// <summary>总数</summary>
        public int TotalCount { get; set; }

        /// <summary>信息级别数量</summary>
        public int InfoCount { get; set; }

        /// <summary>警告级别数量</summary>
        public int WarningCount { get; set; }

        /// <summary>错误级别数量</summary>
        public int ErrorCount { get; set; }

        /// <summary>严重级别数量</summary>
        public int CriticalCount { get; set; }
    }
}
