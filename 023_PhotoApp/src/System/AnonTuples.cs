// Small read-only tuples the code builds where an anonymous type would do: each holds its values under
// the names the callers read, compares by value and prints like an anonymous type; JSON keeps the
// constructor's order.
using System.Collections.Generic;

namespace System
{
    /// <summary>DataGetter_Uwp: a file's full path and its file name.</summary>
    public sealed class PathAndName<T1, T2>
    {
        public T1 f { get; }
        public T2 name { get; }

        public PathAndName(T1 f, T2 name)
        {
            this.f = f;
            this.name = name;
        }

        public override bool Equals(object obj) => obj is PathAndName<T1, T2> o && EqualityComparer<T1>.Default.Equals(f, o.f) && EqualityComparer<T2>.Default.Equals(name, o.name);
        public override int GetHashCode() => HashCode.Combine(f, name);
        public override string ToString() => $"{{ f = {f}, name = {name} }}";
    }

    /// <summary>DataGetter_Uwp: a file's full path, its file name and a code.</summary>
    public sealed class PathNameCode<T1, T2, T3>
    {
        public T1 f { get; }
        public T2 name { get; }
        public T3 code { get; }

        public PathNameCode(T1 f, T2 name, T3 code)
        {
            this.f = f;
            this.name = name;
            this.code = code;
        }

        public override bool Equals(object obj) => obj is PathNameCode<T1, T2, T3> o && EqualityComparer<T1>.Default.Equals(f, o.f) && EqualityComparer<T2>.Default.Equals(name, o.name) && EqualityComparer<T3>.Default.Equals(code, o.code);
        public override int GetHashCode() => HashCode.Combine(f, name, code);
        public override string ToString() => $"{{ f = {f}, name = {name}, code = {code} }}";
    }

    /// <summary>DataCheck: the message shown for a setting and the setting's name.</summary>
    public sealed class LabelAndPropName<T1, T2>
    {
        public T1 tipmsg { get; }
        public T2 pname { get; }

        public LabelAndPropName(T1 tipmsg, T2 pname)
        {
            this.tipmsg = tipmsg;
            this.pname = pname;
        }

        public override bool Equals(object obj) => obj is LabelAndPropName<T1, T2> o && EqualityComparer<T1>.Default.Equals(tipmsg, o.tipmsg) && EqualityComparer<T2>.Default.Equals(pname, o.pname);
        public override int GetHashCode() => HashCode.Combine(tipmsg, pname);
        public override string ToString() => $"{{ tipmsg = {tipmsg}, pname = {pname} }}";
    }

    /// <summary>Page_Set_Print_Item(2): a photo type and its shown name.</summary>
    public sealed class PhoTypeItem<T1, T2>
    {
        public T1 key { get; }
        public T2 value { get; }

        public PhoTypeItem(T1 key, T2 value)
        {
            this.key = key;
            this.value = value;
        }

        public override bool Equals(object obj) => obj is PhoTypeItem<T1, T2> o && EqualityComparer<T1>.Default.Equals(key, o.key) && EqualityComparer<T2>.Default.Equals(value, o.value);
        public override int GetHashCode() => HashCode.Combine(key, value);
        public override string ToString() => $"{{ key = {key}, value = {value} }}";
    }

    /// <summary>Page_About: a language code and its name (SelectedValuePath Key, DisplayMemberPath Value).</summary>
    public sealed class LanguageItem<T1, T2>
    {
        public T1 Key { get; }
        public T2 Value { get; }

        public LanguageItem(T1 Key, T2 Value)
        {
            this.Key = Key;
            this.Value = Value;
        }

        public override bool Equals(object obj) => obj is LanguageItem<T1, T2> o && EqualityComparer<T1>.Default.Equals(Key, o.Key) && EqualityComparer<T2>.Default.Equals(Value, o.Value);
        public override int GetHashCode() => HashCode.Combine(Key, Value);
        public override string ToString() => $"{{ Key = {Key}, Value = {Value} }}";
    }

    /// <summary>StaticTool: a property name and its value as text.</summary>
    public sealed class PropNameValue<T1, T2>
    {
        public T1 pname { get; }
        public T2 pvalue { get; }

        public PropNameValue(T1 pname, T2 pvalue)
        {
            this.pname = pname;
            this.pvalue = pvalue;
        }

        public override bool Equals(object obj) => obj is PropNameValue<T1, T2> o && EqualityComparer<T1>.Default.Equals(pname, o.pname) && EqualityComparer<T2>.Default.Equals(pvalue, o.pvalue);
        public override int GetHashCode() => HashCode.Combine(pname, pvalue);
        public override string ToString() => $"{{ pname = {pname}, pvalue = {pvalue} }}";
    }

    /// <summary>ServerVersionHelper: element codes and the size they are laid out in.</summary>
    public sealed class CodesWithSize<T1, T2>
    {
        public T1 codes { get; }
        public T2 size { get; }

        public CodesWithSize(T1 codes, T2 size)
        {
            this.codes = codes;
            this.size = size;
        }

        public override bool Equals(object obj) => obj is CodesWithSize<T1, T2> o && EqualityComparer<T1>.Default.Equals(codes, o.codes) && EqualityComparer<T2>.Default.Equals(size, o.size);
        public override int GetHashCode() => HashCode.Combine(codes, size);
        public override string ToString() => $"{{ codes = {codes}, size = {size} }}";
    }

    /// <summary>PlatHelper.AppStrLoad: a platform message body, in the order code, uid, data of the other platform bodies.</summary>
    public sealed class PlatMsgBody<T1, T2, T3>
    {
        public T1 code { get; }
        public T2 uid { get; }
        public T3 data { get; }

        public PlatMsgBody(T1 code, T2 uid, T3 data)
        {
            this.code = code;
            this.uid = uid;
            this.data = data;
        }

        public override bool Equals(object obj) => obj is PlatMsgBody<T1, T2, T3> o && EqualityComparer<T1>.Default.Equals(code, o.code) && EqualityComparer<T2>.Default.Equals(uid, o.uid) && EqualityComparer<T3>.Default.Equals(data, o.data);
        public override int GetHashCode() => HashCode.Combine(code, uid, data);
        public override string ToString() => $"{{ code = {code}, uid = {uid}, data = {data} }}";
    }

    /// <summary>PlatHelper.AppStrLoad: the AR result's data (ReportArInfo's field names).</summary>
    public sealed class ArResultData<T1, T2, T3, T4, T5, T6, T7, T8>
    {
        public T1 group_uid { get; }
        public T2 imgUrl { get; }
        public T3 imgWidth { get; }
        public T4 imgHeight { get; }
        public T5 videoSize { get; }
        public T6 videoUrl { get; }
        public T7 videoImgUrl { get; }
        public T8 url_signimg { get; }

        public ArResultData(T1 group_uid, T2 imgUrl, T3 imgWidth, T4 imgHeight, T5 videoSize, T6 videoUrl, T7 videoImgUrl, T8 url_signimg)
        {
            this.group_uid = group_uid;
            this.imgUrl = imgUrl;
            this.imgWidth = imgWidth;
            this.imgHeight = imgHeight;
            this.videoSize = videoSize;
            this.videoUrl = videoUrl;
            this.videoImgUrl = videoImgUrl;
            this.url_signimg = url_signimg;
        }

        public override bool Equals(object obj) => obj is ArResultData<T1, T2, T3, T4, T5, T6, T7, T8> o && EqualityComparer<T1>.Default.Equals(group_uid, o.group_uid) && EqualityComparer<T2>.Default.Equals(imgUrl, o.imgUrl) && EqualityComparer<T3>.Default.Equals(imgWidth, o.imgWidth) && EqualityComparer<T4>.Default.Equals(imgHeight, o.imgHeight) && EqualityComparer<T5>.Default.Equals(videoSize, o.videoSize) && EqualityComparer<T6>.Default.Equals(videoUrl, o.videoUrl) && EqualityComparer<T7>.Default.Equals(videoImgUrl, o.videoImgUrl) && EqualityComparer<T8>.Default.Equals(url_signimg, o.url_signimg);
        public override int GetHashCode() => HashCode.Combine(group_uid, imgUrl, imgWidth, imgHeight, videoSize, videoUrl, videoImgUrl, url_signimg);
        public override string ToString() => $"{{ group_uid = {group_uid}, imgUrl = {imgUrl}, imgWidth = {imgWidth}, imgHeight = {imgHeight}, videoSize = {videoSize}, videoUrl = {videoUrl}, videoImgUrl = {videoImgUrl}, url_signimg = {url_signimg} }}";
    }

    /// <summary>PlatHelper.AppStrLoad: the video result's data (ReportArInfo's field names).</summary>
    public sealed class VideoResultData<T1, T2, T3, T4>
    {
        public T1 group_uid { get; }
        public T2 videoSize { get; }
        public T3 videoUrl { get; }
        public T4 videoImgUrl { get; }

        public VideoResultData(T1 group_uid, T2 videoSize, T3 videoUrl, T4 videoImgUrl)
        {
            this.group_uid = group_uid;
            this.videoSize = videoSize;
            this.videoUrl = videoUrl;
            this.videoImgUrl = videoImgUrl;
        }

        public override bool Equals(object obj) => obj is VideoResultData<T1, T2, T3, T4> o && EqualityComparer<T1>.Default.Equals(group_uid, o.group_uid) && EqualityComparer<T2>.Default.Equals(videoSize, o.videoSize) && EqualityComparer<T3>.Default.Equals(videoUrl, o.videoUrl) && EqualityComparer<T4>.Default.Equals(videoImgUrl, o.videoImgUrl);
        public override int GetHashCode() => HashCode.Combine(group_uid, videoSize, videoUrl, videoImgUrl);
        public override string ToString() => $"{{ group_uid = {group_uid}, videoSize = {videoSize}, videoUrl = {videoUrl}, videoImgUrl = {videoImgUrl} }}";
    }

    /// <summary>MainWindow: a tip message for tool.msg (028), which reads the values in this order: type, text, text2, the short and long show times (ms), the centre x and y.</summary>
    public sealed class TipMsgValues<T1, T2, T3, T4, T5, T6, T7>
    {
        public T1 type { get; }
        public T2 text { get; }
        public T3 text2 { get; }
        public T4 time_short { get; }
        public T5 time_long { get; }
        public T6 x { get; }
        public T7 y { get; }

        public TipMsgValues(T1 type, T2 text, T3 text2, T4 time_short, T5 time_long, T6 x, T7 y)
        {
            this.type = type;
            this.text = text;
            this.text2 = text2;
            this.time_short = time_short;
            this.time_long = time_long;
            this.x = x;
            this.y = y;
        }

        public override bool Equals(object obj) => obj is TipMsgValues<T1, T2, T3, T4, T5, T6, T7> o && EqualityComparer<T1>.Default.Equals(type, o.type) && EqualityComparer<T2>.Default.Equals(text, o.text) && EqualityComparer<T3>.Default.Equals(text2, o.text2) && EqualityComparer<T4>.Default.Equals(time_short, o.time_short) && EqualityComparer<T5>.Default.Equals(time_long, o.time_long) && EqualityComparer<T6>.Default.Equals(x, o.x) && EqualityComparer<T7>.Default.Equals(y, o.y);
        public override int GetHashCode() => HashCode.Combine(type, text, text2, time_short, time_long, x, y);
        public override string ToString() => $"{{ type = {type}, text = {text}, text2 = {text2}, time_short = {time_short}, time_long = {time_long}, x = {x}, y = {y} }}";
    }
}
