/*
 * Enumerations that configure a condition check: the kind of target read (system variable, page
 * element or subscribed message), which system variable, how values are compared, how several
 * results combine, and which element property is used.
 */
using Lib.Model;
using System;
using System.ComponentModel;

namespace System
{
    [Serializable]
    public enum condition_target_sysvar
    {
        [Description("当前拍照索引")]
        CurrPhoIdx,
        [Description("计数器")]
        CounterAdd,
        [Description("变量字典")]
        KeyValueDict
    }
    /// <summary>
    /// 条件结果类型
    /// </summary>
    [Serializable]
    public enum conditions_ok_type
    {
        /// <summary>
        /// Four ways to combine condition results: every one met, none met, at least one met, at
        /// least one not met.
        /// </summary>
        [Description("全都满足")]
        all,
        [Description("全都不满足")]
        allnot,
        [Description("任何一个满足")]
        any,
        [Description("任何一个不满足")]
        anynot
    }
    [Serializable]
    public enum condition_target_cat
    {
        [Description("系统变量")]
        SysVar,
        [Description("页面元素")]
        CustomEle,
        [Description("订阅消息")]
        Subscriber
    }
    /// <summary>
    /// 比较方法
    /// </summary>
    [Serializable]
    public enum comppare_type
    {
        [Description("等于")]
        Same,
        [Description("不等于")]
        SameNot,
        [Description("大于")]
        Larger,
        [Description("大于等于")]
        LargerSame,
        [Description("小于")]
        Smaller,
        [Description("小于等于")]
        SmallerSame,
        [Description("文件存在")]
        FileExists,
        [Description("文不存在")]
        FileExistsNot
    }
    [Serializable]
    public enum ele_property_type
    {
        [Description("可见性")]
        visible
    }
}
