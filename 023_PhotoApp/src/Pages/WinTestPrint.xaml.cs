/*
 * A test-print dialog that shows three sample images: vertical, horizontal and standard. The user
 * picks one with a radio button and optionally a cut type. On confirm, it stores the print file
 * path and cut type in set_pinfo and ends with DialogResult true. All three images come from the
 * same print-test folder under the application base directory.
 */
using PhotoApp.Models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace PhotoApp.Pages
{
    /// <summary>
    /// WinTestPrint.xaml 的交互逻辑
    /// </summary>
    public partial class WinTestPrint : Window
    {
        private string slt_imgfile = "";
        /// <summary>
        /// Filled only by the print handler just before DialogResult is set true; it stays null if
        /// the dialog is closed any other way.
        /// </summary>
        internal PrintTestInfo set_pinfo = null;
        /// <summary>
        /// The showcuttype flag only controls whether the cut type combo box is visible; its
        /// SelectedIndex is still read when printing.
        /// </summary>
        public WinTestPrint(bool showcuttype=true)
        {
            InitializeComponent();
            if (showcuttype)
                cb_cuttype.Visibility = Visibility.Visible;
            else
                cb_cuttype.Visibility = Visibility.Collapsed;
            Title=PepeLang.trans(Title);
            PepeLang.trans(gridroot);
            PepeLang.trans(cb_cuttype);
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Loaded += WinTestPrint_Loaded;
            // Focus goes to the print button after a 500 ms delay, so the window has time to
            // appear first.
            StaticTool.begin_do_ui(this, () =>
            {
                this.btn_print.Focus();
            },500);
        }

        private void WinTestPrint_Loaded(object sender, RoutedEventArgs e)
        {
           // Each preview image is loaded only if its file exists; a missing file leaves that
           // image empty.
           var file= AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\common\\print-test\\std-ver.png";
            if (System.IO.File.Exists(file))
            {
                img_ver.Source = UI_INST.ToBitmapImg_Static(file, -1,true);
            }
            file = AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\common\\print-test\\std-hor.png";
            if (System.IO.File.Exists(file))
            {
                img_hor.Source = UI_INST.ToBitmapImg_Static(file, -1, true);
            }
            file = AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\common\\print-test\\std.png";
            if (System.IO.File.Exists(file))
            {
                img.Source = UI_INST.ToBitmapImg_Static(file, -1, true);
            }

            // The first option is selected by default, so the vertical sample is printed unless
            // another is chosen.
            rb1.IsChecked = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //选择一个图片文件
            var openFileDialog = new OpenFileDialog();


            //显示对话框
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //获取文件路径
                slt_imgfile = openFileDialog.FileName;

            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            //进行打印测试

            string[] filenames = new string[] { "std-ver.png", "std-hor.png", "std.png" };
           string file_print= "";
            // The radio buttons map in order to the filenames array. If none is checked,
            // file_print stays empty and PrtFile becomes the folder path alone.
            if (rb1.IsChecked.GetValueOrDefault())
                file_print = filenames[0];
            else if (rb2.IsChecked.GetValueOrDefault())
                file_print = filenames[1];
            else if (rb3.IsChecked.GetValueOrDefault())
                file_print = filenames[2];

            set_pinfo= new PrintTestInfo {
            
                PrtFile= AppDomain.CurrentDomain.BaseDirectory+"solu_assets\\common\\print-test\\" + file_print,
                CutType=cb_cuttype.SelectedIndex-1
            };
            // Setting DialogResult closes a window opened with ShowDialog and returns true to the
            // caller.
            this.DialogResult = true;
        }
    }
}
