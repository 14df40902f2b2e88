/*
 * Carries one photo job: the print and small image paths, the designed and source sizes, the dpi,
 * the item being rendered, and extra global info kept both as text and as an object.
 */
using System;

namespace Lib.Model
{
    public class PhotoMakerInfo
    {
        public string print_path { get; set; }

        /// <summary>
        /// 产生后，待拼接使用的图片文件
        /// </summary>
        public string small_path { get; set; }


        /// <summary>
        /// 设计的图片尺寸
        /// </summary>
        public int print_width { get; set; }
        public int print_height { get; set; }

        /// <summary>
        /// 源图的尺寸
        /// </summary>
        public int small_width { get; set; }
        public int small_height { get; set; }

        public uiitem_base view { get; set; }

        public string glbinfo { get; set; }

        public object glbinfoObj { get; set; }

        public int dpi { get; set; }
    }
}
