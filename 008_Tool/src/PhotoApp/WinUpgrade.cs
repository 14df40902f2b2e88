namespace PhotoApp
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Media;
    using System.Net.Http;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// WinUpgrade.xaml 的交互逻辑
    /// </summary>
    public class WinUpgrade : Window, System.Windows.Markup.IComponentConnector
    {
        internal WinUpgrade win;

        internal System.Windows.Controls.Grid gridroot;

        internal System.Windows.Media.ScaleTransform stf;

        internal System.Windows.Controls.Grid grid_checking;

        internal System.Windows.Controls.Border tb_tip_container;

        internal System.Windows.Controls.TextBlock tb_tip;

        internal System.Windows.Controls.Grid grid_readme;

        internal System.Windows.Controls.StackPanel sp_findnewversion;

        internal System.Windows.Controls.StackPanel sp_exp_versionnew;

        internal System.Windows.Controls.StackPanel sp_version;

        internal System.Windows.Controls.TextBlock tb_upgrade_sizeall;

        internal System.Windows.Controls.RichTextBox rtb;

        internal System.Windows.Controls.Border bd_no_upgrade;

        internal System.Windows.Controls.Grid grid_day7_check_not;

        internal System.Windows.Controls.Grid grid_day7_check;
        private bool _contentLoaded;

        internal bool login_ok = false;
        MessageBoxResult curr_readme_result = MessageBoxResult.None;

        string file_tip_nexttime_file = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\upgrade.time";
        public WinUpgrade()
        {
            this.InitializeComponent();

            load_slogo();
            load_slogo2();
            DalmeroLang.trans(gridroot);

            this.Topmost = true;
            this.Loaded += WinActive_Loaded;

            Bitmap dpi_probe = new Bitmap(1, 1);
            var rate = 96.0 / dpi_probe.HorizontalResolution;
            stf.ScaleX = rate;
            stf.ScaleY = rate;
        }

        void load_slogo()
        {
            var allstr = DalmeroLang.trans("发现新版本");
            var allchar_arr = DalmeroLang.SplitTextByLanguage(allstr);
            this.begin_do_ui(() => {
                sp_findnewversion.Children.Clear();

                foreach (var c in allchar_arr)
                {
                    var tb = new TextBlock()
                    {
                        Tag = "trans-not",
                        Text = c.ToString(),
                        Margin = new Thickness(0, 0, 5, 0),
                    };

                    sp_findnewversion.Children.Add(tb);
                }
            });
        }
        void load_slogo2()
        {
            var allstr = DalmeroLang.trans("体验全新升级...");
            var allchar_arr = DalmeroLang.SplitTextByLanguage(allstr);
            this.begin_do_ui(() => {
                sp_exp_versionnew.Children.Clear();

                foreach (var c in allchar_arr)
                {
                    var tb = new TextBlock()
                    {
                        Tag = "trans-not",
                        Text = c.ToString(),
                        Margin = new Thickness(0, 0, 3, 0),
                    };

                    sp_exp_versionnew.Children.Add(tb);
                }
            }
            );
        }

        void set_version(string v)
        {
            tb_upgrade_sizeall.Text = "";
            v = v.Replace("v", string.Empty).Replace("V", string.Empty);
            sp_version.Children.Clear();

            v = v.Trim();
            if (string.IsNullOrWhiteSpace(v))
                return;

            if (Regex.IsMatch(v[0].ToString(), "[a-z]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var strs = Regex.Split(v, "[\\s]+");

                foreach (var c in strs)
                {
                    TextBlock tb = new TextBlock()
                    {
                        Text = c,
                    };

                    sp_version.Children.Add(tb);
                }
            }
            else
            {
                foreach (var c in v)
                {
                    TextBlock tb = new TextBlock()
                    {
                        Text = c.ToString(),
                    };

                    sp_version.Children.Add(tb);
                }
            }
        }
        void set_readme(string textContent)
        {
            string[] lines = textContent.Split(new string[] { @"\r\n", @"\r", @"\n", "\r\n", "\r", "\n" }, StringSplitOptions.None);

            // 获取RichTextBox的FlowDocument并清空
            FlowDocument document = rtb.Document;
            document.Blocks.Clear();

            // 创建一个段落
            Paragraph paragraph = new Paragraph();

            // 设置行间距
            paragraph.LineHeight = 50; // 设置为50像素

            // 设置行间距类型
            paragraph.LineStackingStrategy = LineStackingStrategy.BlockLineHeight; // 使用块级行高策略

            // 添加文本和换行符
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                Run t = new Run(line);
                paragraph.Inlines.Add(t);
                if(i != lines.Length-1)
                {
                    LineBreak lineBreak = new LineBreak();
                    paragraph.Inlines.Add(lineBreak);
                }
            }

            document.Blocks.Add(paragraph);
        }

        private void WinActive_Loaded(object sender, RoutedEventArgs e)
        {
            curr_readme_result = MessageBoxResult.None;
            {
                if (System.IO.File.Exists(file_tip_nexttime_file))
                {
                    var lines = System.IO.File.ReadAllLines(file_tip_nexttime_file);
                    if (lines.Any())
                    {
                        DateTime v = DateTime.Now;
                        if (DateTime.TryParse(lines[0], out v))
                        {
                            if(v> DateTime.Now)
                            {
                                grid_day7_check.Visibility = Visibility.Visible;
                                grid_day7_check_not.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
            {
                this.begin_do_ui(() =>
                {
                    var anim_param = new param_info()
                    {
                        animation_type = ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft,
                        visible_after_event = true,
                        animation_dur_millsec = 1000,
                    };
                    AnimationHelper.apply_animation_for_ui_withoutitem(anim_param, tb_tip_container);
                }, 100);
            }

            this.do_thread_action(async () => {
                await global::Tool.Upgrade3.UpgradeHelper.do_main(
                    () =>
                    {
                        this.begin_do_ui(() => {
                            grid_checking.Visibility = Visibility.Collapsed;
                        });
                        Thread.Sleep(300);
                        this.begin_do_ui(() => {
                            this.Close();
                            Environment.Exit(0);
                        }, 500);
                    },
                    (global::Tool.Upgrade3.UpgradeTipInfo newVersion) => {
                        this.do_ui(() =>
                        {
                            bd_no_upgrade.Visibility = Visibility.Collapsed;
                        });
                        do_upgrade(newVersion);
                        var sizeall_str = newVersion.sizeall.ToString("F2");
                        string text_tip = DalmeroLang.trans_fmt("( {0} 个更新文件，大小 {1} M）", newVersion.download_count, sizeall_str);

                        while (curr_readme_result == MessageBoxResult.None)
                        {
                            Thread.Sleep(100);
                        }
                        if(global::Tool.Upgrade.App.is_start_from_photoapp && curr_readme_result != MessageBoxResult.Yes)
                        {
                            Environment.Exit(0);
                        }
                        return curr_readme_result;
                    },
                    (global::Tool.Upgrade3.UpgradeTipInfo newVersion) => {
                        do_upgrade(newVersion);
                        while(curr_readme_result == MessageBoxResult.None)
                        {
                            Thread.Sleep(100);
                        }
                        if(global::Tool.Upgrade.App.is_start_from_photoapp && curr_readme_result != MessageBoxResult.Yes)
                        {
                            Environment.Exit(0);
                        }
                        return curr_readme_result;
                    },
                    (double pct, string msg) => {
                        this.begin_do_ui(() => {
                            tb_tip.Text = DalmeroLang.trans("正在升级中，") + (pct * 0.01).ToString("0.%");
                        });
                    },
                    (int upgrade_filecount, double upgrade_filesize) => {
                        this.begin_do_ui(() => {
                            tb_upgrade_sizeall.Visibility = Visibility.Collapsed;
                            tb_upgrade_sizeall.Text = "( " + upgrade_filesize.ToString("F2") + " M )";
                            var anim_param = new param_info()
                            {
                                animation_type = ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft,
                                visible_after_event = true,

                            };
                            AnimationHelper.apply_animation_for_ui_withoutitem(anim_param, tb_upgrade_sizeall);
                        });
                    },
                    () => {
                        if (global::Tool.Upgrade.App.is_start_from_photoapp)
                        {
                            this.begin_do_ui(() => {
                                tb_tip.Foreground = System.Windows.Media.Brushes.Red;

                                tb_tip.Text = DalmeroLang.trans("获取最新版本失败");
                                var anim_param = new param_info()
                                {
                                    animation_type = ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft,
                                    visible_after_event = true,
                                    animation_dur_millsec = 1000,
                                };
                                AnimationHelper.apply_animation_for_ui_withoutitem(anim_param, tb_tip_container);
                            });
                            Thread.Sleep(2000);
                        }
                    },
                    () => {
                        if (global::Tool.Upgrade.App.is_start_from_photoapp)
                        {
                            this.begin_do_ui(() => {
                                tb_tip.Text = DalmeroLang.trans("当前已是最新版本");
                                var anim_param = new param_info()
                                {
                                    animation_type = ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft,
                                    visible_after_event = true,
                                    animation_dur_millsec = 1000,
                                };
                                AnimationHelper.apply_animation_for_ui_withoutitem(anim_param, tb_tip_container);
                            });
                            Thread.Sleep(2000);
                        }
                    });
            });
        }

        void do_upgrade(global::Tool.Upgrade3.UpgradeTipInfo newVersion)
        {
            this.begin_do_ui(() => {
                set_version(newVersion.versionName);
                set_readme(newVersion.readme_str);

                Storyboard storyboard = this.FindResource("animation_slide_fade_show_from_bottom_small") as Storyboard;

                grid_checking.Visibility = Visibility.Collapsed;
                grid_readme.Visibility = Visibility.Visible;
                storyboard.Begin(grid_readme);
            });
        }

        void exit_when_error()
        {
            this.begin_do_ui(() => {
                tb_tip.Visibility = Visibility.Collapsed;
                tb_tip.Foreground = System.Windows.Media.Brushes.Red;
                var anim_param = new param_info()
                {
                    animation_type = ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft,
                    visible_after_event = true,
                    animation_dur_millsec = 1000,
                };
                AnimationHelper.apply_animation_for_ui_withoutitem(anim_param, tb_tip, null, () => {
                    this.begin_do_ui(() => {
                        Environment.Exit(0);
                    }, delayMillSec: 1500);
                });
            }, delayMillSec: 100);
        }

        void on_success()
        {
        }

        private void win_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Environment.Exit(0);
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (grid_day7_check.Visibility == Visibility.Visible)
            {
                grid_day7_check.Visibility = Visibility.Collapsed;
                grid_day7_check_not.Visibility = Visibility.Visible;

                if (System.IO.File.Exists(file_tip_nexttime_file))
                    System.IO.File.Delete(file_tip_nexttime_file);
            }
            else
            {
                grid_day7_check.Visibility = Visibility.Visible;
                grid_day7_check_not.Visibility = Visibility.Collapsed;

                StaticTool.CheckDir(file_tip_nexttime_file);
                System.IO.File.WriteAllLines(file_tip_nexttime_file, new string[] { DateTime.Now.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss") });
            }
        }

        void ele_animation_click(FrameworkElement ele)
        {
            this.begin_do_ui(() => {
                Storyboard storyboard = this.FindResource("animation_btn_click") as Storyboard;

                storyboard.Begin(ele);
            }, 50);
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var bd = sender as FrameworkElement;

            ele_animation_click(bd);

            this.do_ui(() => {
                var anim_param = new param_info()
                {
                    animation_type = ShaderEffectType.Mengpai_Transition_LineReveal_Hide_ToUp,
                    visible_after_event = false,
                    animation_dur_millsec = 500,
                };
                AnimationHelper.apply_animation_for_ui_withoutitem(anim_param, grid_readme);
            }, 100);

            this.do_thread_action(() => {
                curr_readme_result = MessageBoxResult.No;
            },delayMillSec:500);
        }

        private void Border_MouseLeftButtonDow2(object sender, MouseButtonEventArgs e)
        {
            var bd = sender as FrameworkElement;

            ele_animation_click(bd);

            this.do_ui(() => {
                var anim_param = new param_info()
                {
                    animation_type = ShaderEffectType.Mengpai_Transition_LineReveal_Hide_ToUp,
                    visible_after_event = false,
                    animation_dur_millsec = 500,
                };
                AnimationHelper.apply_animation_for_ui_withoutitem(anim_param, grid_readme);
            }, 100);

            this.do_thread_action(() => {
                curr_readme_result = MessageBoxResult.Yes;
            }, delayMillSec: 500);

            tb_tip_container.Visibility = Visibility.Collapsed;
            grid_checking.Visibility = Visibility.Visible;
            tb_tip.Text = DalmeroLang.trans("正在升级中，") + "0%";
            this.begin_do_ui(() => {
                var anim_param = new param_info()
                {
                    animation_type = ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft,
                    visible_after_event = true,
                    animation_dur_millsec = 1000,
                };
                AnimationHelper.apply_animation_for_ui_withoutitem(anim_param, tb_tip_container);
            }, 500);
        }

        private void tb_tip_container_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/upgrade;component/winupgrade.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.win = ((WinUpgrade)(target));
                    this.win.KeyDown += this.win_KeyDown;
                    return;
                case 2:
                    this.gridroot = ((System.Windows.Controls.Grid)(target));
                    return;
                case 3:
                    this.stf = ((System.Windows.Media.ScaleTransform)(target));
                    return;
                case 4:
                    this.grid_checking = ((System.Windows.Controls.Grid)(target));
                    return;
                case 5:
                    this.tb_tip_container = ((System.Windows.Controls.Border)(target));
                    this.tb_tip_container.MouseLeftButtonDown += this.tb_tip_container_MouseLeftButtonDown;
                    return;
                case 6:
                    this.tb_tip = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 7:
                    this.grid_readme = ((System.Windows.Controls.Grid)(target));
                    return;
                case 8:
                    ((System.Windows.Controls.Border)(target)).MouseDown += this.Border_MouseDown;
                    return;
                case 9:
                    this.sp_findnewversion = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 10:
                    this.sp_exp_versionnew = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 11:
                    this.sp_version = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 12:
                    this.tb_upgrade_sizeall = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 13:
                    this.rtb = ((System.Windows.Controls.RichTextBox)(target));
                    return;
                case 14:
                    this.bd_no_upgrade = ((System.Windows.Controls.Border)(target));
                    this.bd_no_upgrade.MouseLeftButtonDown += this.Border_MouseLeftButtonDown;
                    return;
                case 15:
                    ((System.Windows.Controls.Border)(target)).MouseLeftButtonDown += this.Border_MouseLeftButtonDow2;
                    return;
                case 16:
                    ((System.Windows.Controls.StackPanel)(target)).MouseLeftButtonDown += this.StackPanel_MouseLeftButtonDown;
                    return;
                case 17:
                    this.grid_day7_check_not = ((System.Windows.Controls.Grid)(target));
                    return;
                case 18:
                    this.grid_day7_check = ((System.Windows.Controls.Grid)(target));
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
