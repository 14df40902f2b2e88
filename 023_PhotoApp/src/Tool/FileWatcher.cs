/*
 * Watches one directory for files that appear or change and, once a set number of them have stayed
 * untouched for a set time, publishes their full paths as one ListenFileChanged message.
 * StartListenDir copies a WatchInfo into static fields and builds a FileSystemWatcher whose
 * Changed, Created and Renamed events go to OnListDirChanged. It also starts a background thread
 * running CheckFileReady. The event handler stamps each matching top-level file in
 * FileLastChangeTime with the current time. The polling thread picks entries that have been idle
 * long enough, removes them and publishes them. Both sides share the dictionary, its lock and the
 * CheckFileReady_Going flag.
 */
using Newtonsoft.Json;
using PhotoApp.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Policy;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Shapes;

namespace PhotoApp.Tool
{
    /// <summary>
    /// 监听文件的增加和修改
    /// </summary>
    public static class FileWatcher
    {
        private static FileSystemWatcher watcher = new FileSystemWatcher();
        /// <summary>
        /// Number of idle files that must build up before a batch is published, and also the batch
        /// size; zero makes CheckFileReady return at once, so nothing is ever published.
        /// </summary>
        private static UInt32 watchFileCount = 0;
        private static string dirToListen = "";
        private static string fileEndWith = "";
        private static bool fileMovingFromListen = false;
        private static string dirToPut = "";
        private static Thread? thread_checkfile = null;
        /// <summary>
        /// Set by OnListDirChanged while it updates the dictionary, so the polling loop skips a
        /// round instead of scanning in the middle of an update.
        /// </summary>
        private static bool CheckFileReady_Going = false;

        /// <summary>
        /// Maps each watched file's full path to the time of its latest event; an entry counts as
        /// ready once that time is more than FileUnChangeMillSecs in the past.
        /// </summary>
        private static Dictionary<string, DateTime> FileLastChangeTime = new Dictionary<string, DateTime >();
        private static object FileLastChangeTime_locker = new object();
        private static UInt32 FileUnChangeMillSecs = 2000;

        public static bool StartListenDir(WatchInfo wInfo)
        {
            try
            {
                // Stops events from the previous watcher before the settings are overwritten, so
                // the old directory no longer reaches the handler.
                if(watcher != null&& watcher.EnableRaisingEvents) watcher.EnableRaisingEvents = false;

                dirToListen = wInfo.watch_dir;
                fileEndWith = wInfo.watch_file_endwith ?? "";
                FileUnChangeMillSecs = wInfo.watch_still_millsec;
                watchFileCount = wInfo.watch_filecount;


                watcher = new FileSystemWatcher();
                watcher.IncludeSubdirectories = true;

                watcher.Path = dirToListen;
                watcher.Changed += OnListDirChanged;
                watcher.Created += OnListDirChanged;
                watcher.Renamed += OnListDirChanged;

                watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName |
                               NotifyFilters.Attributes |
                               NotifyFilters.Size |
                               NotifyFilters.LastWrite |
                               NotifyFilters.CreationTime;
                
                // This later assignment is the one that holds: only files directly inside
                // dirToListen raise events, which matches the depth check in OnListDirChanged.
                watcher.IncludeSubdirectories = false;


                // Begin watching.
                watcher.EnableRaisingEvents = true;
                GC.KeepAlive(watcher);

                // Any earlier polling thread is aborted, with its errors ignored, before a fresh
                // one starts with the new settings.
                if(thread_checkfile!=null)
                {
                    try
                    {
                        thread_checkfile.Abort();
                        thread_checkfile = null;
                    }
                    catch (Exception){}
                }



                thread_checkfile = new Thread(CheckFileReady);
                // Background thread, so it does not keep the process alive on exit.
                thread_checkfile.IsBackground = true;
                thread_checkfile.Start();

                return true;
            }
            catch (Exception ex)
            {
                Loger.error("启动目录监控时发生了异常：" + ex.Message);
                return false;
            }
        }

        public static bool StopListenDir()
        {
            try
            {
                if (thread_checkfile != null)
                {
                    thread_checkfile.Abort();
                    thread_checkfile = null;
                }

                if (watcher != null && watcher.EnableRaisingEvents) watcher.EnableRaisingEvents = false;
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        private static void CheckFileReady()
        {
            if (watchFileCount == 0) return;

            Loger.info("文件就绪检测恢复，开始检测新文件");

            while (true)
            {
                try
                {
                    System.Threading.Thread.Sleep(300);

                    if (CheckFileReady_Going) continue;


                    // Example: with FileUnChangeMillSecs at 2000, files last touched 2.5 s, 3 s
                    // and 1 s ago give two candidates; paths whose file no longer exists are left
                    // out.
                    var aa_lst = FileLastChangeTime.Where(b => File.Exists(b.Key) &&  (DateTime.Now - b.Value).TotalMilliseconds > FileUnChangeMillSecs).ToList();
                    // Waits until at least watchFileCount files are ready; with a count of 2 and
                    // only one ready file, nothing happens this round.
                    if (aa_lst.Count < watchFileCount) continue;

                    // Exactly watchFileCount entries are taken, in the dictionary's enumeration
                    // order; any extra ready files wait for a later round.
                    var listentmp = aa_lst.Take((int)watchFileCount).ToList();
                    // Removing them under the lock keeps them from being published twice; a new
                    // event for the same path adds it back with a fresh time.
                    lock (FileLastChangeTime_locker)
                    {
                        foreach (var itm in listentmp)
                        {
                            FileLastChangeTime.Remove(itm.Key);
                        }
                    }

                    MsgManager.PublishMsgAsyn(PubMsgType.ListenFileChanged, new  List<string>( listentmp.Select(a => a.Key)));

                    // Pause after each published batch before scanning again.
                    System.Threading.Thread.Sleep(2000);
                }
                catch (Exception ex)
                {
                    Loger.error("检测监控文件是否可用时发生了异常：" + ex.Message);
                    // A short pause after an error keeps a repeating failure from spinning the
                    // loop.
                    System.Threading.Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// Returns true only for a non-blank path to an existing file that can be opened for
        /// reading at that moment; every exception maps to false.
        /// </summary>
        private static bool FileCanOpen(string FilePath)
        {
            if (string.IsNullOrWhiteSpace(FilePath)) return false;
            if (!File.Exists(FilePath)) return false;

            try
            {
                using (File.OpenRead(FilePath))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void OnListDirChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                CheckFileReady_Going = true;
                if (!string.IsNullOrWhiteSpace(fileEndWith))
                {
                    // Case-insensitive suffix match, so a filter of .JPG also accepts a.jpg; a
                    // blank filter lets every path through.
                    if (!e.FullPath.ToLower().EndsWith(fileEndWith.ToLower())) return;
                }

                // Strips the watched directory from the path and splits the rest on backslashes.
                // Example: when watching C:\in, C:\in\a.jpg leaves one part and is recorded, while
                // C:\in\sub\a.jpg leaves two parts and is ignored.
                string[] files = e.FullPath.Replace(dirToListen, "").Split('\\').Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                if (files.Length > 1) return;

                lock (FileLastChangeTime_locker)
                {
                    // Each event overwrites the time, so a file that is still being written keeps
                    // restarting its idle period.
                    FileLastChangeTime[e.FullPath] = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Loger.error("检测目录发生变化时时发生了异常：" + ex.Message);
            }
            finally
            {
                // Cleared even when the handler returns early or throws, so the polling loop is
                // never left paused.
                CheckFileReady_Going = false;
            }

        }


    }
}
