/*
 * Loads, caches and saves application settings as indented JSON files under the base directory's
 * cache-cfg\prtsolu-uv folder, with one file per profile id. Managers come either from
 * get_instance, which keeps one per id in a static dictionary, or from the lazily created Instance
 * for the "default" profile. Settings reads lazily through LoadSettings, which falls back to a
 * fresh AppSettings and turns relative image paths absolute. SaveSettings writes the file, stops
 * the queue helpers and printer client, copies the file over default.json, reloads Instance, calls
 * CheckService for the current mode, and clears the cache so the next read comes from disk.
 */
namespace Demo.BadgePrint.WPF
{
    using System;
    using System.IO;
    using System.Drawing.Imaging;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    public class AppSettingsManager
    {
        /// <summary>
        /// Manager returned by Instance. It is not stored in inst_dict, so get_instance("default")
        /// yields a different object with its own cache over the same default.json.
        /// </summary>
        private static AppSettingsManager _instance;
        private static readonly object _lock = new object();
        private readonly string _settingsFilePath;
        private AppSettings _currentSettings;
        /// <summary>
        /// One manager per profile id, created on first request and kept for the process lifetime.
        /// </summary>
        static Dictionary<string, AppSettingsManager> inst_dict = new Dictionary<string, AppSettingsManager>();
        /// <summary>
        /// A null or blank id maps to "default", so get_instance() and get_instance("  ") return
        /// the same manager; get_instance("shopA") works on cache-cfg\prtsolu-uv\shopA.json.
        /// </summary>
        public static AppSettingsManager get_instance(string cfgid="")
        {
            if ( string.IsNullOrWhiteSpace( cfgid ) )
            {
                cfgid = "default";
            }
            if ( inst_dict.ContainsKey( cfgid ) )
            {
                return inst_dict[ cfgid ];
            }
            else
            {
                inst_dict[ cfgid ] = new AppSettingsManager( cfgid );
                return inst_dict[ cfgid ];
            }
        }
        /// <summary>
        /// Profile id that names the JSON file; set once in the constructor.
        /// </summary>
        string curr_cfg_id = string.Empty;
        /// <summary>
        /// Only computes the file path; nothing is read until Settings or LoadSettings is first
        /// called.
        /// </summary>
        private AppSettingsManager(string cfgid="")
        {
            if (string.IsNullOrWhiteSpace(cfgid))
            {
                cfgid = "default";
            }
            this.curr_cfg_id = cfgid;

            // 配置文件路径
            _settingsFilePath = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\prtsolu-uv",
                this.curr_cfg_id + ".json" );

            // CheckDirUv receives the file path, not the folder; SaveSettings calls it again
            // before each write.
            StaticToolUv.CheckDirUv( _settingsFilePath );
        }

        /// <summary>
        /// Double-checked locking creates the "default" manager once; the inner null check stops
        /// two threads that both passed the outer check from creating two managers.
        /// </summary>
        public static AppSettingsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AppSettingsManager();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// 获取当前配置设置（如果不存在则返回默认设置）
        /// </summary>
        public AppSettings Settings
        {
            get
            {
                // The cache is null before the first read and after every successful SaveSettings,
                // so those reads reload from disk.
                if (_currentSettings == null)
                {
                    _currentSettings = LoadSettings();
                }
                return _currentSettings;
            }
        }
        /// <summary>
        /// 重置配置设置
        /// </summary>
        public void ResetSettings()
        {
            // Drops any unsaved in-memory changes by rereading the file, or by falling back to
            // defaults if it is missing.
            _currentSettings = LoadSettings();
        }
        /// <summary>
        /// 配置文件路径
        /// </summary>
        public string SettingsFilePath => _settingsFilePath;

        /// <summary>
        /// 从文件加载配置，如果文件不存在则返回默认配置
        /// </summary>
        public AppSettings LoadSettings()
        {
            try
            {
                // A missing file, a null deserialization result (for a file containing just null)
                // or any read or parse exception all lead to a fresh AppSettings below; those
                // defaults are not written to disk here.
                if (File.Exists(_settingsFilePath))
                {
                    string json = File.ReadAllText(_settingsFilePath, System.Text.Encoding.UTF8);
                    AppSettings settings = JsonConvert.DeserializeObject<AppSettings>(json);

                    if (settings != null)
                    {
                        // The loaded object is cached as well as returned, so calling LoadSettings
                        // directly also replaces what Settings returns.
                        _currentSettings = settings;
                        PathRelToAb( settings.MainWindow );
                        return settings;
                    }
                }
            }
            catch (Exception ex)
            {
                LogerUv.error( ex );
            }

            _currentSettings = new AppSettings();
            PathRelToAb( _currentSettings.MainWindow );

            return _currentSettings;
        }

        private void PathRelToAb(MainWindowSettings _currentSettings)
        {
            // 扩展：图片文件路径 相对路径 绝对路径处理
            if ( !string.IsNullOrWhiteSpace( _currentSettings.UserImagePath ) )
            {
                if ( !_currentSettings.UserImagePath.Contains( @":" ) )
                {
                    var a_img = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, _currentSettings.UserImagePath );
                    if ( System.IO.File.Exists( a_img ) )
                        _currentSettings.UserImagePath = a_img;
                }
            }
            if ( !string.IsNullOrWhiteSpace( _currentSettings.TemplateImagePath ) )
            {
                if ( !_currentSettings.TemplateImagePath.Contains( @":" ) )
                {
                    var a_img = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, _currentSettings.TemplateImagePath );
                    if ( System.IO.File.Exists( a_img ) )
                        _currentSettings.TemplateImagePath = a_img;
                }
            }
        }

        /// <summary>
        /// 保存配置设置到文件
        /// </summary>
        public bool SaveSettings(AppSettings settings = null)
        {
            try
            {
                // A passed object replaces the cache; with null the current cache is saved as it
                // is.
                if (settings != null)
                {
                    // 更新当前缓存的设置
                    _currentSettings = settings;
                }

                // Right after a previous save has cleared the cache, SaveSettings() with no
                // argument returns false here unless Settings has been read in between.
                if (_currentSettings == null)
                {
                    return false;
                }

                // 序列化配置
                string json = JsonConvert.SerializeObject( this._currentSettings );

                // 写入文件（格式化JSON以便人类阅读）
                json = this.FormatJson( json );
                StaticToolUv.CheckDirUv( this._settingsFilePath );
                System.IO.File.WriteAllText( this._settingsFilePath, json, System.Text.Encoding.UTF8);

                // Instance (profile "default") is used whatever profile this manager holds. Each
                // null check lets the save go on when that queue helper or client has not been
                // created.
                var inst = AppSettingsManager.Instance;
                if ( inst != null )
                {
                    // 先关闭 - 再重新开启服务
                    var sett1 = inst.GetMainWindowSettings();
                    if ( Demo.BadgePrint.WPF.Tool.QueuePrintHelper_Auto.instance != null )
                        Demo.BadgePrint.WPF.Tool.QueuePrintHelper_Auto.instance.Service_StopAll();
                    if ( Demo.BadgePrint.WPF.Tool.QueuePrintHelper_Manual.instance != null )
                        Demo.BadgePrint.WPF.Tool.QueuePrintHelper_Manual.instance.Service_StopAll();
                    var clsInst = PrinterClientManager.Instance;
                    if (clsInst != null)
                    {
                        clsInst.Disconnect();
                    }
                }

                // Whatever profile was saved, its file is also copied over default.json (unless it
                // already is that file), so the parameterless Instance (profile "default") then
                // reloads from it and sees the latest saved values.
                var path_cur = System.AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\prtsolu-uv\default.json";
                StaticToolUv.CheckDirUv( path_cur );
                // FullName normalizes both paths, so saving the default profile itself skips the
                // copy; File.Copy onto its own source path would throw IOException.
                if ( ( new FileInfo( this._settingsFilePath ) ).FullName != ( new FileInfo( path_cur ) ).FullName )
                    File.Copy( this._settingsFilePath, path_cur, true );
                Instance.ResetSettings();
                // ModeAuto comes from this manager's just-saved cache, not from the Instance that
                // was reloaded above.
                if ( _currentSettings.MainWindow.ModeAuto )
                    Demo.BadgePrint.WPF.Tool.QueuePrintHelper_Auto.CheckService();
                else
                    Demo.BadgePrint.WPF.Tool.QueuePrintHelper_Manual.CheckService();
                // Clears the cache so the next Settings read reloads the file and applies
                // PathRelToAb again.
                _currentSettings = null;
                return true;
            }
            catch ( Exception ex )
            {
                // Steps after the failing one are skipped. For example, if the write fails, the
                // services are not stopped and default.json is not touched.
                LogerUv.error( ex );
                return false;
            }
        }
        /// <summary>
        /// 保存打印机ip配置
        /// </summary>
        public bool SavePrinterSettings(string ipAddress, int port)
        {
            // Each Settings access goes through the lazy getter. LastConnectedTime is set to the
            // local time of this save.
            Settings.Printer.IpAddress = ipAddress;
            Settings.Printer.Port = port;
            Settings.Printer.LastConnectedTime = DateTime.Now;
            return SaveSettings();
        }

        /// <summary>
        /// Same as the two-argument overload, but also stores the heartbeat flag.
        /// </summary>
        public bool SavePrinterSettings(string ipAddress, int port, bool enableHeartbeat)
        {
            Settings.Printer.IpAddress = ipAddress;
            Settings.Printer.Port = port;
            Settings.Printer.EnableHeartbeat = enableHeartbeat;
            Settings.Printer.LastConnectedTime = DateTime.Now;
            return SaveSettings();
        }

        /// <summary>
        /// 获取打印机配置
        /// </summary>
        public PrinterSettings GetPrinterSettings()
        {
            return Settings.Printer;
        }

        /// <summary>
        /// 保存主窗体打印配置
        /// </summary>
        public bool SaveMainWindowSettings(string templateImagePath, string userImagePath,
                                          string channelType, string channel, bool printWhite, BadgeLocationSettings[] badgeLocations,
                                          string mm_wd = "", string mm_ht = "", bool mode_auto = false, int upload_type = 0)
        {
            // Passes saveipport as false, so the stored PrintIP, PrintPort and EnableUV keep their
            // current values.
            return this.SaveMainWindowSettings_Common( templateImagePath, userImagePath,
                 channelType, channel, printWhite, badgeLocations, false,
                 "", "" ,false,
                 mm_wd, mm_ht, mode_auto, upload_type );
        }

        /// <summary>
        /// 保存主窗体打印配置
        /// </summary>
        public bool SaveMainWindowSettings(string templateImagePath, string userImagePath,
                                          string channelType, string channel, bool printWhite, BadgeLocationSettings[] badgeLocations,
                                          string ip, string port, bool enableUv,
                                          string mm_wd, string mm_ht, bool mode_auto = false, int upload_type = 0)
        {
            // Passes saveipport as true, so the IP, port and UV flag are overwritten along with
            // the other fields.
            return this.SaveMainWindowSettings_Common( templateImagePath, userImagePath,
                channelType, channel, printWhite, badgeLocations, true, ip, port,enableUv,
                mm_wd, mm_ht, mode_auto, upload_type );
        }

        /// <summary>
        /// 保存主窗体打印配置
        /// </summary>
        public bool SaveMainWindowSettings_Common(string templateImagePath, string userImagePath,
                                          string channelType, string channel, bool printWhite, BadgeLocationSettings[] badgeLocations, 
                                          bool saveipport=false, string ip = "", string port = "", bool enableUv = false,
                                          string mm_wd = "", string mm_ht = "", bool mode_auto = false, int upload_type = 0)
        {
            // Each call copies both images to new GUID-named files in cache-cfg. With a fresh GUID
            // the destination differs from the source, so both copies run, and nothing in this
            // method deletes earlier copies. A null or missing source path throws out of this
            // method, because only SaveSettings catches exceptions.
            var dir1 = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "cache-cfg" );
            var path_1 = Path.Combine( dir1, $"uv.templt_{Guid.NewGuid().ToString()}.png" );
            var path_2 = Path.Combine( dir1, $"uv.photo_{Guid.NewGuid().ToString()}.png" );
            StaticToolUv.CheckDirUv( path_1 );
            if ( ( new FileInfo( templateImagePath ) ).FullName != ( new FileInfo( path_1 ) ).FullName )
            {
                File.Copy( templateImagePath, path_1, true );
                templateImagePath = path_1;
            }
            if ( ( new FileInfo( userImagePath ) ).FullName != ( new FileInfo( path_2 ) ).FullName )
            {
                File.Copy( userImagePath, path_2, true );
                userImagePath = path_2;
            }

            var root_dir = AppDomain.CurrentDomain.BaseDirectory;
            templateImagePath = templateImagePath.Replace( root_dir, string.Empty );
            userImagePath = userImagePath.Replace( root_dir, string.Empty );

            Settings.MainWindow.TemplateImagePath = templateImagePath;
            Settings.MainWindow.UserImagePath = userImagePath;
            Settings.MainWindow.ChannelType = channelType;
            Settings.MainWindow.Channel = channel;
            Settings.MainWindow.PrintWhite = printWhite;
            // A null array is stored as an empty one, so the saved JSON holds [] rather than null.
            Settings.MainWindow.BadgeLocations = badgeLocations ?? new BadgeLocationSettings[0];
            if ( saveipport )
            {
                Settings.MainWindow.PrintIP = ip;
                Settings.MainWindow.PrintPort = port;
                Settings.MainWindow.EnableUV = enableUv;
            }
            Settings.MainWindow.MM_Wd = mm_wd;
            Settings.MainWindow.MM_Ht = mm_ht;
            Settings.MainWindow.ModeAuto = mode_auto;
            Settings.MainWindow.UploadType = upload_type;
            // A successful save clears the cache; LoadSettings then refills it from the file just
            // written, with absolute image paths.
            var de = this.SaveSettings();

            if ( de )
            {
                var setdt = this.LoadSettings();
            }

            return de;
        }

        /// <summary>
        /// 获取主窗体配置
        /// </summary>
        public MainWindowSettings GetMainWindowSettings()
        {
            // PathRelToAb runs on every call; paths that are already absolute contain a colon and
            // are left as they are.
            var inst = Settings;
            this.PathRelToAb( inst.MainWindow );
            return inst.MainWindow;
        }

        /// <summary>
        /// 重置为默认配置
        /// </summary>
        public void ResetToDefault()
        {
            // Goes through the full save sequence, so it also stops the queue helpers, disconnects
            // the printer client and overwrites default.json.
            _currentSettings = new AppSettings();
            SaveSettings();
        }

        /// <summary>
        /// 格式化JSON字符串（使其更易读）
        /// </summary>
        private string FormatJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return json;

            // Single-pass pretty-printer that adds a newline and two spaces per nesting level
            // outside string literals. {"a":[1,2]} becomes lines "{", "  \"a\": [", "    1,", "
            // 2", "  ]", "}". An empty {} becomes "{", a line of two spaces, then "}".
            var sb = new System.Text.StringBuilder();
            int indent = 0;
            bool inString = false;
            bool escapeNext = false;

            foreach (char c in json)
            {
                // The character after a backslash is copied unchanged, so an escaped quote inside
                // a string does not end it.
                if (escapeNext)
                {
                    sb.Append(c);
                    escapeNext = false;
                    continue;
                }

                if (c == '\\')
                {
                    sb.Append(c);
                    escapeNext = true;
                    continue;
                }

                // Quotes toggle the string state; inside strings every character, including braces
                // and commas, is copied unchanged.
                if (c == '"')
                {
                    inString = !inString;
                    sb.Append(c);
                    continue;
                }

                if (inString)
                {
                    sb.Append(c);
                    continue;
                }

                switch (c)
                {
                    case '{':
                    case '[':
                        sb.Append(c);
                        sb.AppendLine();
                        indent++;
                        sb.Append(new string(' ', indent * 2));
                        break;

                    // Indent drops before the closing bracket is written so it lines up with its
                    // opener; the serializer's balanced output brings indent back to zero at the
                    // end.
                    case '}':
                    case ']':
                        sb.AppendLine();
                        indent--;
                        sb.Append(new string(' ', indent * 2));
                        sb.Append(c);
                        break;

                    case ',':
                    sb.Append(c);
                        sb.AppendLine();
                        sb.Append(new string(' ', indent * 2));
                        break;

                    case ':':
                    sb.Append(c);
                        sb.Append(' ');
                        break;

                    // Whitespace outside strings is dropped; the serializer's default compact
                    // output has none there.
                    default:
                        if (!char.IsWhiteSpace(c))
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// 获取配置文件信息
        /// </summary>
        public string GetSettingsInfo()
        {
            // Returns path, size in bytes and last write time (local) as three lines of text, or a
            // one-line not-found message containing the path.
            var fileInfo = new FileInfo(_settingsFilePath);
            if (fileInfo.Exists)
            {
                return $"配置文件: {_settingsFilePath}\n" +
                      $"文件大小: {fileInfo.Length} 字节\n" +
                      $"最后修改: {fileInfo.LastWriteTime}";
            }
            return $"配置文件不存在: {_settingsFilePath}";
        }
    }
}
