namespace PhotoApp.ModelsServer
{
    /// <summary>
    /// 本地二次加工后待提交的一个视频（Step_VideoMaker 产出，Step_VideoCommit 上传并上报）。
    /// </summary>
    public class VideoTypeInfo
    {
        /// <summary>本地视频文件（mp4 或 gif）</summary>
        public string video_path { get; set; }

        /// <summary>视频的首帧图（上报的视频封面）</summary>
        public string frame_path { get; set; }

        /// <summary>上报方式：AR（识别图+视频）、ARNot（仅视频）、Gif（gif 转视频）</summary>
        public VideoCommitType commit_type { get; set; }
    }

    public enum VideoCommitType
    {
        AR = 0,
        ARNot = 1,
        Gif = 2
    }
}
