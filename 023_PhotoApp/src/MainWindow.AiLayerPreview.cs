/*
 * Overlays cached AI image layers onto the live WPF or UWP preview by mounting extra image
 * controls beside the base image control in its parent panel. ApplyAiImageLayersToPreview finds
 * the control for a data item, removes earlier overlays for the same slot and base, then builds
 * one control per layer image and stacks it above the base. RestoreAiImageLayersToPreview queues a
 * dispatcher pass that walks every cached slot, matches its base image file against the registered
 * items, and calls ApplyAiImageLayersToPreview for each match. Removal goes through the Unregister
 * helpers, which clear the shared UI_INST or UI_INST_Uwp lookup tables so they stay in step with
 * the visual tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhotoApp
{
    public partial class MainWindow
    {
        /// <summary>
        /// 将缓存的 AI 分层图像叠加到当前预览中对应基础控件所在的面板。
        /// 注意点：根据 isUwp 分别处理 UWP 与 WPF 控件；未挂载任何图层时返回 false。
        /// </summary>
        internal static bool ApplyAiImageLayersToPreview(System.uiitem_base baseItem, System.GlobalInfoInst glbinfo, string slotKey, bool isUwp)
        {
            // A null base, null global info or blank slot key yields false before any lookup, and
            // nothing in the visual tree is touched.
            if (baseItem == null || glbinfo == null || string.IsNullOrWhiteSpace(slotKey)) return false;

            var layersMap = glbinfo.GetAiImageLayersSnapshot();
            // Works on a snapshot of the layer cache. A slot with no cached layers has nothing to
            // show.
            if (!layersMap.TryGetValue(slotKey, out var cachedLayers)) return false;

            var layers = PhotoApp.Tool.AiImageLayer.Normalize(cachedLayers);
            // After normalising, layer 0 is the base image and the rest are overlays, so a
            // one-layer list has nothing to mount. Requiring a positive base width and height also
            // keeps the scale divisions below from dividing by zero.
            if (!PhotoApp.Tool.AiImageLayer.HasUsableBase(layers) || layers.Count <= 1 || layers[0].W <= 0 || layers[0].H <= 0)
                return false;

            try
            {
                // Counts the controls actually added to a panel. After both branches it decides
                // the return value.
                int mount = 0;
                if (isUwp)
                {
                    // Reverse lookup: scans the element-to-item map for the entry whose value is
                    // this exact base item and takes its element key. A null key means the item
                    // has no live control.
                    var uwpitem = UI_INST_Uwp.uielement_uiitem.FirstOrDefault(a => a.Value == baseItem).Key;
                    if (uwpitem == null)
                    {
                        System.Loger.info("ImgLayer预览跳过：未找到当前数据对应的UWP控件，slot=" + slotKey + "，base=" + baseItem.id);
                        return false;
                    }
                    // Overlays are added as siblings of the base control, so the base must sit
                    // directly inside a Panel.
                    if (!(uwpitem.Parent is Windows.UI.Xaml.Controls.Panel panel))
                    {
                        System.Loger.info("ImgLayer预览跳过：UWP基础控件未挂载到面板，slot=" + slotKey + "，base=" + baseItem.id);
                        return false;
                    }

                    // Parent resolution runs in this order: the registered parent for the base id,
                    // then the panel's DataContext as an item, then the item registered for the
                    // panel itself. Last comes a synthetic runtime parent sized from the panel's
                    // actual size, or from the base size when the panel is unmeasured. The parent
                    // only feeds the alignment fallback and the layer item factory.
                    if (!UI_INST_Uwp.item_parent_dict.TryGetValue(baseItem.id, out var parent))
                    {
                        parent = (uwpitem.Parent as Windows.UI.Xaml.FrameworkElement)?.DataContext as System.uiitem_base;
                        // TryGetValue assigns parent through its out argument, so the empty body
                        // is enough. A miss leaves parent null for the next check.
                        if (parent == null && UI_INST_Uwp.uielement_uiitem.TryGetValue(panel, out parent)) { }
                        if (parent == null)
                        {
                            parent = new System.uiitem_base
                            {
                                id = "ai-img-layer-runtime-parent:" + baseItem.id,
                                uicode = "ai-img-layer-runtime-parent:" + baseItem.uicode,
                                width = panel.ActualWidth > 0 ? panel.ActualWidth : baseItem.width,
                                height = panel.ActualHeight > 0 ? panel.ActualHeight : baseItem.height,
                            };
                        }
                        System.Loger.info("ImgLayer预览使用UWP运行时父级：slot=" + slotKey + "，base=" + baseItem.id + "，parent=" + parent.id);
                    }

                    // Canvas.GetLeft and GetTop return NaN when no attached value is set, and then
                    // the origin comes from the item's alignment inside the parent.
                    double originLeft = Windows.UI.Xaml.Controls.Canvas.GetLeft(uwpitem);
                    double originTop = Windows.UI.Xaml.Controls.Canvas.GetTop(uwpitem);
                    if (double.IsNaN(originLeft)) originLeft = GetAlignedLeft(baseItem, parent);
                    if (double.IsNaN(originTop)) originTop = GetAlignedTop(baseItem, parent);
                    // The scale maps base-layer pixels onto the base control's size. For example,
                    // a 300-wide base item over a 600-wide layer 0 gives scaleX 0.5. Both factors
                    // and the origin go to GetOrCreateAiImageLayerPreviewItem.
                    double scaleX = baseItem.width / layers[0].W;
                    double scaleY = baseItem.height / layers[0].H;
                    // The marker ties overlays to one slot and one base item, so re-applying for
                    // the same pair replaces only that pair's overlays.
                    string marker = slotKey + ":" + baseItem.id;
                    // Layers are flagged editable only when the base id or uicode ends with the
                    // aistyle content suffix, compared case-insensitively. The flag is only
                    // forwarded to the layer item factory.
                    bool editableLayer = System.StaticTool.ValStr(baseItem.id).EndsWith("slt-one-aistyle-content", StringComparison.OrdinalIgnoreCase)
                        || System.StaticTool.ValStr(baseItem.uicode).EndsWith("slt-one-aistyle-content", StringComparison.OrdinalIgnoreCase);

                    // Clears every registered overlay whose ext_10 starts with this marker's
                    // prefix before any new layer item is built.
                    RemoveOldAiImageLayerPreviewUwp(panel, marker);
                    System.Loger.info("ImgLayer预览基础控件：类型=" + uwpitem.GetType().Name + "，父面板=" + panel.GetType().Name + "，"
                        + string.Format("baseSize={0}x{1}，actual={2}x{3}，", baseItem.width, baseItem.height, uwpitem.ActualWidth, uwpitem.ActualHeight)
                        + string.Format("leftTop={0},{1}，baseZ={2}，slot={3}，editable={4}", originLeft, originTop, Windows.UI.Xaml.Controls.Canvas.GetZIndex(uwpitem), slotKey, editableLayer));
                    // Skips layer 0 as the base and silently drops null layers, blank paths and
                    // files missing on disk. The remaining layers mount in ascending Index order.
                    foreach (var layer in layers.Skip(1).Where(a => a != null && !string.IsNullOrWhiteSpace(a.LocalPath) && System.IO.File.Exists(a.LocalPath)).OrderBy(a => a.Index))
                    {
                        var item = GetOrCreateAiImageLayerPreviewItem(baseItem, parent, marker, layer, originLeft, originTop, scaleX, scaleY, editableLayer);
                        // The file length is read only for the log line.
                        long fileBytes = new System.IO.FileInfo(layer.LocalPath).Length;
                        System.Loger.info("ImgLayer预览准备挂载："
                            + string.Format("index={0}，path={1}，bytes={2}，", layer.Index, layer.LocalPath, fileBytes)
                            + string.Format("sourceSize={0}x{1}，offset={2},{3}，", layer.W, layer.H, layer.Left, layer.Top)
                            + string.Format("target={0},{1},{2}x{3}，z={4}", item.left, item.top, item.width, item.height, baseItem.z_idx + layer.Index));
                        // Records the layer item's parent under its id before its view is built.
                        // The Unregister helper removes this entry again.
                        UI_INST_Uwp.item_parent_dict[item.id] = parent;
                        // A layer whose view is not a FrameworkElement is logged and skipped, so
                        // it does not count toward mount.
                        if (!(UI_INST_Uwp.Get_View(item) is Windows.UI.Xaml.FrameworkElement ele))
                        {
                            System.Loger.error($"ImgLayer预览创建控件失败：index={layer.Index}，path={layer.LocalPath}");
                            continue;
                        }

                        // An element can have only one visual parent, and adding one that already
                        // has a parent throws, so a reused element is detached first.
                        if (ele.Parent is Windows.UI.Xaml.Controls.Panel oldParent) oldParent.Children.Remove(ele);
                        Windows.UI.Xaml.Controls.Canvas.SetLeft(ele, item.left);
                        Windows.UI.Xaml.Controls.Canvas.SetTop(ele, item.top);
                        // The Z order is the base control's own ZIndex plus the layer index. For
                        // example, base 5 and layer index 2 give 7, which keeps overlays above the
                        // base in index order.
                        Windows.UI.Xaml.Controls.Canvas.SetZIndex(ele, Windows.UI.Xaml.Controls.Canvas.GetZIndex(uwpitem) + layer.Index);
                        panel.Children.Add(ele);
                        mount++;
                        System.Loger.info($"ImgLayer预览已挂载：index={layer.Index}，control={ele.GetType().Name}，"
                            + $"parentOk={ReferenceEquals(ele.Parent, panel)}，visibility={ele.Visibility}，opacity={ele.Opacity}，"
                            + $"size={ele.Width}x{ele.Height}，actual={ele.ActualWidth}x{ele.ActualHeight}，z={Windows.UI.Xaml.Controls.Canvas.GetZIndex(ele)}，"
                            + $"panelChildren={panel.Children.Count}");
                    }
                }
                else
                {
                    // Same flow as the UWP branch, using the WPF tables and Panel.ZIndex.
                    var wpfitem = System.UI_INST.uielement_uiitem.FirstOrDefault(a => a.Value == baseItem).Key;
                    if (wpfitem == null)
                    {
                        System.Loger.info("ImgLayer预览跳过：未找到当前数据对应的WPF控件，slot=" + slotKey + "，base=" + baseItem.id);
                        return false;
                    }
                    if (!(wpfitem.Parent is System.Windows.Controls.Panel panel))
                    {
                        System.Loger.info("ImgLayer预览跳过：WPF基础控件未挂载到面板，slot=" + slotKey + "，base=" + baseItem.id);
                        return false;
                    }

                    if (!System.UI_INST.item_parent_dict.TryGetValue(baseItem.id, out var parent))
                    {
                        parent = (wpfitem.Parent as System.Windows.FrameworkElement)?.DataContext as System.uiitem_base;
                        if (parent == null && System.UI_INST.uielement_uiitem.TryGetValue(panel, out parent)) { }
                        if (parent == null)
                        {
                            parent = new System.uiitem_base
                            {
                                id = "ai-img-layer-runtime-parent:" + baseItem.id,
                                uicode = "ai-img-layer-runtime-parent:" + baseItem.uicode,
                                width = panel.ActualWidth > 0 ? panel.ActualWidth : baseItem.width,
                                height = panel.ActualHeight > 0 ? panel.ActualHeight : baseItem.height,
                            };
                        }
                        System.Loger.info("ImgLayer预览使用WPF运行时父级：slot=" + slotKey + "，base=" + baseItem.id + "，parent=" + parent.id);
                    }

                    double originLeft = System.Windows.Controls.Canvas.GetLeft(wpfitem);
                    double originTop = System.Windows.Controls.Canvas.GetTop(wpfitem);
                    if (double.IsNaN(originLeft)) originLeft = GetAlignedLeft(baseItem, parent);
                    if (double.IsNaN(originTop)) originTop = GetAlignedTop(baseItem, parent);
                    double scaleX = baseItem.width / layers[0].W;
                    double scaleY = baseItem.height / layers[0].H;
                    string marker = slotKey + ":" + baseItem.id;
                    bool editableLayer = System.StaticTool.ValStr(baseItem.id).EndsWith("slt-one-aistyle-content", StringComparison.OrdinalIgnoreCase)
                        || System.StaticTool.ValStr(baseItem.uicode).EndsWith("slt-one-aistyle-content", StringComparison.OrdinalIgnoreCase);

                    RemoveOldAiImageLayerPreviewWpf(panel, marker);
                    System.Loger.info("ImgLayer预览基础控件：类型=" + wpfitem.GetType().Name + "，父面板=" + panel.GetType().Name + "，"
                        + string.Format("baseSize={0}x{1}，actual={2}x{3}，", baseItem.width, baseItem.height, wpfitem.ActualWidth, wpfitem.ActualHeight)
                        + string.Format("leftTop={0},{1}，baseZ={2}，slot={3}，editable={4}", originLeft, originTop, System.Windows.Controls.Panel.GetZIndex(wpfitem), slotKey, editableLayer));
                    foreach (var layer in layers.Skip(1).Where(a => a != null && !string.IsNullOrWhiteSpace(a.LocalPath) && System.IO.File.Exists(a.LocalPath)).OrderBy(a => a.Index))
                    {
                        var item = GetOrCreateAiImageLayerPreviewItem(baseItem, parent, marker, layer, originLeft, originTop, scaleX, scaleY, editableLayer);
                        long fileBytes = new System.IO.FileInfo(layer.LocalPath).Length;
                        System.Loger.info("ImgLayer预览准备挂载："
                            + string.Format("index={0}，path={1}，bytes={2}，", layer.Index, layer.LocalPath, fileBytes)
                            + string.Format("sourceSize={0}x{1}，offset={2},{3}，", layer.W, layer.H, layer.Left, layer.Top)
                            + string.Format("target={0},{1},{2}x{3}，z={4}", item.left, item.top, item.width, item.height, baseItem.z_idx + layer.Index));
                        System.UI_INST.item_parent_dict[item.id] = parent;
                        if (!(System.UI_INST.Get_View(item) is System.Windows.FrameworkElement ele))
                        {
                            System.Loger.error($"ImgLayer预览创建控件失败：index={layer.Index}，path={layer.LocalPath}");
                            continue;
                        }

                        if (ele.Parent is System.Windows.Controls.Panel oldParent) oldParent.Children.Remove(ele);
                        System.Windows.Controls.Canvas.SetLeft(ele, item.left);
                        System.Windows.Controls.Canvas.SetTop(ele, item.top);
                        System.Windows.Controls.Panel.SetZIndex(ele, System.Windows.Controls.Panel.GetZIndex(wpfitem) + layer.Index);
                        panel.Children.Add(ele);
                        mount++;
                        System.Loger.info($"ImgLayer预览已挂载：index={layer.Index}，control={ele.GetType().Name}，"
                            + $"parentOk={ReferenceEquals(ele.Parent, panel)}，visibility={ele.Visibility}，opacity={ele.Opacity}，"
                            + $"size={ele.Width}x{ele.Height}，actual={ele.ActualWidth}x{ele.ActualHeight}，z={System.Windows.Controls.Panel.GetZIndex(ele)}，"
                            + $"panelChildren={panel.Children.Count}");
                    }
                }

                // Finishing with no exception but zero mounted layers, for example when every
                // layer file is missing, still counts as failure.
                if (mount <= 0)
                {
                    System.Loger.error($"ImgLayer预览未挂载任何图层：slot={slotKey}，base={baseItem.id}，缓存层数={layers.Count}");
                    return false;
                }
                System.Loger.info($"ImgLayer已更新当前预览：slot={slotKey}，base={baseItem.id}，已挂载={mount}，缓存层数={layers.Count}");
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and returned as false. Overlays mounted before the
                // exception stay in the panel.
                System.Loger.error("ImgLayer更新当前预览失败：slot=" + slotKey + "，" + ex);
                return false;
            }
        }

        /// <summary>
        /// 返回当前布局页加载完成后恢复图层预览。
        /// 注意点：该方法只更新显示控件，不调用 AI 接口模式和请求参数刷新。
        /// </summary>
        internal static void RestoreAiImageLayersToPreview(System.GlobalInfoInst glbinfo, bool isUwp)
        {
            // Without global info there is no cache to restore from.
            if (glbinfo == null) return;
            var action = new System.Action(() =>
            {
                try
                {
                    var cacheMap = glbinfo.GetAiImageLayersSnapshot();
                    // An empty cache returns early without logging the summary.
                    if (cacheMap.Count == 0) return;

                    // The registered items are copied into an array first, because applying layers
                    // removes entries from the same map during the loop. Items whose ext_10 starts
                    // with the overlay prefix are excluded, so overlays are never taken as bases.
                    var candidateItems = (isUwp
                        ? UI_INST_Uwp.uielement_uiitem.Values.ToArray()
                        : System.UI_INST.uielement_uiitem.Values.ToArray())
                        .Where(a => a != null && !System.StaticTool.ValStr(a.ext_10).StartsWith("ai-img-layer:", StringComparison.OrdinalIgnoreCase))
                        .ToArray();
                    int restored = 0;
                    foreach (var kv in cacheMap)
                    {
                        var layers = PhotoApp.Tool.AiImageLayer.Normalize(kv.Value);
                        if (!PhotoApp.Tool.AiImageLayer.HasUsableBase(layers) || layers.Count <= 1 || layers[0].W <= 0 || layers[0].H <= 0) continue;
                        // Slots are matched by base image file, not by item id, so every control
                        // showing that file gets the overlay. Each successful match counts
                        // separately.
                        var matchedItems = candidateItems
                            .Where(a => IsSameAiLayerBaseFile(a.file_path, layers[0].LocalPath, glbinfo))
                            .ToList();
                        if (matchedItems.Count == 0)
                        {
                            System.Loger.info("ImgLayer页面加载未找到基础控件：slot=" + kv.Key + "，base=" + layers[0].LocalPath);
                            continue;
                        }
                        foreach (var matchedItem in matchedItems)
                        {
                            if (ApplyAiImageLayersToPreview(matchedItem, glbinfo, kv.Key, isUwp)) restored++;
                        }
                    }
                    // restored counts successful applies, so it can be higher or lower than the
                    // slot count.
                    System.Loger.info(string.Format("ImgLayer页面加载恢复完成：缓存槽位={0}，成功预览={1}", cacheMap.Count, restored));
                }
                catch (Exception ex)
                {
                    System.Loger.error("ImgLayer页面加载恢复失败：" + ex);
                }
            });
            // The work is queued rather than run inline. With no current UWP container, or no WPF
            // application or dispatcher, nothing runs. On WPF, Loaded priority places it after
            // pending layout and render work.
            if (isUwp)
            {
                if (UI_INST_Uwp.curr_win_uwp?.gridContainer != null)
                    System.StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, action, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
            }
            else
            {
                System.Windows.Application.Current?.Dispatcher?.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }

        /// <summary>
        /// Detaches and unregisters each UWP overlay whose item ext_10 starts with "ai-img-layer:"
        /// plus the marker. For example, marker "s1:b1" gives the prefix "ai-img-layer:s1:b1:".
        /// Each element is removed from its own current parent panel.
        /// </summary>
        private static void RemoveOldAiImageLayerPreviewUwp(Windows.UI.Xaml.Controls.Panel panel, string markerSlot)
        {
            string prefix = "ai-img-layer:" + markerSlot + ":";
            // ToList takes a snapshot of the matches, because the loop removes entries from this
            // same map.
            var old = UI_INST_Uwp.uielement_uiitem
                .Where(a => a.Value != null && System.StaticTool.ValStr(a.Value.ext_10).StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .ToList();
            foreach (var kv in old)
            {
                var ele = kv.Key;
                if (ele?.Parent is Windows.UI.Xaml.Controls.Panel parent) parent.Children.Remove(ele);
                UnregisterAiImageLayerPreviewUwp(kv.Value, ele);
            }
        }

        /// <summary>
        /// WPF counterpart of the UWP removal, matching on the same prefix.
        /// </summary>
        private static void RemoveOldAiImageLayerPreviewWpf(System.Windows.Controls.Panel panel, string markerSlot)
        {
            string prefix = "ai-img-layer:" + markerSlot + ":";
            var old = System.UI_INST.uielement_uiitem
                .Where(a => a.Value != null && System.StaticTool.ValStr(a.Value.ext_10).StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .ToList();
            foreach (var kv in old)
            {
                var ele = kv.Key;
                if (ele?.Parent is System.Windows.Controls.Panel parent) parent.Children.Remove(ele);
                UnregisterAiImageLayerPreviewWpf(kv.Value, ele);
            }
        }

        /// <summary>
        /// Drops every registration of an overlay item and its element from the UWP lookup tables,
        /// so later lookups and the next restore no longer find it.
        /// </summary>
        private static void UnregisterAiImageLayerPreviewUwp(System.uiitem_base item, Windows.UI.Xaml.FrameworkElement element)
        {
            if (item == null) return;
            if (element != null)
            {
                UI_INST_Uwp.uielement_uiitem.Remove(element);
                UI_INST_Uwp.img_item_dict.Remove(element);
                // Here this set is changed only while holding its locker object.
                lock (UI_INST_Uwp.eles_remove_stillincache_locker) UI_INST_Uwp.eles_remove_stillincache.Remove(element);
                // The element may sit on either side of the element-container pairing. Both
                // directions are cleared so neither dictionary keeps half a pair.
                if (UI_INST_Uwp.ele_container_dict.TryGetValue(element, out var container))
                {
                    UI_INST_Uwp.ele_container_dict.Remove(element);
                    UI_INST_Uwp.container_ele_dict.Remove(container);
                }
                if (UI_INST_Uwp.container_ele_dict.TryGetValue(element, out var removedContainer))
                {
                    UI_INST_Uwp.container_ele_dict.Remove(element);
                    UI_INST_Uwp.ele_container_dict.Remove(removedContainer);
                }
                // Clearing DataContext breaks the element's link to the item.
                element.DataContext = null;
            }
            // Id-keyed entries are removed only while they still point to this exact item or
            // element, so a newer registration under the same id survives. With no element, the
            // control maps are cleared by id alone.
            if (UI_INST_Uwp.uielement_uiitem_id_item.TryGetValue(item.id, out var currentItem) && ReferenceEquals(currentItem, item)) UI_INST_Uwp.uielement_uiitem_id_item.Remove(item.id);
            if (UI_INST_Uwp.uielement_uiitem_id_fe.TryGetValue(item.id, out var currentFe) && (element == null || ReferenceEquals(currentFe, element))) UI_INST_Uwp.uielement_uiitem_id_fe.Remove(item.id);
            if (UI_INST_Uwp.uiid_fe_dict_cache.TryGetValue(item.id, out var currentCache) && (element == null || ReferenceEquals(currentCache, element))) UI_INST_Uwp.uiid_fe_dict_cache.Remove(item.id);
            RemoveUicodeRegistration(UI_INST_Uwp.uielement_uiitem_uicode_item, item.uicode, item);
            RemoveUicodeRegistration(UI_INST_Uwp.uielement_uiitem_uicode_fe, item.uicode, element);
            UI_INST_Uwp.item_loading_dict.Remove(item);
            UI_INST_Uwp.item_printani_dict.Remove(item);
            UI_INST_Uwp.item_parent_dict.Remove(item.id);
            // Removes every occurrence of the id, not only the first.
            UI_INST_Uwp.itemid_can_operate_movescalerotate.RemoveAll(a => a == item.id);
        }

        /// <summary>
        /// WPF counterpart of the UWP unregistration, clearing the UI_INST tables in the same
        /// order.
        /// </summary>
        private static void UnregisterAiImageLayerPreviewWpf(System.uiitem_base item, System.Windows.FrameworkElement element)
        {
            if (item == null) return;
            if (element != null)
            {
                System.UI_INST.uielement_uiitem.Remove(element);
                System.UI_INST.img_item_dict.Remove(element);
                System.UI_INST.eles_remove_stillincache.Remove(element);
                if (System.UI_INST.ele_container_dict.TryGetValue(element, out var container))
                {
                    System.UI_INST.ele_container_dict.Remove(element);
                    System.UI_INST.container_ele_dict.Remove(container);
                }
                if (System.UI_INST.container_ele_dict.TryGetValue(element, out var removedContainer))
                {
                    System.UI_INST.container_ele_dict.Remove(element);
                    System.UI_INST.ele_container_dict.Remove(removedContainer);
                }
                element.DataContext = null;
            }
            if (System.UI_INST.uielement_uiitem_id_item.TryGetValue(item.id, out var currentItem) && ReferenceEquals(currentItem, item)) System.UI_INST.uielement_uiitem_id_item.Remove(item.id);
            if (System.UI_INST.uielement_uiitem_id_fe.TryGetValue(item.id, out var currentFe) && (element == null || ReferenceEquals(currentFe, element))) System.UI_INST.uielement_uiitem_id_fe.Remove(item.id);
            if (System.UI_INST.uiid_fe_dict_cache.TryGetValue(item.id, out var currentCache) && (element == null || ReferenceEquals(currentCache, element))) System.UI_INST.uiid_fe_dict_cache.Remove(item.id);
            RemoveUicodeRegistration(System.UI_INST.uielement_uiitem_uicode_item, item.uicode, item);
            RemoveUicodeRegistration(System.UI_INST.uielement_uiitem_uicode_fe, item.uicode, element);
            System.UI_INST.item_loading_dict.Remove(item);
            UI_INST_Uwp.item_printani_dict.Remove(item);
            System.UI_INST.item_parent_dict.Remove(item.id);
            System.UI_INST.itemid_can_operate_movescalerotate.RemoveAll(a => a == item.id);
        }

        /// <summary>
        /// Removes entries that match by reference from the list stored under code, and drops the
        /// key once the list is empty. A blank code or null value makes it a no-op, so a null
        /// element leaves the element list untouched.
        /// </summary>
        private static void RemoveUicodeRegistration<T>(Dictionary<string, List<T>> registrations, string code, T value)
        {
            if (!string.IsNullOrWhiteSpace(code) && value != null && registrations.TryGetValue(code, out var values))
            {
                values.RemoveAll(a => object.ReferenceEquals(a, value));
                if (values.Count == 0) registrations.Remove(code);
            }
        }
    }
}
