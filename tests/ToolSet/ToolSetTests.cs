using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tool.Set;
using Xunit;

namespace Tests.ToolSet
{
    /// <summary>
    /// Tool.Set runs one folder below the install: for these tests the test folder is the tool folder and
    /// its parent the install, where the tests write ..\cache-cfg, ..\cache and ..\api (removed after).
    /// Needs a display (xvfb-run) and MONO_IOMAP=all for the code's backslash paths.
    /// </summary>
    public class ToolSetTests : IDisposable
    {
        static ToolSetTests()
        {
            // A program's own domain has a base directory ending in '/', which the code's
            // BaseDirectory + "..\\" paths rely on; the domain xunit makes for the tests has none.
            var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(AppDomain.CurrentDomain);
            if (!setup.ApplicationBase.EndsWith("/")) setup.ApplicationBase += "/";
        }

        static readonly string Install = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
        static readonly string[] Dirs = { "cache-cfg", "cache", Path.Combine("api", "img2vd"), Path.Combine("api", "Qiniu") };

        public ToolSetTests()
        {
            Cleanup();
        }

        public void Dispose()
        {
            Cleanup();
        }

        static void Cleanup()
        {
            foreach (var d in Dirs.Concat(new[] { "api" }))
            {
                string p = Path.Combine(Install, d);
                if (Directory.Exists(p)) Directory.Delete(p, true);
            }
        }

        static void Write(string rel, string text)
        {
            string p = Path.Combine(Install, rel.Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(p));
            File.WriteAllText(p, text, Encoding.UTF8);
        }

        static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(o);
        }

        [Fact]
        public void Open_window_shows_every_file_value()
        {
            Write(@"cache-cfg\ui.style", "ui-type-hor:1\nui-type-ver:0\n");
            Write(@"cache-cfg\decode-times", "3\npage_slt_border_sum:4\npage_slt_face_sum:5\n");
            Write(@"cache-cfg\aigc-q", "4500\n");
            Write(@"cache-cfg\border.white", "适用拍照类型:1,7\n边框处理类型:1\n白边颜色:255,255,0,0\n白边像素宽度:8\n");
            Write(@"api\img2vd\cut.cfg", "preset:slow\ncrf:23\naudio-enable:TRUE\n");
            Write(@"cache-cfg\record.pho.scale", "2\n");
            Write(@"cache-cfg\card.font", "宋体\n");
            Write(@"cache-cfg\card.text.move", "TextInput:10,20,30,40\n");
            Write(@"cache-cfg\prt.ani.set", "ar-white-background-enbale:1\n");
            Write(@"cache-cfg\tz.safeare.enable", "25\nenable:1\n");
            Write(@"cache-cfg\fore-operate.enable", "1,6\n");
            Write(@"cache-cfg\common.set", "net-timeout-sec:15\nai2-final-border-force-add-type:2\nenable-qr-online:1\n" +
                "enable_tmplt_gif_to_video_fmt:1\nfont-style-slt-leftmenu:微软雅黑:12\ngif_out_resolution:480\n");
            Write(@"api\Qiniu\domain.upload.txt", "SrcUpHosts:up-z2.qiniup.com\nenbale-target-domain:1\n");
            Write(@"cache-cfg\skip.style.1", "1");

            using (var f = new FrmSet())
            {
                Assert.True(Get<RadioButton>(f, "radioButton3").Checked);
                Assert.True(Get<RadioButton>(f, "radioButton2").Checked);
                Assert.Equal(new decimal[] { 3, 4, 5 }, new[] { "domainUpDown13", "domainUpDown14", "domainUpDown15" }.Select(n => Get<NumericUpDown>(f, n).Value));
                Assert.Equal(4, Get<NumericUpDown>(f, "numericUpDown111").Value);
                Assert.True(Get<CheckBox>(f, "checkBox17").Checked && Get<CheckBox>(f, "checkBox19").Checked && !Get<CheckBox>(f, "checkBox18").Checked);
                Assert.True(Get<CheckBox>(f, "checkBox24").Checked);
                Assert.Equal(System.Drawing.Color.FromArgb(255, 255, 0, 0).ToArgb(), Get<Panel>(f, "panel3").BackColor.ToArgb());
                Assert.Equal(8, Get<NumericUpDown>(f, "numericUpDown3").Value);
                Assert.Equal("slow", Get<ComboBox>(f, "comboBox1").SelectedItem);
                Assert.Equal(23, Get<NumericUpDown>(f, "domainUpDown16").Value);
                Assert.True(Get<CheckBox>(f, "checkBox15").Checked);
                Assert.Equal("2", Get<TextBox>(f, "textBox3").Text);
                Assert.Equal("宋体", Get<TextBox>(f, "textBox1").Text);
                Assert.Equal(new decimal[] { 10, 20, 30, 40 }, new[] { "domainUpDown3", "domainUpDown1", "domainUpDown4", "domainUpDown2" }.Select(n => Get<NumericUpDown>(f, n).Value));
                Assert.True(Get<CheckBox>(f, "checkBox14").Checked && !Get<CheckBox>(f, "checkBox1").Checked);
                Assert.Equal(25, Get<NumericUpDown>(f, "numericUpDown1").Value);
                Assert.True(Get<CheckBox>(f, "checkBox27").Checked);
                Assert.True(Get<CheckBox>(f, "cb_qj_aipz").Checked && Get<CheckBox>(f, "cb_qj_card").Checked && !Get<CheckBox>(f, "cb_qj_tz").Checked);
                Assert.Equal(15, Get<NumericUpDown>(f, "numericUpDown5").Value);
                Assert.Equal(2, Get<ComboBox>(f, "comboBox2").SelectedIndex);
                Assert.False(Get<CheckBox>(f, "checkBox30").Checked);
                Assert.True(Get<RadioButton>(f, "rb_gif2vd_gif").Checked);
                Assert.Equal("微软雅黑:12", Get<TextBox>(f, "textBox4").Text);
                Assert.Equal("480", Get<TextBox>(f, "tb_gif_fps").Text);
                Assert.Equal("up-z2.qiniup.com", Get<TextBox>(f, "tb_qiniu_domain_5").Text);
                Assert.True(Get<CheckBox>(f, "cb_qiniu_domain_enable").Checked);
                Assert.True(Get<CheckBox>(f, "checkBox16").Checked);
            }
        }

        [Fact]
        public void Malformed_or_missing_files_leave_defaults()
        {
            // aigc-q without border.white, and values that do not parse.
            Write(@"cache-cfg\aigc-q", "x\n");
            Write(@"api\img2vd\cut.cfg", "crf:abc\n");
            Write(@"cache-cfg\common.set", "net-timeout-sec:abc\nai2-final-border-force-add-type:9\n");

            using (var f = new FrmSet())
            {
                Assert.Equal(1, Get<NumericUpDown>(f, "numericUpDown111").Value);
                Assert.Equal(18, Get<NumericUpDown>(f, "domainUpDown16").Value);
                Assert.Equal("medium", Get<ComboBox>(f, "comboBox1").SelectedItem);
                Assert.Equal(10, Get<NumericUpDown>(f, "numericUpDown5").Value);
                Assert.Equal(0, Get<ComboBox>(f, "comboBox2").SelectedIndex);
                Assert.True(Get<CheckBox>(f, "cb_qj_aikx").Checked && Get<CheckBox>(f, "cb_qj_tz").Checked);
            }
        }

        static List<JObject> ReadList(int type)
        {
            string text = File.ReadAllText(Path.Combine(Install, "cache", "user.solu." + type));
            return JsonConvert.DeserializeObject<List<JObject>>(Encoding.UTF8.GetString(Convert.FromBase64String(text)));
        }

        [Fact]
        public void Scheme_list_rename_activate_copy_delete_clear()
        {
            var list = new[]
            {
                new USoluInfo { id = "1-a", solu_type = 1, user_soluname = "方案A", status = 1, modify_lst = new Dictionary<string, DateTime> { { "x", DateTime.Now } } },
                new USoluInfo { id = "1-b", solu_type = 1, user_soluname = "方案B" },
            };
            Write(@"cache\user.solu.1", UC_SoluList.StringToBase64(JsonConvert.SerializeObject(list)));
            Write(@"cache\user-solu\1-a", "template A");
            Write(@"cache\user-solu\1-b", "template B");

            using (var f = new FrmSet())
            using (var timer = new Timer { Interval = 100 })
            {
                // Answers the modal dialogs the actions open: the name editor, the Yes/No questions.
                timer.Tick += (s, e) =>
                {
                    foreach (Form dlg in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!dlg.Visible) continue;
                        var buttons = dlg.Controls.OfType<Button>().ToList();
                        var tb = dlg.Controls.OfType<TextBox>().FirstOrDefault();
                        if (dlg.Text == "编辑名称" && tb != null)
                        {
                            tb.Text = "新名称";
                            buttons.First(b => b.Text == "确定").PerformClick();
                        }
                        else if (dlg.Text == "确认")
                        {
                            buttons.First(b => b.Text.Replace("&", "") == "Yes").PerformClick();
                        }
                    }
                };
                timer.Start();
                f.Show();
                Get<TabControl>(f, "tabControl1").SelectedIndex = 4; // 方案管理
                var uc = Get<UC_SoluList>(f, "uC_SoluList1");
                var load = typeof(UC_SoluList).GetMethod("load_data", BindingFlags.NonPublic | BindingFlags.Instance);
                load.Invoke(uc, new object[] { 1 });
                var dgv = Get<DataGridView>(uc, "dgv");
                Assert.Equal(2, dgv.Rows.Count);
                load.Invoke(uc, new object[] { 2 }); // a type with no list file shows an empty list
                Assert.Equal(0, dgv.Rows.Count);
                load.Invoke(uc, new object[] { 1 });
                var click = typeof(UC_SoluList).GetMethod("Dgv_CellClick", BindingFlags.NonPublic | BindingFlags.Instance);
                Action<int, int> cell = (col, row) => click.Invoke(uc, new object[] { dgv, new DataGridViewCellEventArgs(col, row) });

                cell(1, 0); // rename
                Assert.Equal("新名称", ReadList(1)[0]["user_soluname"].ToString());

                cell(3, 1); // set active: only B
                Assert.Equal(new[] { 0, 1 }, ReadList(1).Select(o => (int)o["status"]));

                cell(6, 1); // copy B, inserted after it, not active
                var copied = ReadList(1);
                Assert.Equal(3, copied.Count);
                Assert.Equal("方案B-copy", copied[2]["user_soluname"].ToString());
                Assert.Equal(0, (int)copied[2]["status"]);
                string copyFile = Path.Combine(Install, "cache", "user-solu", copied[2]["id"].ToString());
                Assert.Equal("template B", File.ReadAllText(copyFile));
                Assert.Equal(3, dgv.Rows.Count);

                cell(7, 0); // delete A and its template file
                Assert.Equal(new[] { "1-b", copied[2]["id"].ToString() }, ReadList(1).Select(o => o["id"].ToString()));
                Assert.False(File.Exists(Path.Combine(Install, "cache", "user-solu", "1-a")));

                Get<Button>(uc, "button1").PerformClick(); // clear all
                Assert.Empty(ReadList(1));
                Assert.False(File.Exists(copyFile));
                Assert.False(File.Exists(Path.Combine(Install, "cache", "user-solu", "1-b")));
            }
        }

        [Fact]
        public void Qiniu_domain_checkbox_enables_its_text_boxes()
        {
            Write(@"api\Qiniu\domain.upload.txt", "RsHost:rs.qiniu.com\nenbale-target-domain:0\n");
            using (var f = new FrmSet())
            {
                var cb = Get<CheckBox>(f, "cb_qiniu_domain_enable");
                var boxes = Enumerable.Range(1, 6).Select(i => Get<TextBox>(f, "tb_qiniu_domain_" + i)).ToList();
                f.Show();
                Assert.All(boxes, b => Assert.False(b.Enabled));
                cb.Checked = true;
                var until = DateTime.Now.AddSeconds(10);
                while (!boxes.All(b => b.Enabled) && DateTime.Now < until) Application.DoEvents();
                Assert.All(boxes, b => Assert.True(b.Enabled));
                cb.Checked = false;
                until = DateTime.Now.AddSeconds(10);
                while (boxes.Any(b => b.Enabled) && DateTime.Now < until) Application.DoEvents();
                Assert.All(boxes, b => Assert.False(b.Enabled));
            }
        }
    }
}
