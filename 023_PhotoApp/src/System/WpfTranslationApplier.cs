/*
 * Writes translated text and tooltip text into WPF controls. ApplySingle handles one element by
 * its type. Apply first runs ApplySingle on the root. It then either translates a ComboBox root's
 * items, or searches the logical subtree with TranslationControlFinder in passes for ComboBox
 * items, TextBlocks, TextBoxes, GroupBox headers and selected ContentControls. Every main text
 * write is bracketed by setTextchangeGo(false) and setTextchangeGo(true); tooltip writes are not.
 * A Tag of "trans-not" or membership in exceptItems skips only that element in the passes, and
 * ApplySingle checks neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace System
{
    /// <summary>
    /// Pushes translated text into WPF controls. Each text is first passed to getTextBeforeTrans
    /// along with its owning object, then run through PepeLang.trans.
    /// </summary>
    internal static class WpfTranslationApplier
    {
        /// <summary>
        /// HeaderedContentControl derives from ContentControl, so it must be tested first. The
        /// first matching type wins and the rest are not tried.
        /// </summary>
        public static void ApplySingle(
            DependencyObject gridroot,
            Func<object, string, string> getTextBeforeTrans,
            Action<bool> setTextchangeGo)
        {
            if (gridroot is HeaderedContentControl)
            {
                var ctrl = gridroot as HeaderedContentControl;
                // For this type only the Header is translated; its Content is not touched here.
                if (ctrl.Header != null && ctrl.Header.GetType().Name.ToLower() == "string")
                {
                    string contenttrans = getTextBeforeTrans(ctrl, StaticTool.ValStr(ctrl.Header));
                    setTextchangeGo(false);
                    ctrl.Header = PepeLang.trans(contenttrans);
                    setTextchangeGo(true);
                }

                // getTextBeforeTrans is called for the tooltip even when the tooltip is an
                // element. The callback receives the same owner once for the main text and once
                // for the tooltip.
                string tooltiptrans = getTextBeforeTrans(ctrl, StaticTool.ValStr(ctrl.ToolTip));
                // A tooltip element is left as it is. Otherwise a null, empty or whitespace tooltip
                // is normalised to null instead of being translated.
                if (!(ctrl.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(tooltiptrans))
                    ctrl.ToolTip = PepeLang.trans(tooltiptrans);
                else if (!(ctrl.ToolTip is DependencyObject))
                    ctrl.ToolTip = null;
                return;
            }

            if (gridroot is ContentControl)
            {
                var ctrl = gridroot as ContentControl;
                // Only System.String content counts, matched by lowercased type name; element
                // content is not descended into here.
                if (ctrl.Content != null && ctrl.Content.GetType().Name.ToLower() == "string")
                {
                    string contenttrans = getTextBeforeTrans(ctrl, StaticTool.ValStr(ctrl.Content));
                    setTextchangeGo(false);
                    ctrl.Content = PepeLang.trans(contenttrans);
                    setTextchangeGo(true);
                }

                // Here the tooltip is processed even when the content is not a string. Apply's
                // ComboBoxItem, GroupBox and ContentControl passes touch a tooltip only after
                // translating string content.
                string tooltiptrans = getTextBeforeTrans(ctrl, StaticTool.ValStr(ctrl.ToolTip));
                if (!(ctrl.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(tooltiptrans))
                    ctrl.ToolTip = PepeLang.trans(tooltiptrans);
                else if (!(ctrl.ToolTip is DependencyObject))
                    ctrl.ToolTip = null;
                return;
            }

            if (gridroot is TextBlock)
            {
                var textBlock = gridroot as TextBlock;
                // Setting Text replaces any inline runs and their formatting with plain text;
                // Apply's TextBlock pass instead translates run by run.
                string contenttrans = getTextBeforeTrans(textBlock, StaticTool.ValStr(textBlock.Text));
                setTextchangeGo(false);
                textBlock.Text = PepeLang.trans(contenttrans);
                setTextchangeGo(true);

                string tooltiptrans = getTextBeforeTrans(textBlock, StaticTool.ValStr(textBlock.ToolTip));
                if (!(textBlock.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(tooltiptrans))
                    textBlock.ToolTip = PepeLang.trans(tooltiptrans);
                else if (!(textBlock.ToolTip is DependencyObject))
                    textBlock.ToolTip = null;
                return;
            }

            // Run is a FrameworkContentElement, not a FrameworkElement, so it needs its own branch
            // for Text and ToolTip.
            if (gridroot is Run)
            {
                var run = gridroot as Run;
                string contenttrans = getTextBeforeTrans(run, StaticTool.ValStr(run.Text));
                setTextchangeGo(false);
                run.Text = PepeLang.trans(contenttrans);
                setTextchangeGo(true);

                string tooltiptrans = getTextBeforeTrans(run, StaticTool.ValStr(run.ToolTip));
                if (!(run.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(tooltiptrans))
                    run.ToolTip = PepeLang.trans(tooltiptrans);
                else if (!(run.ToolTip is DependencyObject))
                    run.ToolTip = null;
                return;
            }

            if (gridroot is TextBox)
            {
                var textBox = gridroot as TextBox;
                // There is no null or content check, so an empty box still goes through both
                // callbacks with whatever ValStr returns.
                string contenttrans = getTextBeforeTrans(textBox, StaticTool.ValStr(textBox.Text));
                setTextchangeGo(false);
                textBox.Text = PepeLang.trans(contenttrans);
                setTextchangeGo(true);

                string tooltiptrans = getTextBeforeTrans(textBox, StaticTool.ValStr(textBox.ToolTip));
                if (!(textBox.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(tooltiptrans))
                    textBox.ToolTip = PepeLang.trans(tooltiptrans);
                else if (!(textBox.ToolTip is DependencyObject))
                    textBox.ToolTip = null;
                return;
            }
        }

        public static void Apply(
            DependencyObject gridroot,
            List<DependencyObject> exceptItems,
            Func<object, string, string> getTextBeforeTrans,
            Action<bool> setTextchangeGo)
        {
            // The root goes through ApplySingle first. The finder below also returns the root when
            // it matches, so a root TextBlock, TextBox, GroupBox or listed ContentControl is
            // handled again by its pass.
            ApplySingle(gridroot, getTextBeforeTrans, setTextchangeGo);

            // ComboBox is neither a ContentControl nor a text control, so ApplySingle did nothing
            // to it. Here only its ComboBoxItem entries are translated, then Apply returns.
            if (gridroot is ComboBox)
            {
                if (StaticTool.ValStr((gridroot as FrameworkElement).Tag) == "trans-not")
                    return;

                foreach (var item in ((gridroot as ComboBox).Items).OfType<ComboBoxItem>())
                {
                    if (item == null)
                        continue;

                    if (item.Content != null && item.Content.GetType().Name.ToLower() == "string")
                    {
                        string contenttrans = getTextBeforeTrans(item, StaticTool.ValStr(item.Content));
                        setTextchangeGo(false);
                        item.Content = PepeLang.trans(contenttrans);
                        setTextchangeGo(true);

                        string tooltiptrans = getTextBeforeTrans(item, StaticTool.ValStr(item.ToolTip));
                        if (!(item.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(tooltiptrans))
                            item.ToolTip = PepeLang.trans(tooltiptrans);
                        else if (!(item.ToolTip is DependencyObject))
                            item.ToolTip = null;
                    }
                }
                return;
            }

            if (exceptItems == null)
                exceptItems = new List<DependencyObject>();

            // Each pass runs a fresh logical-tree search from the root, in the order ComboBox,
            // TextBlock, TextBox, GroupBox, ContentControl.
            foreach (var item in TranslationControlFinder.FindAllChildrenOfType<ComboBox>(gridroot))
            {
                if (exceptItems.Contains(item))
                    continue;
                if (StaticTool.ValStr(item.Tag) == "trans-not")
                {
                    continue;
                }
                foreach (var it in item.Items)
                {
                    var combo_item = it as ComboBoxItem;
                    if (combo_item != null)
                    {
                        if (combo_item.Content != null && combo_item.Content.GetType().Name.ToLower() == "string")
                        {
                            string contenttrans = getTextBeforeTrans(combo_item, StaticTool.ValStr(combo_item.Content));
                            setTextchangeGo(false);
                            combo_item.Content = PepeLang.trans(contenttrans);
                            setTextchangeGo(true);

                            // The tooltip is handled inside the string-content branch, so an item
                            // with element content keeps its tooltip untouched.
                            string tooltiptrans = getTextBeforeTrans(combo_item, StaticTool.ValStr(combo_item.ToolTip));
                            if (!(combo_item.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(tooltiptrans))
                                combo_item.ToolTip = PepeLang.trans(tooltiptrans);
                            else if (!(combo_item.ToolTip is DependencyObject))
                                combo_item.ToolTip = null;
                        }
                    }
                }
            }

            foreach (var item in TranslationControlFinder.FindAllChildrenOfType<TextBlock>(gridroot))
            {
                if (exceptItems.Contains(item))
                    continue;
                if (StaticTool.ValStr(item.Tag) == "trans-not")
                {
                    continue;
                }
                // Runs are translated one by one so each keeps its formatting. Only direct Run
                // inlines are visited, and the TextBlock's own tooltip is not processed in this
                // branch.
                if (item.Inlines.Count > 0)
                {
                    // ToList snapshots the inlines, so writing Run.Text does not disturb the
                    // enumeration.
                    foreach (var view in item.Inlines.ToList())
                    {
                        var run = view as Run;
                        if (run != null)
                        {
                            string contenttrans = getTextBeforeTrans(run, StaticTool.ValStr(run.Text));
                            setTextchangeGo(false);
                            run.Text = PepeLang.trans(contenttrans);
                            setTextchangeGo(true);

                            string tooltiptrans = getTextBeforeTrans(run, StaticTool.ValStr(run.ToolTip));
                            if (!(run.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(tooltiptrans))
                                run.ToolTip = PepeLang.trans(tooltiptrans);
                            else if (!(run.ToolTip is DependencyObject))
                                run.ToolTip = null;
                        }
                    }
                }
                else
                {
                    // Without inlines, the TextBlock's Text and its own tooltip are both
                    // processed.
                    string contenttrans = getTextBeforeTrans(item, StaticTool.ValStr(item.Text));
                    setTextchangeGo(false);
                    item.Text = PepeLang.trans(contenttrans);
                    setTextchangeGo(true);

                    string tooltiptrans = getTextBeforeTrans(item, StaticTool.ValStr(item.ToolTip));
                    if (!(item.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(tooltiptrans))
                        item.ToolTip = PepeLang.trans(tooltiptrans);
                    else if (!(item.ToolTip is DependencyObject))
                        item.ToolTip = null;
                }
            }

            foreach (var item in TranslationControlFinder.FindAllChildrenOfType<TextBox>(gridroot))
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

                string tooltiptrans = getTextBeforeTrans(item, StaticTool.ValStr(item.ToolTip));
                if (!(item.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(tooltiptrans))
                    item.ToolTip = PepeLang.trans(tooltiptrans);
                else if (!(item.ToolTip is DependencyObject))
                    item.ToolTip = null;
            }

            // Of the HeaderedContentControl types, only GroupBox gets a pass. Its Header is
            // translated here, while its Content is reached by the other passes through the
            // logical tree.
            foreach (var item in TranslationControlFinder.FindAllChildrenOfType<GroupBox>(gridroot))
            {
                if (exceptItems.Contains(item))
                    continue;
                if (StaticTool.ValStr(item.Tag) == "trans-not")
                {
                    continue;
                }
                if (item.Header != null && item.Header.GetType().Name.ToLower() == "string")
                {
                    string contenttrans = getTextBeforeTrans(item, StaticTool.ValStr(item.Header));
                    setTextchangeGo(false);
                    item.Header = PepeLang.trans(contenttrans);
                    setTextchangeGo(true);

                    string tooltiptrans = getTextBeforeTrans(item, StaticTool.ValStr(item.ToolTip));
                    if (!(item.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(tooltiptrans))
                        item.ToolTip = PepeLang.trans(tooltiptrans);
                    else if (!(item.ToolTip is DependencyObject))
                        item.ToolTip = null;
                }
            }

            // 再处理 Button / CheckBox / RadioButton / ComboBoxItem / Label 这几类 ContentControl。
            var ccs = TranslationControlFinder.FindAllChildrenOfType<ContentControl>(gridroot);
            // If the finder also reaches a ComboBoxItem already translated in the first pass, it
            // goes through the callbacks again with its translated text.
            foreach (var item in ccs)
            {
                if (exceptItems.Contains(item))
                    continue;

                if (StaticTool.ValStr(item.Tag) == "trans-not")
                {
                    continue;
                }

                // GroupBox and any other ContentControl type not listed here are skipped, even
                // with string content.
                if (!(item is Button || item is CheckBox || item is RadioButton || item is ComboBoxItem || item is Label))
                    continue;

                if (item.Content != null)
                {
                    if (item.Content.GetType().Name.ToLower() == "string")
                    {
                        string contenttrans = getTextBeforeTrans(item, StaticTool.ValStr(item.Content));
                        setTextchangeGo(false);
                        item.Content = PepeLang.trans(contenttrans);
                        setTextchangeGo(true);

                        string tooltiptrans = getTextBeforeTrans(item, StaticTool.ValStr(item.ToolTip));
                        if (!(item.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(tooltiptrans))
                            item.ToolTip = PepeLang.trans(tooltiptrans);
                        else if (!(item.ToolTip is DependencyObject))
                            item.ToolTip = null;
                    }
                    else if (item.Content is DependencyObject)
                    {
                        // Element content goes to the other PepeLang.trans overload with null as
                        // its second argument; this call's callbacks and exceptItems are not
                        // passed on.
                        PepeLang.trans(item.Content as DependencyObject, null);
                    }
                }
            }
        }
    }
}
