/*
 * Lists the downloadable versions returned by VersionApiHelper and downloads one version's full
 * zip package at a time into the cache-versionzip folder under the application directory. LoadList
 * refills the observable rows bound to the grid, then MarkLocalCopies scans that folder on a
 * worker thread and relabels rows whose zip already passes CheckPackageZip. Download sends a HEAD
 * probe, streams the package to a .tmp file with progress, checks its structure and then moves it
 * to its final name. The downloadCts and downloadingRow fields are the shared state for a running
 * download: they disable the row buttons, block a second download, and let the cancel button and
 * window closing cancel it.
 */
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using static System.PepeLang;
using Tool.Upgrade3;

namespace PhotoApp.Pages
{
    /// <summary>
    /// 历史版本
    /// </summary>
    public partial class WinVersionHistory : Window
    {
        /// <summary>
        /// Set as the grid's ItemsSource in the constructor, so adding or clearing rows updates the
        /// grid directly.
        /// </summary>
        private readonly ObservableCollection<VersionRow> rows = new ObservableCollection<VersionRow>();
        /// <summary>
        /// Read once at construction and handed to every VersionRow the list creates.
        /// </summary>
        private readonly int[] currentVersion;
        /// <summary>
        /// Non-null only while Download is running past its URL check, so it doubles as the
        /// in-progress flag read by the download click handler, LoadList and Window_Closing;
        /// Download's finally block clears it.
        /// </summary>
        private CancellationTokenSource downloadCts;
        /// <summary>
        /// The row being downloaded, which MarkLocalCopies skips so a refresh during a download
        /// does not relabel it.
        /// </summary>
        private VersionRow downloadingRow;
        /// <summary>
        /// Path of the last package moved into place, which the open button selects in Explorer.
        /// </summary>
        private string downloadedFile;
        /// <summary>
        /// Guards against two overlapping loads, such as a refresh click while the Loaded-triggered
        /// load is still awaiting, both clearing and refilling rows.
        /// </summary>
        private bool listLoading;

        public WinVersionHistory()
        {
            // Must run first because every following line uses elements named in the XAML.
            InitializeComponent();

            currentVersion = VersionApiHelper.GetCurrentVersion();

            PepeLang.trans(gridroot, null);
            Title = PepeLang.trans("历史版本");
            col_version.Header = PepeLang.trans("版本");
            col_info.Header = PepeLang.trans("更新说明");
            col_action.Header = PepeLang.trans("操作");

            string current = VersionApiHelper.GetCurrentVersionText();
            // Falls back to a translated placeholder when the version text is null or empty.
            run_current.Text = string.IsNullOrEmpty(current) ? PepeLang.trans("未知") : current;

            dg_versions.ItemsSource = rows;

            // The network request starts only after the window has loaded, not inside the
            // constructor.
            Loaded += async (s, e) => await LoadList();
        }

        private async Task LoadList()
        {
            if (listLoading) return;
            listLoading = true;

            btn_refresh.IsEnabled = false;
            tb_list_error.Visibility = Visibility.Collapsed;
            // The loading message appears only when the grid is empty, so a refresh keeps the old
            // rows visible while it waits.
            if (rows.Count == 0) ShowGridState(PepeLang.trans("正在加载版本列表…"));

            try
            {
                VersionApiResult<List<NewVersionInfo>> result = await VersionApiHelper.GetVersionList();

                switch (result.Status)
                {
                    case VersionApiStatus.Ok:
                        // Rows are replaced wholesale, so "re-download" labels from earlier scans
                        // are lost until MarkLocalCopies runs below.
                        rows.Clear();
                        foreach (NewVersionInfo info in result.Data)
                            rows.Add(new VersionRow(info, currentVersion));
                        // Passing null hides the state text when rows exist.
                        ShowGridState(rows.Count == 0 ? PepeLang.trans("暂无可下载版本") : null);
                        break;
                    case VersionApiStatus.NoData:
                        rows.Clear();
                        ShowGridState(PepeLang.trans("暂无可下载版本"));
                        break;
                    // Any other status, FormatError included, shows the error banner and keeps the
                    // previous rows; FormatError only gets its own message.
                    default:
                        Loger.info("upgrade", "获取版本列表失败：" + result.Status + " " + result.Message);
                        tb_list_error.Text = result.Status == VersionApiStatus.FormatError
                            ? PepeLang.trans("版本列表数据格式异常，请联系管理员")
                            : PepeLang.trans("版本列表加载失败，请检查网络后重试");
                        tb_list_error.Visibility = Visibility.Visible;
                        // 保留上一次已加载的列表
                        ShowGridState(rows.Count == 0 ? PepeLang.trans("未能获取版本列表") : null);
                        break;
                }

                // A reload during a download creates new rows, so they are disabled again to keep
                // a second download from starting.
                if (downloadCts != null) SetRowsEnabled(false);
                // Runs after every outcome, failure included, so rows kept from an earlier list
                // are rechecked too.
                await MarkLocalCopies();
            }
            finally
            {
                listLoading = false;
                btn_refresh.IsEnabled = true;
            }
        }

        /// <summary>检查本地下载目录里已有的整包，切"下载"为"重新下载"</summary>
        private async Task MarkLocalCopies()
        {
            string dir = DownloadDir;
            Dictionary<string, string> local = await Task.Run(() =>
            {
                // Keys ignore case, so a file named "V1.2.zip" still matches a row whose
                // VersionName is "v1.2".
                Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                try
                {
                    if (!Directory.Exists(dir)) return map;
                    foreach (string file in Directory.GetFiles(dir, "*.zip"))
                    {
                        // 只复用检查通过的整包
                        if (CheckPackageZip(file) != 0) continue;
                        // The key is the name without ".zip", which matches how Download names its
                        // files: versionName + ".zip".
                        map[Path.GetFileNameWithoutExtension(file)] = file;
                    }
                }
                catch (Exception ex) { Loger.info("upgrade", ex); }
                return map;
            });

            foreach (VersionRow row in rows)
            {
                // Unavailable rows and the row being downloaded are never relabelled.
                if (ReferenceEquals(row, downloadingRow) || !row.Available) continue;
                // A null VersionName becomes an empty key because Dictionary.TryGetValue throws on
                // null.
                if (local.TryGetValue(row.VersionName ?? string.Empty, out string file))
                    row.MarkDownloaded(PepeLang.trans("重新下载"), file);
            }
        }

        private void ShowGridState(string text)
        {
            // Null or empty text hides the overlay; any other text shows it.
            if (string.IsNullOrEmpty(text))
            {
                tb_grid_state.Visibility = Visibility.Collapsed;
                return;
            }
            tb_grid_state.Text = text;
            tb_grid_state.Visibility = Visibility.Visible;
        }

        /// <summary>下载进行中禁用各行的下载按钮</summary>
        private void SetRowsEnabled(bool enabled)
        {
            // Rows that are not Available stay disabled even when enabled is true.
            foreach (VersionRow row in rows)
                row.CanDownload = enabled && row.Available;
        }

        private async void btn_refresh_Click(object sender, RoutedEventArgs e)
        {
            await LoadList();
        }

        /// <summary>整包下载目录</summary>
        private static string DownloadDir => AppDomain.CurrentDomain.BaseDirectory + "cache-versionzip";

        /// <summary>
        /// 下载整包到程序目录。接口只给出下载目录，真实整包地址由目录追加 .zip 得到。
        /// </summary>
        private async void btn_download_Click(object sender, RoutedEventArgs e)
        {
            // Every row's button shares this handler, and the row comes from the clicked element's
            // DataContext; other senders are ignored.
            if (!(sender is FrameworkElement fe)) return;
            if (!(fe.DataContext is VersionRow row)) return;

            // Only one download may run at a time.
            if (downloadCts != null)
            {
                MessageBoxExt.Show(PepeLang.trans("已有下载任务正在进行，请先等它完成或取消。"), "", MessageBoxButton.OK, MessageBoxImage.None, false, null, false, "", "", "");
                return;
            }

            await Download(row);
        }

        private async Task Download(VersionRow row)
        {
            // Whitespace and trailing slashes are removed before ".zip" is appended, so "dir/1.2/"
            // leads to a request for "dir/1.2.zip".
            string url = (row.Info.url ?? string.Empty).Trim().TrimEnd('/');
            string fileName = row.Info.versionName + ".zip";

            // The panel is shown before the URL check so that the empty-URL message has somewhere
            // to appear.
            grid_download.Visibility = Visibility.Visible;
            btn_dl_open.Visibility = Visibility.Collapsed;
            btn_dl_cancel.Visibility = Visibility.Visible;
            tb_dl_file.Text = fileName;
            pb_dl.IsIndeterminate = false;
            pb_dl.Value = 0;

            // This return happens before downloadCts is set, so no download state exists yet and
            // the other rows keep their state.
            if (url.Length == 0)
            {
                // 整包地址为空
                row.SetUnavailable(PepeLang.trans("下载资源暂不可用"));
                tb_dl_state.Text = PepeLang.trans("下载资源暂不可用");
                btn_dl_cancel.Visibility = Visibility.Collapsed;
                return;
            }

            string zipUrl = url + ".zip";
            tb_dl_state.Text = PepeLang.trans("正在检查下载资源…");

            // Stored before the first await so that other handlers see the download as running.
            CancellationTokenSource cts = new CancellationTokenSource();
            downloadCts = cts;
            downloadingRow = row;
            row.ActionText = PepeLang.trans("下载中…");
            SetRowsEnabled(false);

            // tmp stays null until the temp path is chosen and is reset after the move, so the
            // finally block deletes only a partial or rejected file.
            string tmp = null;
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromHours(2);
                    // The HEAD probe marks a missing package unavailable before any file is
                    // created; a failing GET later is treated as an ordinary download failure
                    // instead.
                    using (HttpRequestMessage head = new HttpRequestMessage(HttpMethod.Head, zipUrl))
                    using (HttpResponseMessage probe = await client.SendAsync(head, cts.Token))
                    {
                        if (!probe.IsSuccessStatusCode)
                        {
                            Loger.info("upgrade", "整包探测失败 HTTP " + (int)probe.StatusCode + " " + zipUrl);
                            row.SetUnavailable(PepeLang.trans("下载资源暂不可用"));
                            tb_dl_state.Text = PepeLang.trans("下载资源暂不可用");
                            // Returning here still runs the finally block, which clears the
                            // download state and re-enables the rows.
                            return;
                        }
                    }

                    Loger.info("upgrade", "开始下载整包：" + zipUrl);

                    // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                    // in chunks below rather than buffered whole.
                    using (HttpResponseMessage response = await client.GetAsync(zipUrl, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                    {
                        if (!response.IsSuccessStatusCode)
                            throw new Exception("HTTP " + (int)response.StatusCode);

                        long? total = response.Content.Headers.ContentLength;
                        // With no Content-Length the bar is indeterminate and ShowProgress shows
                        // only the megabytes received.
                        pb_dl.IsIndeterminate = !total.HasValue;

                        Directory.CreateDirectory(DownloadDir);
                        tmp = PathInDownloadDir(fileName + ".tmp");
                        // A temp file left by an earlier run is removed before the new one is
                        // written.
                        if (File.Exists(tmp)) File.Delete(tmp);

                        long got = 0;
                        long reported = 0;
                        // 64 KB serves as both the read chunk and the FileStream buffer size.
                        byte[] buffer = new byte[64 * 1024];
                        using (Stream src = await response.Content.ReadAsStreamAsync())
                        using (FileStream dst = new FileStream(tmp, FileMode.Create, FileAccess.Write, FileShare.None, buffer.Length))
                        {
                            int read;
                            while ((read = await src.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                            {
                                await dst.WriteAsync(buffer, 0, read, cts.Token);
                                got += read;
                                // 进度刷新别逐包写 UI
                                if (got - reported >= 2 * 1024 * 1024)
                                {
                                    reported = got;
                                    ShowProgress(got, total);
                                }
                            }
                        }
                        // Shows the final count even when the last stretch was under 2 MB.
                        ShowProgress(got, total);

                        // A short body is caught here only when the length is known; otherwise
                        // only the zip check can reject it.
                        if (total.HasValue && got != total.Value)
                            throw new Exception("下载不完整：" + got + "/" + total.Value);

                        // 结构校验，不对就不保留
                        tb_dl_state.Text = PepeLang.trans("正在检查安装包…");
                        // Runs on a worker thread; a result of 1 or 2 becomes an exception, which
                        // is logged, shown as a generic failure, and leads the finally block to
                        // delete the temp file.
                        int check = await Task.Run(() => CheckPackageZip(tmp));
                        if (check != 0)
                            throw new Exception(check == 1 ? PepeLang.trans("安装包结构不完整") : PepeLang.trans("安装包无法打开"));

                        string final = PathInDownloadDir(fileName);
                        // File.Move throws if the destination exists, so an earlier copy of the
                        // same version is deleted first.
                        if (File.Exists(final)) File.Delete(final);
                        File.Move(tmp, final);
                        // Cleared so the finally block does not delete the file that was just
                        // moved.
                        tmp = null;

                        downloadedFile = final;
                        row.MarkDownloaded(PepeLang.trans("重新下载"), final);
                        pb_dl.IsIndeterminate = false;
                        pb_dl.Value = 100;
                        tb_dl_state.Text = PepeLang.trans("下载完成") + "：" + final;
                        btn_dl_open.Visibility = Visibility.Visible;
                        Loger.info("upgrade", "整包下载完成：" + final);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                tb_dl_state.Text = PepeLang.trans("已取消下载");
                row.ResetAction();
            }
            catch (Exception ex)
            {
                Loger.info("upgrade", ex);
                tb_dl_state.Text = PepeLang.trans("下载失败，请重试");
                row.ResetAction();
            }
            finally
            {
                if (tmp != null) TryDelete(tmp);
                downloadCts = null;
                downloadingRow = null;
                // The field is cleared before disposal, so a later cancel click reads null and
                // does nothing.
                cts.Dispose();
                btn_dl_cancel.Visibility = Visibility.Collapsed;
                SetRowsEnabled(true);
            }
        }

        private void ShowProgress(long got, long? total)
        {
            // For example, got = 3,145,728 and total = 10,485,760 give "3.0 MB / 10.0 MB" and a
            // bar value of 30.
            double mb = got / 1024.0 / 1024.0;
            // A total of 0 takes the else branch, which avoids dividing by zero.
            if (total.HasValue && total.Value > 0)
            {
                pb_dl.Value = got * 100.0 / total.Value;
                tb_dl_state.Text = string.Format("{0:F1} MB / {1:F1} MB", mb, total.Value / 1024.0 / 1024.0);
            }
            else
            {
                tb_dl_state.Text = string.Format("{0:F1} MB", mb);
            }
        }

        /// <summary>0 正常；1 结构不完整；2 无法打开</summary>
        private static int CheckPackageZip(string file)
        {
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(file))
                {
                    bool hasPackage = false;
                    bool hasFiles = false;
                    bool hasReadme = false;
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Backslashes are normalised so that entries written with Windows
                        // separators still match "package/".
                        string name = entry.FullName.Replace('\\', '/');
                        // Any entry under package/ counts, while files.txt and readme.txt must sit
                        // at the archive root; all three are needed for a result of 0.
                        if (name.StartsWith("package/", StringComparison.OrdinalIgnoreCase)) hasPackage = true;
                        else if (string.Equals(name, "files.txt", StringComparison.OrdinalIgnoreCase)) hasFiles = true;
                        else if (string.Equals(name, "readme.txt", StringComparison.OrdinalIgnoreCase)) hasReadme = true;
                    }
                    if (hasPackage && hasFiles && hasReadme) return 0;
                    Loger.info("upgrade", string.Format("安装包结构不对 package={0} files={1} readme={2}", hasPackage, hasFiles, hasReadme));
                    return 1;
                }
            }
            catch (Exception ex)
            {
                Loger.info("upgrade", ex);
                return 2;
            }
        }

        /// <summary>下载目录内的完整路径，落在目录之外的文件名视为无效</summary>
        private static string PathInDownloadDir(string name)
        {
            // The trailing separator keeps a sibling folder such as "cache-versionzip2" from
            // passing the prefix test below.
            string baseDir = Path.GetFullPath(DownloadDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves "..", so a name like "../x.zip" ends up outside the folder and
            // is rejected; a rooted name also fails because Combine returns it unchanged.
            string full = Path.GetFullPath(Path.Combine(baseDir, name));
            if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new Exception("文件名无效：" + name);
            return full;
        }

        private static void TryDelete(string file)
        {
            try
            {
                if (File.Exists(file)) File.Delete(file);
            }
            catch (Exception ex) { Loger.info("upgrade", ex); }
        }

        private void btn_dl_cancel_Click(object sender, RoutedEventArgs e)
        {
            // Copied to a local so that the null check and Cancel act on the same instance.
            CancellationTokenSource cts = downloadCts;
            if (cts != null) cts.Cancel();
        }

        private void btn_dl_open_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selects the downloaded file when it still exists, otherwise opens the folder,
                // and does nothing when neither exists.
                if (!string.IsNullOrEmpty(downloadedFile) && File.Exists(downloadedFile))
                {
                    System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + downloadedFile + "\"");
                    return;
                }
                if (Directory.Exists(DownloadDir))
                    System.Diagnostics.Process.Start("explorer.exe", "\"" + DownloadDir + "\"");
            }
            catch (Exception ex) { Loger.info("upgrade", ex); }
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CancellationTokenSource cts = downloadCts;
            if (cts == null) return;
            // Asks only while a download is running; any answer but Yes keeps the window open, and
            // Yes cancels the token so Download unwinds through its catch and finally blocks.
            if (MessageBoxExt.Show(PepeLang.trans("正在下载版本包，关闭窗口会取消下载。确定关闭吗？"), PepeLang.trans("历史版本"), MessageBoxButton.YesNo, MessageBoxImage.Question, false, null, false, "", "", "") != MessageBoxResult.Yes)
            {
                e.Cancel = true;
                return;
            }
            cts.Cancel();
        }
    }
}
