/*
 * Runs an environment and printer-driver check for the application folder and shows the findings
 * in a grid. The check can also export those findings as JSON or open an installer. Detection
 * starts on page load and again from the detect button, and both go through one guarded routine.
 * That routine runs EnvironmentSetupBridge.Check on a worker thread and keeps the report in a
 * field, which the export handler reads later. The mobile and x86 check boxes choose the variant
 * that is checked and installed.
 */
using Newtonsoft.Json;
using PhotoApp.Tool;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Threading.Tasks;

namespace PhotoApp.Pages
{
    public partial class Page_Set_Environment:UserControl
    {
        /// <summary>
        /// Re-entry guard: it is set while a check is running, so a second load or click in that
        /// time does nothing.
        /// </summary>
        private bool busy;
        /// <summary>
        /// Holds the last successful report; it is null while a check runs or after one fails, and
        /// export then does nothing.
        /// </summary>
        private EnvironmentCheckReport report;
        /// <summary>
        /// The application's base directory is used as the folder to check and the folder to
        /// install into.
        /// </summary>
        private readonly string dalmeroDirectory=AppDomain.CurrentDomain.BaseDirectory;
        public Page_Set_Environment()
        {
            InitializeComponent();
            DirectoryText.Text="当前 Dalmero 目录："+dalmeroDirectory;
        }
        private async void Page_Loaded(object sender,RoutedEventArgs e)
        {
            await DetectAsync();
        }
        private async void Detect_Click(object sender,RoutedEventArgs e)
        {
            await DetectAsync();
        }
        /// <summary>
        /// Clears the previous results, runs the check off the UI thread, then fills the grid and
        /// summary; the count in the summary is the number of findings whose Needed flag is true.
        /// </summary>
        private async Task DetectAsync()
        {
            if(busy)return;
            busy=true;
            DetectButton.IsEnabled=ExportButton.IsEnabled=MobileCheck.IsEnabled=X86Check.IsEnabled=false;
            report=null;
            ResultsGrid.ItemsSource=null;
            StatusText.Text="正在检测运行环境和打印机驱动…";
            // The check box states are read here on the UI thread, because the worker lambda below
            // must not touch WPF controls.
            bool mobile=MobileCheck.IsChecked==true,x86=X86Check.IsChecked==true;
            try
            {
                report=await Task.Run(()=>EnvironmentSetupBridge.Check(dalmeroDirectory,mobile,x86));
                ResultsGrid.ItemsSource=report.findings;
                StatusText.Text="检测完成："+report.findings.Count(f=>f.Needed)+" 项运行环境可安装或升级。包内版本日期："+report.packageDate+"。点击条目查看说明。";
                // The first finding is treated as the system entry; when its status differs from
                // the expected pass text, this message replaces the summary.
                if(report.findings[0].Status!="通过")StatusText.Text="当前系统不符合运行要求，请查看 Windows 系统条目。";
                // Export is turned on only after a successful check. The finally block does not
                // re-enable it, so it stays off after a failure.
                ExportButton.IsEnabled=true;
            }
            catch(Exception ex)
            {
                StatusText.Text="检测未完成："+ex.Message;
            }
            finally
            {
                busy=false;
                DetectButton.IsEnabled=MobileCheck.IsEnabled=X86Check.IsEnabled=true;
            }
        }
        private void Export_Click(object sender,RoutedEventArgs e)
        {
            if(report==null)return;
            var dialog=new Microsoft.Win32.SaveFileDialog {Filter="JSON 检测报告|*.json",FileName="Pepe环境检测.json"};
            if(dialog.ShowDialog()!=true)return;
            try
            {
                // Json.NET serialises the whole report object, indented, to the chosen path,
                // overwriting any existing file.
                System.IO.File.WriteAllText(dialog.FileName,JsonConvert.SerializeObject(report,Formatting.Indented));
                StatusText.Text="检测报告已导出。";
            }
            catch(Exception ex)
            {
                StatusText.Text="导出失败："+ex.Message;
            }
        }
        private void Install_Click(object sender,RoutedEventArgs e)
        {
            try
            {
                // The installer uses the check box states at the moment of the click, which may
                // differ from the ones used by the last check.
                EnvironmentSetupBridge.OpenInstaller(dalmeroDirectory,MobileCheck.IsChecked==true,X86Check.IsChecked==true);
                StatusText.Text="安装工具已打开，可保持 Dalmero 打开。建议避开拍照、上传和打印任务；安装结果及重启要求以工具提示为准。";
            }
            catch(Exception ex)
            {
                StatusText.Text="安装工具未打开："+ex.Message;
            }
        }
    }
}
