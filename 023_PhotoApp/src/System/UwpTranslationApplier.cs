/*
 * Writes translated text into UWP text controls. ApplySingle handles one element by its type.
 * Apply searches a subtree with TranslationControlFinder and handles ComboBox items, TextBlocks,
 * TextBoxes and selected ContentControls found there. Each text is first passed with its owning
 * object to getTextBeforeTrans, then through PepeLang.trans, and each write is bracketed by
 * setTextchangeGo(false) and setTextchangeGo(true). A Tag of "trans-not" or membership in
 * exceptItems excludes only that element from Apply, not its descendants. Apply never translates a
 * non-ComboBox root itself, since the UWP search tests only descendants.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System
{
    internal static class UwpTranslationApplier
    {
        /// <summary>
        /// The types are checked in order and only the first match is handled; any other element is
        /// left untouched.
        /// </summary>
        public static void ApplySingle(
            global::Windows.UI.Xaml.DependencyObject gridroot,
            Func<object, string, string> getTextBeforeTrans,
            Action<bool> setTextchangeGo)
        {
            if (gridroot is global::Windows.UI.Xaml.Controls.ContentControl)
            {
                var ctrl = gridroot as global::Windows.UI.Xaml.Controls.ContentControl;
                // The lowercased runtime type name is compared, so only System.String content
                // qualifies. Element or other object content is left alone here.
                if (ctrl.Content != null && ctrl.Content.GetType().Name.ToLower() == "string")
                {
                    string contenttrans = getTextBeforeTrans(ctrl, StaticTool.ValStr(ctrl.Content));
                    // The callback is switched off right before the assignment and back on right
                    // after, so whatever it controls is off exactly while the new value is
                    // written.
                    setTextchangeGo(false);
                    ctrl.Content = PepeLang.trans(contenttrans);
                    setTextchangeGo(true);
                }
                return;
            }

            if (gridroot is global::Windows.UI.Xaml.Controls.TextBlock)
            {
                var textBlock = gridroot as global::Windows.UI.Xaml.Controls.TextBlock;
                TranslateTextBlock(textBlock, getTextBeforeTrans, setTextchangeGo);
                return;
            }

            if (gridroot is global::Windows.UI.Xaml.Controls.TextBox)
            {
                var textBox = gridroot as global::Windows.UI.Xaml.Controls.TextBox;
                // Unlike the content case, no null or type check guards this; whatever ValStr
                // makes of Text goes to the callback.
                string contenttrans = getTextBeforeTrans(textBox, StaticTool.ValStr(textBox.Text));
                setTextchangeGo(false);
                textBox.Text = PepeLang.trans(contenttrans);
                setTextchangeGo(true);
                return;
            }
        }

        public static void Apply(
            global::Windows.UI.Xaml.DependencyObject gridroot,
            List<global::Windows.UI.Xaml.DependencyObject> exceptItems,
            Func<object, string, string> getTextBeforeTrans,
            Action<bool> setTextchangeGo)
        {
            // A ComboBox root is handled on its own: only its ComboBoxItem entries are translated,
            // and Apply returns without searching further.
            if (gridroot is global::Windows.UI.Xaml.Controls.ComboBox)
            {
                if (StaticTool.ValStr((gridroot as global::Windows.UI.Xaml.FrameworkElement).Tag) == "trans-not")
                    return;

                // OfType keeps only ComboBoxItem entries, so items held as plain strings or data
                // objects are not translated.
                foreach (var item in ((global::Windows.UI.Xaml.Controls.ItemsControl)(gridroot as global::Windows.UI.Xaml.Controls.ComboBox)).Items.OfType<global::Windows.UI.Xaml.Controls.ComboBoxItem>())
                {
                    if (item == null)
                        continue;

                    if (item.Content != null && item.Content.GetType().Name.ToLower() == "string")
                    {
                        string contenttrans = getTextBeforeTrans(item, StaticTool.ValStr(item.Content));
                        setTextchangeGo(false);
                        item.Content = PepeLang.trans(contenttrans);
                        setTextchangeGo(true);
                    }
                }
                return;
            }

            // Replacing a null list lets every pass below call Contains without its own null
            // check.
            if (exceptItems == null)
                exceptItems = new List<global::Windows.UI.Xaml.DependencyObject>();

            // The passes run in this order: ComboBox items, TextBlocks, TextBoxes, then
            // ContentControls. Each pass searches the subtree again from the root.
            foreach (var item in TranslationControlFinder.FindAllChildrenOfType<global::Windows.UI.Xaml.Controls.ComboBox>(gridroot))
            {
                if (exceptItems.Contains(item))
                    continue;
                if (StaticTool.ValStr(item.Tag) == "trans-not")
                {
                    continue;
                }
                // Items can hold any object; entries that are not ComboBoxItem fail the as-cast
                // and are skipped.
                foreach (var it in item.Items)
                {
                    var combo_item = it as global::Windows.UI.Xaml.Controls.ComboBoxItem;
                    if (combo_item != null)
                    {
                        if (combo_item.Content != null && combo_item.Content.GetType().Name.ToLower() == "string")
                        {
                            string contenttrans = getTextBeforeTrans(combo_item, StaticTool.ValStr(combo_item.Content));
                            setTextchangeGo(false);
                            combo_item.Content = PepeLang.trans(contenttrans);
                            setTextchangeGo(true);
                        }
                    }
                }
            }

            foreach (var item in TranslationControlFinder.FindAllChildrenOfType<global::Windows.UI.Xaml.Controls.TextBlock>(gridroot))
            {
                if (exceptItems.Contains(item))
                    continue;
                if (StaticTool.ValStr(item.Tag) == "trans-not")
                {
                    continue;
                }
                TranslateTextBlock(item, getTextBeforeTrans, setTextchangeGo);
            }

            foreach (var item in TranslationControlFinder.FindAllChildrenOfType<global::Windows.UI.Xaml.Controls.TextBox>(gridroot))
            {
                if (exceptItems.Contains(item))
                    continue;
                if (StaticTool.ValStr(item.Tag) == "trans-not")
                {
                    continue;
                }
                string contenttrans = getTextBeforeTrans(item, StaticTool.ValStr(item.Text));
                setTextchangeGo(false);
                item.Text = PepeLang.trans(contenttrans);
                setTextchangeGo(true);
            }

            // 再处理 Button / CheckBox / RadioButton / ComboBoxItem 这几类 ContentControl。
            var ccs = TranslationControlFinder.FindAllChildrenOfType<global::Windows.UI.Xaml.Controls.ContentControl>(gridroot);
            // If the search also reaches a ComboBoxItem handled in the first pass, it is processed
            // again here, with its already translated content going back through
            // getTextBeforeTrans.
            foreach (var item in ccs)
            {
                if (exceptItems.Contains(item))
                    continue;

                if (StaticTool.ValStr(item.Tag) == "trans-not")
                {
                    continue;
                }

                // Other ContentControl types are skipped, even when their content is a string.
                if (!(item is global::Windows.UI.Xaml.Controls.Button
                    || item is global::Windows.UI.Xaml.Controls.CheckBox
                    || item is global::Windows.UI.Xaml.Controls.RadioButton
                    || item is global::Windows.UI.Xaml.Controls.ComboBoxItem))
                    continue;

                if (item.Content != null)
                {
                    if (item.Content.GetType().Name.ToLower() == "string")
                    {
                        string contenttrans = getTextBeforeTrans(item, StaticTool.ValStr(item.Content));
                        setTextchangeGo(false);
                        item.Content = PepeLang.trans(contenttrans);
                        setTextchangeGo(true);
                    }
                    else if (item.Content is global::Windows.UI.Xaml.DependencyObject)
                    {
                        // Element content goes to the other PepeLang.trans overload with a null
                        // second argument; this call's callbacks and exceptItems are not passed
                        // on.
                        PepeLang.trans(item.Content as global::Windows.UI.Xaml.DependencyObject, null);
                    }
                }
            }
        }

        private static void TranslateTextBlock(
            global::Windows.UI.Xaml.Controls.TextBlock textBlock,
            Func<object, string, string> getTextBeforeTrans,
            Action<bool> setTextchangeGo)
        {
            if (textBlock == null)
                return;

            // When inlines are present, each Run is translated separately so it keeps its own
            // formatting. Non-Run inlines, and any runs nested inside them, are not reached.
            if (textBlock.Inlines != null && textBlock.Inlines.Count > 0)
            {
                // ToList takes a snapshot, so the loop does not enumerate the live collection
                // while runs are being written.
                foreach (var inline in textBlock.Inlines.ToList())
                {
                    var run = inline as global::Windows.UI.Xaml.Documents.Run;
                    if (run != null)
                    {
                        string contenttrans = getTextBeforeTrans(run, StaticTool.ValStr(run.Text));
                        setTextchangeGo(false);
                        run.Text = PepeLang.trans(contenttrans);
                        setTextchangeGo(true);
                    }
                }
            }
            else
            {
                string contenttrans = getTextBeforeTrans(textBlock, StaticTool.ValStr(textBlock.Text));
                setTextchangeGo(false);
                textBlock.Text = PepeLang.trans(contenttrans);
                setTextchangeGo(true);
            }
        }
    }
}
