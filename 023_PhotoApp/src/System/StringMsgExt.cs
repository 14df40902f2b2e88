namespace System
{
    /// <summary>
    /// `"text".show()`: shows the text in the app's message box (Page_Set_TZ's save and file
    /// messages).
    /// </summary>
    public static class StringMsgExt
    {
        public static void show(this string msg)
        {
            MessageBoxExt.Show(msg);
        }
    }
}
