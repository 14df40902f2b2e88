/*
 * Lays out a group's text and colour input controls as a grid of cells on a Canvas inside a
 * vertically scrolling ScrollViewer, with a scroll hint attached. Rows and columns are placed in
 * order through ClothChooseListLayoutHelper. The canvas children then serve as the only list of
 * inputs for validation, reset and value collection. Each child's value change, and each full
 * reset, raises InputStateChanged. Size, load and visibility changes all refresh the scroll hint
 * so it matches the current content height.
 */
using System;
using System.Runtime.CompilerServices;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;

namespace Lib.MultiInput.ClothChoose
{
	public sealed class UC_ClothItem_Input : Grid, IInputCheck
	{
		private readonly uiitem_base curr_item;
		private readonly InputGroup curr_group;
		private readonly Canvas cv;
		private readonly ClothChooseListScrollHint _scrollHint;
		private readonly ScrollViewer _scroll;

		public event EventHandler InputStateChanged;

		/// <summary>
		/// A scrollable canvas of input rows with the "下滑查看更多" hint over it, sized to the
		/// item's viewport.
		/// </summary>
		public UC_ClothItem_Input(uiitem_base item, InputGroup group)
		{
			curr_item = item;
			curr_group = group;
			Background = ClothChooseTransparentUi.TransparentBrush;

			cv = new Canvas();
			_scroll = new ScrollViewer
			{
				HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
				VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
				VerticalScrollMode = ScrollMode.Enabled,
				Content = cv
			};
			Children.Add(_scroll);
			// Attached after the content is set, so the hint also watches the canvas size.
			_scrollHint = ClothChooseListScrollHint.Attach(this, _scroll);

			Loaded += OnLoaded;
			RegisterPropertyChangedCallback(VisibilityProperty, OnVisibilityPropertyChanged);
			_scroll.SizeChanged += Scroll_SizeChanged;
			cv.SizeChanged += Canvas_SizeChanged;
			SizeChanged += Root_SizeChanged;

			// This must run before load_items, which sizes cells from curr_item's width and
			// height.
			ApplyRootContentHeight(curr_item.height);
			load_items();
		}
		private async void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (_scrollHint != null)
				await _scrollHint.EnsureUpdatedAsync();
		}

		private void OnVisibilityPropertyChanged(DependencyObject sender, DependencyProperty dp)
		{
			// Refreshing on becoming visible matters because a collapsed control may have measured
			// its content with no size.
			if (Visibility == Visibility.Visible && _scrollHint != null)
				_ = _scrollHint.EnsureUpdatedAsync();
		}

		private void ApplyRootContentHeight(double height)
		{
			// A zero, negative or NaN height is ignored so an unmeasured item does not collapse
			// the control.
			if (height <= 0 || double.IsNaN(height))
				return;

			Height = height;
			MaxHeight = height;
			VerticalAlignment = VerticalAlignment.Top;
		}

		public void Relayout(double viewportWidth, double viewportHeight)
		{
			if (viewportWidth <= 0 || viewportHeight <= 0)
				return;

			// These values are written back to curr_item because load_items reads them. The canvas
			// is then rebuilt, and the new controls start empty.
			curr_item.width = viewportWidth;
			curr_item.height = viewportHeight;
			ApplyRootContentHeight(viewportHeight);
			load_items();
			_ = _scrollHint?.EnsureUpdatedAsync();
		}

		private void load_items()
		{
			cv.Children.Clear();
			const double spacing = 10;
			int rowCount = curr_group.RowCount;
			int colCount = curr_group.ColCount;
			ClothChooseListLayoutHelper.ResolveItemSize(
				curr_item.width,
				curr_item.height,
				rowCount,
				colCount,
				spacing,
				curr_group.ForceHeightEqualWidth,
				out double itemWidth,
				out double itemHeight);
			// With 7 children and ColCount 3, this gives Ceiling(7 / 3.0) = 3 rows of canvas
			// extent.
			int total_rows = (int)Math.Ceiling((curr_group.ele_childs.Count * 1.0) / (curr_group.ColCount * 1.0));
			int total_columns = curr_group.ColCount;
			cv.Height = ClothChooseListLayoutHelper.CanvasExtent(total_rows, itemHeight, spacing);
			_scrollHint?.SetScrollStep(ClothChooseListLayoutHelper.RowStride(itemHeight, spacing));

			int column = -1;
			int row = 0;

			foreach (var item in curr_group.ele_childs)
			{
				// The column advances before the type check, so a child that creates no control
				// still takes up a cell. With 3 columns the cells go (row 0, col 0), (0, 1), (0,
				// 2), (1, 0), and so on.
				column++;
				if (column >= total_columns)
				{
					column = 0;
					row++;
				}

				FrameworkElement ele = null;

				if (item.layer_type == layertype.TextInput)
				{
					// Only TextInput children make controls: input_type 0 is a text box, 1 is a
					// colour input, and any other type is skipped.
					if (item.input_type == 0)
					{
						UC_ClothItem_Input_TextV2 input = new UC_ClothItem_Input_TextV2(item);
						// A new control is reset to empty before its change handler is attached,
						// so the reset raises no InputStateChanged.
						input.set_inputstate_empty();
						input.InputValueChanged += (_, __) => NotifyInputStateChanged();
						ele = input;
					}
					else if (item.input_type == 1)
					{
						UC_ClothItem_Input_Color input = new UC_ClothItem_Input_Color(item);
						input.set_inputstate_empty();
						input.InputValueChanged += (_, __) => NotifyInputStateChanged();
						ele = input;
					}
				}

				if (ele != null)
				{
					ele.DataContext = item;
					ele.Height = itemHeight;
					ele.Width = itemWidth;
					ApplyInputItemBackground(ele, itemWidth, itemHeight);
					Canvas.SetLeft(ele, ClothChooseListLayoutHelper.ItemLeft(column, itemWidth, spacing));
					Canvas.SetTop(ele, ClothChooseListLayoutHelper.ItemTop(row, itemHeight, spacing));
					cv.Children.Add(ele);
				}
			}

			// The synchronous Update uses the current sizes, and EnsureUpdatedAsync is started
			// without awaiting, to refresh after layout.
			_scrollHint?.Update();
			_ = _scrollHint?.EnsureUpdatedAsync();
		}

		/// <summary>
		/// A change in size of the viewport, the canvas or this root alters whether more content
		/// lies below, so each one refreshes the hint.
		/// </summary>
		private void Scroll_SizeChanged(object sender, global::Windows.UI.Xaml.SizeChangedEventArgs __) => _scrollHint?.Update();
		private void Canvas_SizeChanged(object sender, global::Windows.UI.Xaml.SizeChangedEventArgs __) => _scrollHint?.Update();
		private void Root_SizeChanged(object sender, global::Windows.UI.Xaml.SizeChangedEventArgs __) => _scrollHint?.Update();
		public int GetRequiredFilledCount()
		{
			int count = 0;
			// Counts each child whose own CheckOK passes. Children of other types are never
			// counted.
			foreach (var child in cv.Children)
			{
				if (child is UC_ClothItem_Input_TextV2 textV2 && textV2.CheckOK())
				{
					count++;
					continue;
				}

				if (child is UC_ClothItem_Input_Text text && text.CheckOK())
				{
					count++;
					continue;
				}

				if (child is UC_ClothItem_Input_Color color && color.CheckOK())
					count++;
			}

			return count;
		}

		private void NotifyInputStateChanged()
		{
			InputStateChanged?.Invoke(this, EventArgs.Empty);
		}

		public void set_inputstate_empty_forall()
		{
			foreach (var child in cv.Children)
			{
				if (child is UC_ClothItem_Input_TextV2 textV2)
				{
					textV2.set_inputstate_empty();
					continue;
				}

				if (child is UC_ClothItem_Input_Text text)
				{
					text.set_inputstate_empty();
					continue;
				}

				if (child is UC_ClothItem_Input_Color color)
					color.set_inputstate_empty();
			}

			// Raised once after every child is reset.
			NotifyInputStateChanged();
		}

		public bool CheckOK()
		{
			foreach (var child in cv.Children)
			{
				bool isOk = true;

				// A child of any other type counts as OK, and an empty canvas returns true.
				if (child is UC_ClothItem_Input_TextV2 textV2)
					isOk = textV2.CheckOK();
				else if (child is UC_ClothItem_Input_Text text)
					isOk = text.CheckOK();
				else if (child is UC_ClothItem_Input_Color color)
					isOk = color.CheckOK();

				if (!isOk)
					return false;
			}

			return true;
		}

		public void DoCheckWarning()
		{
			// Only the first failing child in canvas order shows its warning, and then the loop
			// stops.
			foreach (var child in cv.Children)
			{
				if (child is UC_ClothItem_Input_TextV2 textV2)
				{
					if (textV2.CheckOK())
						continue;
					textV2.DoCheckWarning();
					break;
				}

				if (child is UC_ClothItem_Input_Text text)
				{
					if (text.CheckOK())
						continue;
					text.DoCheckWarning();
					break;
				}

				if (child is UC_ClothItem_Input_Color color && !color.CheckOK())
				{
					color.DoCheckWarning();
					break;
				}
			}
		}

		public System.Collections.Generic.Dictionary<string, string> CollectFieldInputValues()
		{
			// Field ids compare without regard to case. A later child with the same id overwrites
			// an earlier one.
			var dict = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var child in cv.Children)
			{
				string fid = null;
				string val = null;
				if (child is UC_ClothItem_Input_TextV2 textV2)
				{
					fid = textV2.GetFieldId();
					val = textV2.GetInputValue();
				}
				else if (child is UC_ClothItem_Input_Text text)
				{
					fid = text.GetFieldId();
					val = text.GetInputValue();
				}
				else if (child is UC_ClothItem_Input_Color color)
				{
					fid = color.GetFieldId();
					val = color.GetInputValue();
				}

				// Children without a field id are left out, and a null value is stored as an empty
				// string.
				if (!string.IsNullOrWhiteSpace(fid))
					dict[fid] = val ?? string.Empty;
			}

			return dict;
		}

		private static void ApplyInputItemBackground(FrameworkElement fe, double width, double height)
		{
			// Each control type sizes its own background to the cell, so this dispatches on the
			// concrete type.
			if (fe is UC_ClothItem_Input_TextV2 textV2)
				textV2.ApplyItemBackground(width, height);
			else if (fe is UC_ClothItem_Input_Text text)
				text.ApplyItemBackground(width, height);
			else if (fe is UC_ClothItem_Input_Color color)
				color.ApplyItemBackground(width, height);
		}

	}
}
