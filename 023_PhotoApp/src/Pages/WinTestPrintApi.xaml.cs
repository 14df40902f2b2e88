/*
 * Shows a 1:1 test-print dialog offering three bundled test images (vertical, horizontal and
 * plain), each previewed when its PNG exists under solu_assets\common\print-test-api. On Loaded
 * the previews are filled and rb1 is checked, so one choice is always selected at first. The print
 * button packs the chosen image path and a cut type from the combo box into set_pinfo, then sets
 * DialogResult. The constructor flag only shows or collapses the cut-type combo box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Drawing.Printing;
using System.Net.Http;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Media;
using System.Collections.Concurrent;
using System.Windows.Interop;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using PhotoApp.Models;
using System.Web;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace PhotoApp.Pages
{
    //测试打印 1:1打印
    public partial class WinTestPrintApi : Window
    {
        string slt_imgfile = "";

        /// <summary>
        /// Stays null until the print button is pressed; the caller reads it after the dialog
        /// returns true.
        /// </summary>
        internal PrintTestInfo set_pinfo = null;
        public WinTestPrintApi(bool showcuttype = true)
        {
            InitializeComponent();
            // The combo box is only hidden when the flag is false; its SelectedIndex still feeds
            // CutType.
            if (showcuttype) cb_cuttype.Visibility = Visibility.Visible;
            else cb_cuttype.Visibility = Visibility.Collapsed;

            Title = Title.trans();
            gridroot.trans();
            cb_cuttype.trans();

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Loaded += WinTestPrint_Loaded;

            //设置默认光标焦点位置
            StaticTool.begin_do_ui(this, new Action(() =>
            {
                btn_print.Focus();
            }), 500);
        }

        void WinTestPrint_Loaded(object sender, RoutedEventArgs e) 
        {
            string file = System.AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\common\\print-test-api\\std-ver.png";
            // A missing file leaves that preview's Source unset rather than failing.
            if (File.Exists(file)) {
                img_ver.Source = UI_INST.ToBitmapImg_Static(file);
            }
            file = System.AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\common\\print-test-api\\std-hor.png";
            if (File.Exists(file)) {
                img_hor.Source = UI_INST.ToBitmapImg_Static(file);
            }
            file = System.AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\common\\print-test-api\\std.png";
            if (File.Exists(file)) {
                img.Source = UI_INST.ToBitmapImg_Static(file);
            }
            // Checking rb1 here makes the vertical test image the default choice.
            rb1.IsChecked = true;
        }

        //选择打印图片
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var img_dlg = new System.Windows.Forms.OpenFileDialog();
            if (img_dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                // Cancelling the dialog leaves the previously chosen path unchanged.
                slt_imgfile = img_dlg.FileName;
            }
        }

        //获取打印信息
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            string[] infolst = new string[] {
                "std-ver.png",
                "std-hor.png",
                "std.png",
            };
            string file = "";
            // The radio buttons rb1 to rb3 map in order to the three entries above. If none is
            // checked, file stays empty and PrtFile is just the folder path.
            if (rb1.IsChecked.GetValueOrDefault()) file = infolst[0];
            else if (rb2.IsChecked.GetValueOrDefault()) file = infolst[1];
            else if (rb3.IsChecked.GetValueOrDefault()) file = infolst[2];

            // CutType is the combo index shifted down by one. Index 0 gives -1 and index 2 gives
            // 1. No selection (SelectedIndex -1) gives -2.
            set_pinfo = new PrintTestInfo()
            {
                PrtFile = System.AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\common\\print-test-api\\" + file,
                CutType = cb_cuttype.SelectedIndex-1,
            };
            this.DialogResult = true;
        }
    }

}
