/*
 * Holds the printer state shared across the program: the printer name, port name and port number
 * that PrinterControler.OpenPort sets and its late-bound calls read and update. It also declares
 * Win32 spooler and string functions for use with raw printer handles.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace QuaviNor
{
    [StandardModule]
    public sealed class PrinterGlobal
    {
        /// <summary>
        /// Follows the Win32 PRINTER_INFO_5 layout: pointers to the printer and port name strings,
        /// followed by attribute flags and two timeouts in milliseconds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct PRINTER_INFO_5
        {
            public IntPtr pPrinterName;

            public IntPtr pPortName;

            public int Attributes;

            public int DeviceNotSelectedTimeout;

            public int TransmissionRetryTimeout;
        }

        public static string sPrinterName;

        public static string sPortName;

        /// <summary>
        /// Set from the CvInitialize result in OpenPort and overwritten whenever a late-bound call
        /// copies back a changed port argument.
        /// </summary>
        public static int sPortNo;

        /// <summary>
        /// Binds to lstrlenA, so the result is the byte length of an ANSI string behind the
        /// pointer.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "lstrlenA", SetLastError = true)]
        public static extern int lstrlen(IntPtr lpString);

        [DllImport("winspool.Drv", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "OpenPrinterW", SetLastError = true)]
        public static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPWStr)] string src, ref IntPtr hPrinter, int pd);

        /// <summary>
        /// Binds to the ANSI entry point EnumJobsA, so string pointers inside the returned job
        /// buffer point to ANSI text.
        /// </summary>
        [DllImport("winspool.Drv", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "EnumJobsA", SetLastError = true)]
        public static extern int EnumJobs(IntPtr hPrinter, int FirstJob, int NoJobs, int Level, IntPtr pJob, int cdBuf, ref int pcbNeeded, ref int pcReturned);

        [DllImport("winspool.Drv", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "ClosePrinter", SetLastError = true)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// Fills the caller's buffer with the requested info level, and reports the size it needs
        /// through pcbNeeded.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true)]
        public static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int cbBuf, ref int pcbNeeded);
    }
}
