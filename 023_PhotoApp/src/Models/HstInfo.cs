using System;
using System.IO;
using PhotoApp.Enums;

namespace PhotoApp.Models
{
    /// <summary>
    /// One card of the history album (DataGetter_Uwp.get_hist_data builds the list; UwpHistHelper's
    /// item template binds the read-only view properties below; the standby screens read the paths).
    /// ErrorType is "0" when fine, "1" for a failed step, "2" for a step timeout.
    /// </summary>
    public class HstInfo : ModelBase
    {
        public string GroupNo { get; set; }
        public pho_type pho_type { get; set; }

        public string ImgPathInit { get; set; }
        public string ImgPathInitAi2 { get; set; }
        public string ImgPathInitBlur100 { get; set; }
        public string ImgPathInitBlur20 { get; set; }
        public string ImgPathMerge { get; set; }
        public string ImgPathMerge1 { get; set; }
        public string ImgPathMerge2 { get; set; }
        public string ImgPathMerge3 { get; set; }
        public string ImgPathMerge4 { get; set; }
        public string ImgPathMergeBlur100 { get; set; }
        public string ImgPathPrint { get; set; }
        public string ImgPathQr { get; set; }
        public string ImgPathBg { get; set; }
        public string ImgPathBg2 { get; set; }
        public string VideoPathMerge { get; set; }
        public int MergeWidth { get; set; }
        public int MergeHeight { get; set; }

        public int PrintedCount { get; set; }
        public ContextProcessState ProcessState { get; set; }
        public bool IsStaleInProgress { get; set; }
        public string ErrorType { get; set; } = "0";
        public string ErrorMsg { get; set; }

        public bool TopMost { get; set; }
        public DateTime? TopMostTime { get; set; }

        public ContextItemVisible ItemVisible { get; set; } = ContextItemVisible.Visible;

        // What the card template binds to.
        public string GroupNoExt => GroupNo;
        public string ImgBg => ImgPathBg;
        public string SltImgBg => ImgPathBg2;
        public string ImgSourceInitBlur100 => ImgPathInitBlur100;
        public string ImgSourceInitBlur20 => ImgPathInitBlur20;
        public string ImgSourceMergeBlur100 => File.Exists(ImgPathMergeBlur100) ? ImgPathMergeBlur100 : null;
        public string ImgSourceMerge => File.Exists(ImgPathMerge) ? ImgPathMerge : null;

        bool is_done => ProcessState == ContextProcessState.LayoutMergeDone
                        || ProcessState == ContextProcessState.ArVideoUploadDone
                        || ProcessState == ContextProcessState.AllDone;
        bool has_error => !string.IsNullOrWhiteSpace(ErrorType) && ErrorType != "0";

        public double GeneralGoingVisible => !is_done && !has_error ? 1 : 0;
        public double GeneralDoneisible => is_done ? 1 : 0;
        public double ErrorVisible => has_error ? 1 : 0;
        public double StepTimeoutWarnVisible => ErrorType == "2" ? 1 : 0;
        public double PrintStatusVisible => is_done ? 1 : 0;
        public double PrintDoneVisible => PrintedCount > 0 ? 1 : 0;
        public double PrintNoneVisible => PrintedCount > 0 ? 0 : 1;

        /// <summary>Tells the bound card that its values changed.</summary>
        public void UpdateUi()
        {
            cc(string.Empty);
        }
    }
}

namespace PhotoApp.Enums
{
    /// <summary>Whether a history card is to be treated as on screen (UwpHistHelper.IsElementVisible).</summary>
    public enum ContextItemVisible
    {
        Visible,
        Collapsed
    }
}
