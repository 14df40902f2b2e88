/*
 * Per-user solution record with a type, status, counters and modification times per key.
 */
using System;
using System.Collections.Generic;


namespace Lib.Model
{
    public class USoluInfo : ICloneable
    {
        public object Clone()
        {
            // MemberwiseClone is shallow, so the copy shares the same modify_lst dictionary with
            // the original.
            return this.MemberwiseClone() as USoluInfo;
        }

        public string id { get; set; }

        public int solu_type { get; set; }

        public string user_soluname { get; set; }

        public DateTime modify_time { get; set; }

        public Dictionary<string, DateTime> modify_lst { get; set; }

        public int modify_count { get; set; }

        public int status { get; set; }

        public int num { get; set; }
    }
}
