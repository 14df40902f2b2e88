namespace PhotoApp.Tool
{
    /// <summary>
    /// The values of CfgHelper.PhoSourceType (ServerVersionHelper.do_ext_after_pay_success): 0 takes photos with the
    /// camera (page-pho-main); 1 opens the upload page, 2 the photo-type choice.
    /// </summary>
    public enum PhotoSourceCfgType
    {
        DSLR = 0,
    }
}
