/*
 * A serializable two-valued enum for when loading happens, stored as 0 or 1.
 */
namespace System
{
    [Serializable]
    public enum load_type
    {
        //程序启动时及打开页面时执行加载
        load_always = 0,
        //当用到相应元素时，当执行到具体事件时
        load_when_use = 1
    }
}
