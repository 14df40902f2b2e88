/*
 * Defines the data shapes for a package and driver manifest, in which each entry has a SHA-256
 * value and a byte size, together with per-item check results and command-line options.
 * Options.Parse reads the arguments in order. Each argument either sets a flag or stores a string
 * value, matched by exact text or by prefix. The first unrecognised argument aborts parsing with
 * an ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using Microsoft.Win32;

namespace SolviMex
{
    public class Package
    {
        public string id;
        public string name;
        public string version;
        public string file;
        public string url;
        public string sha256;
        public string args;
        /// <summary>
        /// A long holds sizes above int's limit of 2,147,483,647 bytes.
        /// </summary>
        public long bytes;
    }

    public class DriverPackage
    {
        public string id;
        public string name;
        public string file;
        public string url;
        public string sha256;
        public long bytes;
    }

    public class Manifest
    {
        public string created;
        public List<Package> packages;
        public List<DriverPackage> drivers;
    }

    // 一项检测结果
    public class Finding
    {
        public string Id;
        public string Name;      // 显示名
        public string Installed;
        public string Target;
        public string Status;
        public string Note;      // 补充信息
        public bool Needed;
    }

    // 命令行参数解析
    public class Options
    {
        public bool Install;
        public bool Silent;
        public bool Check;
        public bool SelfTest;
        public bool Verify;
        /// <summary>
        /// Mobile and X86 start true, and only --no-mobile and --no-x86 clear them.
        /// </summary>
        public bool Mobile = true;
        public bool X86 = true;
        /// <summary>
        /// String options default to empty rather than null, so an omitted option reads as "".
        /// </summary>
        public string Dalmero = "";
        public string Report = "";       // 导出报告的路径
        public string Selected = "";
        public string Preview = "";
        /// <summary>
        /// Plat is trimmed and then has trailing slashes removed, so "--plat=abc//" stores "abc".
        /// Regnum is only trimmed.
        /// </summary>
        public string Plat = "";
        public string Regnum = "";
        public static Options Parse(string[] args)
        {
            Options o = new Options();
            // A repeated prefix argument overwrites the earlier value, because the last one wins.
            foreach (string a in args)
            {
                // --silent also sets Install. --dalmero64 takes Base64 of UTF-8 text, and malformed
                // Base64 throws FormatException.
                if (a == "--install") o.Install = true;
                else if (a == "--silent") { o.Silent = true; o.Install = true; }
                else if (a == "--check") o.Check = true;
                else if (a == "--verify") o.Verify = true;
                else if (a == "--self-test") o.SelfTest = true;
                else if (a == "--no-mobile") o.Mobile = false;
                else if (a == "--no-x86") o.X86 = false;
                else if (a.StartsWith("--dalmero64=")) o.Dalmero = Encoding.UTF8.GetString(Convert.FromBase64String(a.Substring(12)));
                else if (a.StartsWith("--report=")) o.Report = a.Substring(9);
                else if (a.StartsWith("--selected=")) o.Selected = a.Substring(11);
                else if (a.StartsWith("--preview=")) o.Preview = a.Substring(10);
                else if (a.StartsWith("--plat=")) o.Plat = a.Substring(7).Trim().TrimEnd('/');
                else if (a.StartsWith("--regnum=")) o.Regnum = a.Substring(9).Trim();
                else throw new ArgumentException("未知参数：" + a);
            }
            // With no arguments, every flag is false except Mobile and X86.
            return o;
        }
    }
}
