/*
 * Serializable solution categories with Chinese Description labels; Timer, the last member, has no
 * label.
 */
using System;
using System.ComponentModel;

namespace Lib.Model
{
    [Serializable]
    public enum UISoluType
    {
        [Description("全部")]
        All,
        [Description("拍照方案")]
        UISolu,
        [Description("自定义")]
        Customer, 
        [Description("照片模板")]
        PrintTemplate,
        Timer
    }
}
