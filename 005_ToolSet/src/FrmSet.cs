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
        /// <summary>
        /// Fills every control from the station's config files. A missing file, missing key or
        /// unparsable value never stops the load: the matching value keeps its default, or the
        /// control keeps its current state. When a key repeats, the first matching line wins.
        /// </summary>
        private void loadData()
		{
			string text = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\ui.style";
			int num = 0;
			int num2 = 0;
			if (File.Exists(text))
			{
				string[] source = File.ReadAllLines(text, Encoding.Default);
				string key = "ui-type-hor:";
				string text2 = source.FirstOrDefault((string a) => a.StartsWith(key));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						// Values other than 0 or 1 fall back to 0. A parse failure also leaves 0.
						num = int.Parse(text2.Replace(key, string.Empty));
						if (num != 0 && num != 1)
						{
							num = 0;
						}
					}
					catch (Exception)
					{
					}
				}
				key = "ui-type-ver:";
				text2 = source.FirstOrDefault((string a) => a.StartsWith(key));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						num2 = int.Parse(text2.Replace(key, string.Empty));
						if (num2 != 0 && num2 != 1)
						{
							num2 = 0;
						}
					}
					catch (Exception)
					{
					}
				}
			}
			// 0 selects radioButton1 and radioButton2. 1 selects radioButton3 and radioButton4.
			if (num == 0)
			{
				radioButton1.Checked = true;
				radioButton3.Checked = false;
			}
			else
			{
				radioButton1.Checked = false;
				radioButton3.Checked = true;
			}
			if (num2 == 0)
			{
				radioButton2.Checked = true;
				radioButton4.Checked = false;
			}
			else
			{
				radioButton2.Checked = false;
				radioButton4.Checked = true;
			}
			string text3 = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\decode-times";
			int num3 = 1;
			int num4 = 2;
			int num5 = 3;
			if (File.Exists(text3))
			{
				string[] source = File.ReadAllLines(text3, Encoding.Default);
				// The first line holds a bare count with no key. The keyed counts come from later
				// lines of the same file.
				string text2 = source.FirstOrDefault();
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						num3 = int.Parse(text2);
						// Accepts 1 to 10. Anything outside that range becomes 1.
						if (num3 <= 0 || num3 > 10)
						{
							num3 = 1;
						}
					}
					catch (Exception)
					{
					}
				}
				string key = "page_slt_border_sum:";
				text2 = source.FirstOrDefault((string a) => a.StartsWith(key));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						num4 = int.Parse(text2.Replace(key, string.Empty));
						if (num4 <= 0 || num4 > 10)
						{
							num4 = 1;
						}
					}
					catch (Exception)
					{
					}
				}
				key = "page_slt_face_sum:";
				text2 = source.FirstOrDefault((string a) => a.StartsWith(key));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						num5 = int.Parse(text2.Replace(key, string.Empty));
						if (num5 <= 0 || num5 > 10)
						{
							num5 = 1;
						}
					}
					catch (Exception)
					{
					}
				}
			}
			domainUpDown13.Value = num3;
			domainUpDown14.Value = num4;
			domainUpDown15.Value = num5;
			string text4 = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\aigc-q";
			int num6 = 3;
			// The decimal built from three all-ones words with scale 0 is decimal.MaxValue. The
			// control therefore has no practical upper limit before the value below is assigned.
			numericUpDown111.Maximum = new decimal(-1, -1, -1, false, 0);
			if (File.Exists(text4))
			{
				string[] source = File.ReadAllLines(text4, Encoding.Default);
				string text2 = source.FirstOrDefault();
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						num6 = int.Parse(text2);
						if (num6 <= 0)
						{
							num6 = 3;
						}
					}
					catch (Exception)
					{
					}
				}
				// The border.white reads sit inside the aigc-q existence check, so they run only
				// when aigc-q exists.
				text4 = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\border.white";
				source = File.Exists(text4) ? File.ReadAllLines(text4, Encoding.Default) : new string[0];
				text2 = source.FirstOrDefault((string a) => a.StartsWith("适用拍照类型"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						// The value is everything after the last colon.
						int num7 = text2.LastIndexOf(":");
						if (num7 != -1)
						{
							// Comma-separated type ids. Each id checks its own box, and 7 maps to
							// checkBox19. Ids not listed here are ignored.
							string[] array = (from a in text2.Substring(num7 + 1).Trim().Split(',')
								select a.Trim()).ToArray();
							checkBox17.Checked = array.Contains("1");
							checkBox18.Checked = array.Contains("2");
							checkBox19.Checked = array.Contains("7");
							checkBox21.Checked = array.Contains("4");
							checkBox22.Checked = array.Contains("5");
							checkBox20.Checked = array.Contains("6");
						}
					}
					catch (Exception)
					{
					}
				}
				text2 = source.FirstOrDefault((string a) => a.StartsWith("边框处理类型"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num8 = text2.LastIndexOf(":");
						if (num8 != -1)
						{
							string text5 = text2.Substring(num8 + 1);
							// At most one of the three boxes ends up checked. A value other than
							// 0, 1 or 2 unchecks all three.
							checkBox23.Checked = text5.Trim() == "0";
							checkBox24.Checked = text5.Trim() == "1";
							checkBox25.Checked = text5.Trim() == "2";
						}
					}
					catch (Exception)
					{
					}
				}
				text2 = source.FirstOrDefault((string a) => a.StartsWith("整体外扩像素范围"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num9 = text2.LastIndexOf(":");
						if (num9 != -1)
						{
							string text6 = text2.Substring(num9 + 1);
							// int.Parse accepts surrounding whitespace. A value outside the
							// control's Minimum and Maximum throws, and the control keeps its old
							// value.
							numericUpDown2.Value = int.Parse(text6);
						}
					}
					catch (Exception)
					{
					}
				}
				text2 = source.FirstOrDefault((string a) => a.StartsWith("白边颜色"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num10 = text2.LastIndexOf(":");
						if (num10 != -1)
						{
							// Needs at least four integers in A,R,G,B order, each from 0 to 255.
							// Fewer items or out-of-range parts throw, and the panel keeps its
							// colour.
							int[] array2 = (from a in text2.Substring(num10 + 1).Trim().Split(',')
								select int.Parse(a.Trim())).ToArray();
							panel3.BackColor = Color.FromArgb(array2[0], array2[1], array2[2], array2[3]);
						}
					}
					catch (Exception)
					{
					}
				}
				text2 = source.FirstOrDefault((string a) => a.StartsWith("白边像素宽度"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num11 = text2.LastIndexOf(":");
						if (num11 != -1)
						{
							string text7 = text2.Substring(num11 + 1);
							numericUpDown3.Value = int.Parse(text7);
						}
					}
					catch (Exception)
					{
					}
				}
				text2 = source.FirstOrDefault((string a) => a.StartsWith("最外边使用平滑处理"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num12 = text2.LastIndexOf(":");
						if (num12 != -1)
						{
							string text8 = text2.Substring(num12 + 1);
							checkBox26.Checked = text8.Trim() == "1";
						}
					}
					catch (Exception)
					{
					}
				}
				text2 = source.FirstOrDefault((string a) => a.StartsWith("最外边平滑像素度"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num13 = text2.LastIndexOf(":");
						if (num13 != -1)
						{
							string text9 = text2.Substring(num13 + 1);
							numericUpDown4.Value = int.Parse(text9);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			// Integer division by 1000, floored at 1. For example, 4500 in aigc-q shows 4. The
			// default 3 gives 0, which is raised to 1.
			numericUpDown111.Value = Math.Max(1, num6 / 1000);
			string text10 = AppDomain.CurrentDomain.BaseDirectory + "..\\api\\img2vd\\cut.cfg";
			string text11 = "medium";
			string text12 = "18";
			bool enable_audio = false;
			double num14 = 1.33333;
			bool checked15 = false;
			if (File.Exists(text10))
			{
				string[] source = File.ReadAllLines(text10, Encoding.Default);
				string text2 = source.FirstOrDefault((string a) => a.StartsWith("preset"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num15 = text2.LastIndexOf(":");
						if (num15 != -1)
						{
							// The value is taken untrimmed. Only an empty or all-whitespace value
							// falls back to "medium".
							text11 = text2.Substring(num15 + 1);
							if (string.IsNullOrWhiteSpace(text11))
							{
								text11 = "medium";
							}
						}
					}
					catch (Exception)
					{
					}
				}
				text2 = source.FirstOrDefault((string a) => a.StartsWith("crf"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num16 = text2.LastIndexOf(":");
						if (num16 != -1)
						{
							text12 = text2.Substring(num16 + 1);
							if (string.IsNullOrWhiteSpace(text12))
							{
								text12 = "18";
							}
						}
					}
					catch (Exception)
					{
					}
				}
				text2 = source.FirstOrDefault((string a) => a.StartsWith("audio-enable"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num17 = text2.LastIndexOf(":");
						if (num17 != -1)
						{
							// Only "true", in any letter case, enables. Every other value
							// disables.
							enable_audio = text2.Substring(num17 + 1).ToLower().Trim() == "true";
						}
					}
					catch (Exception)
					{
					}
				}
				text2 = source.FirstOrDefault((string a) => a.StartsWith("mask-enable"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num18 = text2.LastIndexOf(":");
						if (num18 != -1)
						{
							checked15 = text2.Substring(num18 + 1).ToLower().Trim() == "true";
						}
					}
					catch (Exception)
					{
					}
				}
				// record.pho.scale is read only when cut.cfg exists.
				text10 = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\record.pho.scale";
				if (File.Exists(text10))
				{
					source = File.ReadAllLines(text10, Encoding.Default);
					text2 = source.FirstOrDefault();
					if (!string.IsNullOrWhiteSpace(text2))
					{
						try
						{
							// double.Parse uses the current culture's decimal separator. A failed
							// parse keeps the default, and a zero or negative value is reset to
							// it.
							num14 = double.Parse(text2);
						}
						catch (Exception)
						{
						}
						if (num14 <= 0.0)
						{
							num14 = 1.33333;
						}
					}
				}
			}
			comboBox1.SelectedItem = text11;
			domainUpDown16.Value = int.TryParse(text12, out int crf) ? crf : 18;
			checkBox15.Checked = enable_audio;
			textBox3.Text = num14.ToString();
			checkBox28.Checked = checked15;
			string text13 = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\card.font";
			string text14 = "微软雅黑";
			if (File.Exists(text13))
			{
				// Unlike the other files, which use Encoding.Default, this file is read as UTF-8.
				string[] source = File.ReadAllLines(text13, Encoding.UTF8);
				string text2 = source.FirstOrDefault();
				if (!string.IsNullOrEmpty(text2))
				{
					text14 = text2;
				}
				try
				{
					// Any line whose length is a multiple of four and that parses as Base64 is
					// decoded as UTF-8. Otherwise the FormatException is swallowed and the line is
					// used as written.
					if (!string.IsNullOrWhiteSpace(text14) && text14.Length % 4 == 0)
					{
						byte[] bytes = Convert.FromBase64String(text14);
						text14 = Encoding.UTF8.GetString(bytes);
					}
				}
				catch (Exception)
				{
				}
				// The font box and the card.text.move fields are filled only when card.font
				// exists.
				textBox1.Text = text14;
				text13 = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\card.text.move";
				// A missing file becomes an empty array, so none of the three prefixes below
				// match.
				source = ((!File.Exists(text13)) ? new string[0] : File.ReadAllLines(text13, Encoding.Default));
				string key = "TextInput:";
				text2 = source.FirstOrDefault((string a) => a.StartsWith(key));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num19 = text2.LastIndexOf(":");
						if (num19 != -1)
						{
							string[] array3 = text2.Substring(num19 + 1).Split(',');
							// Needs exactly four comma-separated integers. All four are parsed
							// before any control is set, so a bad number leaves all four controls
							// unchanged.
							if (array3.Length == 4)
							{
								int value = int.Parse(array3[0].Trim());
								int value2 = int.Parse(array3[1].Trim());
								int value3 = int.Parse(array3[2].Trim());
								int value4 = int.Parse(array3[3].Trim());
								// The fields go to the controls in the order 3, 1, 4, 2, not in
								// the order of the control numbers.
								domainUpDown3.Value = value;
								domainUpDown1.Value = value2;
								domainUpDown4.Value = value3;
								domainUpDown2.Value = value4;
							}
						}
					}
					catch (Exception)
					{
					}
				}
				// "Text:" needs the colon right after "Text", so it does not match the TextInput:
				// or TextSelect: lines.
				text2 = source.FirstOrDefault((string a) => a.StartsWith("Text:"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num20 = text2.LastIndexOf(":");
						if (num20 != -1)
						{
							string[] array4 = text2.Substring(num20 + 1).Split(',');
							if (array4.Length == 4)
							{
								int value5 = int.Parse(array4[0].Trim());
								int value6 = int.Parse(array4[1].Trim());
								int value7 = int.Parse(array4[2].Trim());
								int value8 = int.Parse(array4[3].Trim());
								domainUpDown10.Value = value5;
								domainUpDown9.Value = value6;
								domainUpDown12.Value = value7;
								domainUpDown11.Value = value8;
							}
						}
					}
					catch (Exception)
					{
					}
				}
				text2 = source.FirstOrDefault((string a) => a.StartsWith("TextSelect:"));
				if (!string.IsNullOrEmpty(text2))
				{
					try
					{
						int num21 = text2.LastIndexOf(":");
						if (num21 != -1)
						{
							string[] array5 = text2.Substring(num21 + 1).Split(',');
							if (array5.Length == 4)
							{
								int value9 = int.Parse(array5[0].Trim());
								int value10 = int.Parse(array5[1].Trim());
								int value11 = int.Parse(array5[2].Trim());
								int value12 = int.Parse(array5[3].Trim());
								domainUpDown6.Value = value9;
								domainUpDown5.Value = value10;
								domainUpDown8.Value = value11;
								domainUpDown7.Value = value12;
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
			string text15 = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\prt.ani.set";
			if (File.Exists(text15))
			{
				string[] source = File.ReadAllLines(text15, Encoding.Default);
				// Each line must equal the whole "key:1" text after trimming. Spaces around the
				// colon, or a value other than 1, leave the box unchecked.
				checkBox1.Checked = source.Any((string a) => a.Trim() == "aizp-animation-enbale:1");
				checkBox2.Checked = source.Any((string a) => a.Trim() == "aizp-white-background-enbale:1");
				checkBox3.Checked = source.Any((string a) => a.Trim() == "tz-animation-enbale:1");
				checkBox4.Checked = source.Any((string a) => a.Trim() == "tz-white-background-enbale:1");
				checkBox5.Checked = source.Any((string a) => a.Trim() == "bxt-animation-enbale:1");
				checkBox6.Checked = source.Any((string a) => a.Trim() == "bxt-white-background-enbale:1");
				checkBox7.Checked = source.Any((string a) => a.Trim() == "fzh-animation-enbale:1");
				checkBox8.Checked = source.Any((string a) => a.Trim() == "fzh-white-background-enbale:1");
				checkBox9.Checked = source.Any((string a) => a.Trim() == "aikx-animation-enbale:1");
				checkBox10.Checked = source.Any((string a) => a.Trim() == "aikx-white-background-enbale:1");
				checkBox11.Checked = source.Any((string a) => a.Trim() == "kp-animation-enbale:1");
				checkBox12.Checked = source.Any((string a) => a.Trim() == "kp-white-background-enbale:1");
				checkBox13.Checked = source.Any((string a) => a.Trim() == "ar-animation-enbale:1");
				checkBox14.Checked = source.Any((string a) => a.Trim() == "ar-white-background-enbale:1");
			}
			string text16 = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\tz.safeare.enable";
			if (File.Exists(text16))
			{
				string[] source = File.ReadAllLines(text16, Encoding.Default);
				try
				{
					// The first line holds the number, and "enable:1" can be on any line. An empty
					// file throws here and the number is skipped.
					numericUpDown1.Value = int.Parse(source[0]);
				}
				catch (Exception)
				{
				}
				checkBox27.Checked = source.Any((string a) => a.Trim() == "enable:1");
			}
			string text17 = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\fore-operate.enable";
			// All six boxes are cleared and then aikx and tz are checked. These two stay checked
			// only when the file is missing or empty.
			cb_qj_aipz.Checked = false;
			cb_qj_tz.Checked = false;
			cb_qj_fzh.Checked = false;
			cb_qj_aikx.Checked = false;
			cb_qj_card.Checked = false;
			cb_qj_ar.Checked = false;
			cb_qj_aikx.Checked = true;
			cb_qj_tz.Checked = true;
			if (File.Exists(text17))
			{
				try
				{
					string[] array6 = File.ReadAllLines(text17);
					if (array6.Any())
					{
						// Only the first line counts. Every box is reset from it, and id 3 maps to
						// no box.
						string[] source = (from a in array6[0].Split(',')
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
			string text18 = AppDomain.CurrentDomain.BaseDirectory + "..\\cache-cfg\\common.set";
			if (File.Exists(text18))
			{
				string[] lns = File.ReadAllLines(text18, Encoding.Default);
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
				// Makes sure a border type is selected before update_ui_by_ai2bordertype reads it.
				if (comboBox2.SelectedIndex == -1)
				{
					comboBox2.SelectedIndex = 0;
				}
				update_ui_by_ai2bordertype();
				update_gif2vd_enable();
			}
			string text19 = AppDomain.CurrentDomain.BaseDirectory + "..\\api\\Qiniu\\domain.upload.txt";
			if (File.Exists(text19))
			{
				string[] lns = File.ReadAllLines(text19, Encoding.Default);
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
			// Checked only when the whole file, trimmed, is "1".
			checkBox16.Checked = (File.Exists(path) && File.ReadAllText(path, Encoding.Default).Trim() == "1");
			load_desgin_change();
			SetQiniuDomainEnable();
			// The handler is attached only after all loading, so the Checked assignments above do
			// not fire it. Each further call of loadData adds another subscription.
			cb_qiniu_domain_enable.CheckedChanged += Cb_qiniu_domain_enable_CheckedChanged;
		}
		private void Load_CommonSet_RadioButton2(string[] lns, System.Windows.Forms.RadioButton rb1, System.Windows.Forms.RadioButton rb2, string key)
		{
			rb1.Checked = true;
			rb2.Checked = false;
			// Matching on key + ":" keeps one key from matching a longer key that starts with it.
			// For example, "enable_tmplt_gif_to_video" does not pick up the
			// "enable_tmplt_gif_to_video_fmt:" line.
			string text = lns.FirstOrDefault((string a) => a.StartsWith(key + ":"));
			if (!string.IsNullOrEmpty(text))
			{
				try
				{
					int num = text.LastIndexOf(":");
					if (num != -1)
					{
						// 0 selects rb1 and 1 selects rb2. Any other number, or text that does not
						// parse, leaves the default rb1 selected.
						int num2 = int.Parse(text.Substring(num + 1));
						if (num2 == 0)
						{
							rb1.Checked = true;
						}
						else if (num2 == 1)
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
		/// <summary>
		/// Waits about 100 ms on a background thread, then marshals SetQiniuDomainEnable back onto
		/// the UI thread through Invoke.
		/// </summary>
		private void Cb_qiniu_domain_enable_CheckedChanged(object sender, EventArgs e)
		{
			new System.Action(delegate
			{
				Thread.Sleep(100);
				Invoke(new ThreadStart(delegate
				{
					SetQiniuDomainEnable();
				}));
			}).BeginInvoke(null, null);
		}
		/// <summary>
		/// Only a value that parses to exactly 1 checks the box. Everything else leaves it
		/// unchecked.
		/// </summary>
		private void Load_CommonSet_Enable(string[] lns, System.Windows.Forms.CheckBox cb, string key)
		{
			cb.Checked = false;
			string text = lns.FirstOrDefault((string a) => a.StartsWith(key + ":"));
			if (!string.IsNullOrEmpty(text))
			{
				try
				{
					int num = text.LastIndexOf(":");
					if (num != -1)
					{
						cb.Checked = int.Parse(text.Substring(num + 1)) == 1;
					}
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Inverted flag. A value of 1 unchecks the box. A missing key, other numbers or unparsable
		/// text leave it checked. For example, "enable-qr-online:1" unchecks and
		/// "enable-qr-online:0" checks.
		/// </summary>
		private void Load_CommonSet_DefaultTrue_EnableNot(string[] lns, System.Windows.Forms.CheckBox cb, string key)
		{
			cb.Checked = true;
			string text = lns.FirstOrDefault((string a) => a.StartsWith(key + ":"));
			if (!string.IsNullOrEmpty(text))
			{
				try
				{
					int num = text.LastIndexOf(":");
					if (num != -1)
					{
						cb.Checked = int.Parse(text.Substring(num + 1)) != 1;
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
			string text = lns.FirstOrDefault((string a) => a.StartsWith(key + ":"));
			if (!string.IsNullOrEmpty(text))
			{
				try
				{
					int num = text.LastIndexOf(":");
					if (num != -1)
					{
						nud.Value = int.Parse(text.Substring(num + 1));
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
			string text = lns.FirstOrDefault((string a) => a.StartsWith(key + ":"));
			if (!string.IsNullOrEmpty(text))
			{
				try
				{
					int num = text.LastIndexOf(":");
					if (num != -1)
					{
						cb.SelectedIndex = int.Parse(text.Substring(num + 1));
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
			string text = lns.FirstOrDefault((string a) => a.StartsWith(key + ":"));
			if (!string.IsNullOrEmpty(text))
			{
				int num = is_end_threeDot ? key.Length : text.LastIndexOf(":");
				tb.Text = text.Substring(num + 1).Trim();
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
