/*
 * Plain settable data holder for one session's values (style, QR, uploaded URLs by index, merge
 * name, counts, photo type). GlobalInfo keeps these in ephonum_info_dict by string key, and
 * nothing here validates them.
 */
using System.Collections.Generic;

public class EphonumInfo
{
    public string EphoNum { get; set; }
    public string AiStyleName { get; set; }
    public string AiStyle { get; set; }
    public string QR { get; set; }
    public Dictionary<int, string> qiniu_url_lst { get; set; }
    public string mergename { get; set; }
    public int SltEffectIdx { get; set; }
    public string group_uid_upload { get; set; }
    public string paydone_ticketcode { get; set; }
    public int pho_count_sum { get; set; }
    public pho_type pho_type { get; set; }
    public int recording_type { get; set; }
    public bool cut { get; set; }
}
