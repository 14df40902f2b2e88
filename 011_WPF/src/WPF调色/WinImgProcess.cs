using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WPF调色
{
    /// <summary>
    /// The colour-grading window PhotoApp opens for one print scheme (written for the callers in
    /// Page_Set_Print_Item / page_set_print_item2; the first commit had none). It edits the
    /// UserSettings kept in the given .color file with one slider per value (slider units, as
    /// ImageProcessingHelper reads them), previews a chosen photo through ImageEffectProcessor and
    /// saves with ColorSettingsManager.
    /// </summary>
    public class WinImgProcess : Window
    {
        ColorSettingsManager manager;
        ColorSettingsManager.UserSettings settings;
        ImageEffectProcessor effectProcessor = new ImageEffectProcessor();
        BitmapSource src_img;
        Image img_preview = new Image { Stretch = Stretch.Uniform };
        Dictionary<string, Slider> sliders = new Dictionary<string, Slider>();
        Dictionary<string, TextBox> colors = new Dictionary<string, TextBox>();

        // 滑块: 名称, 属性, 最小值 (强度与容差 0 到 100, 其余 -100 到 100)
        static readonly string[][] items =
        {
            new[] { "亮度", "Brightness", "-100" }, new[] { "对比度", "Contrast", "-100" },
            new[] { "高光", "Highlights", "-100" }, new[] { "阴影", "Shadows", "-100" },
            new[] { "褪色", "Fade", "-100" }, new[] { "饱和度", "Saturation", "-100" },
            new[] { "色温", "Temperature", "-100" }, new[] { "色调", "Tint", "-100" },
            new[] { "清晰度", "Clarity", "-100" }, new[] { "锐化", "Sharpness", "-100" },
            new[] { "暗角", "Vignette", "-100" }, new[] { "颗粒", "Grain", "-100" },
            new[] { "色差", "ChromaticAberration", "-100" },
            new[] { "高光颜色强度", "HighlightColorIntensity", "0" }, new[] { "高光饱和度", "HighlightSaturation", "-100" },
            new[] { "阴影颜色强度", "ShadowColorIntensity", "0" }, new[] { "阴影饱和度", "ShadowSaturation", "-100" },
            new[] { "颜色减法强度", "ColorReductionIntensity", "0" }, new[] { "颜色容差", "ColorReductionTolerance", "0" },
        };
        static readonly string[][] color_items =
        {
            new[] { "高光颜色", "HighlightColor" }, new[] { "阴影颜色", "ShadowColor" }, new[] { "要减去的颜色", "ColorToReduce" },
        };

        public WinImgProcess(string cfgfile)
        {
            Title = "调色";
            Width = 1100;
            Height = 760;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            manager = new ColorSettingsManager(cfgfile);
            settings = manager.LoadSettings() ?? ColorSettingsManager.GetDefaultSettings();

            var panel = new StackPanel { Margin = new Thickness(10) };
            foreach (var it in items)
            {
                var sl = new Slider { Minimum = double.Parse(it[2]), Maximum = 100, Width = 240, IsSnapToTickEnabled = true, TickFrequency = 1 };
                var tb = new TextBlock { Width = 40 };
                sl.ValueChanged += (a, b) => { tb.Text = sl.Value.ToString("0"); Preview(); };
                sliders[it[1]] = sl;
                panel.Children.Add(Row(it[0], sl, tb));
            }
            foreach (var it in color_items)
            {
                var tb = new TextBox { Width = 120 };
                tb.TextChanged += (a, b) => Preview();
                colors[it[1]] = tb;
                panel.Children.Add(Row(it[0], tb, null));
            }
            var btns = new WrapPanel { Margin = new Thickness(0, 10, 0, 0) };
            btns.Children.Add(Btn("选择图片", (a, b) => PickImage()));
            btns.Children.Add(Btn("恢复默认", (a, b) => ShowSettings(ColorSettingsManager.GetDefaultSettings())));
            btns.Children.Add(Btn("保存", (a, b) =>
            {
                if (manager.SaveSettings(ReadSettings())) Close();
                else MessageBox.Show("保存失败");
            }));
            btns.Children.Add(Btn("删除设置", (a, b) => { manager.DeleteSettings(); Close(); }));
            btns.Children.Add(Btn("取消", (a, b) => Close()));
            panel.Children.Add(btns);

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var sv = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Grid.SetColumn(sv, 1);
            grid.Children.Add(new Border { Background = Brushes.DimGray, Child = img_preview });
            grid.Children.Add(sv);
            Content = grid;

            ShowSettings(settings);
        }

        static StackPanel Row(string label, FrameworkElement ctl, FrameworkElement tail)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 3) };
            row.Children.Add(new TextBlock { Text = label, Width = 100, VerticalAlignment = VerticalAlignment.Center });
            row.Children.Add(ctl);
            if (tail != null) row.Children.Add(tail);
            return row;
        }

        static Button Btn(string text, RoutedEventHandler click)
        {
            var b = new Button { Content = text, Padding = new Thickness(12, 4, 12, 4), Margin = new Thickness(0, 0, 8, 8) };
            b.Click += click;
            return b;
        }

        void ShowSettings(ColorSettingsManager.UserSettings s)
        {
            var t = typeof(ColorSettingsManager.UserSettings);
            foreach (var kv in sliders) kv.Value.Value = (double)t.GetProperty(kv.Key).GetValue(s);
            foreach (var kv in colors) kv.Value.Text = (string)t.GetProperty(kv.Key).GetValue(s);
        }

        ColorSettingsManager.UserSettings ReadSettings()
        {
            var s = ColorSettingsManager.GetDefaultSettings();
            s.PresetName = settings.PresetName;
            var t = typeof(ColorSettingsManager.UserSettings);
            foreach (var kv in sliders) t.GetProperty(kv.Key).SetValue(s, kv.Value.Value);
            foreach (var kv in colors) t.GetProperty(kv.Key).SetValue(s, kv.Value.Text);
            return s;
        }

        void PickImage()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog { Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp" };
            if (dlg.ShowDialog(this) != true) return;
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(dlg.FileName);
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.DecodePixelWidth = 1000;
            bi.EndInit();
            bi.Freeze();
            src_img = bi;
            Preview();
        }

        // 预览: 滑块值与配置文件同为滑块单位, 与 ImageProcessingHelper 读文件后给 ImageEffectProcessor 的值相同
        void Preview()
        {
            if (src_img == null) return;
            var s = ReadSettings();
            var es = new ImageEffectProcessor.EffectSettings
            {
                Brightness = s.Brightness, Contrast = s.Contrast, Highlights = s.Highlights, Shadows = s.Shadows,
                Fade = s.Fade, Saturation = s.Saturation, Temperature = s.Temperature, Tint = s.Tint,
                Clarity = s.Clarity, Sharpness = s.Sharpness, Vignette = s.Vignette, Grain = s.Grain,
                ChromaticAberration = s.ChromaticAberration,
                HighlightColor = ToColor(s.HighlightColor, Colors.White), HighlightColorIntensity = s.HighlightColorIntensity, HighlightSaturation = s.HighlightSaturation,
                ShadowColor = ToColor(s.ShadowColor, Colors.Black), ShadowColorIntensity = s.ShadowColorIntensity, ShadowSaturation = s.ShadowSaturation,
                ColorToReduce = ToColor(s.ColorToReduce, Colors.Red), ColorReductionIntensity = s.ColorReductionIntensity, ColorReductionTolerance = s.ColorReductionTolerance,
            };
            try
            {
                img_preview.Source = effectProcessor.ProcessImage(src_img, es);
            }
            catch (Exception ex)
            {
                System.LogerImg.error(ex);
            }
        }

        static Color ToColor(string text, Color def)
        {
            try { return (Color)ColorConverter.ConvertFromString(text); }
            catch { return def; }
        }
    }
}
