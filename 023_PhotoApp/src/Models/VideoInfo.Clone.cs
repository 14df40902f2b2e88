namespace Tool.VMerge
{
    // PhotoApp's layers carry 032's VideoInfo (linked into PhotoApp) and copy it with Clone
    // (VideoLayerActionInfo.Clone): a shallow copy, like the layer's own.
    public partial class VideoInfo : System.ICloneable
    {
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
