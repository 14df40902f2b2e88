/*
 * Downloads remote or local files into target paths, keeps the Qiniu download and upload domains
 * configured, and routes extended UI event names to their handlers. ConfigureQiniuDomains stores
 * normalized domains in static fields under qiniu_domain_locker and writes the upload settings to
 * a key:value text file. download_from_url decides between a local copy, an already valid file, a
 * path cached in url_localfile_dict, or a fresh download. A fresh download goes through
 * DownloadFileAsync, which rewrites Qiniu URLs to the access domain and makes up to three attempts
 * through a temporary file. EVENT_event_ext is a separate string dispatcher whose handlers mostly
 * return nothing.
 */
using PhotoApp.ModelsServer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {
        /// <summary>
        /// Checks an existing file for signs that it is broken and deletes it if so. Image
        /// extensions must decode through System.Drawing with a positive width and height. Video
        /// extensions need at least 8 readable bytes, audio extensions at least 4, and any other
        /// extension a non-zero length. A missing file is left alone and nothing is logged.
        /// </summary>
        private static void check_to_delete_unlivadfile(string toLocalPath)
        {
            if (File.Exists(toLocalPath))
            {
                // The extension is lower-cased so that upper-case names such as a .JPG file take
                // the same case as their lower-case forms.
                string extension = Path.GetExtension(toLocalPath).ToLower();
                bool invalid = false;
                try
                {
                    switch (extension)
                    {
                        case ".jpg":
                        case ".jpeg":
                        case ".png":
                        case ".gif":
                        case ".bmp":
                            // Decoding the whole image is the check here: a truncated or corrupt
                            // image normally throws, and the catch below turns that into invalid.
                            using (FileStream stream = new FileStream(toLocalPath, FileMode.Open, FileAccess.Read))
                            {
                                using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
                                {
                                    if (image.Width <= 0 || image.Height <= 0)
                                    {
                                        invalid = true;
                                    }
                                }
                            }
                            break;
                        case ".mp4":
                        case ".avi":
                        case ".mov":
                            // Only the length is tested: the 8 header bytes are read but their
                            // contents are never compared, so any file of 8 bytes or more passes.
                            using (FileStream fileStream = new FileStream(toLocalPath, FileMode.Open, FileAccess.Read))
                            {
                                byte[] header = new byte[8];
                                if (fileStream.Read(header, 0, header.Length) < header.Length)
                                {
                                    invalid = true;
                                }
                            }
                            break;
                        case ".mp3":
                        case ".wav":
                            // The same length-only test with 4 bytes for audio files: a 3-byte
                            // file is invalid, a 4-byte file passes.
                            using (FileStream fileStream = new FileStream(toLocalPath, FileMode.Open, FileAccess.Read))
                            {
                                byte[] header = new byte[4];
                                if (fileStream.Read(header, 0, header.Length) < header.Length)
                                {
                                    invalid = true;
                                }
                            }
                            break;
                        default:
                            {
                                // Every extension not listed above, including files with no
                                // extension, only has to be non-empty.
                                FileInfo fileInfo = new FileInfo(toLocalPath);
                                if (fileInfo.Length == 0L)
                                {
                                    invalid = true;
                                }
                                break;
                            }
                    }
                }
                catch
                {
                    // Any failure while opening or decoding, such as a locked file or an
                    // undecodable image, counts as invalid, so the file is deleted rather than the
                    // exception escaping.
                    invalid = true;
                }
                if (!invalid)
                {
                    return;
                }
                // Deletion goes through StaticTool.Try_Delete, whose boolean result only picks
                // which log line is written. The caller finds out whether the file survived by
                // testing File.Exists afterwards.
                if (StaticTool.Try_Delete(toLocalPath))
                {
                    Loger.info("检测到了本地的无效文件，因此将它删除,删除成功：" + toLocalPath);
                }
                else
                {
                    Loger.error("检测到了本地的无效文件，因此将它删除,但是删除失败：" + toLocalPath);
                }
            }
        }

        /// <summary>
        /// Sets the domain used to rewrite downloads and the global upload domain with its on/off
        /// flag. Both domains are normalized first, so empty or unparsable input is stored as an
        /// empty string, and that disables the matching feature.
        /// </summary>
        internal static void ConfigureQiniuDomains(string accessDomain, string globalUploadDomain, bool globalUploadEnabled)
        {
            accessDomain = NormalizeQiniuAccessDomain(accessDomain);
            globalUploadDomain = NormalizeQiniuAccessDomain(globalUploadDomain);
            // The comparison and the three assignments run under one lock, so the fields are never
            // seen half updated while another thread reconfigures. The config file is also written
            // inside the lock, so two concurrent calls cannot interleave their writes.
            lock (qiniu_domain_locker)
            {
                // When all three values already match, with domains compared case-insensitively,
                // the method returns before rewriting the file and before logging. Repeated calls
                // with the same settings therefore cost only the normalization.
                if (string.Equals(qiniu_access_domain_normal, accessDomain, StringComparison.OrdinalIgnoreCase) && string.Equals(qiniu_upload_global_domain, globalUploadDomain, StringComparison.OrdinalIgnoreCase) && qiniu_upload_global_enabled == globalUploadEnabled)
                {
                    return;
                }
                qiniu_access_domain_normal = accessDomain;
                qiniu_upload_global_domain = globalUploadDomain;
                qiniu_upload_global_enabled = globalUploadEnabled;
                WriteQiniuGlobalUploadDomain(globalUploadDomain, globalUploadEnabled);
            }
            // The logged upload route uses the same rule as WriteQiniuGlobalUploadDomain: the
            // global domain is used only when the flag is on and the domain is non-empty. Enabled
            // with an empty domain logs the normal upload node.
            Loger.info("download", "七牛域名职责已配置：下载访问域名=" + (string.IsNullOrWhiteSpace(accessDomain) ? "<空>" : accessDomain) + "；国际上传加速域名=" + (string.IsNullOrWhiteSpace(globalUploadDomain) ? "<空>" : globalUploadDomain) + "；QnglobalCdnEnable=" + (globalUploadEnabled ? 1 : 0) + "；实际上传线路=" + ((!(globalUploadEnabled && !string.IsNullOrWhiteSpace(globalUploadDomain))) ? "普通上传节点" : "QnaGlobalDomain"));
        }

        /// <summary>
        /// Rewrites only the GlobalUpHost and use-global-upload-domain entries of the upload config
        /// file and keeps every other line as it was. Any I/O or encoding error is logged and
        /// swallowed, so configuration continues even if the file cannot be written.
        /// </summary>
        private static void WriteQiniuGlobalUploadDomain(string globalUploadDomain, bool globalUploadEnabled)
        {
            try
            {
                // The path is built from the application base directory, so it does not change
                // with the process working directory.
                string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "api", "Qiniu", "domain.upload.txt");
                // A missing file starts as an empty list, and both keys are then appended. The
                // file is read and written with Encoding.Default so existing lines round-trip in
                // the same system code page.
                List<string> lines = (File.Exists(configPath) ? File.ReadAllLines(configPath, Encoding.Default).ToList() : new List<string>());
                // The file stores a bare host, optionally with a port, rather than the normalized
                // URL. An empty domain writes the key with an empty value.
                SetQiniuUploadConfig(ref lines, "GlobalUpHost", GetQiniuHost(globalUploadDomain));
                int useGlobalUpload;
                if (globalUploadEnabled && !string.IsNullOrWhiteSpace(globalUploadDomain))
                {
                    useGlobalUpload = 1;
                }
                else
                {
                    useGlobalUpload = 0;
                }
                // Stored as 1 or 0: 1 only when the flag is on and a domain exists, so a consumer
                // of the file never gets 1 without a host.
                SetQiniuUploadConfig(ref lines, "use-global-upload-domain", useGlobalUpload);
                // CheckDir is called on the file path before writing, so the api/Qiniu folder is
                // in place when File.WriteAllLines runs on a fresh install.
                FileNameHelper.CheckDir(configPath);
                File.WriteAllLines(configPath, lines, Encoding.Default);
            }
            catch (Exception e)
            {
                Loger.error("写入七牛国际上传加速配置失败：" + e);
            }
        }

        /// <summary>
        /// Upserts one key:value line. The first line that starts with the key and a colon,
        /// compared case-insensitively, is replaced in place and later duplicates are left
        /// untouched. If none matches, the line is appended at the end.
        /// </summary>
        private static void SetQiniuUploadConfig(ref List<string> lines, string key, object value)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                // The colon is part of the prefix, so a key that merely begins with another key's
                // text does not match it: use-global-upload-domain-x does not match
                // use-global-upload-domain.
                if (lines[i].StartsWith(key + ":", StringComparison.OrdinalIgnoreCase))
                {
                    // The value is formatted with its ToString, so the int 1 writes as key:1 and
                    // an empty string writes as key: with nothing after the colon.
                    lines[i] = key + ":" + value;
                    return;
                }
            }
            lines.Add(key + ":" + value);
        }

        /// <summary>
        /// Turns a domain into the form the upload file expects. An absolute URI yields its
        /// Authority, which is the host alone on a default port or host:port otherwise, for example
        /// host:8443. Anything else is returned trimmed of spaces and slashes, and null becomes an
        /// empty string.
        /// </summary>
        private static string GetQiniuHost(string domain)
        {
            Uri uri;
            return (!Uri.TryCreate(domain, UriKind.Absolute, out uri)) ? (domain ?? string.Empty).Trim().Trim('/') : uri.Authority;
        }

        internal static string NormalizeQiniuAccessDomain(string domain)
        {
            // The trailing slash is removed before the scheme test so that input of only slashes
            // becomes empty and hits the early return.
            domain = (domain ?? string.Empty).Trim().TrimEnd('/');
            if (string.IsNullOrWhiteSpace(domain))
            {
                return string.Empty;
            }
            if (!domain.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !domain.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                domain = "https://" + domain;
            }
            // GetLeftPart(UriPartial.Authority) drops the path, query and fragment and keeps a
            // non-default port, so two inputs that differ only in path normalize to the same
            // string.
            return (!Uri.TryCreate(domain, UriKind.Absolute, out var uri)) ? string.Empty : uri.GetLeftPart(UriPartial.Authority).TrimEnd('/');
        }

        /// <summary>
        /// Reports whether an absolute URL points at either configured Qiniu host. A relative or
        /// malformed URL is never treated as a Qiniu URL. The fields are read without taking
        /// qiniu_domain_locker.
        /// </summary>
        private static bool IsQiniuAccessUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return false;
            }
            return IsSameHost(uri, qiniu_access_domain_normal) || IsSameHost(uri, qiniu_upload_global_domain);
        }

        /// <summary>
        /// Compares only the host part: scheme and port are ignored, so http and https links to the
        /// same host both match. An empty domain never matches.
        /// </summary>
        private static bool IsSameHost(Uri source, string domain)
        {
            return !string.IsNullOrWhiteSpace(domain) && Uri.TryCreate(domain, UriKind.Absolute, out var domainUri) && string.Equals(source.Host, domainUri.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Moves a URL onto another domain and keeps its path, query and fragment. Only the scheme,
        /// host and port are taken from the target. If either side does not parse, or the target is
        /// blank, the source URL is returned unchanged.
        /// </summary>
        private static string ReplaceQiniuAccessDomain(string sourceUrl, string targetDomain)
        {
            if (string.IsNullOrWhiteSpace(targetDomain) || !Uri.TryCreate(sourceUrl, UriKind.Absolute, out var sourceUri) || !Uri.TryCreate(targetDomain, UriKind.Absolute, out var targetUri))
            {
                return sourceUrl;
            }
            UriBuilder uriBuilder = new UriBuilder(sourceUri);
            uriBuilder.Scheme = targetUri.Scheme;
            uriBuilder.Host = targetUri.Host;
            // UriBuilder treats port -1 as the scheme default, so a target on default https
            // produces a URL with no explicit port even when the source carried one.
            uriBuilder.Port = (targetUri.IsDefaultPort ? (-1) : targetUri.Port);
            return uriBuilder.Uri.AbsoluteUri;
        }

        /// <summary>
        /// Builds the list of URLs that DownloadFileAsync cycles through. In the code shown it
        /// always holds exactly one entry: the URL moved onto the normal access domain when it
        /// points at either Qiniu host, otherwise the URL as given. A file stored through the
        /// global upload domain is therefore fetched from the access domain.
        /// </summary>
        private static List<string> GetQiniuDownloadUrls(string sourceUrl)
        {
            List<string> urls = new List<string>();
            // The access domain must be non-empty for the rewrite, because a URL may match only
            // the global upload host while the access domain is unset, and rewriting it onto an
            // empty domain would leave it unchanged anyway.
            if (IsQiniuAccessUrl(sourceUrl) && !string.IsNullOrWhiteSpace(qiniu_access_domain_normal))
            {
                urls.Add(ReplaceQiniuAccessDomain(sourceUrl, qiniu_access_domain_normal));
            }
            else
            {
                urls.Add(sourceUrl);
            }
            return urls;
        }

        /// <summary>
        /// Makes sure toLocalPath holds the file named by imgurl and returns whether it exists
        /// afterwards. A non-http source is copied as a local file. An http source is downloaded,
        /// reused from a valid existing file, or copied from a path recorded in url_localfile_dict.
        /// Because DownloadFileAsync returns nothing, success is always judged by File.Exists on
        /// the target.
        /// </summary>
        internal static bool download_from_url(string imgurl, string toLocalPath, bool skipWhenExists = true, bool watchNetwork = true)
		{
			bool result;
			// A null, empty or whitespace URL fails at once without touching the disk.
			if (string.IsNullOrWhiteSpace(imgurl))
			{
				result = false;
			}
			else if (!imgurl.ToLower().StartsWith("http"))
			{
				// Any value that does not start with http, compared case-insensitively, so https
				// too counts as remote, is treated as a local path and resolved through the same
				// FileNameHelper normalization as the target.
				string absolutePath = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(imgurl, ""));
				FileNameHelper.CheckDir(toLocalPath);
				// The copy happens only when the source exists and resolves to a different path
				// than the target, compared case-insensitively. Copying a file onto itself, or
				// from a missing source, logs a failure and returns false.
				if (File.Exists(absolutePath) && absolutePath.ToLower() != FileNameHelper.absolutePath(FileNameHelper.GetFmtName(toLocalPath, "")).ToLower())
				{
					File.Copy(absolutePath, toLocalPath, true);
					result = true;
				}
				else
				{
					Loger.info("download", "文件下载失败：" + imgurl);
					result = false;
				}
			}
			else
			{
				try
				{
					// The target is normalized to an absolute path first, so the cache dictionary
					// and the File.Exists checks all see the same form of the path.
					toLocalPath = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(toLocalPath, ""));
					FileNameHelper.CheckDir(toLocalPath);
					// With skipWhenExists false, any existing file is deleted and a fresh download
					// is forced, bypassing both the validity check and the URL cache.
					if (!skipWhenExists)
					{
						if (File.Exists(toLocalPath))
						{
							StaticTool.Try_Delete(toLocalPath);
						}
						Loger.info("download", "开始下载：" + imgurl);
						DownloadFileAsync(imgurl, toLocalPath, watchNetwork);
						// The URL is recorded against this path before checking whether the file
						// arrived, so an entry can point to a missing file. The cache lookup below
						// checks that with File.Exists before it uses an entry.
						lock (url_localfile_dict_locker)
						{
							url_localfile_dict[imgurl] = toLocalPath;
						}
						Loger.info("download", "--------完成下载：" + imgurl + "，到目录：" + toLocalPath);
						if (File.Exists(toLocalPath))
						{
							result = true;
						}
						else
						{
							Loger.info("download", "--------完成下载后不存在：" + imgurl + "，到目录：" + toLocalPath);
							result = false;
						}
					}
					else
					{
						// A broken leftover, such as a zero-byte or undecodable image, is deleted
						// here, so the existence test on the next line only accepts files that
						// passed the checks.
						check_to_delete_unlivadfile(toLocalPath);
						if (File.Exists(toLocalPath) && skipWhenExists)
						{
							result = true;
						}
						else
						{
							// Reached only when the target is missing after validation. If the
							// same URL was downloaded earlier to another path, that copy is reused
							// instead of going back to the network.
							if (url_localfile_dict.ContainsKey(imgurl))
							{
								string cachedPath = url_localfile_dict[imgurl];
								// A cached path whose file has since gone falls through to a new
								// download to the current target, and the cache entry is then
								// pointed at it.
								if (File.Exists(cachedPath))
								{
									if (!File.Exists(toLocalPath))
									{
										// A plain File.Copy without overwrite: the target was just
										// confirmed missing, and if it appears meanwhile the copy
										// throws and the catch returns false. The cache entry
										// keeps pointing at the original file.
										File.Copy(cachedPath, toLocalPath);
										result = true;
									}
									else
									{
										// When the target exists at this point, it is deleted and
										// downloaded again rather than trusted, because it
										// appeared after the validity check.
										StaticTool.Try_Delete(toLocalPath);
										Loger.info("download", "开始下载.：" + imgurl);
										DownloadFileAsync(imgurl, toLocalPath, watchNetwork);
										lock (url_localfile_dict_locker)
										{
											url_localfile_dict[imgurl] = toLocalPath;
										}
										Loger.info("download", "--------完成下载.：" + imgurl + "，到目录：" + toLocalPath);
										if (File.Exists(toLocalPath))
										{
											result = true;
										}
										else
										{
											Loger.info("download", "--------完成下载后不存在--：" + imgurl + "，到目录：" + toLocalPath);
											result = false;
										}
									}
								}
								else
								{
									Loger.info("download", "开始下载..：" + imgurl);
									DownloadFileAsync(imgurl, toLocalPath, watchNetwork);
									lock (url_localfile_dict_locker)
									{
										url_localfile_dict[imgurl] = toLocalPath;
									}
									Loger.info("download", "--------完成下载..：" + imgurl + "，到目录：" + toLocalPath);
									if (File.Exists(toLocalPath))
									{
										result = true;
									}
									else
									{
										Loger.info("download", "--------完成下载后不存在---：" + imgurl + "，到目录：" + toLocalPath);
										result = false;
									}
								}
							}
							else
							{
								// A URL that was never downloaded in this process goes to the
								// network directly. Every download branch ends with the same
								// record-then-check order.
								Loger.info("download", "开始下载...：" + imgurl);
								DownloadFileAsync(imgurl, toLocalPath, watchNetwork);
								lock (url_localfile_dict_locker)
								{
									url_localfile_dict[imgurl] = toLocalPath;
								}
								Loger.info("download", "--------完成下载...：" + imgurl + "，到目录：" + toLocalPath);
								if (File.Exists(toLocalPath))
								{
									result = true;
								}
								else
								{
									Loger.info("download", "--------完成下载后不存在-：" + imgurl + "，到目录：" + toLocalPath);
									result = false;
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Any exception from the path helpers, the copy or the download is logged
					// twice, once as a short message and once with the full exception, and
					// reported as false, so callers never see it thrown.
					Loger.info("download", "下载异常：" + imgurl + ":" + ex.Message);
					Loger.error(ex);
					result = false;
				}
			}
			return result;
		}

        /// <summary>
        /// Downloads url into outputFilePath synchronously and returns nothing. It makes up to
        /// three attempts, each staged in its own temporary file that is moved into place only
        /// after passing the checks. Attempts 0 and 2 use ResourceHelper.curl_get and attempt 1
        /// uses HttpClient, and each runs under TimeoutHelper with http_timeout_sec as the limit. A
        /// failed run leaves no output file from this call, because any existing one is deleted
        /// first.
        /// </summary>
        public static void DownloadFileAsync(string url, string outputFilePath, bool watchNetwork = true)
        {
            // When the skip-download-file flag is in Loger.lns_all, the method returns before
            // deleting anything, so an existing output file stays in place and is not checked.
            if (Loger.lns_all.Contains("skip-download-file"))
            {
                return;
            }
            if (File.Exists(outputFilePath))
            {
                StaticTool.Try_Delete(outputFilePath);
            }
            FileNameHelper.CheckDir(outputFilePath);
            // -1 marks the timeout as not yet loaded. It is read from the download-timeout-sec
            // common setting once per process with a default of 60, and a negative parsed value
            // also falls back to 60, so -5 becomes 60 and 90 stays 90.
            if (http_timeout_sec == -1)
            {
                http_timeout_sec = StaticTool.ValInt(CfgHelper.GetCommonSetVal("download-timeout-sec", "60"));
                if (http_timeout_sec < 0)
                {
                    http_timeout_sec = 60;
                }
            }
            // The stopwatch starts before the first attempt and is stopped only on success, so the
            // time passed to Step_Watch_Network includes failed attempts and the one-second pauses
            // between them.
            Stopwatch stopwatch = Stopwatch.StartNew();
            stopwatch.Restart();
            List<string> qiniuDownloadUrls = GetQiniuDownloadUrls(url);
            for (int i = 0; i < 3; i++)
            {
                // With the one-entry list from GetQiniuDownloadUrls, every attempt uses the same
                // URL. The modulo indexing would cycle through several entries: with two entries,
                // attempts 0, 1 and 2 would use entries 0, 1 and 0.
                string currentUrl = ((qiniuDownloadUrls.Count == 1) ? qiniuDownloadUrls[0] : qiniuDownloadUrls[i % qiniuDownloadUrls.Count]);
                try
                {
                    // Retries wait one second first. The log text differs only when the URL
                    // changed from the previous attempt, so with one URL each retry logs the plain
                    // retry message.
                    if (i > 0)
                    {
                        if (!string.Equals(currentUrl, qiniuDownloadUrls[(i - 1) % qiniuDownloadUrls.Count], StringComparison.OrdinalIgnoreCase))
                        {
                            Loger.error("下载主线路失败，1秒后切换备用线路：" + currentUrl);
                        }
                        else
                        {
                            Loger.error("1秒后将重试下载文件：" + currentUrl);
                        }
                        Thread.Sleep(1000);
                    }
                    Loger.info("准备下载文件：" + currentUrl + ",连接超时秒数：" + http_connect_timeout_sec + ",下载总超时秒数：" + http_timeout_sec);
                    // A fresh GUID name for every attempt, so a late write from an attempt that
                    // timed out cannot land in the file of the next attempt.
                    string outputFilePath_tmp = AppDomain.CurrentDomain.BaseDirectory + "cache\\download-temp\\" + Guid.NewGuid().ToString() + ".tmp";
                    FileNameHelper.CheckDir(outputFilePath_tmp);
                    bool file_download_success = false;
                    // TimeoutHelper.Excute gets the delegate and http_timeout_sec, and its boolean
                    // result is read as whether the work finished in time. file_download_success
                    // is a captured local that the delegate sets and the loop reads after the call
                    // returns.
                    bool completedInTime = TimeoutHelper.Excute(delegate
                    {
                        try
                        {
                            // SimulateHelper.Simulate_Delay_Dn supplies an optional extra delay in
                            // milliseconds, and a value of zero or less adds none. This pause
                            // counts against the timeout.
                            int delay = SimulateHelper.Simulate_Delay_Dn();
                            if (delay > 0)
                            {
                                Thread.Sleep(delay);
                            }
                            // Even attempts use curl and odd attempts use HttpClient, so the three
                            // attempts run curl, HttpClient, curl. curl gets two seconds more than
                            // http_timeout_sec, the limit passed to TimeoutHelper for the whole
                            // delegate.
                            if (i % 2 == 0)
                            {
                                file_download_success = ResourceHelper.curl_get(currentUrl, outputFilePath_tmp, http_timeout_sec + 2, http_connect_timeout_sec);
                                // A reported curl success still fails if the temp file is missing
                                // or empty, so an empty response is never moved into place.
                                if (!File.Exists(outputFilePath_tmp) || new FileInfo(outputFilePath_tmp).Length == 0L)
                                {
                                    file_download_success = false;
                                }
                            }
                            else
                            {
                                using (HttpClient httpClient = new HttpClient())
                                {
                                    // The 10-second token is passed only to GetAsync with
                                    // ResponseHeadersRead, so it limits the wait for response
                                    // headers. The body copy below has no token and is bounded
                                    // only by the outer timeout.
                                    using (CancellationTokenSource cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(10.0)))
                                    {
                                        HttpResponseMessage httpResponseMessage = httpClient.GetAsync(currentUrl, HttpCompletionOption.ResponseHeadersRead, cancellationTokenSource.Token).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter()
                                            .GetResult();
                                        try
                                        {
                                            // A non-success status returns from the delegate with
                                            // file_download_success still false. The finally block
                                            // below disposes the response on this path too.
                                            if (!httpResponseMessage.IsSuccessStatusCode)
                                            {
                                                Loger.error("下载失败，状态码: " + (int)httpResponseMessage.StatusCode + "：" + currentUrl);
                                                return;
                                            }
                                            long? contentLength = httpResponseMessage.Content.Headers.ContentLength;
                                            if (!contentLength.HasValue)
                                            {
                                                Loger.info("无法获取文件大小，不进行大小校验：" + currentUrl);
                                            }
                                            else
                                            {
                                                Loger.info($"文件大小: {contentLength} 字节：" + currentUrl);
                                            }
                                            using (Stream stream = httpResponseMessage.Content.ReadAsStreamAsync().ConfigureAwait(continueOnCapturedContext: false).GetAwaiter()
                                                .GetResult())
                                            {
                                                using (Stream destination = File.Open(outputFilePath_tmp, FileMode.Create))
                                                {
                                                    stream.CopyTo(destination);
                                                }
                                            }
                                            // When the server sent Content-Length, the byte count
                                            // of the temp file must equal it exactly: 1000
                                            // expected and 998 written is a failure. Without the
                                            // header, any completed copy counts as success, even
                                            // an empty one.
                                            if (contentLength.HasValue)
                                            {
                                                FileInfo fileInfo = new FileInfo(outputFilePath_tmp);
                                                long length = fileInfo.Length;
                                                if (length == contentLength)
                                                {
                                                    Loger.info($"下载结束，文件大小匹配，下载成功: {contentLength} 字节：" + currentUrl);
                                                    file_download_success = true;
                                                }
                                                else
                                                {
                                                    Loger.error(string.Format("下载结束，文件大小不匹配: 预期 {0} 字节, 实际 {1} 字节：", contentLength, fileInfo.Length) + currentUrl);
                                                }
                                            }
                                            else
                                            {
                                                file_download_success = true;
                                            }
                                        }
                                        finally
                                        {
                                            if (httpResponseMessage != null)
                                            {
                                                httpResponseMessage.Dispose();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Loger.error(e);
                        }
                    }, http_timeout_sec);
                    // A timed-out attempt moves straight to the next iteration without checking or
                    // removing its temp file.
                    if (!completedInTime)
                    {
                        Loger.error("下载文件超时：" + currentUrl + ",超时秒数：" + http_timeout_sec);
                        continue;
                    }
                    // Even after a size match, the file must pass ImgHelper.HasCompleteTrailer. A
                    // file that does not pass is treated as truncated and the attempt fails.
                    if (file_download_success && !ImgHelper.HasCompleteTrailer(outputFilePath_tmp))
                    {
                        Loger.error("下载文件尾部不完整（疑似截断），将重试：" + currentUrl);
                        file_download_success = false;
                    }
                    if (!file_download_success)
                    {
                        Loger.error("下载文件" + currentUrl + "失败:" + outputFilePath);
                        continue;
                    }
                    int delayMs = SimulateHelper.Simulate_Delay_Dn();
                    if (delayMs > 0)
                    {
                        Thread.Sleep(delayMs);
                    }
                    // The file is moved into place only at the end, so outputFilePath never holds
                    // a partial download from this method. Success is confirmed with File.Exists,
                    // not just with the return value of Try_Move_To.
                    if (StaticTool.Try_Move_To(outputFilePath_tmp, outputFilePath))
                    {
                        if (File.Exists(outputFilePath))
                        {
                            stopwatch.Stop();
                            // Timing is reported to Step_Watch_Network only when the caller asked
                            // for it. The break ends the retry loop on the first successful
                            // attempt.
                            if (watchNetwork)
                            {
                                Step_Watch_Network.Add_One_Download(currentUrl, outputFilePath, stopwatch.ElapsedMilliseconds);
                            }
                            Loger.info("成功下载了文件：" + currentUrl + " 到：" + outputFilePath + "，" + new FileInfo(outputFilePath).Length + " 字节");
                            break;
                        }
                        // If the move reports success but the target is missing, no break happens
                        // and the loop goes on to the next attempt.
                        Loger.error("[空白图片优化-3] Try_Move_To返回成功但目标文件不存在: " + outputFilePath);
                    }
                    else
                    {
                        // After a failed move, the temp file of this attempt is deleted so that a
                        // retry starts clean. A failure to delete it is logged but does not stop
                        // the retries.
                        Loger.error("[空白图片优化-3] 临时文件移动失败，将重试下载: " + outputFilePath_tmp + " -> " + outputFilePath);
                        try
                        {
                            if (File.Exists(outputFilePath_tmp))
                            {
                                File.Delete(outputFilePath_tmp);
                            }
                        }
                        catch (Exception ex)
                        {
                            Loger.error($"[空白图片优化-3] 删除临时文件失败: {ex}");
                        }
                    }
                }
                catch (Exception ex2)
                {
                    // Exceptions outside the delegate, such as temp directory or move errors, are
                    // logged and any partial output is deleted. The loop then continues while
                    // attempts remain.
                    Loger.error("下载文件" + currentUrl + "到本地" + outputFilePath + "发生了异常：" + ex2);
                    if (File.Exists(outputFilePath))
                    {
                        StaticTool.Try_Delete(outputFilePath);
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches ev_info.event_ext_name to one handler by exact, case-sensitive string
        /// comparison. Handlers that return void leave the result false. Only the five stop-to-*
        /// names return their handler's boolean. Unknown names, a null name and any exception from
        /// a handler also give false, and exceptions are logged instead of rethrown.
        /// </summary>
        internal static bool EVENT_event_ext(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // A null glbinfo is replaced with GlobalInfo.Instance before dispatch, so every
                // handler receives a non-null instance.
                if (glbinfo == null)
                {
                    glbinfo = GlobalInfo.Instance;
                }
                string event_ext_name = ev_info.event_ext_name;
                if (event_ext_name == "request-pay")
                {
                    do_ext_request_pay(ev_info, glbinfo);
                }
                else if (event_ext_name == "empty-aigc-taskuid")
                {
                    do_ext_empty_aigc_taskuid(ev_info, glbinfo);
                }
                else if (event_ext_name == "start-ai-gen-in-server")
                {
                    do_ext_start_ai_gen_in_server(ev_info, glbinfo);
                }
                else if (event_ext_name == "aigc-remake-ext")
                {
                    do_ext_aigc_remake_ext(ev_info, glbinfo);
                }
                else if (event_ext_name == "ver-goto-page-after-clicknext")
                {
                    do_ext_ver_goto_page_after_clicknext(ev_info, glbinfo);
                }
                else if (event_ext_name == "slt-one-photype")
                {
                    do_ext_slt_one_photype(ev_info, glbinfo);
                }
                else if (event_ext_name == "slt-one-aistyle")
                {
                    do_ext_slt_one_aistyle(ev_info, glbinfo);
                }
                else if (event_ext_name == "ver:block:page-pho:loaded")
                {
                    do_ext_ver_block_page_pho_loaded(ev_info, glbinfo);
                }
                else if (event_ext_name == "ver:block:page-template:loaded")
                {
                    do_ext_ver_block_page_template_loaded(ev_info, glbinfo);
                }
                else if (event_ext_name == "ver:block:page-template:btn-remake:after-click")
                {
                    do_ext_ver_block_page_template_btn_remake_after_click(ev_info, glbinfo);
                }
                else if (event_ext_name == "ver:block:page-template-edit:loaded")
                {
                    do_ext_ver_block_page_template_edit_loaded(ev_info, glbinfo);
                }
                else if (event_ext_name == "ver:block:page-print:loaded")
                {
                    do_ext_ver_block_page_print_loaded(ev_info, glbinfo);
                }
                else if (event_ext_name == "select-text-all-when-layoutload")
                {
                    do_ext_select_text_all_when_layoutload(ev_info, glbinfo);
                }
                else if (event_ext_name == "update-socket-interval")
                {
                    do_ext_update_socket_interval(ev_info, glbinfo);
                }
                else if (event_ext_name == "ready-to-upload")
                {
                    do_ext_ready_to_upload(ev_info, glbinfo);
                }
                else if (event_ext_name == "gc-loading-mask-show")
                {
                    do_ext_gc_loading_mask_show(ev_info, glbinfo);
                }
                else if (event_ext_name == "reset-ai-gc-task-queue")
                {
                    do_ext_reset_ai_gc_task_queue(ev_info, glbinfo);
                }
                else if (event_ext_name == "ready-to-make-pho-result")
                {
                    do_ext_ready_to_make_pho_result(ev_info, glbinfo);
                }
                else if (event_ext_name == "aigc-server-success")
                {
                    do_ext_aigc_server_success(ev_info, glbinfo);
                }
                else if (event_ext_name == "print-finish")
                {
                    do_ext_print_finish(ev_info, glbinfo);
                }
                else if (event_ext_name == "enable-touch-event")
                {
                    do_ext_enable_touch_event(ev_info, glbinfo);
                }
                else if (event_ext_name == "disable-touch-event")
                {
                    do_ext_disable_touch_event(ev_info, glbinfo);
                }
                else if (event_ext_name == "scroll_lst_to_top")
                {
                    do_ext_scroll_lst_to_top(ev_info, glbinfo);
                }
                else if (event_ext_name == "set_real_img_to_null")
                {
                    do_ext_set_real_img_to_null(ev_info, glbinfo);
                }
                else if (event_ext_name == "set-upload-item-enable")
                {
                    do_ext_set_upload_item_enable(ev_info, glbinfo);
                }
                else if (event_ext_name == "idx-check-goto-page")
                {
                    do_ext_idx_check_goto_page(ev_info, glbinfo);
                }
                else if (event_ext_name == "record-start")
                {
                    do_ext_record_start(ev_info, glbinfo);
                }
                else if (event_ext_name == "record-stop")
                {
                    do_ext_record_stop(ev_info, glbinfo);
                }
                else if (event_ext_name == "reset-video-frames")
                {
                    do_ext_reset_video_frames(ev_info, glbinfo);
                }
                else if (event_ext_name == "make-video-fromframescache")
                {
                    do_ext_make_video_fromframescache(ev_info, glbinfo);
                }
                else if (event_ext_name == "make-video-fromframescache-arsign")
                {
                    do_ext_make_video_fromframescache_arsign(ev_info, glbinfo);
                }
                else if (event_ext_name == "goto-pho-when-aigc-error")
                {
                    do_ext_goto_pho_when_aigc_error(ev_info, glbinfo);
                }
                else if (event_ext_name == "get-ephoto-qr")
                {
                    do_ext_get_ephoto_qr(ev_info, glbinfo);
                }
                else if (event_ext_name == "reset_imgslt")
                {
                    do_ext_reset_imgslt(ev_info, glbinfo);
                }
                else if (event_ext_name == "clear-opt-bg")
                {
                    do_ext_clear_opt_bg(ev_info, glbinfo);
                }
                else if (event_ext_name == "clear-opt-border")
                {
                    do_ext_clear_opt_border(ev_info, glbinfo);
                }
                else if (event_ext_name == "clear-opt-face")
                {
                    do_ext_clear_opt_face(ev_info, glbinfo);
                }
                else if (event_ext_name == "clear-opt-color")
                {
                    do_ext_clear_opt_color(ev_info, glbinfo);
                }
                else if (event_ext_name == "clear-opt-text")
                {
                    do_ext_clear_opt_text(ev_info, glbinfo);
                }
                else if (event_ext_name == "pause-loading")
                {
                    do_ext_pause_loading(ev_info, glbinfo);
                }
                else if (event_ext_name == "resume-loading")
                {
                    do_ext_resume_loading(ev_info, glbinfo);
                }
                else if (event_ext_name == "update_img_source-print")
                {
                    do_ext_update_img_source_print(ev_info, glbinfo);
                }
                else if (event_ext_name == "update_img_source-print-border")
                {
                    do_ext_update_img_source_print_border(ev_info, glbinfo);
                }
                else if (event_ext_name == "reset-animation-print")
                {
                    do_ext_reset_animation_print(ev_info, glbinfo);
                }
                else if (event_ext_name == "play-animation-print")
                {
                    do_ext_play_animation_print(ev_info, glbinfo);
                }
                else if (event_ext_name == "stop-animation-print")
                {
                    do_ext_stop_animation_print(ev_info, glbinfo);
                }
                else if (event_ext_name == "set-next-pho-idx")
                {
                    do_ext_set_next_pho_idx(ev_info, glbinfo);
                }
                else if (event_ext_name == "loading-hide-animation")
                {
                    do_ext_loading_hide_animation(ev_info, glbinfo);
                }
                else if (event_ext_name == "check-pho-animation-set")
                {
                    do_ext_check_pho_animation_set(ev_info, glbinfo);
                }
                else if (event_ext_name == "start-recording")
                {
                    do_ext_start_recording(ev_info, glbinfo);
                }
                else if (event_ext_name == "start-recording-mode")
                {
                    do_ext_start_recording_mode(ev_info, glbinfo);
                }
                else if (event_ext_name == "start-recording-record")
                {
                    do_ext_start_recording_record(ev_info, glbinfo);
                }
                else if (event_ext_name == "stop-recording")
                {
                    do_ext_stop_recording(ev_info, glbinfo);
                }
                else if (event_ext_name == "stop-recording-record")
                {
                    do_ext_stop_recording_record(ev_info, glbinfo);
                }
                else if (event_ext_name == "stop-recording-mode")
                {
                    do_ext_stop_recording_mode(ev_info, glbinfo);
                }
                else if (event_ext_name == "record-counter-start")
                {
                    do_ext_record_counter_start(ev_info, glbinfo);
                }
                else if (event_ext_name == "record-counter-stop")
                {
                    do_ext_record_counter_stop(ev_info, glbinfo);
                }
                else if (event_ext_name == "record-counter-enable")
                {
                    do_ext_record_counter_enable(ev_info, glbinfo);
                }
                else if (event_ext_name == "video_render_scale_change")
                {
                    do_ext_video_render_scale_change(ev_info, glbinfo);
                }
                else if (event_ext_name == "video_render_scale_change_to_cancel")
                {
                    do_ext_video_render_scale_change_to_cancel(ev_info, glbinfo);
                }
                else if (event_ext_name == "video_render_scale_change_to_normal")
                {
                    do_ext_video_render_scale_change_to_normal(ev_info, glbinfo);
                }
                else if (event_ext_name == "video_render_scale_change_to_large")
                {
                    do_ext_video_render_scale_change_to_large(ev_info, glbinfo);
                }
                else if (event_ext_name == "live_ui_update_disable")
                {
                    do_ext_live_ui_update_disable(ev_info, glbinfo);
                }
                else if (event_ext_name == "live_ui_update_enable")
                {
                    do_ext_live_ui_update_enable(ev_info, glbinfo);
                }
                else if (event_ext_name == "curr-page-code-change")
                {
                    do_ext_curr_page_code_pageup(ev_info, glbinfo);
                }
                else if (event_ext_name == "fastkey-doing")
                {
                    do_ext_fastkey_doing(ev_info, glbinfo);
                }
                else if (event_ext_name == "style-fastkey-slt-next")
                {
                    do_ext_style_fastkey_slt_next(ev_info, glbinfo);
                }
                else if (event_ext_name == "style-fastkey-slt-pre")
                {
                    do_ext_style_fastkey_slt_pre(ev_info, glbinfo);
                }
                else if (event_ext_name == "do_ext_style_fastkey_slt_Select")
                {
                    do_ext_style_fastkey_slt_Select(ev_info, glbinfo);
                }
                else if (event_ext_name == "style-fastkey-slt-pre-ingroup")
                {
                    do_ext_style_fastkey_slt_pre_ingroup(ev_info, glbinfo);
                }
                else if (event_ext_name == "style-fastkey-slt-next-ingroup")
                {
                    do_ext_style_fastkey_slt_next_ingroup(ev_info, glbinfo);
                }
                else if (event_ext_name == "style-fastkey-slt-first-ingroup")
                {
                    do_ext_style_fastkey_slt_first_ingroup(ev_info, glbinfo);
                }
                else if (event_ext_name == "photype-fastkey-slt-next")
                {
                    // Both photype key events share one handler and differ only in the third
                    // argument: 0 for slt-next and 1 for slt-up.
                    do_ext_photype_fastkey_slt_next(ev_info, glbinfo, 0);
                }
                else if (event_ext_name == "photype-fastkey-slt-up")
                {
                    do_ext_photype_fastkey_slt_next(ev_info, glbinfo, 1);
                }
                else if (event_ext_name == "scroll_to_item_inlist")
                {
                    do_ext_scroll_to_item_inlist(ev_info, glbinfo);
                }
                else if (event_ext_name == "reload_hist_data")
                {
                    do_ext_reload_hist_data(ev_info, glbinfo);
                }
                else if (event_ext_name == "hist_data_scrolltop")
                {
                    do_ext_hist_data_scrolltop(ev_info, glbinfo);
                }
                else if (event_ext_name == "hist_data_slt_first")
                {
                    do_ext_hist_data_slt_first(ev_info, glbinfo);
                }
                else if (event_ext_name == "stop_all_animation")
                {
                    do_ext_stop_all_animation(ev_info, glbinfo);
                }
                else if (event_ext_name == "stop_all_animation_and_backstate")
                {
                    do_ext_stop_all_animation_and_backstate(ev_info, glbinfo);
                }
                else if (event_ext_name == "prt_hist")
                {
                    do_ext_prt_hist(ev_info, glbinfo);
                }
                else if (event_ext_name == "s2_scroll_to_item_inlist")
                {
                    do_ext_s2_scroll_to_item_inlist(ev_info, glbinfo);
                }
                else if (event_ext_name == "s2_on_slt_stylecat")
                {
                    do_ext_s2_on_slt_stylecat(ev_info, glbinfo);
                }
                else if (event_ext_name == "gif_play_reset")
                {
                    do_ext_gif_play_reset(ev_info, glbinfo);
                }
                else if (event_ext_name == "addto-task-background")
                {
                    do_ext_addto_task_background(ev_info, glbinfo);
                }
                else if (event_ext_name == "page_epho_close")
                {
                    do_ext_page_epho_close(ev_info, glbinfo);
                }
                else if (event_ext_name == "page_epho_restore")
                {
                    do_ext_page_epho_restore(ev_info, glbinfo);
                }
                else if (event_ext_name == "mergeresult_ai_process")
                {
                    do_ext_mergeresult_ai_process(ev_info, glbinfo);
                }
                else if (event_ext_name == "reset_curr_groupid")
                {
                    do_ext_reset_curr_groupid(ev_info, glbinfo);
                }
                else if (event_ext_name == "pen_thick_changed")
                {
                    do_ext_pen_thick_changed(ev_info, glbinfo);
                }
                else if (event_ext_name == "update-font-color")
                {
                    do_ext_update_font_color(ev_info, glbinfo);
                }
                else if (event_ext_name == "update-pen-color")
                {
                    do_ext_update_pen_color(ev_info, glbinfo);
                }
                else if (event_ext_name == "TransTextBox_LeaveFocus")
                {
                    do_ext_TransTextBox_LeaveFocus(ev_info, glbinfo);
                }
                else if (event_ext_name == "draw-operate-cancel")
                {
                    do_ext_draw_operate_cancel(ev_info, glbinfo);
                }
                else if (event_ext_name == "draw-operate-cancel-not")
                {
                    do_ext_draw_operate_cancel_not(ev_info, glbinfo);
                }
                else if (event_ext_name == "draw-reset-canceloperate")
                {
                    do_ext_draw_reset_canceloperate(ev_info, glbinfo);
                }
                else if (event_ext_name == "publish-msg")
                {
                    do_ext_publish_msg(ev_info, glbinfo);
                }
                else if (event_ext_name == "after-pay-success")
                {
                    do_ext_after_pay_success(ev_info, glbinfo);
                }
                else if (event_ext_name == "set-imgsource-to-null-by-imgpath")
                {
                    do_ext_set_imgsource_to_null_by_imgpath(ev_info, glbinfo);
                }
                else if (event_ext_name == "stop-to-slt-cloth")
                {
                    // These last five branches return the handler's own result, and that is the
                    // only way this method can return true.
                    return ChooseClothHelper.do_ext_stop_to_slt_cloth(ev_info, glbinfo);
                }
                else if (event_ext_name == "stop-to-judge-skip-editor")
                {
                    return do_ext_stop_to_judge_skip_editor(ev_info, glbinfo);
                }
                else if (event_ext_name == "stop-to-check-auth")
                {
                    return AuthHelper.stop_to_check_auth(ev_info, glbinfo);
                }
                else if (event_ext_name == "stop-to-large-sign")
                {
                    return SignHelper.do_ext_stop_to_check_sign(ev_info, glbinfo);
                }
                else if (event_ext_name == "stop-to-check-common")
                {
                    return MsgManager.stop_to_check_common(ev_info, glbinfo);
                }
                // Reached after every void handler and for any name not listed, so the result of
                // those events is always false.
                return false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Decides from the skip-pho-editor common setting, and stores the answer under
        /// event-excute-result- followed by the event id in DataCache.EventResult. The stored value
        /// always equals the returned one. Any setting other than exactly 1 gives true and does
        /// nothing else.
        /// </summary>
        internal static bool do_ext_stop_to_judge_skip_editor(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            string key = "event-excute-result-" + ev_info.id;
            try
            {
                if (glbinfo == null)
                {
                    glbinfo = GlobalInfo.Instance;
                }
                // The comparison is an exact string match, so values such as true, a 1 with spaces
                // around it, or an empty string all count as not set.
                string commonSetVal = CfgHelper.GetCommonSetVal("skip-pho-editor", "");
                if (commonSetVal != "1")
                {
                    DataCache.EventResult[key] = true;
                    return true;
                }
                // With the setting on, a zero-delay reference event named events_after_click is
                // raised for the img_real_1_next_tmplt-edit UI code through UI_INST.do_events, and
                // the method then reports false.
                UI_INST.do_events(new do_event_info
                {
                    do_event = eventtype.do_event_ref,
                    do_event_delay = 0,
                    do_event_param = new param_info
                    {
                        ref_event_name = "events_after_click",
                        target_uicode = "img_real_1_next_tmplt-edit"
                    }
                });
                DataCache.EventResult[key] = false;
                return false;
            }
            catch (Exception e)
            {
                // On any exception the stored and returned result is true, the same as when the
                // setting is off, so a failure takes the same path as not skipping.
                DataCache.EventResult[key] = true;
                Loger.error(e);
                return true;
            }
        }
    }

}
