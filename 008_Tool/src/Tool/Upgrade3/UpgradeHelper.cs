/*
 * Checks a server for a newer version of the main program and applies it inside the program's base
 * directory. The server address comes from the config file, and the local assembly version plus a
 * device code are sent with the request. When a newer version is reported and the user accepts, it
 * backs up the directory, deletes and downloads files according to a hash-based comparison with
 * the server's file list, and copies the backup back if a step fails. do_main runs everything
 * through its local run_upgrade function. The steps share static fields: newVersion, the two file
 * task lists, and the update_lst_download_ok flag that a background list task raises. Finally it
 * records the version in a cache tip file and starts res.exe with a flag telling whether a new
 * version is running.
 */
using DeviceId;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Tool.Upgrade3
{
    public static partial class UpgradeHelper
    {
        /// <summary>
        /// Tag passed as the first argument of every log call in this class.
        /// </summary>
        const string HELP_WORD = "upgrade";

        /// <summary>
        /// Finds the server base address without parsing the XML. It takes the first line
        /// containing key="plat-url", cuts it from " value" onward, and takes the first
        /// double-quoted run with a regex. For value="base/api/" the regex yields "base/api/, and
        /// the trims give base/api. The version-query path with three placeholders is then
        /// appended. It returns false for a missing file, a missing key or attribute, or any
        /// exception, and run_upgrade then skips the upgrade entirely.
        /// </summary>
        static bool load_cfg(out string cfgpath)
        {
            // Assigned first so the out parameter holds a defined value on every return path,
            // including the catch.
            cfgpath = string.Empty;
            try
            {
                // Plain concatenation, so this relies on BaseDirectory ending with a directory
                // separator.
                string path = AppDomain.CurrentDomain.BaseDirectory + "PhotoApp.exe.config";
                if (!File.Exists(path))
                {
                    Loger.info(HELP_WORD, ("配置文件缺失，跳过升级，将准备启动本地程序"));
                    return false;
                }
                var lines = File.ReadAllLines(path);
                // Only the first matching line is used, and the value attribute must sit on that
                // same line, since the file is read as text.
                var str_tmp = lines.FirstOrDefault(a => a.Contains("key=\"plat-url\""));
                if (string.IsNullOrWhiteSpace(str_tmp))
                {
                    Loger.info(HELP_WORD, ("配置文件缺失配置项，跳过升级，将准备启动本地程序"));

                    return false;
                }
                // The search includes the leading space, so the attribute must be separated from
                // what precedes it by whitespace, or index stays -1 and the upgrade is skipped.
                var index = str_tmp.IndexOf(" value");
                if (index == -1)
                {
                    Loger.info(HELP_WORD, ("配置文件缺失配置项，，跳过升级，将准备启动本地程序"));
                    return false;
                }
                var substr = str_tmp.Substring(index);
                // The pattern matches an opening quote plus everything up to the next quote, so
                // Trim('"') removes the opening quote that the match keeps.
                cfgpath = Regex.Match(substr, @"""[^""]+").Value.Trim().Trim('"').Trim();
                // Stripping slashes from both ends before appending avoids a doubled slash.
                // GetNewVersion fills the placeholders with the device code, the current version
                // and a random token.
                cfgpath = cfgpath.Trim('/').Trim('/') + "/update/version?regnum={0}&version={1}&r={2}";
                return true;
            }
            catch (Exception cr)
            {
                Loger.info(HELP_WORD, ("读取配置发生了异常,将跳过升级，准确启动本地程序：" + cr));
                return false;
            }

        }
        /// <summary>
        /// Runs the upgrade attempt, decides whether this launch counts as a new version, and then
        /// either starts res.exe, restarts it, or exits. Every delegate except
        /// action_upgrade_pct_ok is invoked with a null check. action_upgrade_pct_ok is called
        /// directly once the user has accepted an update, so it must not be null when an update can
        /// proceed.
        /// </summary>
        internal async static Task do_main(Action action_startapp, Func<UpgradeTipInfo, MessageBoxResult> action_tip_force, Func<UpgradeTipInfo, MessageBoxResult> action_tip_forcenot,
            Action<double, string> action_upgrade_pct_ok,
            Action<int, double> action_upgrade_downloadsize_getdone,
            Action action_getversion_failed,
            Action action_ver_isalready_new)
        {
            // Fills the exclusion lists used by CopyDirectory and check_files_to_upgrade, so it
            // has to run before run_upgrade. Each call appends, so the lists would hold duplicates
            // if do_main ran twice.
            init_path();

            await run_upgrade();

            // The tip file holds the last version name for which a launch was flagged as new.
            var cache_tip = AppDomain.CurrentDomain.BaseDirectory + @"cache\v.tip";
            StaticTool.CheckDir(cache_tip);

            if (!is_start_app_new && is_start_app_currisalreadynew)
            {
                //不需要升级，要确定是不是版本缓存文件里的，如果是，则，重新启动
                if (!File.Exists(cache_tip))
                {
                    is_start_app_new = true;
                }
                else
                {
                    var str = File.ReadAllText(cache_tip).Trim();
                    // newVersion is non-null here, because is_start_app_currisalreadynew is only
                    // set after the version request succeeded.
                    is_start_app_new = str != newVersion.versionName;
                }
            }
            if (is_start_app_new)
            {
                // Written only when the launch is flagged as new, so the tip tracks the latest
                // version that has been started.
                File.WriteAllText(cache_tip, newVersion.versionName);
            }
            
            // When the updater was started by the main program and nothing new is being launched,
            // it either restarts the program if no process with its name is running, or exits.
            if(Upgrade.App.is_start_from_photoapp)
            {
                //  应用内部启动，未更新时要检测是否需要重启应用
                if (!is_start_app_new)
                {
                    //确认app应用没有启动
                    var is_app_running = Process.GetProcessesByName("PhotoApp").Any();
                    if (!is_app_running)
				    {
                        Loger.info(HELP_WORD, ("应用内部调用，由于未执行升级或未升级成功，将重新启动主程序"));
                        //文件不存在，不能启动
                        if (!File.Exists(appFile2))
                        {
                            Loger.info(HELP_WORD, ("主程序启动文件缺失，无法启动！！"));
                            return;
                        }
                        // The last argument is the lowercase text of is_start_app_new. It is
                        // always "false" in this branch, because the branch is reached only when
                        // the flag is false.
                        Process.Start(appFile2, $"disabledelay lorrovex {is_start_app_new.ToString().ToLower()}");
                        Loger.info(HELP_WORD, ("成功启动了主程序；" + appFile));
                    }
                    else
                    {
                        Loger.info(HELP_WORD, ("应用内部调用，将退出"));
                        // Environment.Exit ends the process at once, so action_startapp and the
                        // normal launch below never run.
                        Environment.Exit(0);
                    }
                    return;
                }
            }
            // Invoked before the existence check, so the caller is notified even when the launch
            // then fails for a missing file.
            action_startapp?.Invoke();
            Loger.info(HELP_WORD, ("准备启动主程序"));
            //文件不存在，不能启动
            if (!File.Exists(appFile2))
			{
                Loger.info(HELP_WORD, ("主程序启动文件缺失，无法启动！"));
                return;
            }
            try
            {
                Loger.info(HELP_WORD, ("准备启动主程序"));
                // The same arguments as the restart path. Here the flag can be true after a
                // successful download or a first launch of a version.
                Process.Start(appFile2, $"disabledelay lorrovex {is_start_app_new.ToString().ToLower()}");

                Loger.info(HELP_WORD, ("成功启动了主程序；" + appFile));
            }
            catch (Exception ex)
            {
                Loger.info(HELP_WORD, ("启动主程序发生了异常；" + ex?.ToString()));
            }

            // Every return in this function hands control back to do_main's launch step. Only the
            // Environment.Exit calls after a declined prompt end the process.
            async Task run_upgrade()
            {
                string cfgpath = "";
                // On false, url_getversion stays empty and none of the version, prompt or file
                // steps run.
                bool cfgok = load_cfg(out cfgpath);

                if (!cfgok) return;

                url_getversion = cfgpath;

                //先获取版本 (on .NET 8 PhotoApp.exe is the launcher; the assembly with the version is PhotoApp.dll)
                var assemblyName = AssemblyName.GetAssemblyName(Path.ChangeExtension(appFile, ".dll"));
                Version version = assemblyName.Version;
                int[] version_arr = { version.Major, version.Minor, version.Build, version.Revision };
                var version_curr = String.Join(".", version_arr);
                //  把本地的版本号传给服务器，让服务器判断是否真的需要更新，而不是客户端自己判断
                newVersion = await GetNewVersion(version_curr);
                // null covers a failed request, an empty body, unreadable JSON, and a reply
                // without versionName or url.
                if (newVersion == null)
                {
                    Loger.info(HELP_WORD, ("新版本为空，将准备启动本地程序"));
                    action_getversion_failed?.Invoke();
                    return;
                }

                appDir = AppDomain.CurrentDomain.BaseDirectory;

                // From here appFile and appFile2 hold full paths under the base directory; the
                // launch step in do_main uses appFile2.
                appFile = Path.Combine(appDir, appFile);
                appFile2 = Path.Combine(appDir, appFile2);

                bool need_to_upgrade = false;
                if (File.Exists(appFile))
                {
                    //先读取当前程序的版本
                    try
                    {
                        need_to_upgrade = is_version_newer(newVersion.versionName, version_arr);
                        if (!need_to_upgrade)
                        {
                            is_start_app_currisalreadynew = true;
                            Loger.info(HELP_WORD, ("检测到本地版本已经是最新，不需要升级，将启动本地程序"));
                            action_ver_isalready_new?.Invoke();
                            return;
                        }
                        Loger.info(HELP_WORD, ("检测到本地版本为：" + version.ToString() + "，准备升级到：" + newVersion.versionName));
                    }
                    catch (Exception ex)
                    {
                        Loger.info(HELP_WORD, (ex.ToString()));
                        Loger.info(HELP_WORD, ("检测本地文件版本发生了异常，将尝试升级"));
                        need_to_upgrade = true;
                    }
                }
                else
                {
                    need_to_upgrade = false;
                    Loger.info(HELP_WORD, ("本地主程序不存在，将尝试升级"));
                }

                string str_readme = newVersion.versionInfo;
                string url_download_pre = "";
                // The file list is fetched and compared in the background while the user answers
                // the prompt. The result is not awaited. Completion is signalled only through
                // update_lst_download_ok, which the waiting loop below polls.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        // url_download_pre is a captured local written here and read after the
                        // flag is raised, when the package URL is built.
                        url_download_pre = newVersion.url.Trim().Trim('/').Trim('/');
                        // The random query value makes each request distinct so an intermediate
                        // cache is not served.
                        var file_lst = url_download_pre + "/files.txt?r=" + Guid.NewGuid().ToString().Replace("-", string.Empty);
                        var str_files = await GetFromUrl(file_lst);
                        // In simulate mode the downloaded list is replaced with a local copy.
                        if (is_simulate)
                        {
                            Loger.info(HELP_WORD, ("读取模拟升级文件列表"));
                            str_files = File.ReadAllText(@"D:\LORROVEX\萌拍机\发版3\1.4.5.2\files.txt");
                        }
                        // The list text goes through EncHelper.get_dec_str_safe before it is
                        // parsed as path,size,hash lines.
                        str_files = EncHelper.get_dec_str_safe(str_files);
                        task_hash_download_fromserver = new List<FileHashInfo>();
                        task_hash_del_fromlocal = new List<FileHashInfo>();
                        //get download filelist
                        check_files_to_upgrade(appDir, str_files, out task_hash_download_fromserver, out  task_hash_del_fromlocal);
                        // Both lists are also empty when the fetch or the parse failed, because
                        // check_files_to_upgrade then returns empty lists. The upgrade is
                        // therefore skipped after the prompt.
                        if (task_hash_download_fromserver.Count == 0 && task_hash_del_fromlocal.Count == 0)
                        {
                            Loger.info(HELP_WORD, ("不存在需要升级处理的文件，跳过更新。"));
                            return;
                        }
                        if (task_hash_del_fromlocal.Any())
                            Loger.info(HELP_WORD, ("计划删除文件：" + string.Join(",", task_hash_del_fromlocal.Select(b => b.FilePath))));

                        var download_size_tip_str = "";
                        int download_count = 0;
                        double megabytes = 0;
                        if (task_hash_download_fromserver.Any())
                        {
                            download_count = task_hash_download_fromserver.Count;
                            // Sizes are summed in bytes and converted to megabytes. For example, a
                            // total of 3,145,728 bytes gives 3.00.
                            megabytes = task_hash_download_fromserver.Sum(a => a.FileSize) / (1024.0 * 1024);
                            var download_size = megabytes.ToString("F2");
                            download_size_tip_str = DalmeroLang.trans_fmt("( {0} 个更新文件，大小 {1}M）", download_count, download_size);
                            Loger.info(HELP_WORD, ("计划下载文件：" + string.Join(",", task_hash_download_fromserver.Select(b => b.FilePath))));

                            // The counts are kept in statics and reported through the delegate,
                            // because the prompt already shown received zeros.
                            update_lst_download_filecount = download_count;
                            update_lst_download_sizelen_M = megabytes;
                            action_upgrade_downloadsize_getdone?.Invoke(update_lst_download_filecount, update_lst_download_sizelen_M);
                        }
                        else
                        {
                            Loger.info(HELP_WORD, ("没有需要下载的文件"));
                        }
                    }
                    finally
				    {
                        // Raised in finally so the waiting loop ends even when the fetch, the
                        // decode or the comparison throws.
                        update_lst_download_ok = true;
                    }
                });

                // force equal to 1 means the user must accept, otherwise the process exits without
                // launching anything.
                if (newVersion.force == 1)
                {
                    Loger.info(HELP_WORD, ("当前更新模式：强制更新"));
                    // download_count and sizeall are zero because the list comparison may still be
                    // running. Real figures come later through
                    // action_upgrade_downloadsize_getdone.
                    var rst = action_tip_force?.Invoke(new UpgradeTipInfo() {  versionName= newVersion.versionName,  download_count = 0, sizeall = 0, readme_str = str_readme });
                    // A null delegate gives a null result, which is not Yes, so forced mode then
                    // exits.
                    if (rst != MessageBoxResult.Yes)
                    {
                        Loger.info(HELP_WORD, ("强制更新模式下，用户退出了更新，将不启动程序"));
                        Environment.Exit(0);
                        return;
                    }
                    else Loger.info(HELP_WORD, ("强制更新模式下，用户确认了准备更新"));
                }
                else
                {
                    Loger.info(HELP_WORD, ("当前更新模式：非强制更新"));
                    var rst = action_tip_forcenot?.Invoke(new UpgradeTipInfo() { versionName = newVersion.versionName, download_count = 0, sizeall = 0, readme_str = str_readme });
                    // In optional mode, Yes continues, No returns and launches the installed
                    // version. Any other result, including null from a missing delegate, exits.
                    if (rst == MessageBoxResult.Yes)
                    {
                        Loger.info(HELP_WORD, ("非强制更新模式下，用户确认了准备更新"));
                    }
                    else if (rst == MessageBoxResult.No)
                    {
                        Loger.info(HELP_WORD, ("非强制更新模式下，用户确认了跳过更新，准确启动本地旧版程序"));
                        return;
                    }
                    else
                    {
                        Loger.info(HELP_WORD, ("强制更新模式下，用户退出了更新，将不启动程序"));
                        Environment.Exit(0);
                        return;
                    }
                }

                var upgrade_pct = 1.0;
                // Progress milestones: 1 after the prompt, 15 and 20 around the backup, 30 after
                // it, 35 after deletions, then 35 to 100 during downloads.
                action_upgrade_pct_ok(upgrade_pct, "");

                {
                    Loger.info(HELP_WORD, ("准备升级"));
                    // Snapshot of relative paths before any change. back_to_state uses it to
                    // delete files the failed attempt added. For example, D:\app\sub\a.dll with
                    // appDir D:\app\ becomes sub\a.dll.
                    var files_before_upgrade = Directory.GetFiles(appDir, "*.*", SearchOption.AllDirectories).Select(a => a.Replace(appDir, string.Empty).Trim('\\')).ToArray();

                    // Polls every 200 ms and blocks the current thread until the background list
                    // task has finished.
                    while (!update_lst_download_ok)
				    {
                        Thread.Sleep(200);
				    }
                    //没有需要升级处理的文件（或文件列表读取失败），跳过本次升级
                    if (task_hash_download_fromserver.Count == 0 && task_hash_del_fromlocal.Count == 0) return;
                    //准备关闭应用关联的进程
                    Loger.info(HELP_WORD, ("准备关闭应用关联的进程"));
                    // Kills the program's related processes so their files can be replaced.
                    var ok = forceCloseApp();
                    if (!ok)
				    {
                        Loger.info(HELP_WORD, ("关闭应用进程失败，导致无法升级更新，跳过本次升级。"));
                    }
                    ///保存旧版本状态
                    {
                        upgrade_pct = 15.0;
                        action_upgrade_pct_ok(upgrade_pct, "");
                        // The backup is a sibling folder named after appDir, a localized label and
                        // a yyyyMMddHHmmss timestamp.
                        var copy_dir = appDir.TrimEnd('\\') + "-" + DalmeroLang.trans("备份") + "-" + DateTime.Now.ToString("yyyyMMddHHmmss");
                        Loger.info(HELP_WORD, ("准备备份旧版软件目录：" + appDir + "到" + copy_dir));
                        ok = true;
                        // A folder with the same name would only exist from a run in the same
                        // second. It is cleared first, and a failure to clear it stops the upgrade
                        // before any file is touched.
                        if (Directory.Exists(copy_dir))
                        {
                            try
                            {
                                Directory.Delete(copy_dir, true);
                            }
                            catch (Exception ex)
                            {
                                Loger.info(HELP_WORD, ("备份目录时，删除目标目录异常：" + ex?.ToString()));
                                ok = false;
                            }
                        }
                        if (!ok)
                        {
                            return;
                        }
                        upgrade_pct = 20.0;
                        action_upgrade_pct_ok(upgrade_pct, "");
                        // Backup mode skips the user data prefixes and the log directory, so
                        // caches and logs are not duplicated. back_to_state therefore does not
                        // restore those folders.
                        ok = CopyDirectory(appDir, appDir, copy_dir, false, user_data_path_lst, user_data_dirname_lst);
                        if (!ok)
                        {
                            // A failed backup leaves the program directory unchanged, and the
                            // installed version is launched.
                            Loger.info(HELP_WORD, ("备份目录失败，跳过本次升级"));
                        }
                        else
                        {
                            Loger.info(HELP_WORD, ("成功备份了目录到：" + copy_dir));
                            upgrade_pct = 30.0;
                            action_upgrade_pct_ok(upgrade_pct, "");
                            bool update_local_ok = true;
                            {
                                var step_pct = 5;
                                var del_idx = 0;
                                // Deletions run before downloads, so files whose hash changed are
                                // removed first and then fetched again.
                                foreach (var f in task_hash_del_fromlocal)
                                {
                                    del_idx++;
                                    var del_path = Path.Combine(appDir, f.FilePath);
                                    try
                                    {
                                        //2.2 去掉只读属性
                                        FileAttributes attributes = File.GetAttributes(del_path);
                                        // File.Delete fails on a read-only file on Windows, so the
                                        // flag is cleared first.
                                        if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                        {
                                            attributes &= ~FileAttributes.ReadOnly; // 移除只读属性
                                            File.SetAttributes(del_path, attributes); // 应用修改后的属性
                                        }
                                        File.Delete(del_path);
                                    }
                                    catch (Exception ex)
                                    {
                                        Loger.info(HELP_WORD, ("删除本地文件时发生了异常：" + del_path + "，异常信息：" + ex.ToString()));
                                        update_local_ok = false;
                                        // Stops at the first failure, leaving later files in
                                        // place, and the backup is copied back below.
                                        break;
                                    }
                                    finally
                                    {
                                        var pctadd = StaticTool.RoundInt(step_pct * del_idx / (double)task_hash_del_fromlocal.Count);
                                        upgrade_pct = 40 + pctadd;
                                    }
                                }
                                // Progress is set to 35 after the deletion loop whatever happened
                                // inside it.
                                upgrade_pct = 30 + step_pct;
                                action_upgrade_pct_ok(upgrade_pct, "");
                            }

                            if (!update_local_ok)
                            {
                                Loger.info(HELP_WORD, ("删除本地文件发生了异常，跳过本次更新。"));
                                //尝试复原
                                Loger.info(HELP_WORD, ("准备恢复旧版本目录"));
                                // Copies changed files back from the backup and removes files that
                                // did not exist before the upgrade.
                                ok = back_to_state(copy_dir, appDir, files_before_upgrade);
                                if (!ok)
                                {
                                    return;
                                }
                                Loger.info(HELP_WORD, ("成功从" + copy_dir + "恢复了旧版本目录"));
                            }
                            else
                            {
                                //开始下载文件
                                {
                                    // The 65 points are split evenly across files. With 4 files
                                    // each is worth 16.25. Two finished files and a third at half
                                    // give (1 + 1 + 0.5) × 16.25 = 40.625, so progress is 75.625.
                                    var step_pct = 65;
                                    var pct_per_item = step_pct / (double)task_hash_download_fromserver.Count;
                                    // Keyed by relative path so each file keeps only its latest
                                    // fraction and repeated reports are not summed twice.
                                    var file_download_pct = new Dictionary<string, double>();
                                    // Package files are fetched from the list's base URL plus
                                    // /package/ plus each relative path.
                                    var downloadOk = await download_files_to_local(task_hash_download_fromserver, appDir, url_download_pre.Trim('/').Trim('/') + "/package/",
                                        new Action<string, double>((f, download_pct) =>
                                        {
                                            file_download_pct[f] = download_pct;
                                            var download_pct_sum = file_download_pct.Values.Sum() * pct_per_item;
                                            upgrade_pct = 35 + download_pct_sum;
                                            action_upgrade_pct_ok(upgrade_pct, "");
                                        })
                                        );
                                    if (!downloadOk)
                                    {
                                        Loger.info(HELP_WORD, ("升级下载文件的时候发生了错误，将跳过本次升级"));
                                        //尝试复原
                                        Loger.info(HELP_WORD, ("准备恢复旧版本目录"));
                                        // A failed or unverified download leaves a mix of old and
                                        // new files, so the backup is copied back.
                                        ok = back_to_state(copy_dir, appDir, files_before_upgrade);
                                        if (!ok)
                                        {
                                            return;
                                        }
                                        Loger.info(HELP_WORD, ("成功从" + copy_dir + "恢复了旧版本目录"));
                                        upgrade_pct = 100;
                                        action_upgrade_pct_ok(upgrade_pct, "");
                                        Thread.Sleep(300);
                                    }
                                    else
                                    {
                                        // This is the only place that marks a successful upgrade,
                                        // which makes the launch flag true and rewrites the tip
                                        // file.
                                        is_start_app_new = true;
                                        Loger.info(HELP_WORD, ("升级成功，将启动新版本程序"));
                                        upgrade_pct = 100;
                                        action_upgrade_pct_ok(upgrade_pct, "");
                                        Thread.Sleep(300);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Format string from load_cfg with three placeholders, set in run_upgrade before
        /// GetNewVersion uses it.
        /// </summary>
        static string url_getversion = "";
        /// <summary>
        /// Base directory of the program, set once the version request succeeds. Downloads and
        /// backups work relative to it.
        /// </summary>
        static string appDir = "";
        /// <summary>
        /// The main executable's file name. The .dll with the same name supplies the current
        /// version, and the name is made absolute in run_upgrade.
        /// </summary>
        static string appFile = "PhotoApp.exe";
        /// <summary>
        /// Executable that do_main launches after the upgrade attempt.
        /// </summary>
        static string appFile2 = "res.exe";
        /// <summary>
        /// Raised by the background list task and never reset. The main flow waits on it before
        /// using the task lists.
        /// </summary>
        static bool update_lst_download_ok = false;
        static int update_lst_download_filecount = 0;
        static double update_lst_download_sizelen_M = 0;
        /// <summary>
        /// Files missing or changed locally. It is filled by check_files_to_upgrade and downloaded
        /// in order.
        /// </summary>
        static List<FileHashInfo> task_hash_download_fromserver = new List<FileHashInfo>();
        /// <summary>
        /// Local files absent from the server list or with a different hash. They are deleted
        /// before downloading.
        /// </summary>
        static List<FileHashInfo> task_hash_del_fromlocal = new List<FileHashInfo>();
        /// <summary>
        /// Relative path prefixes of user data. They are left out of the backup and out of local
        /// hashing.
        /// </summary>
        static List<string> user_data_path_lst = new List<string>();
        /// <summary>
        /// Directory names skipped by CopyDirectory and by PackHelper's local scan.
        /// </summary>
        static List<string> user_data_dirname_lst = new List<string>();
        /// <summary>
        /// Prefixes removed from both the server and local lists, so matching files are never
        /// deleted or downloaded.
        /// </summary>
        static List<string> user_cfg_path_lst = new List<string>();
        /// <summary>
        /// True when the launched program should be treated as a newly installed version. It is
        /// passed to res.exe as the last argument.
        /// </summary>
        static bool is_start_app_new = false;
        /// <summary>
        /// Set when the server version is not newer than the local one. do_main then consults the
        /// tip file.
        /// </summary>
        static bool is_start_app_currisalreadynew = false;
        /// <summary>
        /// The server's reply. It is null until GetNewVersion succeeds.
        /// </summary>
        static NewVersionInfo newVersion = null;
        //模拟状态
        static bool is_simulate = false;
        static string appDirSimulate = @"D:\LORROVEX\萌拍机\发版3\1.4.5.2";


        /// <summary>
        /// 初始化 不需要复制的文件（归于用户调教数据的文件）
        /// </summary>
        static void init_path()
        {
            // The trailing backslash matters. As a file prefix, cache\ matches cache\a.bin but not
            // cache-md5\a.bin. CopyDirectory also compares directories as name plus backslash.
            user_data_path_lst.Add(@"cache\");
            user_data_path_lst.Add(@"cache-md5\");
            user_data_path_lst.Add(@"log\");
            user_data_path_lst.Add(@"cache-pho\");
            // This entry is nested. CopyDirectory's directory check only compares a single name
            // plus backslash, so this entry takes effect there through the file-prefix check on
            // each relative path.
            user_data_path_lst.Add(@"solu_assets\server\");
            user_data_path_lst.Add(@"cache-task\");

            // These entries mix folder prefixes and single file names. All are matched with
            // StartsWith against relative paths.
            user_cfg_path_lst.Add(@"cache-cfg\");
            user_cfg_path_lst.Add(@"cache-fname\");
            user_cfg_path_lst.Add(@"log.set");
            user_cfg_path_lst.Add(@"upgrade.exe");
            user_cfg_path_lst.Add(@"netstandard.dll");
            user_cfg_path_lst.Add(@"tool.device.dll");
            user_cfg_path_lst.Add(@"Newtonsoft.Json.dll");
            user_cfg_path_lst.Add(@"Shazzam.Shaders.dll");
            user_cfg_path_lst.Add(@"unins000.exe");
            user_cfg_path_lst.Add(@"unins000.dat");

            // Matched by whole directory name, not by prefix.
            user_data_dirname_lst.Add(@"log");
        }

        /// <summary>
        /// 还原备份（恢复旧版本）
        /// </summary>
        /// <param name="copy_dir"></param>
        /// <param name="appDir"></param>
        /// <param name="files_all_before_upgrade"></param>
        /// <returns></returns>
        public static bool back_to_state(string copy_dir, string appDir, string[] files_all_before_upgrade)
        {
            // The backup is copied over appDir in restore mode. A file missing in appDir reports a
            // LastWriteTime in the far past, so the comparison differs and the file is copied
            // without Length being read.
            Loger.info(HELP_WORD, ("准备恢复旧版本目录"));
            var copy_back_ok = CopyDirectory(copy_dir, copy_dir, appDir, true);
            if (!copy_back_ok)
            {
                Loger.info(HELP_WORD, ("恢复备份文件时失败，请手动恢复处理。"));
                return false;
            }
            // 文件比对，移除多的文件
            var files_before_upgrade = files_all_before_upgrade;
            // Rebuilt with the same relative-path form as the snapshot so the two arrays can be
            // compared directly.
            var files_new_after_upgrade = Directory.GetFiles(appDir, "*.*", SearchOption.AllDirectories).Select(a => a.Replace(appDir, string.Empty).Trim('\\')).ToArray();
            //3.去掉开始的文件列表  //4.剩下的
            var arr_need_to_del = files_new_after_upgrade.Except(files_before_upgrade).ToList();

            copy_back_ok = true;
            // The first failed delete stops the loop, and the method reports failure.
            foreach (var k in arr_need_to_del)
            {
                var path_del = Path.Combine(appDir, k);
                try
                {
                    File.Delete(path_del);
                }
                catch (Exception ex)
                {
                    copy_back_ok = false;
                    break;
                }
            }
            if (!copy_back_ok)
            {
                Loger.info(HELP_WORD, ("恢复备份文件时失败，请手动恢复处理。"));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Copies sourceDir recursively into destinationDir. Relative paths are measured from
        /// sourceDirInit, which stays the same through the recursion. With skipFileSame true, a
        /// file is copied only when its last-write time or length differs, and no exclusion applies
        /// to files. With skipFileSame false, every file is copied unless its relative path starts
        /// with an entry of not_copy_lst_filepre. Any exception or failed subdirectory returns
        /// false, which can leave a partial copy.
        /// </summary>
        public static bool CopyDirectory(string sourceDirInit,
            string sourceDir, string destinationDir,
            bool skipFileSame = false,
            List<string> not_copy_lst_filepre = null,
            List<string> user_data_dirname_lst = null)
        {
            try
            {
                // Null lists become empty so the Any and Contains checks below need no null guard.
                if(not_copy_lst_filepre == null) not_copy_lst_filepre = new List<string>();
                if(user_data_dirname_lst == null) user_data_dirname_lst = new List<string>();
                if (!Directory.Exists(sourceDir))
                {
                    Loger.info(HELP_WORD, ("源目录不存在,无法执行备份：" + sourceDir));
                    return false;
                }

                // 创建目标目录（如果不存在）  
                if (!Directory.Exists(destinationDir))
                {
                    Directory.CreateDirectory(destinationDir);
                }

                // 获取源目录中的所有文件  
                string[] files = Directory.GetFiles(sourceDir);
                foreach (string file in files)
                {
                    string fileName = Path.GetFileName(file);
                    string destFile = Path.Combine(destinationDir, fileName);

                    // 复制文件到目标目录  

                    if (skipFileSame)
                    {
                        FileInfo sourceFileInfo = new FileInfo(file);
                        FileInfo destFileInfo = new FileInfo(destFile);

                        // A missing destination file reports a LastWriteTime in the far past, so
                        // it differs and the file is copied without Length being read.
                        if (sourceFileInfo.LastWriteTime != destFileInfo.LastWriteTime ||  ! (sourceFileInfo.Length == destFileInfo.Length))
                        {
                            File.Copy(file, destFile, true);
                        }
                    }
                    else
                    {
                        // For example, with sourceDirInit D:\app\ the file D:\app\cache\a.bin
                        // becomes cache\a.bin, which matches the cache\ prefix and is skipped.
                        var path_rel = file.Replace(sourceDirInit, string.Empty).Trim('\\').Trim('\\');
                        if (not_copy_lst_filepre.Any(a=>path_rel.StartsWith(a)))
                        {
                            continue;
                        }
                        File.Copy(file, destFile, true);
                    }
                }

                // 获取源目录中的所有子目录  
                string[] directories = Directory.GetDirectories(sourceDir);
                foreach (string subDir in directories)
                {
                    string dirName = Path.GetFileName(subDir);
                    // A name match skips the whole subtree, whatever its depth under this folder.
                    if(user_data_dirname_lst.Contains(dirName))
					{
                        continue;
					}
                    var dir_rel = subDir.Replace(sourceDirInit, string.Empty).Trim('\\').Trim('\\');
                    // An exact comparison against one folder name, so only single-level entries
                    // such as log\ can skip a directory here.
                    if (not_copy_lst_filepre.Any(a => a == dirName + @"\"))
					{
                        continue;
					}
                    string destSubDir = Path.Combine(destinationDir, dirName);
                    // 递归复制子目录  
                    var ok = CopyDirectory(sourceDirInit, subDir, destSubDir, skipFileSame, not_copy_lst_filepre);
                    if (!ok)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info(HELP_WORD, ("备份目录时发生了异常：" + ex?.ToString()));
                return false;
            }
        }
        /// <summary>
        /// Kills every running process whose name matches one of the listed names. A failed Kill is
        /// logged and skipped, so false comes only from an exception outside the per-process try.
        /// </summary>
        static bool forceCloseApp()
        {
            try
            {
                var lst_proc_name = new string[] { "tool.load", "tool.msg", "PhotoApp", "PhotoApp.Page","img2vd" };
                foreach (var proc_name in lst_proc_name)
                {
                    var procs_to_force = Process.GetProcessesByName(proc_name);
                    if (procs_to_force.Length > 0)
                    {
                        foreach (var p in procs_to_force)
                        {
                            try
                            {
                                p.Kill();
                            }
                            catch (Exception ex)
                            {
                                Loger.info(HELP_WORD, ("关闭进程(" + p.ProcessName + ")时发生了异常：" + ex?.ToString()));
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info(HELP_WORD, (ex));
                return false;
            }

        }
        /// <summary>
        /// Downloads the files one after another. Each file's path is checked to stay inside
        /// dirSave before it is written. Each result is checked against the list's size and MD5,
        /// compared case-insensitively. The first failure returns false, and an empty or null list
        /// returns true at once.
        /// </summary>
        private async static Task<bool> download_files_to_local(List<FileHashInfo> hash_download_fromserver, string dirSave, string downloadPre,
            Action<string, double> action_after_downpct)
        {
            if (hash_download_fromserver == null || hash_download_fromserver.Count == 0) return true;
            try
            {
                foreach (var f in hash_download_fromserver)
                {
                    // Windows separators in list paths become URL separators.
                    var url_from = downloadPre + f.FilePath.Replace("\\", "/");
                    if (!is_inside_dir(dirSave, f.FilePath))
                    {
                        Loger.info(HELP_WORD, ("文件路径超出程序目录，无法下载：" + f.FilePath));
                        return false;
                    }
                    var path_target = Path.Combine(dirSave, f.FilePath);
                    bool ok = false;
                    if (!is_simulate)
					{
                        url_from = url_from + "?r=" + Guid.NewGuid().ToString().Replace("-", string.Empty);
                        ok = await DownloadFileAsync(url_from, path_target, new Action<double>((download_pct) =>
                        {
                            action_after_downpct?.Invoke(f.FilePath, download_pct);
                        }));
                    }
                    else
					{
                        // In simulate mode the file is copied from the package folder under the
                        // local simulation directory.
                        url_from = Path.Combine(appDirSimulate, @"package", path_target.Replace(appDir, string.Empty));
                        File.Copy(url_from, path_target, true);
                        Thread.Sleep(200);
                        ok = true;
					}
                    // Runs only after a successful transfer. A size or hash mismatch counts as a
                    // failed download.
                    if (ok && (new FileInfo(path_target).Length != f.FileSize || !string.Equals(PackHelper.GetFileMd5(path_target), f.HashValue, StringComparison.OrdinalIgnoreCase)))
                    {
                        Loger.info(HELP_WORD, ("下载的文件与文件列表的大小或校验值不符：" + f.FilePath));
                        ok = false;
                    }
                    if (!ok) return false;
                    // Reports 1 after each verified file so its share reaches 100 even when no
                    // Content-Length arrived.
                    action_after_downpct?.Invoke(f.FilePath, 1);
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info(HELP_WORD, ex);
                return false;
            }
        }
        /// <summary>
        /// Makes up to three attempts, with a one-second pause before each retry and a new
        /// HttpClient each time. It streams the body in 8192-byte chunks. FileMode.Create truncates
        /// any partial file from a failed attempt.
        /// </summary>
        public static async Task<bool> DownloadFileAsync(string url, string outputFilePath, Action<double> action_download_pct_change)
        {
            try
            {
                StaticTool.CheckDir(outputFilePath);
                //尝试3次，失败了，我们就直接放弃
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        if (i > 0)
                        {
                            Loger.info(HELP_WORD, ("1秒后将重试下载文件：" + url));
                            Thread.Sleep(1000);
                        }

                        using (var client = new HttpClient())
                        {
                            using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                            {
                                // A non-success status throws and counts as a failed attempt in
                                // the inner catch.
                                response.EnsureSuccessStatusCode();

                                var totalBytes = response.Content.Headers.ContentLength;

                                using (var streamToReadFrom = await response.Content.ReadAsStreamAsync())
                                {
                                    using (Stream streamToWriteTo = new FileStream(outputFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                                    {
                                        long totalRead = 0;
                                        byte[] buffer = new byte[8192];
                                        bool isMoreToRead = true;

                                        do
                                        {
                                            int read = await streamToReadFrom.ReadAsync(buffer, 0, buffer.Length);
                                            if (read == 0)
                                            {
                                                isMoreToRead = false;
                                            }
                                            else
                                            {
                                                await streamToWriteTo.WriteAsync(buffer, 0, read);

                                                totalRead += read;
                                                //只有让第一次进来的才报告状态
                                                if (i == 0)
                                                {
                                                    if (action_download_pct_change != null)
                                                    {
                                                        if (totalBytes != null && totalBytes.Value > 0)
                                                        {
                                                            // Fraction of the declared length. For example, 4096
                                                            // of 16384 bytes gives 0.25. Nothing is reported
                                                            // when the header is missing or zero.
                                                            var percentage = (totalRead * 1.0) / (totalBytes.Value * 1.0);
                                                            action_download_pct_change?.Invoke(percentage);
                                                        }
                                                    }
                                                }
                                            }
                                        } while (isMoreToRead);
                                    }
                                }
                            }
                        }
                        //只有让第一次进来的才报告状态
                        if (i == 0)
                        {
                            action_download_pct_change?.Invoke(1);
                        }
                        Loger.info(HELP_WORD, ("成功下载了文件：" + url));
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Loger.info(HELP_WORD, ("下载文件" + url + "到本地" + outputFilePath + "发生了异常：" + ex?.ToString()));
                    }
                }
                // Reached only after three failed attempts.
                return false;
            }
            catch (Exception ex)
            {
                Loger.info(HELP_WORD, (ex));
                return false;
            }
        }

        /// <summary>
        /// Compares the server list with local files by relative path. Server-only files are
        /// downloaded. Local-only files are deleted. Files in both with a different hash are
        /// deleted and downloaded again. For example, with server a.dll h1 and b.dll h2, and local
        /// a.dll h1, b.dll h3 and c.dll, b.dll is downloaded, and b.dll and c.dll are deleted.
        /// </summary>
        static void check_files_to_upgrade(string appDir, string str_files, out List<FileHashInfo> files_download_fromserver, out List<FileHashInfo> files_del_fromlocal)
        {
            files_download_fromserver = new List<FileHashInfo>();
            files_del_fromlocal = new List<FileHashInfo>();
            try
            {
                var dict_in_local = new Dictionary<string, string>();
                if (!Directory.Exists(appDir) || string.IsNullOrWhiteSpace(str_files)) return;
                //filename filesize hash 
                var lines = Regex.Split(str_files, @"\r\n");
                if (lines.Length == 0) return;
                List<FileHashInfo> files_in_servedr = new List<FileHashInfo>();

                foreach (var line in lines)
                {
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }
                    var arr_words = line.Split(',');
                    // A path containing a comma gives more than three fields, so that line is
                    // ignored.
                    if (arr_words.Length != 3)
                    {
                        continue;
                    }
                    if (!is_inside_dir(appDir, arr_words[0]))
                    {
                        Loger.info(HELP_WORD, ("文件路径超出程序目录，已忽略：" + arr_words[0]));
                        continue;
                    }
                    // A non-numeric size makes int.Parse throw. The catch logs it and both out
                    // lists stay empty, so nothing is upgraded.
                    files_in_servedr.Add(new FileHashInfo() { HashValue = arr_words[2], FileSize = int.Parse( arr_words[1]), FilePath = arr_words[0] });
                }

                var files_in_local = PackHelper.GetAllFilesWithHash(appDir, user_data_path_lst.Select(a=>Path.Combine(appDir,a)).ToList(), user_data_dirname_lst);
                // Local paths are made relative to match the server list's format before
                // comparing.
                files_in_local = files_in_local.Select(a => new FileHashInfo() { FilePath = a.FilePath.Replace(appDir,string.Empty).Trim('\\'), FileSize = a.FileSize, HashValue = a.HashValue }).ToList();

                files_in_local = files_in_local.Where(a => !user_cfg_path_lst.Any(b => a.FilePath.StartsWith(b))).ToList();
                files_in_servedr = files_in_servedr.Where(a => !user_cfg_path_lst.Any(b => a.FilePath.StartsWith(b))).ToList();




                //3 各找出缺少的文件列表
                var filenames_in_server = files_in_servedr.Select(a => a.FilePath).Distinct().ToList();
                var filenames_in_local = files_in_local.Select(a => a.FilePath).Distinct().ToList();

                // Except also removes duplicates, so each path appears once in these name lists.
                var filenames_only_in_server = filenames_in_server.Except(filenames_in_local).ToList();
                var filenames_only_in_local = filenames_in_local.Except(filenames_in_server).ToList();


                files_download_fromserver = files_in_servedr.Where(a => filenames_only_in_server.Contains(a.FilePath)).ToList();
                files_del_fromlocal = files_in_local.Where(a => filenames_only_in_local.Contains(a.FilePath)).ToList();

                //4.求交集 
                var filenames_in_server_and_local = filenames_in_server.Intersect(filenames_in_local).ToList();
                // For a path listed twice on the server, First uses the earliest entry's hash.
                var files_to_update = files_in_local.Where(a =>
                    filenames_in_server_and_local.Contains(a.FilePath) && files_in_servedr.First(b => b.FilePath == a.FilePath).HashValue != a.HashValue
                ).ToList();
                //删除旧的，然后下载新的
                if (files_to_update.Any()) files_del_fromlocal.AddRange(files_to_update);
                // The server entries for changed files are appended so their new size and hash are
                // used for verification.
                var files_to_update_update = files_in_servedr.Where(a => files_to_update.Any(b => b.FilePath == a.FilePath)).ToList();
                if (files_to_update_update.Any()) files_download_fromserver.AddRange(files_to_update_update);
            }
            catch (Exception ex)
            {
                Loger.info(HELP_WORD, (ex));
            }
        }

        static bool is_version_newer(string vernameNew, int[] version_old_arr)
        {
            if (string.IsNullOrWhiteSpace(vernameNew) || version_old_arr == null) return false;
            if (version_old_arr.Length != 4) return false;
            try
            {
                var version_new_arr = vernameNew.Split('.').Select(a => int.Parse(a)).ToArray();
                //长度也不一致，无法对比
                if (version_new_arr.Length != 4) return false;
                for (int i = 0; i < 4; i++)
                {
                    //高位只要比旧版本高出一级数值便认为可能可更新
                    if (version_new_arr[i] > version_old_arr[i])
                    {
                        return true;
                    }
                    //反之
                    else if (version_new_arr[i] < version_old_arr[i])
                    {
                        return false;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Loger.info(HELP_WORD, (ex));
                return false;
            }
        }

        static bool IsNetOk()
        {
            return true;
        }

        /// <summary>
        /// Rejects empty or rooted paths and resolves ".." with GetFullPath, so ..\x.dll ends
        /// outside the base and fails. The appended separator stops a base D:\app from accepting
        /// D:\app2\x.dll.
        /// </summary>
        private static bool is_inside_dir(string baseDir, string relPath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(relPath) || Path.IsPathRooted(relPath)) return false;
                var root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                var full = Path.GetFullPath(Path.Combine(root, relPath));
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the body, or an empty string on any failure, so callers test for blank text
        /// instead of catching exceptions.
        /// </summary>
        async static Task<string> GetFromUrl(string url)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    try
                    {
                        Loger.info(HELP_WORD, ("请求版本信息：" + url));
                        HttpResponseMessage response = await client.GetAsync(url);
                        response.EnsureSuccessStatusCode();

                        string responseBody = await response.Content.ReadAsStringAsync();
                        Loger.info(HELP_WORD, ("请求到数据：" + responseBody));
                        return responseBody;
                    }
                    catch (HttpRequestException)
                    {
                        return string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.info(HELP_WORD, (ex));
                return string.Empty;
            }
        }


        private async static Task<NewVersionInfo> GetNewVersion(string version_curr)
        {
            NewVersionInfo outVersionInfo;
            try
            {
                // The device code combines machine name, processor, motherboard and system drive
                // identifiers via DeviceIdBuilder, passed through ToFixedLength(6).
                string dcode = new DeviceIdBuilder()
                     .AddMachineName()
                     .AddProcessorId()
                     .AddMotherboardSerialNumber()
                     .AddSystemDriveSerialNumber().ToString().ToFixedLength(6);

                // The placeholders from load_cfg are filled with the device code, the current
                // version and a random token without dashes.
                var responseBody = await GetFromUrl(string.Format(url_getversion, dcode, version_curr, Guid.NewGuid().ToString().Replace("-", string.Empty)));
                if (string.IsNullOrWhiteSpace(responseBody)) return null;
                outVersionInfo = JsonConvert.DeserializeObject<NewVersionInfo>(responseBody);
                // A reply without versionName or url is treated as no version. A JSON null body
                // throws here and also yields null through the catch.
                var ok = !string.IsNullOrWhiteSpace(outVersionInfo.versionName) && !string.IsNullOrWhiteSpace(outVersionInfo.url);
                if (ok) return outVersionInfo;
                return null;
            }
            catch (Exception ex)
            {
                Loger.info(HELP_WORD, (ex));
                return null;
            }
        }

        /// <summary>
        /// Reads one value from JSON text with a case-insensitive regex instead of a parser. The
        /// match runs from "key": up to the next comma, and the text after the first colon is
        /// trimmed of quotes and spaces. For "force":1, with key force, the result is 1. No match
        /// or any exception gives an empty string.
        /// </summary>
        static string Get_Key_Value(string responseBody, string key)
        {
            try
            {
                Match match = Regex.Match(responseBody, @"""" + key + @""":[^,]+", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    var index = match.Value.IndexOf(":") + 1;
                    string result = match.Value.Substring(index).Trim('"').Trim();
                    return result;
                }
                else
                    return string.Empty;
            }
            catch (Exception ex)
            {
                Loger.info(HELP_WORD, (ex));
                return string.Empty;
            }
        }
    }

  
}
