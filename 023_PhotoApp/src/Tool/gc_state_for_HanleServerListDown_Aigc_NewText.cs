namespace PhotoApp.Tool
{
    /// <summary>
    /// One downloaded AIGC result of a group list (HanleServerListDown_Aigc_NewText): the local
    /// file and when it arrived. Stored one JSON line per entry in the group's gc_state key; the
    /// count of entries is compared with the group's layout count.
    /// </summary>
    public class gc_state_for_HanleServerListDown_Aigc_NewText
    {
        public string file { get; set; }
        public long time { get; set; }

        public gc_state_for_HanleServerListDown_Aigc_NewText() { }

        public gc_state_for_HanleServerListDown_Aigc_NewText(string file, long time)
        {
            this.file = file;
            this.time = time;
        }
    }
}
