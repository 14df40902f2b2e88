/*
 * Lets the user choose how far back the log upload should reach, from the current day to
 * everything. The confirm handler turns the checked radio button into an index and its matching
 * translated label, stores both in internal fields and sets DialogResult. A caller that opened the
 * window with ShowDialog reads those two fields after it returns true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Drawing.Printing;
using System.Net.Http;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Media;
using System.Collections.Concurrent;
using System.Windows.Interop;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using PhotoApp.Models;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Threading.Channels;
using System.Data.SqlClient;


namespace PhotoApp.Pages
{
    public partial class WinLogDateRange : Window
    {
        /// <summary>
        /// 记录上次的上传时间
        /// </summary>
        string file_logupload_time = AppDomain.CurrentDomain.BaseDirectory + "cache\\log.upld.time";

        /// <summary>
        /// 上传日志的时间范围
        /// </summary>
        string[] type_lst = new string[] { "当天".trans(), "一周内".trans(), "一个月内".trans(), "全部".trans() };
        /// <summary>
        /// 上传日志的时间范围 序号
        /// </summary>
        internal int upload_time_type_idx = 0;
        /// <summary>
        /// 上传日志的时间范围 string
        /// </summary>
        internal string upload_time_type_idx_str = "";

        /// <summary>
        /// Translation of the title and grid runs after InitializeComponent, so the named XAML
        /// elements already exist.
        /// </summary>
        public WinLogDateRange()
        {
            InitializeComponent();
            load_hist();
            Title = Title.trans();
            gridroot.trans();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            //设置默认光标焦点位置
            StaticTool.begin_do_ui(this, new Action(() =>
            {
                btn_confirm.Focus();
            }), 500);
        }

        /// <summary>
        /// If no radio button is checked, upload_time_type_idx keeps its earlier value (0 at
        /// first), so the "当天" label is reported.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (rb1.IsChecked.GetValueOrDefault()) {
                upload_time_type_idx = 0;
            }
            else if (rb2.IsChecked.GetValueOrDefault()) {
                upload_time_type_idx = 1;
            }
            else if (rb3.IsChecked.GetValueOrDefault()) {
                upload_time_type_idx = 2;
            }
            else if (rb4.IsChecked.GetValueOrDefault()) {
                upload_time_type_idx = 3;
            }
            // For example, rb3 checked gives index 2 and the translated "一个月内" label.
            upload_time_type_idx_str = type_lst[upload_time_type_idx];

            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }
    }
}
