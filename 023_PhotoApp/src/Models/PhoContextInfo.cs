using System;

namespace PhotoApp.Models
{
    /// <summary>
    /// One row of the upload task list (Page_List_Upload): the upload group, the photo context of
    /// a task still in AI processing (null for upload-only rows), and what the row shows.
    /// UploadUiErrorType: 0 no marker, 1 failed (red), 2 timeout (orange).
    /// </summary>
    public class PhoContextInfo : ModelBase
    {
        public int NO { get; set; }
        public UploadTaskInfoGroup uploadInfo { get; set; }
        public GlobalInfoInst ginfo { get; set; }
        public bool added_to_upload { get; set; }
        public bool is_ai_2 { get; set; }

        int _UploadUiErrorType;
        public int UploadUiErrorType { get { return _UploadUiErrorType; } set { _UploadUiErrorType = value; cc(); } }
        string _UploadUiErrorMsg = "";
        public string UploadUiErrorMsg { get { return _UploadUiErrorMsg; } set { _UploadUiErrorMsg = value; cc(); } }
        string _PaidAmountDisplay = "";
        public string PaidAmountDisplay { get { return _PaidAmountDisplay; } set { _PaidAmountDisplay = value; cc(); } }
    }
}
