/*
 * Prepares a template item tree for the final composition and adds AI image layers to it.
 * CaptureMergeUiSnapshot runs on the WPF dispatcher thread, finds a template by code, walks an
 * index path down its children, and deep-copies the result through JSON. It also records the
 * primitive property values of each tree item that has a uicode. ApplyAiImageLayersToMergeSnapshot
 * and InsertAiImageLayerSiblings walk a tree and insert scaled image items after each child that
 * shows a slot's base file. The created items carry an "ai-img-layer:slot:index" marker in ext_10,
 * which the other methods match by prefix or exactly.
 */
using Lib;
using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Timers;
using System.Media;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lib.Trans;
using System.Data.SQLite;
using System.Web;
using System.Security.Cryptography;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Reflection;
using System.Windows.Markup;
using Lib.Model;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media.TextFormatting;

namespace PhotoApp
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns a snapshot whose Template is a detached copy of the located item. Any exception
        /// thrown inside the capture lambda, such as a missing template or a bad path, reaches the
        /// caller, including through Dispatcher.Invoke.
        /// </summary>
        private MergeUiSnapshot CaptureMergeUiSnapshot(string code, param_info aniInfo)
        {
            // Assigned inside the lambda; because the lambda runs synchronously on either branch
            // below, it is set by the time the log line reads it.
            MergeUiSnapshot snapshot = null;
            Action capture = () =>
            {
                // The first entry registered under the code is used as the template root.
                uiitem_base template = null;
                if (!GlobalInfo.IsUwp)
                {
                    if (UI_INST.uielement_uiitem_uicode_item.TryGetValue(code, out var items))
                        template = items?.FirstOrDefault();
                }
                else
                {
                    if (UI_INST_Uwp.uielement_uiitem_uicode_item.TryGetValue(code, out var items))
                        template = items?.FirstOrDefault();
                }

                if (template == null)
                    throw new InvalidOperationException("未找到最终合成模板：" + code);

                // The path is colon-separated child indexes applied from the root, e.g. "0:2"
                // selects the root's first child and then that child's third child.
                if (!string.IsNullOrWhiteSpace(aniInfo.val))
                {
                    foreach (var idx in aniInfo.val.Split(':').Select(a => StaticTool.ValInt(a)))
                    {
                        // A node with null ele_childs is treated as having no children, so any
                        // further index in the path fails the range check.
                        var childs = template.ele_childs == null ? new uiitem_base[0] : template.ele_childs.ToArray();
                        if (idx < 0 || idx >= childs.Length)
                            throw new InvalidOperationException("最终合成模板子项路径无效：" + aniInfo.val);
                        template = childs[idx];
                    }
                }

                // 强化②：导出成进程内真正拥有的深拷贝；之后不再保存任何 UI/SQLite/GlobalInfo 引用。
                var json = JsonConvert.SerializeObject(template);
                // A round trip through the serializer yields a copy that later edits, such as
                // inserted layer items, cannot push back into the live template.
                var ownTemplate = JsonConvert.DeserializeObject<uiitem_base>(json);

                // 强化③：只快照最终合成后台线程需要的可打印基础属性，稳定 uicode 重复项取最后一个与旧 linq 选择一致。
                var capturedPrimitiveValues = new Dictionary<string, Dictionary<string, object>>(StringComparer.Ordinal);
                // The tree is collected from the live template rather than the copy; Distinct
                // removes any item that the search also returns for the root.
                var mergeTreeItems = new[] { template }
                    .Concat(StaticTool.SearchObjectsWithAttribute<uiitem_base>(template) ?? new List<uiitem_base>())
                    .Where(a => a != null)
                    .Distinct()
                    .ToArray();
                // Matched against the lowercased CLR type name, so only string, Int32, Int64,
                // Double, Single and Boolean properties are captured; enums, nullables and other
                // types are skipped.
                var allowedPrimitiveTypes = new HashSet<string>(new[] { "string", "int32", "int64", "double", "bool", "float", "boolean", "single" });
                foreach (var refItem in mergeTreeItems.Where(a => !string.IsNullOrWhiteSpace(a.uicode)))
                {
                    uiitem_base resolvedItem = null;
                    if (!GlobalInfo.IsUwp)
                    {
                        // When several items share a uicode, the last non-null one wins; an item
                        // with no registry match falls back to itself.
                        if (UI_INST.uielement_uiitem_uicode_item.TryGetValue(refItem.uicode, out var items))
                            resolvedItem = items?.LastOrDefault(a => a != null);
                    }
                    else
                    {
                        if (UI_INST_Uwp.uielement_uiitem_uicode_item.TryGetValue(refItem.uicode, out var items))
                            resolvedItem = items?.LastOrDefault(a => a != null);
                    }
                    resolvedItem = resolvedItem ?? refItem;
                    var itemValues = new Dictionary<string, object>(StringComparer.Ordinal);
                    foreach (var prop in resolvedItem.GetType().GetProperties())
                    {
                        // Only readable properties are read; values are stored as boxed objects
                        // under their property names.
                        if (prop.GetGetMethod() != null && allowedPrimitiveTypes.Contains(prop.PropertyType.Name.ToLower()))
                        {
                            itemValues[prop.Name] = prop.GetValue(resolvedItem);
                        }
                    }
                    // Keyed by the resolved item's uicode, so a repeated uicode overwrites an
                    // earlier entry instead of adding one.
                    capturedPrimitiveValues[resolvedItem.uicode] = itemValues;
                }

                snapshot = new MergeUiSnapshot { Template = ownTemplate, PrimitiveValues = capturedPrimitiveValues };
            };

            var app = Application.Current;
            var dispatcher = app?.Dispatcher;
            // Off the UI thread the capture is marshalled synchronously at Send priority. With no
            // Application or on the UI thread, it runs inline.
            if (dispatcher != null && !dispatcher.CheckAccess())
                dispatcher.Invoke(capture, DispatcherPriority.Send);
            else
                capture();

            // The count logged is the number of distinct uicodes captured, not the number of tree
            // items.
            Loger.info("最终合成稳定快照完成：code=" + code + "，控件快照数=" + (snapshot?.PrimitiveValues?.Count ?? 0));
            return snapshot;
        }
        /// <summary>
        /// Each slot in the layer snapshot is handled independently against the whole tree starting
        /// at root.
        /// </summary>
        private static void ApplyAiImageLayersToMergeSnapshot(uiitem_base root, GlobalInfoInst glbinfo)
        {
            if (root == null || glbinfo == null) return;
            var all = glbinfo.GetAiImageLayersSnapshot();
            foreach (var pair in all)
            {
                var layers = PhotoApp.Tool.AiImageLayer.Normalize(pair.Value);
                // Slots need a usable base and at least one extra layer; the positive base size
                // check also keeps the scale divisions in InsertAiImageLayerSiblings from dividing
                // by zero.
                if (!PhotoApp.Tool.AiImageLayer.HasUsableBase(layers) || layers.Count <= 1 || layers[0].W <= 0 || layers[0].H <= 0) continue;
                InsertAiImageLayerSiblings(root, glbinfo, pair.Key, layers);
            }
        }

        /// <summary>
        /// Recursive and depth-first; it changes parent.ele_childs in place.
        /// </summary>
        private static void InsertAiImageLayerSiblings(uiitem_base parent, GlobalInfoInst glbinfo, string slotKey, IList<PhotoApp.Tool.AiImageLayer> layers)
        {
            if (parent?.ele_childs == null || parent.ele_childs.Count == 0) return;
            var markerPrefix = "ai-img-layer:" + slotKey + ":";
            // Direct children already tagged for this slot mean the layers were placed and edited
            // earlier; in that case nothing new is inserted at this level, and only the untagged
            // children are searched further.
            var editedLayers = parent.ele_childs.Where(a => a != null && StaticTool.ValStr(a.ext_10).StartsWith(markerPrefix, StringComparison.OrdinalIgnoreCase)).ToList();
            if (editedLayers.Count > 0)
            {
                Loger.info(string.Format("ImgLayer最终合成使用已编辑图层：slot={0}，count={1}", slotKey, editedLayers.Count));
                foreach (var child in parent.ele_childs.Where(a => a != null && !editedLayers.Contains(a)).ToList()) InsertAiImageLayerSiblings(child, glbinfo, slotKey, layers);
                return;
            }
            // Iterates over a copy because insertions below would otherwise change the list during
            // enumeration; inserted items are therefore not visited.
            var children = parent.ele_childs.ToList();
            foreach (var child in children)
            {
                if (IsSameAiLayerBaseFile(child?.file_path, layers[0].LocalPath, glbinfo))
                {
                    // Looked up again in the live list because earlier insertions on this pass
                    // shift positions.
                    var index = parent.ele_childs.IndexOf(child);
                    // Scale maps layer pixels onto the base child's displayed size, e.g. child
                    // width 400 over base W 800 gives 0.5, so a layer Left of 100 lands 50 to the
                    // right of the aligned left.
                    var scaleX = child.width / layers[0].W;
                    var scaleY = child.height / layers[0].H;
                    var alignedLeft = GetAlignedLeft(child, parent);
                    var alignedTop = GetAlignedTop(child, parent);
                    var inserted = 0;
                    // Extra layers whose file is missing or whose size is not positive are
                    // dropped; the rest go in ascending Index order, one after another directly
                    // behind the base child.
                    foreach (var layer in layers.Skip(1).Where(a => a != null && !string.IsNullOrWhiteSpace(a.LocalPath) && File.Exists(a.LocalPath) && a.W > 0 && a.H > 0).OrderBy(a => a.Index))
                    {
                        var item = CreateAiImageLayerItem(child, parent, slotKey, layer, alignedLeft, alignedTop, scaleX, scaleY);
                        parent.ele_childs.Insert(index + 1 + inserted, item);
                        inserted++;
                    }
                    if (inserted > 0)
                    {
                        Loger.info(string.Format("ImgLayer已加入最终合成：slot={0}，base={1}，新增层数={2}", slotKey, child.file_path, inserted));
                    }
                }
                // Recursion runs for every child, matched or not, so nested groups showing the
                // same base file also get layers.
                InsertAiImageLayerSiblings(child, glbinfo, slotKey, layers);
            }
        }

        /// <summary>
        /// Builds a top-left anchored, fill-stretched image item whose position and size are the
        /// layer rectangle scaled and offset from the base position. Fresh GUIDs for id and uicode
        /// keep it from colliding with template items.
        /// </summary>
        internal static uiitem_base CreateAiImageLayerItem(uiitem_base baseItem, uiitem_base parent, string slotKey, PhotoApp.Tool.AiImageLayer layer, double baseLeft, double baseTop, double scaleX, double scaleY, bool editable = false)
        {
            // This exact marker is what GetOrCreateAiImageLayerPreviewItem matches, and its
            // "ai-img-layer:slot:" prefix is what InsertAiImageLayerSiblings detects.
            var marker = "ai-img-layer:" + slotKey + ":" + layer.Index.ToString();
            var item = new uiitem_base
            {
                id = Guid.NewGuid().ToString(), uicode = Guid.NewGuid().ToString(), parent_id = parent?.id, parent_uicode = parent?.uicode,
                layer_type = layertype.Img, bg_img_file_type = bg_img_file_type.file_path_normal, file_path = layer.LocalPath,
                left = baseLeft + layer.Left * scaleX, top = baseTop + layer.Top * scaleY,
                width = layer.W * scaleX, height = layer.H * scaleY, z_idx = baseItem.z_idx + layer.Index,
                horizontalAlignment = System.HorizontalAlignment.Left, verticalAlignment = System.VerticalAlignment.Top,
                stretch = System.Stretch.Fill, render_type = 0, visible = true,
                isHitTestVisible = editable, can_move = editable && baseItem.can_move, can_scale = editable && baseItem.can_scale, can_rotate = editable && baseItem.can_rotate,
                can_delete = false, ext_10 = marker, ext_4 = editable ? baseItem.ext_4 : string.Empty,
                ext_3 = string.Empty, enable_img_decode_scl = false
            };
            // The item's location and size are passed to UI_INST.cache_loc_size before the item is
            // returned.
            UI_INST.cache_loc_size(item);
            return item;
        }

        /// <summary>
        /// In editable mode, an existing child with the same marker and the same absolute file path
        /// is reused and made interactive again. Otherwise a new item is created; when not
        /// editable, it is returned without being attached to the parent.
        /// </summary>
        private static uiitem_base GetOrCreateAiImageLayerPreviewItem(uiitem_base baseItem, uiitem_base parent, string markerSlot, PhotoApp.Tool.AiImageLayer layer, double left, double top, double scaleX, double scaleY, bool editable)
        {
            var marker = "ai-img-layer:" + markerSlot + ":" + layer.Index.ToString();
            if (editable && parent?.ele_childs != null)
            {
                var exists = parent.ele_childs.FirstOrDefault(a => a != null && string.Equals(StaticTool.ValStr(a.ext_10), marker, StringComparison.OrdinalIgnoreCase) && string.Equals(FileNameHelper.absolutePath(StaticTool.ValStr(a.file_path)), FileNameHelper.absolutePath(StaticTool.ValStr(layer.LocalPath)), StringComparison.OrdinalIgnoreCase));
                if (exists != null) { exists.isHitTestVisible = true; exists.can_move = baseItem.can_move; exists.can_scale = baseItem.can_scale; exists.can_rotate = baseItem.can_rotate; return exists; }
            }
            var item = CreateAiImageLayerItem(baseItem, parent, markerSlot, layer, left, top, scaleX, scaleY, editable);
            if (editable && parent?.ele_childs != null)
            {
                // Replaces the child list with a new one that drops every child with this marker,
                // so an entry pointing at a different file is removed before the new item is
                // added.
                parent.ele_childs = parent.ele_childs.Where(a => a == null || !string.Equals(StaticTool.ValStr(a.ext_10), marker, StringComparison.OrdinalIgnoreCase)).ToList();
                var baseIndex = parent.ele_childs.IndexOf(baseItem);
                // If the base item is not among the children, the insert position is counted from
                // the last index instead.
                if (baseIndex < 0) baseIndex = parent.ele_childs.Count - 1;
                // 保持图层列表与 z_idx 一致，保证交互优先级与最终合成一致。
                var insertIndex = Math.Min(parent.ele_childs.Count, Math.Max(0, baseIndex + layer.Index));
                // The insertion index is clamped to the list bounds, e.g. base at 3 and layer
                // Index 2 inserts at 5; with 4 children it goes at 4, the end.
                parent.ele_childs.Insert(insertIndex, item);
                Loger.info(string.Format("ImgLayer已加入正式编辑图层：index={0}，parent={1}，item={2}", layer.Index, parent.id, item.id));
            }
            return item;
        }

        /// <summary>
        /// Converts an alignment-relative left offset into an absolute left edge inside the parent.
        /// For example, with a parent width of 1000, an item width of 400 and left 0, Center gives
        /// 300 and Right gives 600. With a null argument it returns the item's left or 0.
        /// </summary>
        internal static double GetAlignedLeft(uiitem_base item, uiitem_base parent)
        {
            if (item == null || parent == null) return item?.left ?? 0;
            if (item.horizontalAlignment == System.HorizontalAlignment.Center) return item.left + (parent.width - item.width) / 2.0;
            if (item.horizontalAlignment == System.HorizontalAlignment.Right) return item.left + parent.width - item.width;
            return item.left;
        }

        /// <summary>
        /// Same conversion for the vertical axis: Center adds half the spare height, Bottom adds
        /// all of it, and other alignments return top unchanged.
        /// </summary>
        internal static double GetAlignedTop(uiitem_base item, uiitem_base parent)
        {
            if (item == null || parent == null) return item?.top ?? 0;
            if (item.verticalAlignment == System.VerticalAlignment.Center) return item.top + (parent.height - item.height) / 2.0;
            if (item.verticalAlignment == System.VerticalAlignment.Bottom) return item.top + parent.height - item.height;
            return item.top;
        }

        /// <summary>
        /// Decides whether a template image path and a layer's local path name the same file,
        /// ignoring case.
        /// </summary>
        private static bool IsSameAiLayerBaseFile(string templatePath, string localPath, GlobalInfoInst glbinfo)
        {
            if (string.IsNullOrWhiteSpace(templatePath) || string.IsNullOrWhiteSpace(localPath)) return false;
            try
            {
                // The template path is first formatted through GetFmtName with the global info,
                // then made absolute, before the comparison.
                var resolved = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(templatePath, "", glbinfo));
                var local = FileNameHelper.absolutePath(localPath);
                return string.Equals(resolved, local, StringComparison.OrdinalIgnoreCase);
            }
            catch { return string.Equals(Path.GetFileName(templatePath), Path.GetFileName(localPath), StringComparison.OrdinalIgnoreCase); }
        }
    }
}
