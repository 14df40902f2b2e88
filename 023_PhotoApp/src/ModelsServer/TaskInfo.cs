/*
 * Holds the state of one photo task as a plain data object: identifiers, timestamps, style and
 * payment details, four initial image paths and the ordered list of TaskStep records. ProcessType
 * is the only computed member, and it is derived from the two AI_*_Back flags on each read. Every
 * other member is an auto-property with no validation or change tracking. The setters here never
 * update LastModifyTime, so it changes only when code assigns it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;

namespace PhotoApp.ModelsServer
{
    public class TaskInfo
    {
        /// <summary>
        /// Defaults to DateTime.MinValue until assigned, as LastModifyTime does.
        /// </summary>
        public DateTime CreateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 合并图像名称
        /// </summary>
        public string MergeName
        {
            get;
            set;
        }

        public string Remark
        {
            get;
            set;
        }

        /// <summary>
        /// 一套SET照片组
        /// </summary>
        public string GUID
        {
            get;
            set;
        }

        // 现场序列号
        public int Number
        {
            get;
            set;
        }

        /// <summary>
        /// Not initialized, so it stays null until a list is assigned, and calling Add on it before
        /// then throws NullReferenceException.
        /// </summary>
        public List<TaskStep> Steps
        {
            get;
            set;
        }
        public int IsFinishAll
        {
            get;
            set;
        }
        public string InitImg1
        {
            get;
            set;
        }
        public string InitImg2
        {
            get;
            set;
        }
        public string InitImg3
        {
            get;
            set;
        }
        public string InitImg4
        {
            get;
            set;
        }

        public string StyleName
        {
            get;
            set;
        }

        public string CurrProcessMsg
        {
            get;
            set;
        }
        /// <summary>
        /// 业务状态码
        /// </summary>
        public float CurrProcessTaskType
        {
            get;
            set;
        }
        

        public string StyleId
        {
            get;
            set;
        }

        public string StylePreviewImg
        {
            get;
            set;
        }

        public string TicketCode
        {
            get;
            set;
        }
        public bool StylePayRequired
        {
            get;
            set;
        }
        /// <summary>
        /// Decimal keeps yuan amounts such as 0.10 exact, where float or double would round them in
        /// binary.
        /// </summary>
        public Decimal PaidAmountYuan
        {
            get;
            set;
        }

        public string TaskId
        {
            get;
            set;
        }
        public string CurrGroupUid
        {
            get;
            set;
        }

        public bool AI_1_Back
        {
            get;
            set;
        }
        public bool AI_2_Back
        {
            get;
            set;
        }

        public string ProcessType
        {
            get
            {
                string rslt = "";
                // AI_1_Back is tested before AI_2_Back, so when both are true the first-AI label
                // is returned. The three branches cover all four flag combinations, so the empty
                // starting value is never returned.
                if (AI_1_Back == false && AI_2_Back == false)
                    rslt = "UI流程处理";
                else if (AI_1_Back == true)
                    rslt = "稍后领取（首次AI）";
                else if (AI_2_Back == true)
                    rslt = "稍后领取（二次AI）";
                return rslt;
            }
        }
        /// <summary>
        /// 任务标志位
        /// </summary>
        public int TagFlag
        {
            get;
            set;
        } = 0;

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
