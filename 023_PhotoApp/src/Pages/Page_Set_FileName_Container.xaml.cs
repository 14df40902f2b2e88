/*
 * Hosts the file-name settings page in the ContentControl cc. The page is created once in the
 * constructor, with the focus-animation flag passed through, and the same instance is shown on
 * load and whenever the fast option is chosen.
 */
using Lib.Model;
using PhotoApp.Enums;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_Set_FileName_Container.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Set_FileName_Container : UserControl, IClose
    {
        UserControl uc_set_fast = null;

        public Page_Set_FileName_Container(bool enable_focus_animation = false)
        {
            InitializeComponent();
            PepeLang.trans(this.gridroot);
            uc_set_fast = new Page_Set_FileNameLimit(enable_focus_animation) { };

            this.Loaded += Page_Set_FileName_Container_Loaded;
        }

        public Action action_close { get; set; }

        private void Page_Set_FileName_Container_Loaded(object sender, RoutedEventArgs e)
        {
            var cfg_result = LocalCfgGetter.GetCfg_FileName(GlobalInfo.file_localsett_filename);
            // The page is shown only if the file-name settings file yields a non-null config.
            if (cfg_result != null)
            {
                cc.Content = uc_set_fast;
                rb_set_fast.IsChecked = true;
            }
        }

        private void RadioButton_Checked_detail(object sender, MouseButtonEventArgs e)
        {
        }

        private void RadioButton_Checked_fast(object sender, MouseButtonEventArgs e)
        {
            cc.Content = uc_set_fast;
            // Re-showing the page plays an FOC shader effect lasting 800 ms.
            AnimationHelper.apply_animation_for_ui_withoutitem(new param_info()
            {
                animation_type = ShaderEffectType.ShaderEffectFOC,
                animation_dur_millsec = 800
            }, uc_set_fast);

        }
    }
}
