/*
 * Shows the post-upgrade window listing what changed in a version, and ends the process when the
 * user confirms. The constructor sets the version text and fills the list from FindUpdateText,
 * which reads the first versioned section of a text file in the application directory. An empty
 * result falls back to three fixed lines. On load the enter and celebration storyboards start; the
 * confirm button plays an exit storyboard, and ExitAnimation_Completed ends the process. Most
 * failure paths call Environment.Exit directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;

 
using System.Windows.Media.Animation;

namespace PhotoApp.UC
{
    public partial class WinVersionUpgrade  : Window
    {
        // 添加此字段来跟踪退出状态
        private bool isClosing = false;
        
        public WinVersionUpgrade (string versionNumber)
        {
            try
            {
                InitializeComponent();
                
                // 设置版本号
                VersionNumberText.Text = versionNumber;

                // 查找更新记录中的文本
                   var lines = FindUpdateText();
                
                // 如果查询到更新内容，则设置到文本块中
                if (lines != null && lines.Count > 0)
                {
                    // FindUpdateText returns one string holding all kept lines joined by line
                    // breaks, so the list shows a single item.
                    UpdateContentList.ItemsSource = lines;
                }
                else
                {
                    // 没有找到更新记录时使用默认文本
                    UpdateContentList.ItemsSource = new List<string> {
                        "性能优化，运行更流畅",
                        "修复已知问题，提升稳定性",
                        "优化用户体验"};
                }
            }
            catch(Exception ex)
            {
                Environment.Exit(0);//失败直接退出  
            }
        }
         

        private List<string> FindUpdateText()
        {
            // 构建更新记录文件路径
            var updateFilePath = AppDomain.CurrentDomain.BaseDirectory + @"更新记录.txt";
            
            // 如果文件不存在，返回空列表
            if (!File.Exists(updateFilePath))
            {
                return new List<string>();
            }
            
            // 读取文件内容
            string content = File.ReadAllText(updateFilePath);
            
            // 匹配版本号，格式为 Vd+.d+.d+.d+
            string versionPattern = @"V\d+\.\d+\.\d+\.\d+";
            var matches = Regex.Matches(content, versionPattern);
            
            // 如果没有找到版本号，返回空列表
            if (matches.Count == 0)
            {
                return new List<string>();
            }
            
            // 获取第一个版本号开始的内容，直到遇到第二个版本号
            int startIndex = matches[0].Index;
            int endIndex = matches.Count > 1 ? matches[1].Index : content.Length;
            
            // 截取该版本的内容
            string versionContent = content.Substring(startIndex, endIndex - startIndex);
            
            // 将内容转换为文本行
            string[] allLines = versionContent.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            
            // 过滤掉版本号行以及只由 * 和空格组成的行
            var filteredLines = new List<string>();
            foreach (var line in allLines)
            {
                string trimmedLine = line.Trim();
                // The version test is not anchored, so any line containing a version string
                // anywhere is dropped, not only the heading line.
                if (!string.IsNullOrWhiteSpace(trimmedLine) && 
                    !Regex.IsMatch(trimmedLine, versionPattern) &&
                    !trimmedLine.All(c => c == '*' || c == ' '))
                {
                    filteredLines.Add(trimmedLine);
                }
            }
            
            return new List<string> { string.Join("\r\n", filteredLines) };
        }
        
        // 窗口加载完成后启动动画
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // 启动欢迎文本动画
                Storyboard enterAnimation = this.FindResource("EnterAnimation") as Storyboard;
                // A missing key makes FindResource throw, which the catch handles by making the
                // content visible directly.
                if (enterAnimation != null)
                {
                    enterAnimation.Begin();
                }

                
                // 添加粒子动画
                Storyboard celebrationAnimation = this.FindResource("CelebrationAnimation") as Storyboard;
                if (celebrationAnimation != null)
                {
                    celebrationAnimation.Begin();
                }
            }
            catch(Exception)
            {
                MainContainer.Opacity = 1;//失败了直接直接显示内容
            }
        }
        
        
        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Blocks repeated clicks while the exit animation plays; the flag is only ever set,
            // never cleared, since the process ends afterwards.
            if (isClosing) return;
            isClosing = true;
            try
            {
                // 播放退出动画 - 这将触发Storyboard的Completed事件
                Storyboard exitAnimation = (Storyboard)this.FindResource("ExitAnimation");
                if (exitAnimation != null)
                {
                    // Exiting is left to ExitAnimation_Completed so the animation can play out
                    // before the process ends.
                    exitAnimation.Begin();
                }
                else
                {
                    // 如果找不到动画，直接退出
                    Environment.Exit(0);
                }
            }
            catch
            {
                Environment.Exit(0);
            }
        }
        
        // 动画完成事件处理方法
        private void ExitAnimation_Completed(object sender, EventArgs e)
        {
            try
            {
                // 动画完成后再终止进程
                Environment.Exit(0);
            }
            catch
            {
                // Forcibly ends the process if Environment.Exit throws.
                Process.GetCurrentProcess().Kill();
            }
        }
    }
}
