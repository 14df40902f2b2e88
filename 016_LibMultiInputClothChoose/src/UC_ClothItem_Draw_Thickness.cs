/*
 * Shows a horizontal slider that picks an integer line thickness between the config's minimum and
 * maximum, with a colour swatch on the left and the number on the right. SetThickness is the one
 * place that turns a value into the knob position, the filled bar width and the label.
 * UpdateByDragLeft does the reverse, turning a knob position back into a value. The pointer
 * handlers share the isDragging flag and pointer capture, so a drag that starts on the knob or on
 * the bar keeps updating until release.
 */
namespace Lib.MultiInput.ClothChoose
{
	using System;
	using Windows.UI;
	using Windows.UI.Xaml;
	using Windows.UI.Xaml.Input;
	using Windows.UI.Xaml.Controls;
	using Windows.UI.Xaml.Markup;
	using Windows.UI.Xaml.Media;
	using Windows.UI.Xaml.Shapes;
	using HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment;
	using VerticalAlignment = Windows.UI.Xaml.VerticalAlignment;

	public sealed partial class UC_ClothItem_Draw_Thickness : Grid,  IInputCheck
	{
		/// <summary>
		/// Height of the drawn bar. TrackHitMinHeight keeps the touch area taller than the bar so
		/// the thin bar is easy to hit.
		/// </summary>
		private const double TrackVisualHeight = 10d;
		private const double TrackHitMinHeight = 52d;

		DrawConfigInfo curr_group;
		Ellipse ellSign;
		TextBlock tbThickVal;
		Border bdOutter;
		Border bdInner;
		Ellipse ellDrag;
		Grid gdTrack;
		Grid trackHitArea;
		bool isDragging = false;
		/// <summary>
		/// Last value applied by SetThickness. Resize and reload handlers redraw from it, and
		/// UpdateByDragLeft compares against it to decide whether to notify.
		/// </summary>
		int currentThickness;

		/// <summary>
		/// Called with the new value only when a change is made with notify set, such as track
		/// presses and drags. Resets and redraws do not call it.
		/// </summary>
		public Action<int> thicknessChangeAction;
		public UC_ClothItem_Draw_Thickness(uiitem_base item, DrawConfigInfo selectGroupItem)
		{
			curr_group = selectGroupItem ?? new DrawConfigInfo();
			Background = ClothChooseTransparentUi.TransparentBrush;
			Height = ClothDrawToolsLayout.ThicknessRowHeight;
			Margin = new Thickness(
				ClothDrawToolsLayout.ThicknessRowMarginLeft,
				0,
				ClothDrawToolsLayout.ThicknessRowMarginRight,
				0);

			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });

			ellSign = new Ellipse
			{
				Width = 33,
				Height = 33,
				StrokeThickness = 2,
				Stroke = new SolidColorBrush(Colors.White),
				Fill = new SolidColorBrush(Windows.UI.Colors.Red)
			};
			Grid.SetColumn(ellSign, 0);
			Children.Add(ellSign);

			gdTrack = new Grid
			{
				MinHeight = TrackHitMinHeight,
				Margin = new Thickness(20, 0, 20, 0),
			};

			trackHitArea = new Grid
			{
				MinHeight = TrackHitMinHeight
				, VerticalAlignment = VerticalAlignment.Stretch
				, HorizontalAlignment = HorizontalAlignment.Stretch
				,Background= ClothChooseTransparentUi.TransparentBrush
			};

			var trackVisual = new Grid
			{
				Height = TrackVisualHeight,
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Stretch
			};

			bdOutter = new Border
			{
				Background = new SolidColorBrush(Color.FromArgb(0xFF, 34, 34, 34)),
				Height = TrackVisualHeight,
				CornerRadius = new CornerRadius(5),
				VerticalAlignment = VerticalAlignment.Center
			};

			bdInner = new Border
			{
				Background = new SolidColorBrush(Colors.White),
				Height = TrackVisualHeight,
				CornerRadius = new CornerRadius(5),
				HorizontalAlignment = HorizontalAlignment.Left,
				Width = 150d,
				VerticalAlignment = VerticalAlignment.Center
			};

			ellDrag = new Ellipse
			{
				Width = 28,
				Height = 28,
				StrokeThickness = 4,
				Stroke = new SolidColorBrush(Colors.White),
				Fill = new SolidColorBrush(Colors.Red),
				HorizontalAlignment = HorizontalAlignment.Left,
				Margin = new Thickness(140, 0, 0, 0),
				VerticalAlignment = VerticalAlignment.Center
			};

			trackVisual.Children.Add(bdOutter);
			trackVisual.Children.Add(bdInner);
			trackHitArea.Children.Add(trackVisual);
			trackHitArea.Children.Add(ellDrag);

			gdTrack.Children.Add(trackHitArea);
			Grid.SetColumn(gdTrack, 1);
			Children.Add(gdTrack);

			tbThickVal = new TextBlock
			{
				Text = "25",
				Foreground = new SolidColorBrush(Colors.White),
				FontSize = 25,
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Center
			};
			Grid.SetColumn(tbThickVal, 2);
			Children.Add(tbThickVal);

			load_cfg();
		}

		public void set_inputstate_empty_forall()
		{
			NormalizeConfig();
			// Resets to the clamped default without raising thicknessChangeAction.
			SetThickness(curr_group.thicknessDefault, false);
		}
		public bool CheckOK() { return true; }
		public void DoCheckWarning()
		{            
		}

		public void SetColor(System.Drawing.Color cr)
		{
			var brush = UiColorHelper.ToBrush(cr);
			ellSign.Fill = brush;
			ellDrag.Fill = brush;
		}

		void NormalizeConfig()
		{
			// An inverted min/max pair is swapped so the later range math stays non-negative.
			if (curr_group.thicknessMax < curr_group.thicknessMin)
			{
				var temp = curr_group.thicknessMax;
				curr_group.thicknessMax = curr_group.thicknessMin;
				curr_group.thicknessMin = temp;
			}

			curr_group.thicknessDefault = ClampThickness(curr_group.thicknessDefault);
		}

		int ClampThickness(int value)
		{
			// The minimum is tested first, so if min exceeds max this returns min.
			if (value < curr_group.thicknessMin) return curr_group.thicknessMin;
			if (value > curr_group.thicknessMax) return curr_group.thicknessMax;
			return value;
		}

		double EdgePadding()
		{
			// Half the knob's stroke, 4 / 2 = 2, keeps the outline inside the bar's ends.
			return Math.Max(0d, ellDrag.StrokeThickness / 2d);
		}

		double MinDragLeft()
		{
			return EdgePadding();
		}

		double MaxDragLeft()
		{
			double trackWidth = bdOutter.ActualWidth;
			double maxDragLeft = trackWidth - ellDrag.Width - EdgePadding();
			// Before layout, ActualWidth is 0 and this returns MinDragLeft, so the knob sits at
			// the left until a later redraw.
			return Math.Max(MinDragLeft(), maxDragLeft);
		}

		void SetThickness(int value, bool notify)
		{
			value = ClampThickness(value);
			currentThickness = value;

			var range = curr_group.thicknessMax - curr_group.thicknessMin;
			// With min 0, max 100 and value 25, progress is 0.25. Zero range maps every value to
			// the left end.
			double progress = range <= 0 ? 0 : (double)(value - curr_group.thicknessMin) / range;
			progress = Math.Max(0, Math.Min(1, progress));

			double minDragLeft = MinDragLeft();
			double maxDragLeft = MaxDragLeft();
			// With a 300-wide bar, the knob spans 2 to 270 (300 - 28 - 2), so 0.25 gives a left
			// edge of 2 + 0.25 * 268 = 69. The filled bar then reaches the knob's centre at 69 +
			// 14 = 83.
			double targetDragLeft = minDragLeft + progress * (maxDragLeft - minDragLeft);
			double drawWith = targetDragLeft + ellDrag.Width / 2;
			if (drawWith < 0)
				drawWith = 0;
			ellDrag.Margin = new Thickness(targetDragLeft, 0, 0, 0);
			bdInner.Width = drawWith;

			tbThickVal.Text = value.ToString();
			if (notify)
				thicknessChangeAction?.Invoke(value);
		}

		void UpdateByDragLeft(double dragLeft, bool notify)
		{
			double minDragLeft = MinDragLeft();
			double maxDragLeft = MaxDragLeft();

			if (dragLeft < minDragLeft) dragLeft = minDragLeft;
			if (dragLeft > maxDragLeft) dragLeft = maxDragLeft;

			// The tiny floor avoids division by zero when the bar has no width yet.
			double range = Math.Max(0.000001, maxDragLeft - minDragLeft);
			double progress = (dragLeft - minDragLeft) / range;
			int spanCount = curr_group.thicknessMax - curr_group.thicknessMin;
			// Rounds to the nearest whole step. With min 0, max 100 and a left edge of 136 on the
			// 300 bar, (136 - 2) / 268 = 0.5 gives 50.
			int value = curr_group.thicknessMin + (int)Math.Round(progress * spanCount);

			if (value != currentThickness)
			{
				SetThickness(value, notify);
				return;
			}

			// For an unchanged value the knob is still snapped to that value's exact position,
			// with no notification.
			SetThickness(value, false);
		}

		void UpdateFromTrackPointer(PointerRoutedEventArgs e, bool notify)
		{
			if (bdOutter.ActualWidth <= 0)
				return;

			var point = e.GetCurrentPoint(bdOutter).Position;
			double rawX = Math.Max(0, Math.Min(bdOutter.ActualWidth, point.X));
			// Subtracting half the knob width puts the knob's centre under the pointer. The X
			// position was already clamped to the bar.
			double dragLeft = rawX - ellDrag.Width / 2;
			UpdateByDragLeft(dragLeft, notify);
		}

		void BeginDrag(Pointer pointer)
		{
			isDragging = true;
			trackHitArea.CapturePointer(pointer);
		}

		void EndDrag(Pointer pointer)
		{
			if (!isDragging)
				return;

			isDragging = false;
			trackHitArea.ReleasePointerCapture(pointer);
		}

		void EllDrag_PointerPressed(object sender, PointerRoutedEventArgs e)
		{
			BeginDrag(e.Pointer);
			e.Handled = true;
		}

		void TrackHitArea_PointerPressed(object sender, PointerRoutedEventArgs e)
		{
			// A press on the knob itself is left to the knob's own handler, so grabbing it does
			// not make it jump.
			if (e.OriginalSource == ellDrag)
				return;

			BeginDrag(e.Pointer);
			// A press on the bar jumps the value to that point and notifies at once, then
			// continues as a drag.
			UpdateFromTrackPointer(e, true);
			e.Handled = true;
		}

		void UC_ClothItem_Draw_Thickness_PointerMoved(object sender, PointerRoutedEventArgs e)
		{
			if (!isDragging)
				return;

			UpdateFromTrackPointer(e, true);
		}

		void UC_ClothItem_Draw_Thickness_PointerReleased(object sender, PointerRoutedEventArgs e)
		{
			EndDrag(e.Pointer);
		}

		void UC_ClothItem_Draw_Thickness_Loaded(Object s, RoutedEventArgs e)
		{ 
			// Redraws from the stored value, because the knob position depends on the bar's
			// measured width.
			SetThickness(currentThickness, false);
		}
		void UC_ClothItem_Draw_Thickness_SizeChanged(Object s, SizeChangedEventArgs e)
		{
			SetThickness(currentThickness, false);
		}
	}
}
