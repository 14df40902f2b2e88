/*
 * A history form of a print queue entry: it stores pho_type as an int and has no guid, print
 * parameters, request id or disable flag.
 */
namespace PhotoApp.Models
{
    public class PrintQueueItemInfoHist
    {
        public string fname { get; set; }

        public int pcount { get; set; }

        public double template_wd { get; set; }

        public double template_ht { get; set; }

        public int pho_type { get; set; }

        public int cut_type { get; set; } = 0;

        public bool isClient { get; set; } = false;

        public string code { get; set; }

        public string group_uid { get; set; }

        public string aiStyle { get; set; }
    }

    
}
