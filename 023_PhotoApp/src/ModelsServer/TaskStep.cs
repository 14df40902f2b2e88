/*
 * Describes one step of a task: the API it calls with its request and response JSON, source and
 * local file locations, a nullable result, and progress and message text. The four index
 * properties start at -1 as an unset marker, Enable starts true and TaskHide starts false.
 * TaskTypeStr is recomputed from TaskType on each read.
 */
using System;

namespace PhotoApp.ModelsServer
{
    public class TaskStep
    {
        public string ViewJson
        {
            get;
            set;
        }
        public string RstFile
        {
            get;
            set;
        }
        public string ApiName
        {
            get;
            set;
        }
        public string RequestJson
        {
            get;
            set;
        }
        public string ResponseJson
        {
            get;
            set;
        }
        public string UrlFrom
        {
            get;
            set;
        }
        public string PathLocal
        {
            get;
            set;
        }
        public string FilePath
        {
            get;
            set;
        }
        public string FileUrl
        {
            get;
            set;
        }
        // Enable 属性（用于标记是否执行）
        public bool Enable
        {
            get;
            set;
        } = true; // 默认启用

        /// <summary>
        /// This index and the three that follow keep -1 until they are assigned, which sets them
        /// apart from a real zero-based index such as 0.
        /// </summary>
        public int LayoutIdx
        {
            get;
            set;
        } = -1;

        public int IdxLst
        {
            get;
            set;
        } = -1;

        public int IdxEle
        {
            get;
            set;
        } = -1;

        public int PhoIdx
        {
            get;
            set;
        } = -1;
        /// <summary>
        /// Nullable, so null before any assignment is distinct from an explicit false.
        /// </summary>
        public bool? Result
        {
            get;
            set;
        }

        public float TaskType
        {
            get;
            set;
        }

        // 更多详细任务信息
        // 是否隐藏
        public bool TaskHide
        {
            get;
            set;
        } = false;

        /// <summary>
        /// 任务类型字符串
        /// </summary>
        public string TaskTypeStr
        {
            get
            {
                // float.ToString uses the current culture, so 1.5 prints as "1,5" where the comma
                // is the decimal separator, while 2 prints as "2".
                return TaskType.ToString();
            }
        }

        // 进度百分比
        public float StepDonePct { get; set; } = 0f;
        // 步骤备注
        public string StepRemark { get; set; }
        // 步骤消息
        public string StepMsg { get; set; }
        /// <summary>
        /// 本类最后修改时间
        /// </summary>
        public DateTime LastModifyTime
        {
            get;
            set;
        }

    }

}
