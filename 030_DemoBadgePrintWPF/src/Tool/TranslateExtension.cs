using System;
using System.Windows.Markup;

namespace Demo.BadgePrint.WPF.Tool
{
    /// <summary>
    /// {tool:Translate text}: the text through the program's translation (UiTransExt).
    /// </summary>
    public class TranslateExtension : MarkupExtension
    {
        public TranslateExtension() { }

        public TranslateExtension(string text) { Text = text; }

        [ConstructorArgument("text")]
        public string Text { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return UiTransExt.trans(Text);
        }
    }
}
