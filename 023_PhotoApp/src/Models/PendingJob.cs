using System.Collections.Generic;

namespace PhotoApp.Models
{
    /// <summary>
    /// An AI job waiting for its payment: the styles, the photo group it belongs to and the
    /// screen scope it was shot in (StaticTool.AiUpdateByPendingJobTask keeps them by task id).
    /// </summary>
    public class PendingJob
    {
        public List<string> style { get; set; }
        public string groupuid { get; set; }
        public string groupuno { get; set; }
        public string uiscope { get; set; }
        /// <summary>True while the job waits for the payment.</summary>
        public bool pay_wait_running { get; set; }
    }
}
