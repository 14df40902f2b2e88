using System.Windows;
using System.Windows.Controls;
using Lib.Trans;

namespace System
{
    /// <summary>
    /// This program's text translation (the "Uv" counterpart of PhotoApp's PepeLang.trans): strings go
    /// through Lib.Trans (017), and trans(DependencyObject) translates the texts of a control tree.
    /// Called as UiTransExt.trans(..) or, with "using static System.UiTransExt", as trans(..) and
    /// this.trans() (an element); UiTransExtMethods gives the string ones as extension methods
    /// ("text".trans()).
    /// </summary>
    internal static class UiTransExt
    {
        public static string trans(string str)
        {
            return TranslationCore.Translate(str);
        }

        public static string trans_fmt(string str, params object[] ps)
        {
            return TranslationCore.TranslateFormat(str, ps);
        }

        /// <summary>
        /// Translates the titles, texts, contents, headers and tool tips of the element and every
        /// element under it in the logical tree.
        /// </summary>
        public static void trans(DependencyObject root)
        {
            if (root == null) return;
            switch (root)
            {
                case Window w when w.Title is string:
                    w.Title = trans(w.Title);
                    break;
                case TextBlock tb:
                    tb.Text = trans(tb.Text);
                    break;
                case HeaderedContentControl hc when hc.Header is string h:
                    hc.Header = trans(h);
                    break;
                case HeaderedItemsControl hi when hi.Header is string h:
                    hi.Header = trans(h);
                    break;
            }
            if (root is ContentControl cc && cc.Content is string c) cc.Content = trans(c);
            if (root is FrameworkElement fe && fe.ToolTip is string t) fe.ToolTip = trans(t);
            foreach (var child in LogicalTreeHelper.GetChildren(root))
            {
                if (child is DependencyObject d) trans(d);
            }
        }

        public static void trans(this FrameworkElement root)
        {
            trans((DependencyObject)root);
        }
    }

    internal static class UiTransExtMethods
    {
        public static string trans(this string str) => UiTransExt.trans(str);

        public static string trans_fmt(this string str, params object[] ps) => UiTransExt.trans_fmt(str, ps);
    }
}
