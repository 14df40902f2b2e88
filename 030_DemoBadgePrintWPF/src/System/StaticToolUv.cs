/*
 * Provides extension helpers for GDI+ colors, short fixed-length codes, retried file deletion and
 * creating the parent folders of a path. ToJoinStrUv writes a color as A,R,G,B text, which the
 * string overload of ToColorGdiUv parses back through the byte-array overload.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace System
{
    public static class StaticToolUv
    {
        public static string ToJoinStrUv(this Color cr)
        {
            return cr.A.ToString() + "," + cr.R.ToString() + "," + cr.G.ToString() + "," + cr.B.ToString();
        }

        /// <summary>
        /// Three bytes are read as R,G,B with full opacity, and four as A,R,G,B. Fewer than three
        /// give Black, and more than four give Transparent.
        /// </summary>
        public static Color ToColorGdiUv(this byte[] uiitem)
        {
            if (uiitem == null || uiitem.Length < 3) return Color.Black;
            else if (uiitem.Length == 3) return Color.FromArgb(255, uiitem[0], uiitem[1], uiitem[2]);
            else if (uiitem.Length == 4) return Color.FromArgb(uiitem[0], uiitem[1], uiitem[2], uiitem[3]);
            else return Color.Transparent;
        }

        public static Color ToColorGdiUv(this string uiitem)
        {
            if (uiitem == null || uiitem.Length < 3) return Color.Black;
            // Each comma-separated part must parse as a byte, so "255,0,0" yields opaque red,
            // while a part like "300" or a blank part makes byte.Parse throw.
            return uiitem.Split(',').Select(a => byte.Parse(a)).ToArray().ToColorGdiUv();
        }

        /// <summary>
        /// 把字符串变成一定长度的char字串
        /// </summary>
        /// <param name="input"></param>
        /// <param name="fixedLength"></param>
        /// <returns></returns>
        public static string ToFixedLengthUv(this string input, int fixedLength = 6)
        {
            if (input == null) return string.Empty;
            // An odd target length adds a dash to the input before any other step.
            if (fixedLength % 2 != 0)
            {
                input += "-";
            }
            if (input.Length < fixedLength) return input;

            // This pads with the digits 0,1,2… up to the next multiple of 6, adding six digits
            // when the length is already a multiple. For example, 7 characters get 01234 and
            // become 12.
            int mul = 6 - input.Length % 6;
            for (int i = 0; i < mul; i++) input += i.ToString();

            // Each pass turns neighbouring pairs into one hex digit taken from their char hash
            // codes, halving the length; with an odd length the last character is dropped. Input
            // of 12 characters is padded to 18, then becomes 9, then 4, and the padding below
            // makes that two zeros plus four digits.
            while (input.Length > 6)
            {
                string tmp = "";
                for (int i = 0; i < input.Length - 1; i = i + 2)
                {
                    byte B = (byte)((input[i].GetHashCode() + input[i + 1].GetHashCode()) & 0xFF);
                    tmp += B.ToString("X2").Last().ToString();
                }
                input = tmp;
            }
            if (input.Length < 6) input = input.PadLeft(6, '0');
            else input = input.Substring(0, 6).PadLeft(6, '0');

            return input;
        }

        public static bool Try_DeleteUv(this string fFrom, int tryTime = 3, int trySleep = 500)
        {
            if (string.IsNullOrWhiteSpace(fFrom)) return true;
            if (!File.Exists(fFrom)) return true;

            // This makes tryTime attempts, sleeping trySleep milliseconds before each retry but
            // not before the first. A tryTime of zero returns false without trying, and each
            // failed attempt is logged.
            for (int i = 0; i < tryTime; i++)
            {
                if (i > 0) System.Threading.Thread.Sleep(trySleep);

                try
                {
                    System.IO.File.Delete(fFrom);

                    return true;
                }
                catch (Exception ex)
                {
                    LogerUv.info("文件删除时发生了异常：" + ex?.ToString());
                }
            }
            return false;
        }
        /// <summary>
        /// 创建目录，如果目录不存在的话
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool CheckDirUv(this string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return true;

            //如果传进的是路径，将路径清理一下，最后一部分无论是一个文件名还是一个文件夹，都删掉
            var arr = str.Trim().Split('\\');
            // A path with no backslash has no parent folder to create.
            if (arr.Length < 2) return true;
            // The loop starts at 1 so the drive or first segment is never created alone, and it
            // stops before the last segment, which is skipped as a file or folder name. For
            // example, C:\a\b\f.txt creates C:\a, then C:\a\b. A folder path needs a trailing
            // backslash for the folder itself to be created.
            for (int i = 1; i < arr.Length - 1; i++)
            {
                string tmp = string.Join("\\", arr.Take(i + 1));
                if (!Directory.Exists(tmp)) Directory.CreateDirectory(tmp);
            }
            // The result is true in every case that returns; exceptions from CreateDirectory pass
            // to the caller.
            return true;
        }
    }
}
