/*
 * String extensions that convert text to and from Base64 over UTF-8 bytes. On any failure they log
 * and return the input unchanged, so callers cannot tell a failed conversion from a result.
 */
using System;
using System.Text;

namespace Demo.BadgePrint.WPF
{
    public static class StaticT
    {
        /// <summary>
        /// 字符串转Base64编码
        /// 期望输入：明文字符串
        /// 期望输出：其Base64编码字符串
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string StringToBase64_Uv(this string input)
        {
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(input);
                return Convert.ToBase64String(bytes);
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                // A null input fails in GetBytes and comes back as null.
                return input;
            }
        }

        /// <summary>
        /// 字符串的Base64解码
        /// 期望输入：Base64编码字符串
        /// 期望输出：明文字符串
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Base64ToString_Uv(this string input)
        {
            try
            {
                byte[] bytes = Convert.FromBase64String(input);
                return Encoding.UTF8.GetString(bytes);
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                // Text that is not valid Base64, such as a word containing a space or punctuation,
                // is handed back as is.
                return input;
            }
        }
    }
}
