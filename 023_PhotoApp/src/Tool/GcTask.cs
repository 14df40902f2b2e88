/*
 * Data model for a generation task, serialized with Json.NET using the property names as keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PhotoApp.Tool
{
    // 数据模型
    public class GcTask
    {
        public string aiStyle { get; set; }
        public string imgInitName { get; set; }
        public string[] imgUrl { get; set; }
        public string[] extImgUrl { get; set; }
        public string[] extPrompt{ get; set; }
        public string[] extImgType{ get; set; }
        /// <summary>
        /// A null typeParams is left out of the JSON instead of being written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public object typeParams { get; set; }
        public int[] imgWidth { get; set; }
        public int[] imgHeight { get; set; }
    }
}
