/*
 * JSON models for AI result messages read with Json.NET. A SecondAIResultModel holds a type, a
 * target and Argument entries. Each Argument carries a task uid, a success flag, a message and a
 * Data payload of list and element indices, an image URL and image layers. GcResult holds the same
 * indices, URL and layers together with an image list, result items, error details and a
 * simulation flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PhotoApp.Tool
{
    public class SecondAIResultModel
    {
        public int type { get; set; }
        public string target { get; set; }
        public Argument[] arguments { get; set; }
    }

    public class Argument
    {
        public int msgType { get; set; }
        public string taskUid { get; set; }
        public bool success { get; set; }
        public string msg { get; set; }
        public Data data { get; set; }

    }
    public class Data
    {
        public int LstIdx { get; set; }
        public int EleIdx { get; set; }
        public string ImgUrl { get; set; }
        /// <summary>
        /// The imgLayer key is read and written through AiImageLayerListJsonConverter instead of
        /// Json.NET's default list handling.
        /// </summary>
        [JsonProperty("imgLayer")]
        [JsonConverter(typeof(AiImageLayerListJsonConverter))]
        public List<AiImageLayer> ImgLayer { get; set; }

    }
    public class GcResult
    {
        public int LstIdx { get; set; }
        public int EleIdx { get; set; }
        public string ImgUrl { get; set; }
        /// <summary>
        /// AiimgList is read and written through StringArrayJsonConverter rather than the default
        /// array handling.
        /// </summary>
        [JsonConverter(typeof(StringArrayJsonConverter))]
        public string[] AiimgList { get; set; }
        [JsonProperty("imgLayer")]
        [JsonConverter(typeof(AiImageLayerListJsonConverter))]
        public List<AiImageLayer> ImgLayer { get; set; }
        public List<GcResultItem> Images { get; set; }
        public string ErrorType { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// The setter is internal, so Json.NET does not fill this property when reading, because it
        /// has no JsonProperty attribute; it is still written out on serialization.
        /// </summary>
        public bool IsSimulate { get; internal set; }
    }
}
