/*
 * Shows a tree of the controls under one target object and lets the user inspect and edit them.
 * UwpControlInspector builds a UwpControlNode tree from the target, and CreateTreeViewItem turns
 * it into TreeViewItems whose Tag holds the node. Selecting a node fills propertyPanel with
 * read-only special properties and editable layout and other properties, and fills
 * dataContextPanel from the control's DataContext. Edits are written straight back through the
 * inspector. Context-menu handlers find the node under the menu and open a debug window, copy the
 * same text to the clipboard, or rebuild that node's children. All paths share
 * _currentTargetControl and the single _inspector.
 */
using PhotoApp.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VerticalAlignment = System.Windows.VerticalAlignment;


namespace PhotoApp.Pages
{
    /// <summary>
    /// Interaction logic for winUwpDevTree.xaml
    /// </summary>
    public partial class WinUwpDevTree : Window
    {
        /// <summary>
        /// The object whose tree is shown. SetTargetControl, RefreshControlTree(object) and the
        /// combo box selection set it, and BtnClear sets it to null; the parameterless
        /// RefreshControlTree reads it each time.
        /// </summary>
        private object _currentTargetControl; // 当前分析的控件
        /// <summary>
        /// One inspector, created in the constructor, serves every build, property read, property
        /// write and child lookup in this window.
        /// </summary>
        private UwpControlInspector _inspector;
        public WinUwpDevTree()
        {
            InitializeComponent();
            _inspector = new UwpControlInspector();

            // The combo box is filled again when the window loads, so a target passed in through
            // SetTargetControl before the window is shown still ends up listed and selected.
            this.Loaded += WinUwpDevTree_Loaded;
        }

        private void WinUwpDevTree_Loaded(object sender, RoutedEventArgs e)
        {
            // 自动刷新目标控件列表
            RefreshTargetControls();
        }

        // 提供给外部调用的方法
        public void SetTargetControl(object uwpControl)
        {
            // A null argument is ignored and the current target stays. RefreshControlTree(object)
            // behaves differently: it accepts null and empties the view.
            if (uwpControl == null) return;

            // The target is stored before the combo box is rebuilt, because RefreshTargetControls
            // reads the field to build its single entry.
            _currentTargetControl = uwpControl;

            // 刷新目标控件列表
            RefreshTargetControls();

            // 自动刷新控件树
            RefreshControlTree();
        }

        private void RefreshTargetControls()
        {
            // The combo box never holds more than one entry: whatever was listed before is dropped
            // and only the current target is added.
            cmbTargetControl.Items.Clear();

            if (_currentTargetControl != null)
            {
                // The entry shows only the runtime type name, for example "Grid". Tag keeps the
                // object itself so the selection handler can hand it back.
                string controlName = _currentTargetControl.GetType().Name;
                cmbTargetControl.Items.Add(new ComboBoxItem()
                {
                    Content = controlName,
                    Tag = _currentTargetControl
                });

                // Selecting index 0 raises SelectionChanged, and CmbTargetControl_SelectionChanged
                // then rebuilds the tree for this target.
                cmbTargetControl.SelectedIndex = 0;
            }
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the tree from scratch for the current target, so expansion and selection
            // are lost and any property panel content is cleared.
            RefreshControlTree();
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            // Emptying the UI and setting the target to null leaves nothing to rebuild. A later
            // Refresh click returns at the null check in RefreshControlTree.
            treeViewControls.Items.Clear();
            propertyPanel.Children.Clear();
            _currentTargetControl = null;
            // The combo box is cleared after the target is nulled. A SelectionChanged raised here
            // has no selected ComboBoxItem, so the handler does nothing.
            cmbTargetControl.Items.Clear();
        }

        private void CmbTargetControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The pattern match lets a cleared or empty selection pass through without touching
            // the target or the tree.
            if (cmbTargetControl.SelectedItem is ComboBoxItem item)
            {
                _currentTargetControl = item.Tag;
                RefreshControlTree();
            }
        }
        /// <summary>
        /// Public entry that changes the target and rebuilds the tree without updating the combo
        /// box. Passing null clears both panels and leaves the tree empty.
        /// </summary>
        public void RefreshControlTree(object ele)
        {
            _currentTargetControl = ele;
            RefreshControlTree();
        }
        private void RefreshControlTree()
        {
            // Both the tree and the property panel are emptied first, so a stale property view
            // never stays next to a new tree.
            treeViewControls.Items.Clear();
            propertyPanel.Children.Clear();

            // With no target the view is simply left empty.
            if (_currentTargetControl == null) return;

            // Any exception from building the tree or its items is swallowed, which leaves the
            // tree empty with no message.
            try
            {
                var controlTree = _inspector.BuildControlTree(_currentTargetControl);
                var rootItem = CreateTreeViewItem(controlTree);
                treeViewControls.Items.Add(rootItem);
            }
            catch (Exception)
            {
            }
        }

        private TreeViewItem CreateTreeViewItem(UwpControlNode node)
        {
            // The header reads as type and name, for example "Image (img1)". Tag stores the node
            // so that selection changes and context menus can get back to the control. Every item
            // starts expanded.
            var item = new TreeViewItem
            {
                Header = $"{node.ControlType} ({node.Name})",
                Tag = node,
                IsExpanded = true // 默认展开
            };

            // Recurses once per child, so the whole subtree is built eagerly and the recursion
            // depth equals the depth of the control tree.
            foreach (var child in node.Children)
            {
                item.Items.Add(CreateTreeViewItem(child));
            }

            return item;
        }

        private void TreeViewControls_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The panel is cleared even when the new selection carries no node, so deselecting
            // leaves it empty.
            propertyPanel.Children.Clear();

            // NewValue is the TreeViewItem itself because the items are added directly rather than
            // generated from a bound collection.
            if (e.NewValue is TreeViewItem item && item.Tag is UwpControlNode node)
            {
                ShowProperties(node);
            }
        }

        private void ShowProperties(UwpControlNode node)
        {
            // The DataContext panel is cleared here and refilled by ShowDataContextProperties at
            // the end, so both panels always describe the same node.
            propertyPanel.Children.Clear();
            dataContextPanel.Children.Clear();

            // 添加基本信息
            AddPropertyHeader("控件信息");
            // The type and name rows come from the node. The child count is the number of nodes
            // already built, not a fresh query of the control.
            AddPropertyRow("类型", node.ControlType);
            AddPropertyRow("名称", node.Name);
            AddPropertyRow("子控件数量", node.Children.Count.ToString());

            // 根据控件类型显示特定属性
            string controlType = node.Control.GetType().Name;

            // 显示控件特定属性（如图片路径、播放状态等）
            var specialProperties = GetSpecialProperties(node.Properties, controlType);
            // Each section header is added only when its dictionary is non-empty, so sections with
            // no matching properties do not appear.
            if (specialProperties.Any())
            {
                // The header text depends on the control's runtime type name. For example, an
                // Image control gets the image-control heading.
                AddPropertyHeader($"{GetControlTypeDisplayName(controlType)}特殊属性");
                foreach (var prop in specialProperties)
                {
                    AddSpecialPropertyRow(prop.Key, prop.Value, node);
                }
            }

            // 显示布局属性（可编辑）
            var layoutProperties = GetLayoutProperties(node.Properties);
            // Layout and other properties are shown as editable text boxes, while special
            // properties above are read-only text.
            if (layoutProperties.Any())
            {
                AddPropertyHeader("布局属性");
                foreach (var prop in layoutProperties)
                {
                    AddEditablePropertyRow(prop.Key, prop.Value, node);
                }
            }

            // 显示其他属性
            var otherProperties = GetOtherProperties(node.Properties, controlType);
            // Other properties are whatever keys remain after the special and layout names are
            // removed, so every property of the node appears in exactly one section.
            if (otherProperties.Any())
            {
                AddPropertyHeader("其他属性");
                foreach (var prop in otherProperties)
                {
                    AddEditablePropertyRow(prop.Key, prop.Value, node);
                }
            }

            // 显示DataContext属性（如果存在且非默认值）
            ShowDataContextProperties(node);
        }

        private string GetControlTypeDisplayName(string controlType)
        {
            // Cases are tested in order and the first substring match wins. "ToggleButton" maps to
            // the button label; "TextBox" does not contain "TextBlock" and so falls through to the
            // text-box label. A name matching none gets the generic label.
            switch (controlType)
            {
                case string image when image.Contains("Image"): return "图片控件";
                case string media when media.Contains("MediaElement"): return "媒体控件";
                case string textBlock when textBlock.Contains("TextBlock"): return "文本控件";
                case string button when button.Contains("Button"): return "按钮控件";
                case string textBox when textBox.Contains("TextBox"): return "文本框控件";
                default: return "控件";
            }
        }

        // 获取控件特定的特殊属性
        private Dictionary<string, object> GetSpecialProperties(Dictionary<string, object> properties, string controlType)
        {
            // Only keys present in the node's property dictionary are copied. These labels must
            // match the keys the inspector produces exactly, or the property drops into the other
            // section.
            var specialProps = new Dictionary<string, object>();

            // 定义每个控件类型应该显示的特殊属性
            string[] specialPropertyNames = new string[]
            {
            // 图片控件属性
            "图片路径", "Source类型", "拉伸模式", "拉伸方向",
            
            // 媒体控件属性
            "媒体文件路径", "自动播放", "循环播放", "音量", "播放位置",
            
            // 文本控件属性
            "文本内容", "文本换行", "文本截断",
            
            // 按钮控件属性
            "按钮内容", "是否启用",
            
            // 文本框控件属性
            "只读", "最大长度"
            };

            // The fixed name list is walked rather than the dictionary, so a property missing from
            // this node is simply skipped.
            foreach (var propName in specialPropertyNames)
            {
                if (properties.ContainsKey(propName))
                {
                    specialProps[propName] = properties[propName];
                }
            }

            return specialProps;
        }

        // 获取布局属性
        private Dictionary<string, object> GetLayoutProperties(Dictionary<string, object> properties)
        {
            // Picks out the layout keys that are present. These rows become editable, so their
            // values go back through SetPropertyValue.
            var layoutProps = new Dictionary<string, object>();

            string[] layoutPropertyNames = new string[]
            {
            "Visibility", "Opacity", "Width", "Height", "Margin", "Padding",
            "HorizontalAlignment", "VerticalAlignment", "Left", "Top",
            "Background", "Foreground"
            };

            // Names absent from the node, for example Left and Top on a control that has none,
            // produce no row.
            foreach (var propName in layoutPropertyNames)
            {
                if (properties.ContainsKey(propName))
                {
                    layoutProps[propName] = properties[propName];
                }
            }

            return layoutProps;
        }

        // 获取其他属性（排除已显示在特殊属性和布局属性中的）
        private Dictionary<string, object> GetOtherProperties(Dictionary<string, object> properties, string controlType)
        {
            // Collects every property not already shown in the special or layout sections.
            var otherProps = new Dictionary<string, object>();

            // 定义已经显示过的属性名称
            HashSet<string> displayedProperties = new HashSet<string>()
            {
                // 特殊属性
                "图片路径", "Source类型", "拉伸模式", "拉伸方向",
                "媒体文件路径", "自动播放", "循环播放", "音量", "播放位置",
                "文本内容", "文本换行", "文本截断",
                "按钮内容", "是否启用",
                "只读", "最大长度",
                
                // 布局属性
                "Visibility", "Opacity", "Width", "Height", "Margin", "Padding",
                "HorizontalAlignment", "VerticalAlignment", "Left", "Top",
                "Background", "Foreground"
            };

            foreach (var prop in properties)
            {
                // Preserves every value, including null, for keys not in the shown set.
                if (!displayedProperties.Contains(prop.Key))
                {
                    otherProps[prop.Key] = prop.Value;
                }
            }

            return otherProps;
        }

        // 添加特殊属性显示行（不可编辑的同步属性）
        private void AddSpecialPropertyRow(string name, object value, UwpControlNode node)
        {
            // A 120-pixel name column and a star-sized value column, the same widths
            // AddPropertyRow and AddEditablePropertyRow use so the columns line up.
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var nameBlock = new TextBlock
            {
                Text = $"{name}:",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 2, 0, 2),
                FontWeight = FontWeights.SemiBold,
                Foreground = new SolidColorBrush(Colors.DarkBlue)
            };
            Grid.SetColumn(nameBlock, 0);

            // A null value is shown as the text "null". Wrapping keeps long values, such as file
            // paths, inside the panel width.
            var valueBlock = new TextBlock
            {
                Text = value?.ToString() ?? "null",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 2, 0, 2),
                TextWrapping = TextWrapping.Wrap,
                Foreground = new SolidColorBrush(Colors.DarkRed)
            };
            Grid.SetColumn(valueBlock, 1);

            grid.Children.Add(nameBlock);
            grid.Children.Add(valueBlock);

            propertyPanel.Children.Add(grid);
        }

        // 显示DataContext属性（只显示非默认值）
        private void ShowDataContextProperties(UwpControlNode node)
        {
            // All outcomes write into the panel: a listing, a status row, or an error row. Nothing
            // is thrown to the caller.
            dataContextPanel.Children.Clear();
            try
            {
                // Reflection looks up a public property named DataContext on the runtime type, so
                // any control type that exposes one is handled the same way.
                var dataContextProp = node.Control.GetType().GetProperty("DataContext");
                if (dataContextProp != null)
                {
                    var dataContext = dataContextProp.GetValue(node.Control);
                    // The type name is compared exactly, so only an object whose own runtime type
                    // is named uiitem_base gets the full listing; a derived type with another name
                    // goes to the status branch.
                    if (dataContext != null && dataContext.GetType().Name == "uiitem_base")
                    {
                        AddDataContextHeader("DataContext信息");
                        AddDataContextPropertyRow("DataContext类型", dataContext.GetType().Name,dataContext);

                        // 显示非默认值属性
                        var nonDefaultProperties = _inspector.GetNonDefaultProperties(dataContext);
                        if (nonDefaultProperties.Any())
                        {
                            AddDataContextHeader("非默认值属性");
                            foreach (var prop in nonDefaultProperties)
                            {
                                AddDataContextPropertyRow(prop.Key, prop.Value, dataContext);
                            }
                        }
                        else
                        {
                            AddDataContextHeader("所有属性均为默认值");
                        }
                    }
                    else
                    {
                        AddDataContextHeader("DataContext信息");
                        // Covers both a null DataContext and one of another type, showing the type
                        // name or "null" followed by a status row.
                        AddDataContextPropertyRow("DataContext类型", dataContext?.GetType().Name ?? "null", dataContext);
                        AddDataContextPropertyRow("状态", "不是uiitem_base类型或为null", dataContext);
                    }
                }
                else
                {
                    AddDataContextHeader("DataContext信息");
                    AddDataContextPropertyRow("状态", "控件没有DataContext属性",null);
                }
            }
            catch (Exception ex)
            {
                AddDataContextHeader("DataContext信息");
                AddDataContextPropertyRow("错误", $"获取DataContext时出错: {ex.Message}",null);
            }
        }

        private void AddPropertyHeader(string header)
        {
            // Headers for the property panel are dark blue, while DataContext headers are dark
            // green, so the two panels are easy to tell apart.
            var headerBlock = new TextBlock
            {
                Text = header,
                FontWeight = FontWeights.Bold,
                FontSize = 14,
                Margin = new Thickness(0, 10, 0, 5),
                Foreground = new SolidColorBrush(Colors.DarkBlue)
            };
            propertyPanel.Children.Add(headerBlock);
        }
        private void AddDataContextHeader(string header)
        {
            var headerBlock = new TextBlock
            {
                Text = header,
                FontWeight = FontWeights.Bold,
                FontSize = 14,
                Margin = new Thickness(0, 10, 0, 5),
                Foreground = new SolidColorBrush(Colors.DarkGreen)
            };
            dataContextPanel.Children.Add(headerBlock);
        }
        private void AddDataContextPropertyRow(string name, object value, object dataContext)
        {
            var grid = new Grid();
            // Uses a wider 150-pixel name column than the property panel, which leaves room for
            // the longer DataContext labels.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var nameBlock = new TextBlock
            {
                Text = $"{name}:",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 2, 0, 2),
                FontWeight = FontWeights.SemiBold
            };
            Grid.SetColumn(nameBlock, 0);

            var valueBlock = new TextBlock
            {
                Text = value?.ToString() ?? "null",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 2, 0, 2),
                TextWrapping = TextWrapping.Wrap,
                Foreground = new SolidColorBrush(Colors.DarkRed)
            };
            Grid.SetColumn(valueBlock, 1);

            grid.Children.Add(nameBlock);
            grid.Children.Add(valueBlock);

            dataContextPanel.Children.Add(grid);
        }



        private void AddPropertyRow(string name, string value)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var nameBlock = new TextBlock
            {
                Text = $"{name}:",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 2, 0, 2)
            };
            Grid.SetColumn(nameBlock, 0);

            // Unlike the special and DataContext rows, this row takes a string and replaces only a
            // null with "null".
            var valueBlock = new TextBlock
            {
                Text = value ?? "null",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 2, 0, 2),
                TextWrapping = TextWrapping.Wrap
            };
            Grid.SetColumn(valueBlock, 1);

            grid.Children.Add(nameBlock);
            grid.Children.Add(valueBlock);

            propertyPanel.Children.Add(grid);
        }
        private void AddEditablePropertyRow(string name, object value, UwpControlNode node)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // 属性名称
            var nameBlock = new TextBlock
            {
                Text = $"{name}:",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 2, 0, 2)
            };
            Grid.SetColumn(nameBlock, 0);

            // 属性值输入框（可编辑）
            var valueTextBox = new TextBox
            {
                Text = value?.ToString() ?? "null",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 2, 0, 2),
                Tag = new { PropertyName = name, Node = node }
            };
            // The handler is attached after Text is set in the initializer, so filling in the
            // initial value does not write it back to the control.
            valueTextBox.TextChanged += ValueTextBox_TextChanged;
            Grid.SetColumn(valueTextBox, 1);

            grid.Children.Add(nameBlock);
            grid.Children.Add(valueTextBox);

            propertyPanel.Children.Add(grid);
        }

        /// <summary>
        /// Runs on every change, so each keystroke sends the whole current text to
        /// SetPropertyValue. Conversion to the property's type is left to the inspector.
        /// </summary>
        private void ValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            // The Tag is read through dynamic because its anonymous type cannot be named here.
            var tag = textBox.Tag as dynamic;
            string propertyName = tag.PropertyName as string;
            UwpControlNode node = tag.Node as UwpControlNode;

            // A value that cannot be applied, such as a half-typed number, ends in the empty
            // catch. Nothing is reported and editing continues.
            try
            {
                _inspector.SetPropertyValue(node.Control, propertyName, textBox.Text);
            }
            catch (Exception)
            {
                // 处理异常，比如类型转换错误
            }
        }


        #region 右键菜单事件处理

        /// <summary>
        /// All three context-menu handlers follow the same pattern: resolve the TreeViewItem, take
        /// its node, act on it, and show a warning if there is no node or an error box if an
        /// exception occurs.
        /// </summary>
        private void DebugControl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var menuItem = sender as MenuItem;
                // This resolves the TreeViewItem from the context menu's placement target. If none
                // is found, the warning below is shown.
                var treeViewItem = GetMenuTreeViewItem(menuItem);
                // The node is null either when no TreeViewItem could be found or when its Tag is
                // not a UwpControlNode. Both cases lead to the warning.
                var node = treeViewItem?.Tag as UwpControlNode;

                if (node != null)
                {
                    DebugControl(node);
                }
                else
                {
                    MessageBox.Show(PepeLang.trans("无法获取选中的控件信息"), PepeLang.trans("调试失败"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(PepeLang.trans_fmt("调试控件时出错: {0}", ex.Message), PepeLang.trans("错误"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CopyControlInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the same lookup as DebugControl_Click, so the node under the menu is
                // preferred over the tree's current selection.
                var menuItem = sender as MenuItem;
                var treeViewItem = GetMenuTreeViewItem(menuItem);
                var node = treeViewItem?.Tag as UwpControlNode;

                if (node != null)
                {
                    CopyControlInfo(node);
                }
                else
                {
                    MessageBox.Show(PepeLang.trans("无法获取选中的控件信息"), PepeLang.trans("复制失败"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(PepeLang.trans_fmt("复制控件信息时出错: {0}", ex.Message), PepeLang.trans("错误"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void RefreshChildren_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var menuItem = sender as MenuItem;
                // The TreeViewItem is passed along with the node because RefreshChildren replaces
                // that item's children in place.
                var treeViewItem = GetMenuTreeViewItem(menuItem);
                var node = treeViewItem?.Tag as UwpControlNode;

                if (node != null)
                {
                    RefreshChildren(node, treeViewItem);
                }
                else
                {
                    MessageBox.Show(PepeLang.trans("无法获取选中的控件信息"), PepeLang.trans("刷新失败"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(PepeLang.trans_fmt("刷新子控件时出错: {0}", ex.Message), PepeLang.trans("错误"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // 调试控件方法
        private void DebugControl(UwpControlNode node)
        {
            // Any failure while gathering the info or creating the window is shown in an error box
            // instead of propagating to the menu handler.
            try
            {
                // 获取控件详细信息
                string debugInfo = GetDetailedControlInfo(node);

                // 创建调试窗口并显示信息
                var debugWindow = new Window
                {
                    Title = $"调试控件 - {node.ControlType} ({node.Name})",
                    Width = 800,
                    Height = 600,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Owner = this
                };

                // Scrolling in both directions lets long property listings stay readable at the
                // fixed 800 by 600 size.
                var scrollViewer = new ScrollViewer
                {
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
                };

                var textBlock = new TextBlock
                {
                    Text = debugInfo,
                    TextWrapping = TextWrapping.Wrap,
                    FontFamily = new FontFamily("Consolas"),
                    FontSize = 12,
                    Margin = new Thickness(10)
                };

                scrollViewer.Content = textBlock;
                debugWindow.Content = scrollViewer;
                debugWindow.Show();

                // 执行额外的调试操作
                PerformDetailedDebugging(node);
            }
            catch (Exception ex)
            {
                MessageBox.Show(PepeLang.trans_fmt("调试控件时出错: {0}", ex.Message), PepeLang.trans("调试错误"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private string GetDetailedControlInfo(UwpControlNode node)
        {
            var debugInfo = new StringBuilder();

            // The text has three sections, each under its own header: all properties as "key:
            // value", event names, and dependency property names. Each section is separated by a
            // blank line.
            debugInfo.AppendLine("=== 控件详细信息 ===");
            debugInfo.AppendLine($"控件类型: {node.ControlType}");
            debugInfo.AppendLine($"控件名称: {node.Name}");
            debugInfo.AppendLine($"子控件数量: {node.Children.Count}");
            debugInfo.AppendLine();

            debugInfo.AppendLine("=== 所有属性 ===");
            // Properties come fresh from the inspector here, not from the node's cached
            // dictionary, so they reflect edits made since the tree was built.
            var properties = _inspector.GetAllProperties(node.Control);
            foreach (var prop in properties)
            {
                debugInfo.AppendLine($"{prop.Key}: {prop.Value}");
            }

            debugInfo.AppendLine();
            debugInfo.AppendLine("=== 事件信息 ===");
            var events = _inspector.GetControlEvents(node.Control);
            foreach (var evt in events)
            {
                debugInfo.AppendLine($"事件: {evt.Name}");
            }

            debugInfo.AppendLine();
            debugInfo.AppendLine("=== 依赖属性 ===");
            var dependencyProps = _inspector.GetDependencyProperties(node.Control);
            foreach (var depProp in dependencyProps)
            {
                debugInfo.AppendLine($"依赖属性: {depProp.Name}");
            }

            return debugInfo.ToString();
        }

        private void PerformDetailedDebugging(UwpControlNode node)
        {
            try
            {
                // 检查控件的可见性
                var visibilityProp = node.Control.GetType().GetProperty("Visibility");
                if (visibilityProp != null)
                {
                    var visibility = visibilityProp.GetValue(node.Control);
                }

                // 检查控件的位置和大小
                var leftProp = node.Control.GetType().GetProperty("Canvas.Left");
                var topProp = node.Control.GetType().GetProperty("Canvas.Top");
                if (leftProp != null && topProp != null)
                {
                    var left = leftProp.GetValue(node.Control);
                    var top = topProp.GetValue(node.Control);
                }

                var widthProp = node.Control.GetType().GetProperty("Width");
                var heightProp = node.Control.GetType().GetProperty("Height");
                if (widthProp != null && heightProp != null)
                {
                    var width = widthProp.GetValue(node.Control);
                    var height = heightProp.GetValue(node.Control);
                }
            }
            catch (Exception)
            {
            }
        }

        private void CopyControlInfo(UwpControlNode node)
        {
            try
            {
                string info = GetDetailedControlInfo(node);
                // Clipboard access can fail, for example when another process holds the clipboard.
                // That lands in the catch and is shown as a copy error.
                Clipboard.SetText(info);
                MessageBox.Show(PepeLang.trans("控件信息已复制到剪贴板"), PepeLang.trans("复制成功"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(PepeLang.trans_fmt("复制控件信息时出错: {0}", ex.Message), PepeLang.trans("复制错误"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rebuilds only this item's subtree from live data. The rest of the tree and the item's
        /// own header and Tag are kept unchanged.
        /// </summary>
        private void RefreshChildren(UwpControlNode node, TreeViewItem treeViewItem)
        {
            try
            {
                // 清空现有子项
                treeViewItem.Items.Clear();

                // 重新获取子控件
                var children = _inspector.GetChildControls(node.Control);

                foreach (var child in children)
                {
                    // Each child gets a full subtree built by the inspector. A null result is
                    // skipped, so the reported count is the number of children returned, which can
                    // exceed the number of items added.
                    var childNode = _inspector.BuildControlTree(child);
                    if (childNode != null)
                    {
                        var childTreeItem = CreateTreeViewItem(childNode);
                        treeViewItem.Items.Add(childTreeItem);
                    }
                }

                // The item is expanded so the rebuilt children are visible right away.
                treeViewItem.IsExpanded = true;
                MessageBox.Show(PepeLang.trans_fmt("已刷新 {0} 个子控件", children.Count), PepeLang.trans("刷新完成"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(PepeLang.trans_fmt("刷新子控件时出错: {0}", ex.Message), PepeLang.trans("刷新错误"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // 辅助方法：由右键菜单项获取对应的树节点
        private TreeViewItem GetMenuTreeViewItem(MenuItem menuItem)
        {
            // Walks up from the menu item to its ContextMenu, using the logical parent first and
            // the visual parent only when there is no logical parent.
            DependencyObject current = menuItem;
            while (current != null && !(current is ContextMenu))
            {
                // VisualTreeHelper.GetParent accepts only visual objects, hence the Visual check.
                // Reaching a node with no parent of either kind ends the loop with current null.
                current = LogicalTreeHelper.GetParent(current) ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null);
            }
            // PlacementTarget is the element the menu was opened on. It is null when no
            // ContextMenu was found.
            var target = (current as ContextMenu)?.PlacementTarget;
            // Tried in order: the target itself as a TreeViewItem, then its nearest TreeViewItem
            // ancestor (for example when the target is a TextBlock inside a header), then the
            // tree's selected item. If the menu belongs to the TreeView, no ancestor TreeViewItem
            // exists and the selection is used.
            return target as TreeViewItem
                ?? (target != null ? FindParent<TreeViewItem>(target) : null)
                ?? treeViewControls.SelectedItem as TreeViewItem;
        }

        // 辅助方法：查找父级控件
        private T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = System.Windows.Media.VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            // Returns the nearest visual ancestor of type T, never the starting element itself,
            // and returns null once the root is passed.
            if (parent != null)
            {
                return parent;
            }
            else
            {
                //use recursion to proceed with next level
                return FindParent<T>(parentObject);
            }
        }
        #endregion

        private void BtnRefresh_Click2(object sender, RoutedEventArgs e)
        {
            try
            {
                // Acts on the tree's current selection and sets Opacity to 1 on its control when
                // that control is a MediaPlayerElement.
                TreeViewItem treeViewItem = treeViewControls.SelectedItem as TreeViewItem;
                UwpControlNode node = treeViewItem.Tag as UwpControlNode;
                Windows.UI.Xaml.Controls.MediaPlayerElement mediaPlayer = node.Control as Windows.UI.Xaml.Controls.MediaPlayerElement;
                Windows.UI.Xaml.Controls.Image img = node.Control as Windows.UI.Xaml.Controls.Image;
                mediaPlayer.Opacity = 1;
            }
            catch (Exception ex)
            {
                // If nothing is selected or the control is not a MediaPlayerElement, the resulting
                // exception is logged through Loger.error and nothing is changed.
                Loger.error(ex);
            }
           
        }
    }
}
