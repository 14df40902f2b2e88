/*
 * Entry point for a merge run. When a file named enableold.txt exists in the base directory, the
 * run goes to Program1.Main1; otherwise it goes to Program2.Main1. Under a debugger the command
 * line is first replaced by a fixed base64 argument. Any exception that escapes either path is
 * logged at both info and error level, and is not rethrown.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;


namespace Tool.VMerge
{
    public static class Program
    {
        static void Main(string[] args)
        {
            string errormsg = "";
            try
            {
                if (Debugger.IsAttached)
                {
                    args =new string[]{"RDpcSklFTElcc3JjXFBFUEVc6K6+5aSH56uvVjE1LTdcUGVwZS1mb3RvLUNsaWVudFxQaG90b0FwcC5WMy1YNjQtVXdwXGJpblxEZWJ1Z1xhcGlcdm1lcmdlXGNhY2hlXDA3ZWJhYWI3LWE4MTUtNDk1OC1iMzk5LTNhMWI2NDUxMzJhNi5kYXRh"};
                }
                bool useFastPath=true;
                // The marker file is checked only for existence. Its contents are never read.
                if (System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + "enableold.txt")) useFastPath = false;

                if (useFastPath)
                {
            		System.Loger.info("开始进行高性能视频合成");
                    Program2.Main1(args);
                }
                else
                {
                    System.Loger.info("开始进行视频合成");
                    Program1.Main1(args);
                }


            }
            catch (Exception ex)
            {
                errormsg = ex.Message;
                System.Loger.info(ex);
                System.Loger.error(ex);
            }


            finally
            {
            }
        }
    }
}
