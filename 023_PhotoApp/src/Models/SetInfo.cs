/*
 * Holds two print count settings, a default and a maximum, as 32-bit integers.
 */
using System;






using System.Windows;

namespace PhotoApp.Models
{
    /// <summary>
    /// 设置
    /// </summary>
    public class SetInfo
    {
        public Int32 PrintCountDefault { get; set; }

        public Int32 PrintCountMax { get; set; }
    }
}
