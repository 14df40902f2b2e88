/*
 * Pairs a display string with a 64-bit integer value.
 */
using System;





namespace PhotoApp.Models
{
    public class SettingOption
    {
        public string Display { get; set; }

        public Int64 Value { get; set; }
    }
}
