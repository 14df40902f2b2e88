/*
 * Three Grid-based controls show a uiitem_base as an editable text box, as a combo box of choices,
 * or as a row of one-character text blocks. Each control keeps its item in curr_uiitem.
 * UpdateToItemVal copies position, size, font, colour and alignment from the item onto the
 * control, and UpdateText sends new text through the dispatcher. When the text box or combo box
 * changes, the new text is copied to every registered item with the same uicode, and change_go is
 * set false around each write. For the "card-text-move-location" api value, a padding or margin
 * comes from a prefixed line of four comma-separated numbers in cache-cfg\card.text.move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using HorizontalAlignment = System.HorizontalAlignment;

namespace PhotoApp.UC
{
	public partial class UC_TextInput : Grid, IMsgManager, IReset, IText
	{
		//--------------------------------- 区域 : 字段变量 ---------------------------------//

		uiitem_base curr_uiitem;

		//--------------------------------- 区域 : 构造函数 ---------------------------------//
		// 实例化 初始化ui控件
		public UC_TextInput(uiitem_base uiitem)
		{
			// Set before InitializeComponent and the handler wiring, because UpdateToItemVal and
			// every handler read curr_uiitem.
			curr_uiitem = uiitem;

			InitializeComponent();
			// The handlers are attached before UpdateToItemVal sets tb.Text, so that first
			// assignment already raises Tb_TextChanged, which goes on only when both change_go and
			// enable_click are true.
			tb.TextChanged += Tb_TextChanged;
			tb.GotFocus += Tb_GotFocus;
			tb.PreviewMouseDown += Tb_PreviewMouseDown;
			UpdateToItemVal(curr_uiitem);

			try
			{
				// Only this api value takes padding from the config file; any other item gets zero
				// padding.
				if (uiitem.api_lst_str == "card-text-move-location")
				{
                    Thickness fix_margin = new Thickness();
                    string cfgp = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\card.text.move";
                    if (System.IO.File.Exists(cfgp))
                    {
                        var cfglines = System.IO.File.ReadAllLines(cfgp);
                        string pre = "TextInput:";
                        // Only the first line whose trimmed form starts with the prefix is used;
                        // later matching lines are ignored.
                        var l = cfglines.FirstOrDefault(a => a.Trim().StartsWith(pre));
                        if (!string.IsNullOrWhiteSpace(l))
                        {
                            // Example: "TextInput: 4,2,4,2" loses its prefix, is trimmed and
                            // splits into four parts, giving Thickness(4,2,4,2); a line with any
                            // other count of parts leaves the padding at zero.
                            var nums = l.Trim().Replace(pre, string.Empty).Trim().Split(',');

                            if (nums.Length == 4)
                            {
                                fix_margin = new Thickness(nums[0].ValInt(), nums[1].ValInt(), nums[2].ValInt(), nums[3].ValInt());
                            }
                        }
                    }
                    // Applied even when the file or the line is missing, in which case the padding
                    // is zero.
                    tb.Padding = fix_margin;
                }
				else
					tb.Padding = new Thickness();
			}
			catch (Exception ex) { Loger.error(ex); }
		}

		/// <summary>
		/// Both mouse-down and focus raise UI_INST.Focus_TextBox_Going, and only for clickable
		/// items.
		/// </summary>
		private void Tb_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (!curr_uiitem.enable_click)
				return;

			UI_INST.Focus_TextBox_Going = true;
		}

		private void Tb_GotFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			if (!curr_uiitem.enable_click)
				return;

			UI_INST.Focus_TextBox_Going = true;
		}

		// 将ui属性值和data.uiitem属性值进行同步
		public void UpdateToItemVal(object p_uiitem)
		{
			// A null argument, or one that is not a uiitem_base, re-applies the current item; any
			// other item replaces it.
			var uiitem = p_uiitem as uiitem_base;
			if (uiitem == null)
				uiitem = curr_uiitem;
			else
				curr_uiitem = uiitem;

			Canvas.SetLeft(this, uiitem.left);
			Canvas.SetTop(this, uiitem.top);

			tb.Width = uiitem.width;
			tb.Height = uiitem.height;

			// Font size is 70% of the item height, e.g. height 40 gives 28.
			tb.FontSize = StaticTool.RoundInt(uiitem.height * 0.7);

			if (uiitem.text_is_ver)
			{
				// Vertical text narrows the box to one character, using the font size as the
				// width.
				tb.Width = tb.FontSize;
			}
			if (uiitem.horizontalAlignment == System.HorizontalAlignment.Left)
				tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
			else if (uiitem.horizontalAlignment == System.HorizontalAlignment.Right)
				tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
			else
				tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
			// An empty colour falls back to black text; an empty background falls back to
			// transparent.
			tb.Foreground = string.IsNullOrEmpty(uiitem.text_color) ? Brushes.Black : uiitem.text_color.ToBrush();
			tb.Background = string.IsNullOrEmpty(uiitem.bg_color) ? Brushes.Transparent : uiitem.bg_color.ToBrush();
			if (!string.IsNullOrWhiteSpace(uiitem.text_font))
				tb.FontFamily = new FontFamily(uiitem.text_font);

			tb.Text = uiitem.text;
			// Copied after Foreground is set, so the caret matches the text colour.
			tb.CaretBrush = tb.Foreground;

			tb.PreviewMouseLeftButtonUp += Tb_MouseLeftButtonUp;
			// Items that cannot be clicked become read-only, and a transparent selection brush
			// hides any highlight.
			tb.IsReadOnly = !uiitem.enable_click;
			if (tb.IsReadOnly)
			{
				tb.SelectionBrush = Brushes.Transparent;
			}
		}

		private void Tb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (!curr_uiitem.enable_click)
				return;

			// Selecting all text and focusing are handed to StaticTool.begin_do_ui rather than
			// done inside the mouse-up event.
			StaticTool.begin_do_ui(this, () =>
			{
				tb.SelectAll();
				tb.Focus();
			}, 200);
		}

		private void Tb_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			if (!curr_uiitem.change_go)
				return;

			if (!curr_uiitem.enable_click)
				return;

			StaticTool.begin_do_ui(this, () =>
			{
				// The text is read inside the deferred action, so it is whatever the box holds
				// when that action runs.
				string text = (sender as TextBox).Text;
				// Every registered element is scanned, and each whose item shares this uicode is
				// matched, this control's own item included.
				foreach (FrameworkElement fe in UI_INST.uielement_uiitem_id_fe.Values)
				{
					if (fe.DataContext is uiitem_base item && item.uicode == curr_uiitem.uicode)
					{
						try
						{
							item.change_go = false;
							item.text = text;
							// The own item only takes the text, because its box already shows it;
							// continue still runs the finally block, so change_go is restored.
							if (item == curr_uiitem)
								continue;

							// Every other matching item has its element looked up by id and
							// refreshed from the item's new text.
							UI_INST.correct_fe_update_to_itemval(item, UI_INST.uielement_uiitem_id_fe[item.id]);
						}
						finally
						{
							item.change_go = true;
						}
					}
				}
			}, 200);
		}

		public void SubscribeRemove()
		{
		}

		/// <summary>
		/// Exceptions inside the dispatcher action are caught and logged, so none escape this async
		/// void method.
		/// </summary>
		public async void UpdateText(string text)
		{
			await tb.Dispatcher.BeginInvoke(new Action(() =>
			{
				try
				{
					// The text goes through GetFmtName with an empty format before it is shown.
					tb.Text = FileNameHelper.GetFmtName(text.ValStr(), "");

					// A non-clickable move-location box is always cleared, whatever text arrives.
					if (curr_uiitem.api_lst_str == "card-text-move-location" && !curr_uiitem.enable_click )
					{
						tb.Text = string.Empty;
                    }
				}
				catch (Exception e) { Loger.error(e); }
			}));
		}
	}
    /// <summary>
    /// 选择性文字
    /// </summary>
	public partial class UC_TextSelect : Grid, IMsgManager, IReset, IText
    {
        //--------------------------------- 区域 : 字段变量 ---------------------------------//

        uiitem_base curr_uiitem;
        /// <summary>
        /// Static, so it is shared by every UC_TextSelect. It maps a file_path to the first
        /// non-blank text seen for it, and later texts never overwrite an entry.
        /// </summary>
        public static Dictionary<string, string> default_text_dict = new Dictionary<string, string>();

        //--------------------------------- 区域 : 构造函数 ---------------------------------//
        // 实例化 初始化ui控件
        public UC_TextSelect(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;

            InitializeComponent();
            tb.SelectionChanged += Tb_SelectionChanged;
            UpdateToItemVal(curr_uiitem);
        }

        // 将ui属性值和data.uiitem属性值进行同步
        public void UpdateToItemVal(object p_uiitem)
        {
            var uiitem = p_uiitem as uiitem_base;
            if (uiitem == null)
                uiitem = curr_uiitem;
            else
                curr_uiitem = uiitem;

            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);

            tb.Width = uiitem.width;
            tb.Height = uiitem.height;

            // Font size is 80% of the height, e.g. height 40 gives 32.
            tb.FontSize = StaticTool.RoundInt(uiitem.height * 0.8);

            if (uiitem.text_is_ver)
            {
                tb.Width = tb.FontSize;
            }
            if (uiitem.horizontalAlignment == System.HorizontalAlignment.Left)
                tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            else if (uiitem.horizontalAlignment == System.HorizontalAlignment.Right)
                tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            else
                tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            // The foreground is always black here; text_color is not read.
            tb.Foreground = Brushes.Black;
            if (!string.IsNullOrWhiteSpace(uiitem.text_font))
                tb.FontFamily = new FontFamily(uiitem.text_font);

            string fp = uiitem.file_path;
            // The list is rebuilt on every sync.
            tb.Items.Clear();

            var dstext =  uiitem.text.ValStr();
            if (!string.IsNullOrWhiteSpace(dstext))
            {
                // The current text is always added first. Example: text "A" and file_path "A B  C"
                // give the items A, A, B, C.
                tb.Items.Add(dstext);
                if (fp != null && !default_text_dict.ContainsKey(fp))
                    default_text_dict[fp] = dstext;
            }
            // file_path is split on runs of whitespace, and blank pieces from leading or trailing
            // whitespace are dropped.
            foreach (var txt in Regex.Split(uiitem.file_path.ValStr(), @"[\s]+").Where(a => !string.IsNullOrWhiteSpace(a)))
            {
                tb.Items.Add(txt);
            }
            tb.SelectedItem = uiitem.text;

            tb.FontWeight = FontWeights.Bold;
        }

        /// <summary>
        /// Unlike the text box, only change_go is checked here; enable_click is not.
        /// </summary>
        private void Tb_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!curr_uiitem.change_go)
                return;

            StaticTool.begin_do_ui(this, () =>
            {
                // ComboBox.Text is read when the deferred action runs, after the selection has
                // settled.
                string text = (sender as ComboBox).Text;
                foreach (FrameworkElement fe in UI_INST.uielement_uiitem_id_fe.Values)
                {
                    if (fe.DataContext is uiitem_base item && item.uicode == curr_uiitem.uicode)
                    {
                        try
                        {
                            item.change_go = false;
                            item.text = text;
                            if (item == curr_uiitem)
                                continue;

                            UI_INST.correct_fe_update_to_itemval(item, UI_INST.uielement_uiitem_id_fe[item.id]);
                        }
                        finally
                        {
                            item.change_go = true;
                        }
                    }
                }
            }, 200);
        }

        public void SubscribeRemove()
        {
        }

        public async void UpdateText(string text)
        {
            await tb.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Selects the item equal to the formatted text rather than setting free text.
                    tb.SelectedItem = FileNameHelper.GetFmtName(text.ValStr(), "");
                }
                catch (Exception e) { Loger.error(e); }
            }));
        }

        /// <summary>
        /// Same config lookup as the text box, but it uses the "TextSelect:" prefix and sets the
        /// presenter's Margin instead of padding.
        /// </summary>
        private void contentPresenter_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (curr_uiitem.api_lst_str == "card-text-move-location")
                {
                    Thickness fix_margin = new Thickness();
                    string cfgp = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\card.text.move";
                    if (System.IO.File.Exists(cfgp))
                    {
                        var cfglines = System.IO.File.ReadAllLines(cfgp);
                        string pre = "TextSelect:";
                        var l = cfglines.FirstOrDefault(a => a.Trim().StartsWith(pre));
                        if (!string.IsNullOrWhiteSpace(l))
                        {
                            var nums = l.Trim().Replace(pre, string.Empty).Trim().Split(',');

                            if (nums.Length == 4)
                            {
                                fix_margin = new Thickness(nums[0].ValInt(), nums[1].ValInt(), nums[2].ValInt(), nums[3].ValInt());
                            }
                        }
                    }
                    (sender as ContentPresenter).Margin = fix_margin;
                }
                else
                    (sender as ContentPresenter).Margin = new Thickness();
            }
            catch (Exception ex) { Loger.error(ex); }
        }
	}


    /// <summary>
    /// 胶片文字，一个文字拆成多个文字
    /// </summary>
	public partial class UC_Text_Split : Grid, IMsgManager, IReset, IText
    {
        //--------------------------------- 区域 : 字段变量 ---------------------------------//

        private int text_split = 0;
        /// <summary>
        /// Defaults that stay in use until an item supplies a font or colour.
        /// </summary>
        System.Windows.Media.FontFamily text_font_family = new System.Windows.Media.FontFamily("微软雅黑");
        System.Windows.Media.Brush text_font_textcolor = Brushes.Black;
        uiitem_base curr_uiitem;

        //--------------------------------- 区域 : 构造函数 ---------------------------------//
        // 实例化 初始化ui控件
        public UC_Text_Split(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;

            InitializeComponent();
            UpdateToItemVal(curr_uiitem);
        }
        /// <summary>
        /// Present only while the stroke thickness is positive; it is removed and set to null
        /// otherwise.
        /// </summary>
        OutlinedTextBlock tbLine;

        // 将ui属性值和data.uiitem属性值进行同步
        public void UpdateToItemVal(object p_uiitem)
        {
            var uiitem = p_uiitem as uiitem_base;
            if (uiitem == null)
                uiitem = curr_uiitem;
            else
                curr_uiitem = uiitem;

            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);

            if (uiitem.visible)
            {
                Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Visibility = System.Windows.Visibility.Collapsed;
            }

            // The enums are converted through GetHashCode, so the mapping depends on that value
            // matching the member's number in both enums.
            this.gridp.HorizontalAlignment = (System.Windows.HorizontalAlignment)(uiitem.horizontalAlignment.GetHashCode());
            this.gridp.VerticalAlignment = (System.Windows.VerticalAlignment)(uiitem.verticalAlignment.GetHashCode());

            this.Width = uiitem.width;
            this.Height = uiitem.height;
            text_font_textcolor = string.IsNullOrEmpty(uiitem.text_color) ? System.Windows.Media.Brushes.Black : uiitem.text_color.ToBrush();

            if (!string.IsNullOrWhiteSpace(uiitem.text_font))
                text_font_family = new FontFamily(uiitem.text_font);

            // ext_2 such as "text-split:6" gives 6, which becomes each character's left margin.
            this.text_split = uiitem.ext_2.ValStr().Replace("text-split:", "").ValInt();

			string txt = FileNameHelper.GetFmtName(uiitem.text, uiitem.text_fmt);
            text_last = null; // colour, font or gap may have changed, so the same text is rebuilt too
            this.UpdateText(txt);
          
            if (uiitem.horizontalAlignment == System.HorizontalAlignment.Left)
                vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            else if (uiitem.horizontalAlignment == System.HorizontalAlignment.Right)
                vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            else
                vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;


            // ext_1 holds semicolon-separated key:value pairs, e.g.
            // "stroke-color:#FF0000;stroke-thick:2"; a value is cut at its next colon, and unknown
            // keys are ignored.
            System.Windows.Media.Brush stroke = Brushes.Transparent;
            int stroke_thick = 0;
            var arrExt = uiitem.ext_1.ValStr().Split(';');
            foreach (var ext in arrExt)
            {
                var arrKeyVal = ext.Split(':');
                if (arrKeyVal.Length >= 2)
                {
                    if (arrKeyVal[0] == "stroke-color")
                    {
                        stroke = arrKeyVal[1].ToBrush();
                    }
                    else if (arrKeyVal[0] == "stroke-thick")
                    {
                        stroke_thick = arrKeyVal[1].ValInt();
                    }
                }
            }

            // A positive thickness swaps the character row for a single outlined block.
            if (stroke_thick > 0)
            {
                this.spContainer.Visibility = System.Windows.Visibility.Collapsed;
                // A new outlined block is added only when the last child is not one; otherwise the
                // existing tbLine is updated. Creation uses txt as it is, while the update path
                // applies trans().
                if (this.gridp.Children.Count == 0 || !(this.gridp.Children[this.gridp.Children.Count - 1] is OutlinedTextBlock))
                {
                    tbLine = new OutlinedTextBlock()
                    {
                        Text = txt,
                        Stroke = stroke,
                        StrokeThickness = stroke_thick,
                        Fill = uiitem.text_color.ToBrush(),
                        FontWeight = FontWeights.ExtraBold,
                        FontSize = StaticTool.RoundInt(uiitem.height * 0.75),
                        Width = uiitem.width,
                        Height = uiitem.height,
                    };
                    this.gridp.Children.Add(tbLine);
                }
                else
                {
                    if (tbLine != null)
                    {
                        tbLine.Text = txt.trans();
                        tbLine.Stroke = stroke;
                        tbLine.StrokeThickness = stroke_thick;
                        tbLine.Fill = uiitem.text_color.ToBrush();
                    }
                }
            }
            else
            {
                // A thickness of zero or less shows the character row again and drops the outlined
                // block.
                this.spContainer.Visibility = System.Windows.Visibility.Visible;
                if (tbLine != null)
                {
                    this.gridp.Children.Remove(tbLine);
                    tbLine = null;
                }
            }
        }

        public void SubscribeRemove()
        {
        }
        /// <summary>
        /// Starts empty, so an empty first text returns early; UpdateToItemVal sets it to null
        /// before each rebuild.
        /// </summary>
        string text_last = "";

        /// <summary>
        /// A pool of TextBlocks reused between rebuilds instead of being created again.
        /// </summary>
        List<System.Windows.Controls.TextBlock> cache_tb_lst = new List<System.Windows.Controls.TextBlock>();

        public async void UpdateText(string text)
        {
            text = FileNameHelper.GetFmtName(text.ValStr(), "");
            // Unchanged text returns early, so repeated updates do not rebuild the characters;
            // UpdateToItemVal clears text_last first, so its styling always reaches them.
            if (text == text_last)
                return;

            text_last = text;
            // Captured before the dispatcher runs, so a later change to text_split does not affect
            // this build.
            int split = text_split;
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Every current block goes into the pool before the panel is cleared, so the
                    // loop below can reuse them.
                    foreach (System.Windows.Controls.TextBlock tb in spContainer.Children)
                    {
                        cache_tb_lst.Add(tb);
                    }

                    spContainer.Children.Clear();
                    {
						{
							string name = text;
							if (!string.IsNullOrWhiteSpace(name))
							{
								// One TextBlock per UTF-16 char. Example: "AB" with split 6 gives
								// two blocks, each with a left margin of 6.
								foreach (var c in name)
								{
									System.Windows.Controls.TextBlock twi = null;
                                    if (cache_tb_lst.Any())
                                    {
                                        // Blocks are reused from the front of the pool, and new
                                        // ones are created only once it is empty.
                                        twi = cache_tb_lst.First();
                                        cache_tb_lst.Remove(twi);
                                    }
                                    else
                                    {
										twi = new System.Windows.Controls.TextBlock();
                                    }
									spContainer.Children.Add(twi);
									twi.Text = c.ToString().trans();
									twi.Margin = new Thickness(split,0,0,0);

									twi.Foreground = this.text_font_textcolor;
									twi.FontFamily = text_font_family;
								}
							}
						}
					}

					// Keeps the outlined block's text in step with the character row.
					if (tbLine != null)
					{
						tbLine.Text = text.trans();
					}


				}
				catch (Exception e) { Loger.error(e); }
            }));
        }
    }

}
