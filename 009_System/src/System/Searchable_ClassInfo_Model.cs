/*
 * Holds authorization records and the event model that ties conditions to actions. do_event_info
 * is one event step with its type, delay, enable and is_asyn flags, a param_info, and
 * events_after_done, a list of condition_event_info groups. Each group holds do_event_conditon
 * checks and further do_event_info steps, so events form a tree. The des_sum properties turn that
 * tree into short bracketed text, each level calling the des_sum of the level below and
 * GetDescriptionM for enum values. Write-only setters fill do_event_param from narrower shapes,
 * and runtime-only members are kept out of serialization.
 */
using Lib.Model;
using Lib.Model.PhoSet;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace System
{
    [Searchable]
    public class AuthInfo
    {
        public bool authValid { get; set; }
        public string authKey { get; set; }

    }
    /// <summary>
    /// Unlike the event models, id here is a plain property with no generated GUID, so it stays
    /// null until set.
    /// </summary>
    [Searchable]
    public class AuthDeviceInfo
    {
        public string id { get; set; }
        public string deviceCode { get; set; }
        public string deviceName { get; set; }
        public string authKey { get; set; }
        public DateTime? authDate { get; set; }

        public DateTime? lastOnLineTime { get; set; }
        public string lastOnLineIP { get; set; }
        public string[] _SolusNameAllAuth { get; set; }
        public string _SolusNameAllAuthStr { get; set; }

        public string _SoluNamesInUse { get; set; }
        public List<PSolu> _SolusAllAuth { get; set; }

        public string soluIDsAllAuth { get; set; }

        public string soluIDInUse { get; set; }
        public DateTime? createtime { get; set; }
        public DateTime? modifytime { get; set; }
        public bool is_online { get; set; }
    }

    [Serializable]
    [Searchable]
    public class do_event_info
    {
        /// <summary>
        /// Generated as a GUID on the first read of a blank value, like the other id properties.
        /// </summary>
        string _id;
        public string id
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_id))
                {
                    _id = Guid.NewGuid().ToString();
                }
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        /// <summary>
        /// Both enable and is_asyn start true, so an event that omits them in JSON keeps true for
        /// both.
        /// </summary>
        bool _enable = true;
        public bool enable
        {
            get
            {
                return _enable;
            }
            set
            {
                _enable = value;
            }
        }

        public string space_name { get; set; }

        bool _is_asyn = true;
        public bool is_asyn
        {
            get
            {
                return _is_asyn;
            }
            set
            {
                _is_asyn = value;
            }
        }

        /// <summary>
        /// A read-only summary: a delay prefix only when do_event_delay is above zero, then the
        /// description of do_event. A delay of 300 gives text starting 【300】毫秒后; a delay of 0 or
        /// less leaves the prefix out.
        /// </summary>
        public string des_sum
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (do_event_delay > 0)
                {
                    sb.Append($"【{do_event_delay}】毫秒后");
                }
                // GetDescriptionM looks do_event up by name, so it must hold a single named
                // eventtype member; an unset property holds the enum's zero value.
                sb.Append("【" + do_event.GetDescriptionM() +"】");
                return sb.ToString();
            }
        }
        /// <summary>
        /// 渲染类型
        /// </summary>
        public int render_type { get; set; }

        /// <summary>
        /// 事件类型
        /// </summary>
        public eventtype do_event { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string desc { get; set; }
        /// <summary>
        /// 做这个事件前的延迟
        /// </summary>
        public int do_event_delay { get; set; }

        /// <summary>
        /// 事件响应参数，和事件类型一一对应
        /// </summary>
        public param_info do_event_param { get; set; }

        /// <summary>
        /// Null unless assigned; des_sum above does not include these follow-up groups.
        /// </summary>
        public System.Collections.Generic.List<condition_event_info> events_after_done { get; set; }

        #region===
        /// <summary>
        /// Each setter in this region is write-only and skipped by Json.NET. A null value leaves
        /// do_event_param unchanged; any other value replaces do_event_param with the param_info
        /// that StaticToolPart.ConvertTo returns for it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public param_info___add_img_to_ui do_event_param___add_img_to_ui
        {
            set
            {
                if (value != null)
                {
                    this.do_event_param = StaticToolPart.ConvertTo<param_info>(value);
                }

            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public param_info___pen_color_changed do_event_param___pen_color_changed
        {
            set
            {
                if (value != null)
                {
                    this.do_event_param = StaticToolPart.ConvertTo<param_info>(value);
                }

            }
        }


        [Newtonsoft.Json.JsonIgnore]
        public param_info___add_drawing_to_ui do_event_param___add_drawing_to_ui
        {
            set
            {
                if (value != null)
                {
                    this.do_event_param = StaticToolPart.ConvertTo<param_info>(value);
                }

            }
        }



        [Newtonsoft.Json.JsonIgnore]
        public param_info___clear_children do_event_param___clear_children
        {
            set
            {
                if (value != null)
                {
                    this.do_event_param = StaticToolPart.ConvertTo<param_info>(value);
                }

            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public param_info___save_ele_to_img do_event_param___save_ele_to_img
        {
            set
            {
                if (value != null)
                {
                    this.do_event_param = StaticToolPart.ConvertTo<param_info>(value);
                }

            }

        }
        [Newtonsoft.Json.JsonIgnore]
        public param_info___img_path_changed do_event_param___img_path_changed
        {
            set
            {
                if (value != null)
                {
                    this.do_event_param = StaticToolPart.ConvertTo<param_info>(value);
                }

            }

        }
        [Newtonsoft.Json.JsonIgnore]
        public param_info___text_changed do_event_param_text_changed
        {
            set
            {
                if (value != null)
                {
                    this.do_event_param = StaticToolPart.ConvertTo<param_info>(value);
                }
            }
        }
        #endregion
        /// <summary>
        /// 这个事件前触发的事件-----废弃
        /// </summary>

        public Nullable<bool> enable_init { get; set; }

        public string event_name { get; set; }
        /// <summary>
        /// 事件起源：比如IO，动画类型，并不是ecentyupe
        /// 比如文件监听里，如果是不同的动作：那应该就是不同类型的事件。
        /// 动画指：v1/v2
        /// </summary>

        public string event_ext_name { get; set; }
        /// <summary>
        /// 消息队列名称
        /// </summary>

        public string task_queue_name { get; set; }
        /// <summary>
        /// 传入发起这的数据
        /// </summary>

        public object[] subscriber_data { get; set; }

        /// <summary>
        /// 每次事件回调里执行完： 检查里面的子事件：
        /// 如果child_events里面没有执行事件，且总事件没有被执行之前，执行这个 child_events
        /// </summary>

        public bool events_after_done_processed { get; set; }

        public string aigc_uid { get; set; }
        /// <summary>
        /// JsonIgnore keeps this out of JSON only. The class is [Serializable], so binary
        /// serialization still stores its backing field.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool is_del_into_cache { get; set; }

        // Members the PhotoApp sets and reads on events (AI result tasks, pay info, grouping).
        public string aigc_mergename { get; set; }
        /// <summary>
        /// NonSerialized on the field and JsonIgnore on the property keep ginfo out of both binary
        /// and JSON output, so a copy restored from either comes back with it null.
        /// </summary>
        [NonSerialized]
        object _ginfo;
        /// <summary>The GlobalInfoInst the event runs for; null means the global instance.</summary>
        [JsonIgnore]
        public object ginfo { get { return _ginfo; } set { _ginfo = value; } }
        public string group_code { get; set; }
        public string group_token { get; set; }
        public string group_uid { get; set; }
        public string paramssz { get; set; }
        /// <summary>
        /// Typed as object, so with default settings Json.NET writes whatever it holds. On reading,
        /// it gives back a JSON token or primitive rather than the original type.
        /// </summary>
        public object ex_info { get; set; }
        /// <summary>
        /// Excluded from both serializers in the same way as _ginfo, so the delegate exists only on
        /// the in-memory object.
        /// </summary>
        [NonSerialized]
        System.Threading.ThreadStart _subscriber_todo;
        [JsonIgnore]
        public System.Threading.ThreadStart subscriber_todo { get { return _subscriber_todo; } set { _subscriber_todo = value; } }
    }
    /// <summary>
    /// 条件-事件惯用法
    /// </summary>
    [Serializable]
    [Searchable]
    public class condition_event_info
    {
        string _id;
        public string id
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_id))
                {
                    _id = Guid.NewGuid().ToString();
                }
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        /// <summary>
        /// 满足条件的情形
        /// </summary>
        public conditions_ok_type ok_type { get; set; }


        /// <summary>
        /// 满足这些条件下 触发的事件
        /// </summary>
        public List<do_event_conditon> conditions { get; set; }

        public List<do_event_info> events { get; set; }


        /// <summary>
        /// Builds text from the two lists in order: every condition as 当…时， followed by every
        /// event's des_sum and a semicolon. One condition C with events E1 and E2 gives 当C时，E1;E2;.
        /// Null or empty lists add nothing, so two empty lists give an empty string.
        /// </summary>
        public string des_sum
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (this.conditions != null && this.conditions.Count>0)
                {
                    foreach(var tmp in this.conditions)
                    {
                        sb.Append("当" + tmp.des_sum + "时，");
                    }
                    
                }
                if (this.events != null && this.events.Count > 0)
                {
                    foreach(var e in this.events)
                    {
                        sb.Append(e.des_sum+";");
                    }
                }
                return sb.ToString();
            }
        }
        public string name { get; set; }


    }

    /// <summary>
    /// 事件的条件描述
    /// </summary>
    [Serializable]
    [Searchable]
    public class do_event_conditon
    {
        string _id;
        public string id
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_id))
                {
                    _id = Guid.NewGuid().ToString();
                }
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// 条件目标类型：
        /// 1、UI，2、系统配置
        /// </summary>
        public condition_target_cat target_cat { get; set; }

        //系统参数配置：

        public string name { get; set; }

        /// <summary>
        /// des_sum reads this only when target_cat is not CustomEle; otherwise it uses
        /// target_uicode and target_property.
        /// </summary>
        public condition_target_sysvar target_sysvar { get; set; }

        /// <summary>
        /// Builds target, comparison and value brackets. A CustomEle target gives the optional ui
        /// code and the property description; any other target gives the system variable
        /// description. The compare_type description and target_val follow in both cases.
        /// </summary>
        public string des_sum
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (target_cat == condition_target_cat.CustomEle)
                {
                    // A blank ui code adds no bracket, so the text then starts with the property.
                    if (!string.IsNullOrWhiteSpace(this.target_uicode))
                    {
                        sb.Append("【" + this.target_uicode + "】");
                    }
                    sb.Append("【" + this.target_property.GetDescriptionM() + "】");
                }
                else
                {
                    sb.Append("【" + this.target_sysvar.GetDescriptionM() + "】");
                }
                
                sb.Append("【" + this.compare_type.GetDescriptionM() + "】");
                // A null target_val concatenates as empty, giving 【】.
                sb.Append("【"+ this.target_val+"】");
                return sb.ToString();
            }
        }
        public string target_sysvar_param { get; set; }

        //自定义模板

        public ele_property_type target_property { get; set; }

        public string target_uicode { get; set; }


        public string target_val { get; set; }


        public comppare_type compare_type { get; set; }


        public string subscriber_type { get; set; }


        public string space_name { get; set; }
    }
}
