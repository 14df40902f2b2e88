/*
 * Enumerations that classify modules and controls: module content kinds with fixed numbers, system
 * versus customer controls in group or single form, and the input widgets a customer control can
 * use.
 */
using Lib.Model;
using System.ComponentModel;

namespace PhoServer2
{
    public enum ModuleContentType
    {
        [Description("系统内置项")]
        SysInner = 0,
        [Description("方案")]
        Solu = 1,
        [Description("方案组件")]
        SoluCompnent = 2,

        /// <summary>
        /// Values 3 to 5 nest by their Description paths: the management module, one of its tabs,
        /// then a control item on that tab.
        /// </summary>
        [Description("方案管理")]
        ControlSolu = 3,
        [Description("_方案管理_页签")]
        ControlSolu_Tab = 4,
        [Description("_方案管理_页签_控制项")]
        ControlSolu_Tab_Detail = 5
    }

    public enum ControlType
    {
        SysGroup = 0,
        SysOne = 1,
        CustomerGroup = 2,
        CustomerOne = 3
    }

    public enum CustomerInputType
    {
        [Description("文本框")]
        TextBox,
        [Description("复选框")]
        CheckBox,
        [Description("文件选择框")]
        FileTextBox,
        [Description("下拉框")]
        ComboBox,
        [Description("多行文本框")]
        TextBoxMulti,
        [Description("重置按钮")]
        ButtonReset
    }
}
