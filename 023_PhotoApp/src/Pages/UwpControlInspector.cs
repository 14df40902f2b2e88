/*
 * Walks an object graph of UI controls by reflection and turns it into a tree of UwpControlNode
 * records, each holding the control, its short type name, a display name and a property
 * dictionary. BuildControlTree drives the walk: for each object it reads the name, collects a
 * fixed set of common properties plus type-specific ones chosen by substring matching on the type
 * name, then recurses into whatever GetChildControls finds under Children and Content. Almost
 * every reflection read is wrapped in its own try/catch, so a failing getter drops only that entry
 * instead of aborting the tree. Separate public helpers list all readable properties, the ones
 * differing from a freshly constructed instance, public events and static DependencyProperty
 * fields, and SetPropertyValue writes a property from a string through ConvertValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.ComponentModel;

namespace PhotoApp.Pages
{
    /// <summary>
    /// UWP控件树节点
    /// </summary>
    public class UwpControlNode
    {
        /// <summary>
        /// The inspected object itself; the node keeps a reference to it, so later reads or
        /// SetPropertyValue calls act on the live control.
        /// </summary>
        public object Control { get; set; }

        /// <summary>
        /// Type.Name without namespace, so same-named types from different namespaces look
        /// identical here.
        /// </summary>
        public string ControlType { get; set; }

        /// <summary>
        /// Value of a string Name property, or the placeholder "未命名" when there is none, it is
        /// empty or reading it fails.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Filled by BuildControlTree in the order GetChildControls returns: items of Children
        /// first, then Content.
        /// </summary>
        public List<UwpControlNode> Children { get; set; } = new List<UwpControlNode>();

        /// <summary>
        /// Mixes raw property values keyed by English property names with strings keyed by Chinese
        /// labels from the specialized readers; the initializer is replaced wholesale by
        /// BuildControlTree.
        /// </summary>
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// UWP控件检查器 - 获取控件的所有属性和子控件
    /// </summary>
    public class UwpControlInspector
    {
        #pragma warning disable CS0114, CS1591

        /// <summary>
        /// 构建控件树
        /// </summary>
        /// <param name="control">根控件</param>
        /// <returns>控件树节点</returns>
        public UwpControlNode BuildControlTree(object control)
        {
            // A null root yields a null tree, and the same check makes null children disappear
            // rather than become empty nodes.
            if (control == null) return null;

            // Name and type are taken before any property reads, so a node always has both even if
            // every later read fails.
            var node = new UwpControlNode
            {
                Control = control,
                ControlType = control.GetType().Name,
                Name = GetControlName(control)
            };

            // 获取基本属性
            node.Properties = GetBasicProperties(control);

            // 递归获取子控件
            var children = GetChildControls(control);
            // Depth-first recursion: each child's whole subtree is built before the next sibling
            // is visited, and the only self-reference guard is the Content check in
            // GetChildControls.
            foreach (var child in children)
            {
                // A non-UI child such as a string Content becomes a node too; for "OK" the node
                // has type String, name "未命名", no properties and no children.
                var childNode = BuildControlTree(child);
                if (childNode != null)
                    node.Children.Add(childNode);
            }

            // Returns the fully built subtree; nothing is cached, so a second call re-reads every
            // value.
            return node;
        }

        /// <summary>
        /// 获取控件名称
        /// </summary>
        private string GetControlName(object control)
        {
            // Any reflection failure, including a getter that throws, is logged and mapped to the
            // same placeholder as a missing name.
            try
            {
                // 获取Name属性
                var nameProperty = control.GetType().GetProperty("Name");
                // A Name property of a non-string type passes this check but the as-cast below
                // yields null, giving "未命名".
                if (nameProperty != null)
                {
                    var name = nameProperty.GetValue(control) as string;
                    // Empty and null names both become "未命名", so callers cannot tell an unnamed
                    // control from one with a blank name.
                    return string.IsNullOrEmpty(name) ? "未命名" : name;
                }
            }
            catch (Exception ex)
            {
                // The log message uses only ex.Message; a getter exception arrives wrapped by
                // reflection, so the message may describe the wrapper rather than the original
                // error.
                Loger.error("[P4-2修复] 获取设备控件名称失败: " + ex.Message);
            }

            // Reached when the type has no public Name property or when an exception was caught
            // above.
            return "未命名";
        }

        /// <summary>
        /// 获取基本属性 - 包括专门属性（图片路径、媒体路径、文本内容等）
        /// </summary>
        private Dictionary<string, object> GetBasicProperties(object control)
        {
            // Keys are only added when the lookup and read succeed, so the dictionary may be empty
            // but is never null.
            var properties = new Dictionary<string, object>();

            try
            {
                // 获取常用属性
                var commonProperties = new[]
                {
                    "Visibility", "Opacity", "Width", "Height", "Margin", "Padding",
                    "HorizontalAlignment", "VerticalAlignment", "Background", "Foreground",
                    "FontSize", "FontFamily"
                };

                // Each name gets its own try/catch, so one throwing getter, for example a Width
                // that fails, does not stop the remaining names from being read.
                foreach (var propName in commonProperties)
                {
                    try
                    {
                        // GetProperty looks up public instance or static properties by exact,
                        // case-sensitive name.
                        var property = control.GetType().GetProperty(propName);
                        // Write-only properties are skipped silently rather than recorded with a
                        // placeholder.
                        if (property != null && property.CanRead)
                        {
                            var value = property.GetValue(control);
                            // The raw value is stored unconverted, so a Brush or Thickness ends up
                            // as the object itself, not text.
                            properties[propName] = value;
                        }
                    }
                    catch (Exception ex)
                    {
                        // 忽略单个属性获取失败的错误
                    }
                }

                // 获取坐标信息
                try
                {
                    // The lookup uses the literal dotted name, so Left is only recorded when the
                    // type exposes a property with exactly that name.
                    var leftProperty = control.GetType().GetProperty("Canvas.Left");
                    if (leftProperty != null)
                    {
                        // Stored under the shorter key "Left" rather than the name that was looked
                        // up.
                        var left = leftProperty.GetValue(control);
                        properties["Left"] = left;
                    }
                }
                catch (Exception ex)
                {
                    // 忽略获取Canvas.Left属性失败的错误
                }

                // Top is read independently of Left, so a failure on one does not prevent the
                // other.
                try
                {
                    // Same literal-name lookup as for Left, stored under "Top".
                    var topProperty = control.GetType().GetProperty("Canvas.Top");
                    if (topProperty != null)
                    {
                        var top = topProperty.GetValue(control);
                        properties["Top"] = top;
                    }
                }
                catch (Exception ex)
                {
                    // 忽略获取Canvas.Top属性失败的错误
                }

                // 添加专门属性
                GetSpecializedProperties(control, properties);

            }
            catch (Exception ex)
            {
                // 忽略获取基本属性失败的错误
            }

            // Returned even after an outer exception, keeping whatever was added before the
            // failure.
            return properties;
        }

        /// <summary>
        /// 获取专门属性 - 图片路径、媒体路径、文本内容等重要信息
        /// </summary>
        private void GetSpecializedProperties(object control, Dictionary<string, object> properties)
        {
            // Only the runtime type is inspected; base class names do not take part in the
            // matching below.
            var controlType = control.GetType();
            // Matching uses the short name with a case-sensitive Contains, so "ImageButton"
            // triggers both the Image and Button readers.
            var typeName = controlType.Name;

            // Conditions are independent ifs, so several readers may run for one control; later
            // ones overwrite shared keys such as "文本内容" or "Source类型".
            try
            {
                // 针对Image控件
                if (typeName == "Image" || typeName.Contains("Image"))
                {
                    // Adds image-specific keys into the same dictionary the common properties went
                    // into.
                    GetImageProperties(control, properties);
                }

                // 针对MediaElement控件
                if (typeName == "MediaElement" || typeName.Contains("MediaElement"))
                {
                    // Runs for any type name containing "MediaElement".
                    GetMediaElementProperties(control, properties);
                }

                // 针对TextBlock控件
                if (typeName == "TextBlock" || typeName.Contains("TextBlock"))
                {
                    // Shares the "文本内容" key with the TextBox reader, which runs later and wins if
                    // both match.
                    GetTextBlockProperties(control, properties);
                }

                // 针对Button控件
                if (typeName == "Button" || typeName.Contains("Button"))
                {
                    // A name like "RadioButton" or "ToggleButton" also matches here.
                    GetButtonProperties(control, properties);
                }

                // 针对TextBox控件
                if (typeName == "TextBox" || typeName.Contains("TextBox"))
                {
                    // Last reader, so its "文本内容" value overrides any written by the TextBlock
                    // reader.
                    GetTextBoxProperties(control, properties);
                }
            }
            catch (Exception ex)
            {
                // 忽略专门属性获取失败的错误
            }
        }

        /// <summary>
        /// 获取图片控件专门属性
        /// </summary>
        private void GetImageProperties(object control, Dictionary<string, object> properties)
        {
            // A single try covers all three reads, so an exception on Source skips Stretch and
            // StretchDirection but keeps keys already written.
            try
            {
                // Source属性
                var sourceProperty = control.GetType().GetProperty("Source");
                // A missing Source property adds no path key at all, unlike a null value which
                // records "未设置".
                if (sourceProperty != null)
                {
                    // Source is read by reflection so any control type whose name contains "Image"
                    // works without a cast.
                    var source = sourceProperty.GetValue(control);
                    // A null source means nothing assigned; only non-null sources get a type-name
                    // entry.
                    if (source != null)
                    {
                        // 尝试获取真实路径
                        string imagePath = GetImageSourcePath(source);
                        // GetImageSourcePath supplies a URI, a path-like string, the source's type
                        // name or a failure text.
                        properties["图片路径"] = imagePath ?? "无法获取路径";
                        // Records the source's own type, such as BitmapImage, to tell bitmap
                        // sources from others.
                        properties["Source类型"] = source.GetType().Name;
                    }
                    else
                    {
                        properties["图片路径"] = "未设置";
                    }
                }

                // Stretch属性
                var stretchProperty = control.GetType().GetProperty("Stretch");
                // Types without Stretch simply get no entry.
                if (stretchProperty != null)
                {
                    var stretch = stretchProperty.GetValue(control);
                    // Enum values are stored as their text, such as "Uniform", not as the enum
                    // object.
                    properties["拉伸模式"] = stretch?.ToString() ?? "未设置";
                }

                // StretchDirection属性
                var stretchDirectionProperty = control.GetType().GetProperty("StretchDirection");
                // Read the same way as Stretch and stored as text.
                if (stretchDirectionProperty != null)
                {
                    var stretchDirection = stretchDirectionProperty.GetValue(control);
                    // A null value is recorded as "未设置" instead of being omitted.
                    properties["拉伸方向"] = stretchDirection?.ToString() ?? "未设置";
                }
            }
            catch (Exception ex)
            {
                // 忽略获取Image属性失败的错误
            }
        }

        /// <summary>
        /// 获取媒体元素专门属性
        /// </summary>
        private void GetMediaElementProperties(object control, Dictionary<string, object> properties)
        {
            // One try for all five reads, so a failure part-way keeps earlier keys and drops the
            // rest.
            try
            {
                // Source属性
                var sourceProperty = control.GetType().GetProperty("Source");
                // Mirrors the image reader but resolves the path through GetMediaSourcePath, which
                // does not filter for path-like text.
                if (sourceProperty != null)
                {
                    // Value read by reflection, so media-like controls of other types are handled
                    // the same way.
                    var source = sourceProperty.GetValue(control);
                    // Null means no media assigned and is recorded as "未设置".
                    if (source != null)
                    {
                        // 尝试获取媒体文件路径
                        string mediaPath = GetMediaSourcePath(source);
                        // Shares the "Source类型" key with the image reader if both match the same
                        // type name.
                        properties["媒体文件路径"] = mediaPath ?? "无法获取路径";
                        // Records the source's runtime type name, such as Uri or String.
                        properties["Source类型"] = source.GetType().Name;
                    }
                    else
                    {
                        properties["媒体文件路径"] = "未设置";
                    }
                }

                // AutoPlay属性
                var autoPlayProperty = control.GetType().GetProperty("AutoPlay");
                // Booleans are stored via ToString, giving "True" or "False".
                if (autoPlayProperty != null)
                {
                    var autoPlay = autoPlayProperty.GetValue(control);
                    // Null falls back to "未设置".
                    properties["自动播放"] = autoPlay?.ToString() ?? "未设置";
                }

                // IsLooping属性
                var loopingProperty = control.GetType().GetProperty("IsLooping");
                // Absent on types without IsLooping; no key is added then.
                if (loopingProperty != null)
                {
                    var looping = loopingProperty.GetValue(control);
                    // Stored as text like the other media flags.
                    properties["循环播放"] = looping?.ToString() ?? "未设置";
                }

                // Volume属性
                var volumeProperty = control.GetType().GetProperty("Volume");
                // Volume text follows the current culture's number format, so the decimal
                // separator may differ.
                if (volumeProperty != null)
                {
                    var volume = volumeProperty.GetValue(control);
                    // Null volume records "未设置".
                    properties["音量"] = volume?.ToString() ?? "未设置";
                }

                // Position属性
                var positionProperty = control.GetType().GetProperty("Position");
                // Position is typically a TimeSpan, whose ToString gives text like "00:00:05".
                if (positionProperty != null)
                {
                    var position = positionProperty.GetValue(control);
                    // Stored as text, so it is a snapshot at inspection time.
                    properties["播放位置"] = position?.ToString() ?? "未设置";
                }
            }
            catch (Exception ex)
            {
                // 忽略获取媒体属性失败的错误
            }
        }

        /// <summary>
        /// 获取文本块专门属性
        /// </summary>
        private void GetTextBlockProperties(object control, Dictionary<string, object> properties)
        {
            // Text, TextWrapping and TextTrimming share one try, so an exception stops the later
            // reads.
            try
            {
                // Text属性
                var textProperty = control.GetType().GetProperty("Text");
                // Only public properties named exactly Text are read.
                if (textProperty != null)
                {
                    // A non-string Text value becomes null through the as-cast and is then
                    // recorded as "未设置".
                    var text = textProperty.GetValue(control) as string;
                    // An empty string is kept as is, so "" and "未设置" distinguish blank text from
                    // missing text.
                    properties["文本内容"] = text ?? "未设置";
                }

                // TextWrapping属性
                var wrappingProperty = control.GetType().GetProperty("TextWrapping");
                // Absent on types without TextWrapping; no key is added then.
                if (wrappingProperty != null)
                {
                    var wrapping = wrappingProperty.GetValue(control);
                    // Enum stored as its name.
                    properties["文本换行"] = wrapping?.ToString() ?? "未设置";
                }

                // TextTrimming属性
                var trimmingProperty = control.GetType().GetProperty("TextTrimming");
                // Absent on types without TextTrimming; no key is added then.
                if (trimmingProperty != null)
                {
                    var trimming = trimmingProperty.GetValue(control);
                    // Null falls back to "未设置".
                    properties["文本截断"] = trimming?.ToString() ?? "未设置";
                }
            }
            catch (Exception ex)
            {
                // 忽略获取文本属性失败的错误
            }
        }

        /// <summary>
        /// 获取按钮控件专门属性
        /// </summary>
        private void GetButtonProperties(object control, Dictionary<string, object> properties)
        {
            // Content and IsEnabled share one try, so a failure on Content drops IsEnabled.
            try
            {
                // Content属性
                var contentProperty = control.GetType().GetProperty("Content");
                // Button content may be any object; only its ToString is kept here, while
                // GetChildControls also adds it as a child node.
                if (contentProperty != null)
                {
                    // Read by reflection, so any type whose name contains "Button" is handled.
                    var content = contentProperty.GetValue(control);
                    // Non-string content shows its ToString, which for many UI objects is just
                    // their type name.
                    properties["按钮内容"] = content?.ToString() ?? "未设置";
                }

                // IsEnabled属性
                var enabledProperty = control.GetType().GetProperty("IsEnabled");
                // Missing IsEnabled adds no key.
                if (enabledProperty != null)
                {
                    // Boxed bool read by reflection.
                    var enabled = enabledProperty.GetValue(control);
                    // Stored as "True" or "False".
                    properties["是否启用"] = enabled?.ToString() ?? "未设置";
                }
            }
            catch (Exception ex)
            {
                // 忽略获取按钮属性失败的错误
            }
        }

        /// <summary>
        /// 获取文本框控件专门属性
        /// </summary>
        private void GetTextBoxProperties(object control, Dictionary<string, object> properties)
        {
            // Text, IsReadOnly and MaxLength are read in order under one try.
            try
            {
                // Text属性
                var textProperty = control.GetType().GetProperty("Text");
                // Missing Text adds no key.
                if (textProperty != null)
                {
                    // As-cast: a non-string Text is treated as unset.
                    var text = textProperty.GetValue(control) as string;
                    // Overwrites any "文本内容" written earlier by the TextBlock reader.
                    properties["文本内容"] = text ?? "未设置";
                }

                // IsReadOnly属性
                var readOnlyProperty = control.GetType().GetProperty("IsReadOnly");
                // Missing IsReadOnly adds no key.
                if (readOnlyProperty != null)
                {
                    // Boxed bool read by reflection.
                    var readOnly = readOnlyProperty.GetValue(control);
                    // Stored as "True" or "False".
                    properties["只读"] = readOnly?.ToString() ?? "未设置";
                }

                // MaxLength属性
                var maxLengthProperty = control.GetType().GetProperty("MaxLength");
                // Missing MaxLength adds no key.
                if (maxLengthProperty != null)
                {
                    // Boxed value read by reflection.
                    var maxLength = maxLengthProperty.GetValue(control);
                    // Stored as text, e.g. "0" when the property holds zero.
                    properties["最大长度"] = maxLength?.ToString() ?? "未设置";
                }
            }
            catch (Exception ex)
            {
                // 忽略获取文本框属性失败的错误
            }
        }

        /// <summary>
        /// 获取图片控件真实路径
        /// </summary>
        private string GetImageSourcePath(object source)
        {
            // Any exception in the lookups below returns the failure text "获取路径失败" instead of
            // propagating.
            try
            {
                // Only reachable with null if called directly; GetImageProperties already skips
                // null sources.
                if (source == null) return null;

                // Type of the source object, not of the control.
                var sourceType = source.GetType();
                // Exact short name compare: a subclass of BitmapImage with another name skips the
                // UriSource path.
                var typeName = sourceType.Name;

                // BitmapImage.UriSource
                if (typeName == "BitmapImage")
                {
                    // UriSource is checked first because it holds the location the bitmap was
                    // loaded from.
                    var uriProperty = sourceType.GetProperty("UriSource");
                    // Types named BitmapImage without UriSource fall through to the ToString
                    // check.
                    if (uriProperty != null)
                    {
                        // Read by reflection; may be null when the bitmap was created from a
                        // stream.
                        var uri = uriProperty.GetValue(source);
                        // A null UriSource falls through to the ToString check instead of
                        // returning.
                        if (uri != null)
                        {
                            // Returns the Uri's string form, e.g. an absolute file or pack URI.
                            return uri.ToString();
                        }
                    }
                }

                // 尝试ToString()获取路径
                var toStringMethod = sourceType.GetMethod("ToString");
                // The lookup by name alone always finds a ToString, at least the inherited object
                // one.
                if (toStringMethod != null)
                {
                    // Invoked by reflection; a non-string result becomes null via the as-cast and
                    // is rejected below.
                    var str = toStringMethod.Invoke(source, null) as string;
                    // Accepts text only if it looks like a location; a default ToString such as a
                    // dotted type name has no slash and is rejected, falling back to the type
                    // name.
                    if (!string.IsNullOrEmpty(str) && (str.StartsWith("http") || str.StartsWith("ms-appx") || str.StartsWith("file:") || str.Contains("\\") || str.Contains("/")))
                    {
                        // A path-like ToString result is returned as the path.
                        return str;
                    }
                }

                // 返回类型名作为默认
                return typeName;
            }
            catch (Exception)
            {
                // Sentinel text, so callers always get a string and cannot tell a failure from a
                // real path by type.
                return "获取路径失败";
            }
        }

        /// <summary>
        /// 获取媒体元素控件真实路径
        /// </summary>
        private string GetMediaSourcePath(object source)
        {
            // Any exception here yields "获取路径失败", the same sentinel as for images.
            try
            {
                // Null sources are normally filtered out by the caller before this call.
                if (source == null) return null;

                // Type of the source object, not of the control.
                var sourceType = source.GetType();
                // Short type name, used for the Uri check and as the fallback result.
                var typeName = sourceType.Name;

                // MediaElement.Source is Uri
                if (typeName == "Uri")
                {
                    // Matched by short name, so any type called Uri is stringified this way.
                    return source.ToString();
                }

                // 直接转换为string
                if (source is string str)
                {
                    // A plain string source is returned unchanged, even if it is empty.
                    return str;
                }

                // 尝试ToString()获取路径
                var toStringMethod = sourceType.GetMethod("ToString");
                // Unlike the image version, any non-empty ToString result is accepted without
                // checking that it looks like a path.
                if (toStringMethod != null)
                {
                    // Invoked by reflection; a non-string result becomes null via the as-cast.
                    var result = toStringMethod.Invoke(source, null) as string;
                    if (!string.IsNullOrEmpty(result))
                    {
                        // Returns the ToString text, e.g. a full type name for objects without
                        // their own ToString.
                        return result;
                    }
                }

                // Reached only when ToString gave null or empty text.
                return typeName;
            }
            catch (Exception)
            {
                // Sentinel text returned on any exception.
                return "获取路径失败";
            }
        }


        /// <summary>
        /// 获取子控件列表
        /// </summary>
        internal List<object> GetChildControls(object control)
        {
            // Never null; an empty list means no children were found or the lookup failed.
            var children = new List<object>();

            // A single try, so an exception while enumerating keeps children already added and
            // skips the Content step.
            try
            {
                // Canvas控件的子控件
                var childrenProperty = control.GetType().GetProperty("Children");
                // Any public property named Children counts, whatever its declared type.
                if (childrenProperty != null)
                {
                    // The value is only used if it is enumerable; otherwise it is ignored.
                    var childrenValue = childrenProperty.GetValue(control);
                    // A string-valued Children would enumerate as characters, each becoming a
                    // child node.
                    if (childrenValue is System.Collections.IEnumerable enumerable)
                    {
                        // Items are copied in enumeration order, so tree order matches the
                        // collection order.
                        foreach (var child in enumerable)
                        {
                            // Null items are kept here; BuildControlTree drops them later.
                            children.Add(child);
                        }
                    }
                }

                // 内容控件的子控件
                var contentProperty = control.GetType().GetProperty("Content");
                // Checked even when Children was found, so a control with both gets both sets of
                // children.
                if (contentProperty != null)
                {
                    // Content may be text or a data object, not only a UI element.
                    var content = contentProperty.GetValue(control);
                    // Reference comparison only guards direct self-reference, not longer cycles.
                    if (content != null && content != control) // 防止自引用
                        children.Add(content);
                }
            }
            catch (Exception ex)
            {
                // 忽略获取子控件失败的错误
            }

            // Returned to BuildControlTree, which recurses into each entry.
            return children;
        }


        /// <summary>
        /// 设置控件属性值
        /// </summary>
        /// <param name="control">控件</param>
        /// <param name="propertyName">属性名</param>
        /// <param name="value">属性值</param>
        public void SetPropertyValue(object control, string propertyName, string value)
        {
            // Null controls and empty names are ignored silently rather than reported.
            if (control == null || string.IsNullOrEmpty(propertyName)) return;

            // Lookup, conversion and assignment all run under this try.
            try
            {
                // Exact, case-sensitive public property name; a wrong name silently does nothing.
                var property = control.GetType().GetProperty(propertyName);
                // Read-only properties are skipped silently, so the caller gets no signal that
                // nothing changed.
                if (property != null && property.CanWrite)
                {
                    // 根据属性类型进行转换
                    var convertedValue = ConvertValue(value, property.PropertyType);
                    // If ConvertValue fell back to the raw string for a non-string property,
                    // SetValue throws ArgumentException here.
                    property.SetValue(control, convertedValue);
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack, so conversion and assignment errors reach the
                // caller, unlike the read helpers.
                throw;
            }
        }

        /// <summary>
        /// 转换值类型
        /// </summary>
        private object ConvertValue(string value, Type targetType)
        {
            // Both empty text and the exact lowercase word "null" map to null; "NULL" does not and
            // is converted like any other text.
            if (string.IsNullOrEmpty(value) || value == "null") return null;

            // Any parse failure below is swallowed and the raw string is returned instead.
            try
            {
                // String targets take the text unchanged.
                if (targetType == typeof(string)) return value;
                // double.Parse uses the current culture, so "12.5" may fail where the decimal
                // separator is a comma; failure returns the raw text.
                if (targetType == typeof(double) || targetType == typeof(double?)) return double.Parse(value);
                // "12.0" fails int.Parse and falls through to returning the raw string.
                if (targetType == typeof(int) || targetType == typeof(int?)) return int.Parse(value);
                // bool.Parse accepts "true" or "False" in any case, with surrounding whitespace
                // allowed.
                if (targetType == typeof(bool) || targetType == typeof(bool?)) return bool.Parse(value);
                
                // UWP枚举类型
                if (targetType == typeof(Windows.UI.Xaml.Visibility)) return Enum.Parse(typeof(Windows.UI.Xaml.Visibility), value);
                // Enum.Parse here is case-sensitive, so "center" fails while "Center" succeeds.
                if (targetType == typeof(System.Windows.HorizontalAlignment)) return Enum.Parse(typeof(System.Windows.HorizontalAlignment), value);
                // Only these three enum types are special-cased; other enums go to the
                // TypeConverter below.
                if (targetType == typeof(Windows.UI.Xaml.VerticalAlignment)) return Enum.Parse(typeof(Windows.UI.Xaml.VerticalAlignment), value);

                // 尝试使用TypeConverter
                var converter = TypeDescriptor.GetConverter(targetType);
                // The converter handles types like Thickness or Brush from strings when one is
                // registered for the type.
                if (converter != null && converter.CanConvertFrom(typeof(string)))
                {
                    // Conversion exceptions are caught below and the raw string is returned.
                    return converter.ConvertFromString(value);
                }
            }
            catch { }

            // Fallback: the unconverted string, which only fits properties whose type accepts a
            // string.
            return value;
        }

        /// <summary>
        /// 获取控件的非默认属性
        /// </summary>
        public Dictionary<string, object> GetNonDefaultProperties(object uiitem)
        {
            // Empty result for null input and for types that cannot be constructed without
            // arguments.
            var nonDefaultProps = new Dictionary<string, object>();
            // Null input gives the empty dictionary rather than an exception.
            if (uiitem == null) return nonDefaultProps;

            // Failures outside the per-property loop return whatever was collected so far.
            try
            {
                // Runtime type of the inspected item, used both to list properties and to build
                // the baseline.
                var controlType = uiitem.GetType();
                // Public properties only, including inherited ones and indexers; indexers throw on
                // GetValue and are skipped by the inner catch.
                var properties = controlType.GetProperties();

                // 获取控件的默认实例
                var defaultInstance = CreateDefaultInstance(controlType);
                // Without a baseline instance there is nothing to compare against, so no
                // properties are reported.
                if (defaultInstance == null) return nonDefaultProps;

                // Each property is compared independently; one failing getter only skips that
                // property.
                foreach (var property in properties)
                {
                    try
                    {
                        // Write-only properties cannot be compared and are skipped.
                        if (!property.CanRead) continue;

                        // Current value from the inspected item.
                        var currentValue = property.GetValue(uiitem);
                        // The same getter on the fresh instance gives the value a newly
                        // constructed control starts with.
                        var defaultValue = property.GetValue(defaultInstance);

                        // 检查值是否不同于默认值
                        if (!AreValuesEqual(currentValue, defaultValue))
                        {
                            // The current value is stored, not the default, so callers see what
                            // differs.
                            nonDefaultProps[property.Name] = currentValue;
                        }
                    }
                    catch (Exception)
                    {
                        // Properties whose getter throws on either instance are left out.
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Keyed by property name; an empty result can also mean the comparison could not run.
            return nonDefaultProps;
        }

        /// <summary>
        /// 创建控件的默认实例
        /// </summary>
        private object CreateDefaultInstance(Type type)
        {
            // Any exception from construction is turned into null.
            try
            {
                // 检查是否有无参构造函数
                var constructor = type.GetConstructor(Type.EmptyTypes);
                // Types with only parameterized constructors return null, so
                // GetNonDefaultProperties reports nothing for them.
                if (constructor != null)
                {
                    // A new instance is built on every call; nothing is cached between
                    // comparisons.
                    return Activator.CreateInstance(type);
                }
                // Reached when there is no parameterless constructor.
                return null;
            }
            catch
            {
                // Construction failures give the same null as a missing constructor.
                return null;
            }
        }

        /// <summary>
        /// 比较两个值是否相等
        /// </summary>
        private bool AreValuesEqual(object value1, object value2)
        {
            // Two nulls count as equal, so properties unset on both sides are not reported.
            if (value1 == null && value2 == null) return true;
            // Exactly one null means the value differs from the baseline.
            if (value1 == null || value2 == null) return false;

            // 对于基本类型使用直接比较
            if (value1.GetType().IsPrimitive || value1 is string || value1 is DateTime)
            {
                // Boxed Equals is type-sensitive: an int 1 against a long 1 is unequal.
                return value1.Equals(value2);
            }

            // 对于复杂类型使用ToString比较
            return value1.ToString() == value2.ToString();
        }

        /// <summary>
        /// 获取控件的所有属性
        /// </summary>
        public Dictionary<string, object> GetAllProperties(object control)
        {
            // Empty dictionary for null input.
            var allProps = new Dictionary<string, object>();
            // Null input returns the empty dictionary instead of throwing.
            if (control == null) return allProps;

            // Any failure outside the per-property loop returns what was already collected.
            try
            {
                // Runtime type of the control.
                var controlType = control.GetType();
                // All public properties, including inherited ones.
                var properties = controlType.GetProperties();

                // Each property read is isolated by its own try/catch.
                foreach (var property in properties)
                {
                    // A throwing getter records an error entry instead of stopping the loop.
                    try
                    {
                        // Indexers are skipped because GetValue without index arguments cannot
                        // read them.
                        if (property.CanRead && property.GetIndexParameters().Length == 0)
                        {
                            // Raw value stored without conversion.
                            var value = property.GetValue(control);
                            // Keys are property names; a name seen twice through hiding keeps the
                            // last value read.
                            allProps[property.Name] = value;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Getter exceptions arrive wrapped by reflection, so the recorded message
                        // may be the wrapper's generic text rather than the getter's.
                        allProps[property.Name] = "无法获取: " + ex.Message;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Returned even if the outer try failed part-way.
            return allProps;
        }

        /// <summary>
        /// 获取控件的事件列表
        /// </summary>
        public List<EventInfo> GetControlEvents(object control)
        {
            // Empty list for null input or on failure.
            var events = new List<EventInfo>();
            // Null input returns the empty list instead of throwing.
            if (control == null) return events;

            // A failure while listing events returns the empty list.
            try
            {
                // Runtime type of the control.
                var controlType = control.GetType();
                // Type.GetEvents returns the public events the type declares or inherits.
                events.AddRange(controlType.GetEvents());
            }
            catch (Exception ex)
            {
            }

            // Returned as a new list each call.
            return events;
        }

        /// <summary>
        /// 获取控件的依赖属性
        /// </summary>
        public List<DependencyProperty> GetDependencyProperties(object control)
        {
            // Empty list for null input or on failure.
            var depProperties = new List<DependencyProperty>();
            // Null input returns the empty list instead of throwing.
            if (control == null) return depProperties;

            // A failure in the field scan returns what was collected so far.
            try
            {
                // Runtime type of the control.
                var controlType = control.GetType();
                // FlattenHierarchy adds public static fields from base classes, e.g. a
                // WidthProperty field declared on an ancestor.
                var fields = controlType.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);

                // Only fields are scanned, so identifiers exposed as static properties are not
                // listed.
                foreach (var field in fields)
                {
                    // Exact type match against System.Windows.DependencyProperty.
                    if (field.FieldType == typeof(DependencyProperty))
                    {
                        // Static field, so no instance is needed for the read.
                        var depProp = field.GetValue(null) as DependencyProperty;
                        // Fields that are still null are skipped.
                        if (depProp != null)
                        {
                            // Added in the order the fields are returned by reflection.
                            depProperties.Add(depProp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Returned as a new list each call.
            return depProperties;
        }
        #pragma warning restore CS0114, CS1591
    }


}
