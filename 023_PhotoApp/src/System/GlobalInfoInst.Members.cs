using Newtonsoft.Json;

namespace System
{
    public partial class GlobalInfoInst
    {
        /// <summary>
        /// The base window of this session that "close-win-hst" closes (an IWindowOpt).
        /// </summary>
        [JsonIgnore]
        public object curr_base_win { get; set; }

        /// <summary>
        /// The size type that the template slots of a group start with while they have no image
        /// yet (blank or waiting).
        /// </summary>
        public int root_none_image_char_as_blank_or_wait { get; set; }

        /// <summary>
        /// While a background copy of the session's files runs (COPYING), pages are not switched.
        /// </summary>
        [JsonIgnore]
        public CopyState bg_copy_state { get; set; } = CopyState.NONE;
    }

    /// <summary>
    /// State of a background copy (GlobalInfoInst.bg_copy_state).
    /// </summary>
    public enum CopyState
    {
        NONE,
        COPYING,
        DONE
    }
}
