/*
 * Fills the settings form from several text files in the cache-cfg and api folders, which sit one
 * level above the application's base directory. Each block reads one file, finds lines by prefix
 * and parses the value, usually the text after the last colon, into a control. A missing file, a
 * missing line or a value that does not parse keeps a default, and each value's exception is
 * swallowed on its own. The Load_CommonSet_* helpers do the same lookup for key:value files. After
 * loading, dependent enabled and visible states are refreshed, and the Qiniu checkbox handler is
 * attached; it later re-applies the enabled state on the UI thread.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Tool.Set
{
	public partial class FrmSet : System.Windows.Forms.Form
	{
        private void loadData()
		{
			string uiStylePath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\ui.style";
			// Only 0 and 1 are accepted. A missing file or line, unparsable text or another number
			// leaves 0. For example, "ui-type-hor:1" gives 1 and "ui-type-hor:2" gives 0.
			int horUiType = 0;
			int verUiType = 0;
			if (File.Exists(uiStylePath))
			{
				string[] source = File.ReadAllLines(uiStylePath, Encoding.Default);
				string key = "ui-type-hor:";
				// Only the first line with the prefix counts. FirstOrDefault returns null when
				// there is none, and IsNullOrEmpty catches that.
				string line = source.FirstOrDefault(a => a.StartsWith(key));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						// Replace removes every occurrence of the key, not only the prefix, and
						// int.Parse accepts surrounding whitespace.
						horUiType = int.Parse(line.Replace(key, string.Empty));
						if (horUiType != 0 && horUiType != 1)
						{
							horUiType = 0;
						}
					}
					catch (Exception)
					{
					}
				}
				key = "ui-type-ver:";
				line = source.FirstOrDefault(a => a.StartsWith(key));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						verUiType = int.Parse(line.Replace(key, string.Empty));
						if (verUiType != 0 && verUiType != 1)
						{
							verUiType = 0;
						}
					}
					catch (Exception)
					{
					}
				}
			}
			// Both buttons of each pair get explicit values, so the form shows the loaded value
			// whatever the designer set.
			if (horUiType == 0)
			{
				radioButton1.Checked = true;
				radioButton3.Checked = false;
			}
			else
			{
				radioButton1.Checked = false;
				radioButton3.Checked = true;
			}
			if (verUiType == 0)
			{
				radioButton2.Checked = true;
				radioButton4.Checked = false;
			}
			else
			{
				radioButton2.Checked = false;
				radioButton4.Checked = true;
			}
			// The first line of decode-times is a bare number from 1 to 10, and 1 replaces
			// anything else. The prefixed lines below it are read by key. If the first line is
			// itself a prefixed line, the parse fails and decodeTimes stays 1.
			string decodeTimesPath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\decode-times";
			int decodeTimes = 1;
			int borderSelectCount = 2;
			int faceSelectCount = 3;
			if (File.Exists(decodeTimesPath))
			{
				string[] source = File.ReadAllLines(decodeTimesPath, Encoding.Default);
				string line = source.FirstOrDefault();
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						decodeTimes = int.Parse(line);
						if (decodeTimes <= 0 || decodeTimes > 10)
						{
							decodeTimes = 1;
						}
					}
					catch (Exception)
					{
					}
				}
				string key = "page_slt_border_sum:";
				line = source.FirstOrDefault(a => a.StartsWith(key));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						borderSelectCount = int.Parse(line.Replace(key, string.Empty));
						if (borderSelectCount <= 0 || borderSelectCount > 10)
						{
							borderSelectCount = 1;
						}
					}
					catch (Exception)
					{
					}
				}
				key = "page_slt_face_sum:";
				line = source.FirstOrDefault(a => a.StartsWith(key));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						faceSelectCount = int.Parse(line.Replace(key, string.Empty));
						if (faceSelectCount <= 0 || faceSelectCount > 10)
						{
							faceSelectCount = 1;
						}
					}
					catch (Exception)
					{
					}
				}
			}
			// These are assigned even when the file is missing, so the defaults 1, 2 and 3 are
			// shown.
			domainUpDown13.Value = decodeTimes;
			domainUpDown14.Value = borderSelectCount;
			domainUpDown15.Value = faceSelectCount;
			string aigcOrBorderPath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\aigc-q";
			int aigcWaitMs = 3;
			// The maximum is raised before Value is assigned. Every bit of the 96-bit integer set
			// with scale 0 gives the largest decimal, so no stored int can exceed the range.
			numericUpDown111.Maximum = new decimal(-1, -1, -1, false, 0);
			if (File.Exists(aigcOrBorderPath))
			{
				string[] source = File.ReadAllLines(aigcOrBorderPath, Encoding.Default);
				string line = source.FirstOrDefault();
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						aigcWaitMs = int.Parse(line);
						if (aigcWaitMs <= 0)
						{
							aigcWaitMs = 3;
						}
					}
					catch (Exception)
					{
					}
				}
				// border.white is read only inside the aigc-q block, so without aigc-q none of the
				// border controls are set. A missing border.white gives an empty array, and every
				// lookup below then finds nothing.
				aigcOrBorderPath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\border.white";
				source = File.Exists(aigcOrBorderPath) ? File.ReadAllLines(aigcOrBorderPath, Encoding.Default) : new string[0];
				line = source.FirstOrDefault(a => a.StartsWith("适用拍照类型"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							// The text after the last colon is split on commas and trimmed, and
							// each box shows whether its id appears. For example, "…:1, 4,6"
							// checks checkBox17, checkBox21 and checkBox20 and unchecks the other
							// three.
							string[] photoTypeIds = (from a in line.Substring(colonIndex + 1).Trim().Split(',')
								select a.Trim()).ToArray();
							checkBox17.Checked = photoTypeIds.Contains("1");
							checkBox18.Checked = photoTypeIds.Contains("2");
							checkBox19.Checked = photoTypeIds.Contains("7");
							checkBox21.Checked = photoTypeIds.Contains("4");
							checkBox22.Checked = photoTypeIds.Contains("5");
							checkBox20.Checked = photoTypeIds.Contains("6");
						}
					}
					catch (Exception)
					{
					}
				}
				line = source.FirstOrDefault(a => a.StartsWith("边框处理类型"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							string borderProcessType = line.Substring(colonIndex + 1);
							// The values "0", "1" and "2" each check exactly one box. Any other
							// value unchecks all three.
							checkBox23.Checked = borderProcessType.Trim() == "0";
							checkBox24.Checked = borderProcessType.Trim() == "1";
							checkBox25.Checked = borderProcessType.Trim() == "2";
						}
					}
					catch (Exception)
					{
					}
				}
				line = source.FirstOrDefault(a => a.StartsWith("整体外扩像素范围"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							string expandPixels = line.Substring(colonIndex + 1);
							// If the number is outside the control's Minimum–Maximum,
							// NumericUpDown.Value throws ArgumentOutOfRangeException. It is caught
							// here, and the previous value stays.
							numericUpDown2.Value = int.Parse(expandPixels);
						}
					}
					catch (Exception)
					{
					}
				}
				line = source.FirstOrDefault(a => a.StartsWith("白边颜色"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							// Four comma values in the order alpha, red, green, blue, each 0–255.
							// Fewer values or a value out of range throws, is caught and leaves
							// the panel colour as it was; "255,255,255,255" gives opaque white.
							int[] argb = (from a in line.Substring(colonIndex + 1).Trim().Split(',')
								select int.Parse(a.Trim())).ToArray();
							panel3.BackColor = Color.FromArgb(argb[0], argb[1], argb[2], argb[3]);
						}
					}
					catch (Exception)
					{
					}
				}
				line = source.FirstOrDefault(a => a.StartsWith("白边像素宽度"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							string whiteBorderWidth = line.Substring(colonIndex + 1);
							numericUpDown3.Value = int.Parse(whiteBorderWidth);
						}
					}
					catch (Exception)
					{
					}
				}
				line = source.FirstOrDefault(a => a.StartsWith("最外边使用平滑处理"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							string smoothEnable = line.Substring(colonIndex + 1);
							// Only "1" turns smoothing on. Any other value unchecks the box.
							checkBox26.Checked = smoothEnable.Trim() == "1";
						}
					}
					catch (Exception)
					{
					}
				}
				line = source.FirstOrDefault(a => a.StartsWith("最外边平滑像素度"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							string smoothPixels = line.Substring(colonIndex + 1);
							numericUpDown4.Value = int.Parse(smoothPixels);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			// Integer division: a stored 5000 shows 5 and 1500 shows 1. The default 3 gives 0,
			// which Math.Max raises to 1.
			numericUpDown111.Value = Math.Max(1, aigcWaitMs / 1000);
			// The cut.cfg keys are matched by prefix with no colon, so the first line starting
			// with those letters wins.
			string cutOrScalePath = AppDomain.CurrentDomain.BaseDirectory + "..\\api\\img2vd\\cut.cfg";
			string preset = "medium";
			string crfText = "18";
			bool enable_audio = false;
			double recordPhotoScale = 1.33333;
			bool enableMask = false;
			if (File.Exists(cutOrScalePath))
			{
				string[] source = File.ReadAllLines(cutOrScalePath, Encoding.Default);
				string line = source.FirstOrDefault(a => a.StartsWith("preset"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							// The value after the last colon is taken untrimmed. Only a blank or
							// whitespace value falls back to "medium".
							preset = line.Substring(colonIndex + 1);
							if (string.IsNullOrWhiteSpace(preset))
							{
								preset = "medium";
							}
						}
					}
					catch (Exception)
					{
					}
				}
				line = source.FirstOrDefault(a => a.StartsWith("crf"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							crfText = line.Substring(colonIndex + 1);
							if (string.IsNullOrWhiteSpace(crfText))
							{
								crfText = "18";
							}
						}
					}
					catch (Exception)
					{
					}
				}
				line = source.FirstOrDefault(a => a.StartsWith("audio-enable"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							// The value is lower-cased and trimmed, so "True" or " TRUE" enable
							// it. Anything else is false.
							enable_audio = line.Substring(colonIndex + 1).ToLower().Trim() == "true";
						}
					}
					catch (Exception)
					{
					}
				}
				line = source.FirstOrDefault(a => a.StartsWith("mask-enable"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							enableMask = line.Substring(colonIndex + 1).ToLower().Trim() == "true";
						}
					}
					catch (Exception)
					{
					}
				}
				// record.pho.scale is read only when cut.cfg exists. Unparsable text keeps
				// 1.33333, and zero or a negative number is reset to it.
				cutOrScalePath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\record.pho.scale";
				if (File.Exists(cutOrScalePath))
				{
					source = File.ReadAllLines(cutOrScalePath, Encoding.Default);
					line = source.FirstOrDefault();
					if (!string.IsNullOrWhiteSpace(line))
					{
						try
						{
							recordPhotoScale = double.Parse(line);
						}
						catch (Exception)
						{
						}
						if (recordPhotoScale <= 0.0)
						{
							recordPhotoScale = 1.33333;
						}
					}
				}
			}
			comboBox1.SelectedItem = preset;
			// crf is kept as text and parsed only here, so "crf:abc" shows 18.
			domainUpDown16.Value = int.TryParse(crfText, out int crf) ? crf : 18;
			checkBox15.Checked = enable_audio;
			textBox3.Text = recordPhotoScale.ToString();
			checkBox28.Checked = enableMask;
			string fontOrMovePath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\card.font";
			string fontName = "微软雅黑";
			if (File.Exists(fontOrMovePath))
			{
				string[] source = File.ReadAllLines(fontOrMovePath, Encoding.UTF8);
				string line = source.FirstOrDefault();
				if (!string.IsNullOrEmpty(line))
				{
					fontName = line;
				}
				try
				{
					// Base64 decoding is tried only when the length is a multiple of 4. A failed
					// decode throws before fontName is reassigned, so the raw line stays; for
					// example, "Arial" (5 characters) is used as is.
					if (!string.IsNullOrWhiteSpace(fontName) && fontName.Length % 4 == 0)
					{
						byte[] bytes = Convert.FromBase64String(fontName);
						fontName = Encoding.UTF8.GetString(bytes);
					}
				}
				catch (Exception)
				{
				}
				// textBox1 is set only when card.font exists.
				textBox1.Text = fontName;
				// card.text.move is read only inside the card.font block. When it is missing, an
				// empty array makes every lookup below find nothing.
				fontOrMovePath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\card.text.move";
				source = !File.Exists(fontOrMovePath) ? new string[0] : File.ReadAllLines(fontOrMovePath, Encoding.Default);
				string key = "TextInput:";
				line = source.FirstOrDefault(a => a.StartsWith(key));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							// The four values are x, y, width and height; "TextInput:10,20,300,40"
							// sets 10, 20, 300 and 40. The controls are assigned only after all
							// four fields parse, so one bad field leaves all four unchanged, and
							// any count other than four is ignored.
							string[] fields = line.Substring(colonIndex + 1).Split(',');
							if (fields.Length == 4)
							{
								int x = int.Parse(fields[0].Trim());
								int y = int.Parse(fields[1].Trim());
								int width = int.Parse(fields[2].Trim());
								int height = int.Parse(fields[3].Trim());
								domainUpDown3.Value = x;
								domainUpDown1.Value = y;
								domainUpDown4.Value = width;
								domainUpDown2.Value = height;
							}
						}
					}
					catch (Exception)
					{
					}
				}
				// "Text:" does not match "TextInput:" or "TextSelect:" lines, because the colon
				// must follow "Text" directly.
				line = source.FirstOrDefault(a => a.StartsWith("Text:"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							string[] fields = line.Substring(colonIndex + 1).Split(',');
							if (fields.Length == 4)
							{
								int x = int.Parse(fields[0].Trim());
								int y = int.Parse(fields[1].Trim());
								int width = int.Parse(fields[2].Trim());
								int height = int.Parse(fields[3].Trim());
								domainUpDown10.Value = x;
								domainUpDown9.Value = y;
								domainUpDown12.Value = width;
								domainUpDown11.Value = height;
							}
						}
					}
					catch (Exception)
					{
					}
				}
				line = source.FirstOrDefault(a => a.StartsWith("TextSelect:"));
				if (!string.IsNullOrEmpty(line))
				{
					try
					{
						int colonIndex = line.LastIndexOf(":");
						if (colonIndex != -1)
						{
							string[] fields = line.Substring(colonIndex + 1).Split(',');
							if (fields.Length == 4)
							{
								int x = int.Parse(fields[0].Trim());
								int y = int.Parse(fields[1].Trim());
								int width = int.Parse(fields[2].Trim());
								int height = int.Parse(fields[3].Trim());
								domainUpDown6.Value = x;
								domainUpDown5.Value = y;
								domainUpDown8.Value = width;
								domainUpDown7.Value = height;
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
			string prtAniSetPath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\prt.ani.set";
			if (File.Exists(prtAniSetPath))
			{
				string[] source = File.ReadAllLines(prtAniSetPath, Encoding.Default);
				// A box is checked only by a trimmed line exactly equal to the key with ":1". The
				// key's spelling must match the file character for character, and any other value
				// or a missing line leaves the box unchecked.
				checkBox1.Checked = source.Any(a => a.Trim() == "aizp-animation-enbale:1");
				checkBox2.Checked = source.Any(a => a.Trim() == "aizp-white-background-enbale:1");
				checkBox3.Checked = source.Any(a => a.Trim() == "tz-animation-enbale:1");
				checkBox4.Checked = source.Any(a => a.Trim() == "tz-white-background-enbale:1");
				checkBox5.Checked = source.Any(a => a.Trim() == "bxt-animation-enbale:1");
				checkBox6.Checked = source.Any(a => a.Trim() == "bxt-white-background-enbale:1");
				checkBox7.Checked = source.Any(a => a.Trim() == "fzh-animation-enbale:1");
				checkBox8.Checked = source.Any(a => a.Trim() == "fzh-white-background-enbale:1");
				checkBox9.Checked = source.Any(a => a.Trim() == "aikx-animation-enbale:1");
				checkBox10.Checked = source.Any(a => a.Trim() == "aikx-white-background-enbale:1");
				checkBox11.Checked = source.Any(a => a.Trim() == "kp-animation-enbale:1");
				checkBox12.Checked = source.Any(a => a.Trim() == "kp-white-background-enbale:1");
				checkBox13.Checked = source.Any(a => a.Trim() == "ar-animation-enbale:1");
				checkBox14.Checked = source.Any(a => a.Trim() == "ar-white-background-enbale:1");
			}
			string safeAreaPath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\tz.safeare.enable";
			if (File.Exists(safeAreaPath))
			{
				string[] source = File.ReadAllLines(safeAreaPath, Encoding.Default);
				try
				{
					// The first line is read as an integer. An empty file throws on source[0], and
					// that is caught, as is a value outside the control's range.
					numericUpDown1.Value = int.Parse(source[0]);
				}
				catch (Exception)
				{
				}
				// "enable:1" may be on any line, including the first.
				checkBox27.Checked = source.Any(a => a.Trim() == "enable:1");
			}
			string foreOperatePath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\fore-operate.enable";
			// These are the defaults when fore-operate.enable is missing or empty: only cb_qj_aikx
			// and cb_qj_tz are checked.
			cb_qj_aipz.Checked = false;
			cb_qj_tz.Checked = false;
			cb_qj_fzh.Checked = false;
			cb_qj_aikx.Checked = false;
			cb_qj_card.Checked = false;
			cb_qj_ar.Checked = false;
			cb_qj_aikx.Checked = true;
			cb_qj_tz.Checked = true;
			if (File.Exists(foreOperatePath))
			{
				try
				{
					string[] lines = File.ReadAllLines(foreOperatePath);
					if (lines.Any())
					{
						// Only the first line is used, as comma-separated ids. "2,5" checks tz and
						// aikx and unchecks the rest. An empty first line unchecks all six, and an
						// id such as 3 maps to no box here.
						string[] source = (from a in lines[0].Split(',')
							select a.Trim()).ToArray();
						cb_qj_aipz.Checked = source.Contains("1");
						cb_qj_tz.Checked = source.Contains("2");
						cb_qj_fzh.Checked = source.Contains("4");
						cb_qj_aikx.Checked = source.Contains("5");
						cb_qj_card.Checked = source.Contains("6");
						cb_qj_ar.Checked = source.Contains("7");
					}
				}
				catch (Exception)
				{
				}
			}
			string commonSetPath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\common.set";
			if (File.Exists(commonSetPath))
			{
				string[] lns = File.ReadAllLines(commonSetPath, Encoding.Default);
				// Each helper searches for "key:", so the line "enable_tmplt_gif_to_video_fmt:1"
				// does not match the key enable_tmplt_gif_to_video.
				Load_CommonSet_Number(lns, numericUpDown5, "net-timeout-sec");
				Load_CommonSet_Number(lns, numericUpDown6, "qiniu-upload-timeout-sec-min");
				Load_CommonSet_Number(lns, numericUpDown7, "qiniu-upload-timeout-sec-max");
				Load_CommonSet_Number(lns, numericUpDown8, "platapi-timeout-sec");
				Load_CommonSet_Number(lns, numericUpDown9, "download-timeout-sec");
				Load_CommonSet_Combobox(lns, comboBox2, "ai2-final-border-force-add-type");
				Load_CommonSet_DefaultTrue_EnableNot(lns, checkBox29, "enable-ar-record-gen-in-server");
				Load_CommonSet_DefaultTrue_EnableNot(lns, checkBox30, "enable-qr-online");
				Load_CommonSet_Enable(lns, checkBox31, "hide-hor-style-slt-menutitle");
				Load_CommonSet_Enable(lns, checkBox32, "hide-signpage-panel-left");
				Load_CommonSet_Enable(lns, checkBox35, "enable_tmplt_gif_to_video");
				Load_CommonSet_RadioButton2(lns, rb_gif2vd_mp4, rb_gif2vd_gif, "enable_tmplt_gif_to_video_fmt");
				Load_CommonSet_Enable(lns, checkBox33, "hide-signpage-panel-right");
				Load_CommonSet_Enable(lns, checkBox36, "skip-pho-editor");
				Load_CommonSet_Enable(lns, checkBox38, "enable-ai-rst-mul-slt-one");
				Load_CommonSet_Enable(lns, checkBox34, "style-menu-hide");
				Load_CommonSet_Text(lns, textBox4, "font-style-slt-leftmenu", is_end_threeDot: true);
				Load_CommonSet_Text(lns, textBox6, "ar_video_out_fps", is_end_threeDot: false);
				Load_CommonSet_Text(lns, tb_gif_fps, "gif_out_resolution", is_end_threeDot: false);
				Load_CommonSet_Text(lns, tb_gif_framecount2, "gif_out_framerate", is_end_threeDot: false);
				Load_CommonSet_Text(lns, tb_gif_colorcount2, "gif_out_colorcount", is_end_threeDot: false);
				Load_CommonSet_Text(lns, textBox11, "ai_query_times_max", is_end_threeDot: false);
				Load_CommonSet_Text(lns, textBox7, "pagestart_startbtn_left", is_end_threeDot: false);
				Load_CommonSet_Text(lns, textBox8, "pagestart_startbtn_top", is_end_threeDot: false);
				Load_CommonSet_Text(lns, textBox9, "pagestart_startbtn_width", is_end_threeDot: false);
				Load_CommonSet_Text(lns, textBox10, "pagestart_startbtn_height", is_end_threeDot: false);
				Load_CommonSet_Text(lns, tb_ad_left, "pagestart_adv_left", is_end_threeDot: false);
				Load_CommonSet_Text(lns, tb_ad_top, "pagestart_adv_top", is_end_threeDot: false);
				Load_CommonSet_Text(lns, tb_ad_wd, "pagestart_adv_wd", is_end_threeDot: false);
				Load_CommonSet_Text(lns, tb_ad_ht, "pagestart_adv_ht", is_end_threeDot: false);
				// When the stored index is missing or out of range, selection falls back to the
				// first entry, so update_ui_by_ai2bordertype sees a real index.
				if (comboBox2.SelectedIndex == -1)
				{
					comboBox2.SelectedIndex = 0;
				}
				// These refreshes run only when common.set exists.
				update_ui_by_ai2bordertype();
				update_gif2vd_enable();
			}
			string qiniuDomainPath = AppDomain.CurrentDomain.BaseDirectory + "..\\api\\Qiniu\\domain.upload.txt";
			if (File.Exists(qiniuDomainPath))
			{
				string[] lns = File.ReadAllLines(qiniuDomainPath, Encoding.Default);
				// Because of the added colon, "RsHost:" and "RsfHost:" do not match each other's
				// lines.
				Load_CommonSet_Text(lns, tb_qiniu_domain_1, "RsHost", is_end_threeDot: false);
				Load_CommonSet_Text(lns, tb_qiniu_domain_2, "RsfHost", is_end_threeDot: false);
				Load_CommonSet_Text(lns, tb_qiniu_domain_3, "ApiHost", is_end_threeDot: false);
				Load_CommonSet_Text(lns, tb_qiniu_domain_4, "IovipHost", is_end_threeDot: false);
				Load_CommonSet_Text(lns, tb_qiniu_domain_5, "SrcUpHosts", is_end_threeDot: false);
				Load_CommonSet_Text(lns, tb_qiniu_domain_6, "CdnUpHosts", is_end_threeDot: false);
				Load_CommonSet_Enable(lns, cb_qiniu_domain_enable, "enbale-target-domain");
				Load_CommonSet_Enable(lns, cb_qiniu_download_after_upload, "enbale-download-for-cache");
			}
			string path = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\skip.style.1";
			// The box is checked only when the whole file text, trimmed, is "1".
			checkBox16.Checked = (File.Exists(path) && File.ReadAllText(path, Encoding.Default).Trim() == "1");
			load_desgin_change();
			SetQiniuDomainEnable();
			// The handler is attached after the loaded value is set, so loading does not fire it.
			// The direct call above applies the first state instead.
			cb_qiniu_domain_enable.CheckedChanged += Cb_qiniu_domain_enable_CheckedChanged;
		}
		private void Load_CommonSet_RadioButton2(string[] lns, System.Windows.Forms.RadioButton rb1, System.Windows.Forms.RadioButton rb2, string key)
		{
			// rb1 is the default. Only a stored 1 selects rb2, while 0, other integers or
			// unparsable text leave rb1 selected.
			rb1.Checked = true;
			rb2.Checked = false;
			string line = lns.FirstOrDefault(a => a.StartsWith(key + ":"));
			if (!string.IsNullOrEmpty(line))
			{
				try
				{
					int colonIndex = line.LastIndexOf(":");
					if (colonIndex != -1)
					{
						int choice = int.Parse(line.Substring(colonIndex + 1));
						if (choice == 0)
						{
							rb1.Checked = true;
						}
						else if (choice == 1)
						{
							rb2.Checked = true;
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
		private void Cb_qiniu_domain_enable_CheckedChanged(object sender, EventArgs e)
		{
			// BeginInvoke on the delegate runs it on a thread-pool thread. After 100 ms, Invoke
			// carries the work back to the UI thread, because controls may be touched only there,
			// and the pool thread blocks until it finishes. Checked is read at that later moment.
			new System.Action(delegate
			{
				Thread.Sleep(100);
				Invoke(new ThreadStart(delegate
				{
					SetQiniuDomainEnable();
				}));
			}).BeginInvoke(null, null);
		}
		private void Load_CommonSet_Enable(string[] lns, System.Windows.Forms.CheckBox cb, string key)
		{
			// The box is reset to unchecked first, so a missing key or a bad value reads as off.
			// Only the integer 1 checks it, and "key: 1" also parses because int.Parse trims.
			cb.Checked = false;
			string line = lns.FirstOrDefault(a => a.StartsWith(key + ":"));
			if (!string.IsNullOrEmpty(line))
			{
				try
				{
					int colonIndex = line.LastIndexOf(":");
					if (colonIndex != -1)
					{
						cb.Checked = int.Parse(line.Substring(colonIndex + 1)) == 1;
					}
				}
				catch (Exception)
				{
				}
			}
		}
		private void Load_CommonSet_DefaultTrue_EnableNot(string[] lns, System.Windows.Forms.CheckBox cb, string key)
		{
			// The meaning is inverted: the box is checked by default and a stored 1 unchecks it.
			// "enable-qr-online:1" gives unchecked, and ":0" or ":2" give checked.
			cb.Checked = true;
			string line = lns.FirstOrDefault(a => a.StartsWith(key + ":"));
			if (!string.IsNullOrEmpty(line))
			{
				try
				{
					int colonIndex = line.LastIndexOf(":");
					if (colonIndex != -1)
					{
						cb.Checked = int.Parse(line.Substring(colonIndex + 1)) != 1;
					}
				}
				catch (Exception)
				{
				}
			}
		}
		private void Load_CommonSet_Number(string[] lns, System.Windows.Forms.NumericUpDown nud, string key)
		{
			// A missing key, unparsable text or a number outside the control's range keeps the
			// control's current value.
			string line = lns.FirstOrDefault(a => a.StartsWith(key + ":"));
			if (!string.IsNullOrEmpty(line))
			{
				try
				{
					int colonIndex = line.LastIndexOf(":");
					if (colonIndex != -1)
					{
						// "net-timeout-sec:30" gives 30. A decimal such as "2.5" fails int.Parse.
						nud.Value = int.Parse(line.Substring(colonIndex + 1));
					}
				}
				catch (Exception)
				{
				}
			}
		}
		private void Load_CommonSet_Combobox(string[] lns, System.Windows.Forms.ComboBox cb, string key)
		{
			// The value is the item index. An index outside the list keeps the current selection.
			string line = lns.FirstOrDefault(a => a.StartsWith(key + ":"));
			if (!string.IsNullOrEmpty(line))
			{
				try
				{
					int colonIndex = line.LastIndexOf(":");
					if (colonIndex != -1)
					{
						// For example, ":2" selects the third item, and text that is not an
						// integer is ignored.
						cb.SelectedIndex = int.Parse(line.Substring(colonIndex + 1));
					}
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// is_end_threeDot: the value runs to the end of the line and may itself hold colons. Otherwise
		/// the value is the text after the last colon, as in the other Load_CommonSet_* methods.
		/// </summary>
		private void Load_CommonSet_Text(string[] lns, System.Windows.Forms.TextBox tb, string key, bool is_end_threeDot)
		{
			string line = lns.FirstOrDefault(a => a.StartsWith(key + ":"));
			if (!string.IsNullOrEmpty(line))
			{
				// key.Length is the index of the colon right after the key, because the line
				// starts with key plus ":". "font-style-slt-leftmenu:a:b" gives "a:b" with the
				// flag and "b" without it.
				int colonIndex = is_end_threeDot ? key.Length : line.LastIndexOf(":");
				tb.Text = line.Substring(colonIndex + 1).Trim();
			}
		}
		/// <summary>
		/// The six Qiniu domain boxes are editable only while the target-domain box is checked.
		/// </summary>
		private void SetQiniuDomainEnable()
		{
			bool enabled = cb_qiniu_domain_enable.Checked;
			tb_qiniu_domain_1.Enabled = enabled;
			tb_qiniu_domain_2.Enabled = enabled;
			tb_qiniu_domain_3.Enabled = enabled;
			tb_qiniu_domain_4.Enabled = enabled;
			tb_qiniu_domain_5.Enabled = enabled;
			tb_qiniu_domain_6.Enabled = enabled;
		}
		/// <summary>
		/// Loads the scheme list of the type the list shows (0, landscape, at start).
		/// </summary>
		private void load_desgin_change()
		{
			uC_SoluList1.load_data();
		}
		/// <summary>
		/// The output format (mp4 or gif) counts only while template gif-to-video is enabled.
		/// </summary>
		private void update_gif2vd_enable()
		{
			rb_gif2vd_mp4.Enabled = checkBox35.Checked;
			rb_gif2vd_gif.Enabled = checkBox35.Checked;
		}
		/// <summary>
		/// Border type 2 takes the border image from cache-cfg\ai2.border.png: show that path only then.
		/// </summary>
		private void update_ui_by_ai2bordertype()
		{
			lb_ai2_border_file.Visible = comboBox2.SelectedIndex == 2;
		}
	}
}
