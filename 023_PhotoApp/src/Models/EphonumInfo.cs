using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PhotoApp.Models
{
    /// <summary>
    /// 取景图片信息
    /// </summary>
    public class EphonumInfo
    {
        /// <summary>
        /// 取单码
        /// </summary>
        public string EphoNum { get; set; }

        /// <summary>
        /// 所选AI风格名称
        /// </summary>
        public string AiStyleName { get; set; }

        /// <summary>
        /// 所选AI风格
        /// </summary>
        public string AiStyle { get; set; }

        /// <summary>
        /// 底片二维码
        /// </summary>
        public string QR { get; set; }

        /// <summary>
        /// NFC嗨拍H5地址
        /// </summary>
        public string NfcH5Url { get; set; }

        /// <summary>
        /// 底片图路劲(包括所有拍摄的原片，以及效果图)
        /// </summary>
        public Dictionary<int, string> qiniu_url_lst { get; set; }

        /// <summary>
        /// Lowercase names below are kept as they appear in the serialized form.
        /// </summary>
        public string mergename { get; set; }

        /// <summary>
        /// 所选特效类型
        /// </summary>
        public int SltEffectIdx { get; set; }

        /// <summary>
        /// 上传云端图片组号
        /// </summary>
        public string group_uid_upload { get; set; }

        /// <summary>
        /// 完成的付款单号
        /// </summary>
        public string paydone_ticketcode { get; set; }

        /// <summary>
        /// 预计拍摄张数
        /// </summary>
        public int pho_count_sum { get; set; }

        /// <summary>
        /// 拍照类型
        /// </summary>
        public pho_type pho_type { get; set; }

        /// <summary>
        /// 录像格式
        /// </summary>
        public int recording_type { get; set; }

        /// <summary>
        /// The serializer writes this flag like every other member, unlike gifvideo_exists.
        /// </summary>
        public bool cut { get; set; }

        /// <summary>
        /// GIF视频是否可用
        /// </summary>
        [JsonIgnore]
        public bool gifvideo_exists { get; set; }
    }


}
