using System.Collections.Generic;

namespace PhotoApp.Models
{
    /// <summary>
    /// 相机设置配置
    /// </summary>
    public class CameraSettingsConfig
    {
        /// <summary>
        /// 重要设置列表
        /// </summary>
        public List<CameraSetting> ImportantSettings { get; set; }
        
        /// <summary>
        /// 其他设置列表
        /// </summary>
        public List<CameraSetting> OtherSettings { get; set; }
    }
}
