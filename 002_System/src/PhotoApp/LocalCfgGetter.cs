/*
 * Loads typed settings objects from local files and writes one of them back. Each GetCfg_* method
 * reads the whole file if it exists and passes the text through get_dec_str_safe, so both plain
 * JSON and the encrypted form are accepted, then deserializes it with Json.NET; any read, decrypt
 * or parse exception is swallowed. A missing or unreadable file, or one that deserializes to null,
 * yields a new default object (or an empty list), so these getters never return null. Save writes
 * the encrypted form that these readers decode.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace PhotoApp
{
    public static class LocalCfgGetter
    {
        public static PhoGroupInfo GetCfg_FileName(string file)
        {
            PhoGroupInfo data = null;
            if (File.Exists(file))
            {
                try
                {
                    var str = System.IO.File.ReadAllText(file);
                    // Text starting with "{" passes through unchanged; anything else must be
                    // Base64 output of get_enc_data_str, otherwise decryption throws and the catch
                    // leaves data null.
                    str = str.get_dec_str_safe();
                    data = JsonConvert.DeserializeObject<PhoGroupInfo>(str);
                }
                catch (Exception ex)
                {
                }
            }

            // Reached both when the file is absent and when the try failed; a file holding the
            // JSON literal null also lands here.
            if (data == null)
            {
                data = new PhoGroupInfo();
            }
            return data;
        }

        public static CfgUploadInfo GetCfg_Upload(string file)
        {
            CfgUploadInfo data = null;
            if (File.Exists(file))
            {
                try
                {
                    var str = System.IO.File.ReadAllText(file);
                    str = str.get_dec_str_safe();
                    data = JsonConvert.DeserializeObject<CfgUploadInfo>(str);
                }
                catch (Exception ex)
                {
                }
            }

            if (data == null)
            {
                data = new CfgUploadInfo();
            }
            return data;
        }

        public static AppLockInfo GetCfg_Lock(string file)
        {
            AppLockInfo data = null;
            if (File.Exists(file))
            {
                try
                {
                    var str = System.IO.File.ReadAllText(file);
                    str = str.get_dec_str_safe();
                    data = JsonConvert.DeserializeObject<AppLockInfo>(str);
                }
                catch (Exception ex)
                {
                }
            }

            if (data == null)
            {
                data = new AppLockInfo();
            }
            return data;
        }

        public static WatchDirInfo GetCfg_WatchDir(string file)
        {
            WatchDirInfo data = null;
            if (File.Exists(file))
            {
                try
                {
                    var str = System.IO.File.ReadAllText(file);
                    str = str.get_dec_str_safe();
                    data = JsonConvert.DeserializeObject<WatchDirInfo>(str);
                }
                catch (Exception ex)
                {
                }
            }

            if (data == null)
            {
                data = new WatchDirInfo();
            }
            return data;
        }

        public static bool Save(this PhoGroupInfo info, string file)
        {
            try
            {
                // get_enc_data_str serializes this JSON again, so the encrypted payload is a JSON
                // string literal; get_dec_str_safe undoes that by deserializing to string, which
                // gives this JSON back.
                var strinfo = JsonConvert.SerializeObject(info);
                strinfo = strinfo.get_enc_data_str();
                File.WriteAllText(file, strinfo);
                return true;
            }
            catch (Exception ex)
            {
            }
            // Failures such as an unwritable path are reported through the return value instead of
            // an exception.
            return false;
        }

        public static List<PrintParamInfo> GetCfg_Printer_List(string file)
        {
            List<PrintParamInfo> data = null;
            if (File.Exists(file))
            {
                try
                {
                    var str = System.IO.File.ReadAllText(file);
                    str = str.get_dec_str_safe();
                    // A file holding [] gives an empty list; JSON null falls through to the new
                    // list below.
                    data = JsonConvert.DeserializeObject<List<PrintParamInfo>>(str);
                }
                catch (Exception ex)
                {
                }
            }

            if (data == null)
            {
                data = new List<PrintParamInfo>();
            }
            return data;
        }
    }
}
