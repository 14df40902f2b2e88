// Part of the stand-in for the DNP printer SDK (PrintCut / PrintCut_DSRX): the "printer" the SDK
// talks to is the CUPS queue of that name, read through libcups (Mono maps "libcups" to
// libcups.so.2). Its state gives the printer status, and every job CUPS took for it used one
// print of the loaded media roll.
using System;
using System.Runtime.InteropServices;

namespace PrintCut
{
    internal class CupsQueue
    {
        /// <summary>The roll the stand-in printer holds: a 6x8 roll of 200 prints.</summary>
        internal const string LoadedMedia = "00310";
        internal const int MediaCapacity = 200;

        [StructLayout(LayoutKind.Sequential)]
        struct cups_dest_t { public IntPtr name, instance; public int is_default, num_options; public IntPtr options; }
        [StructLayout(LayoutKind.Sequential)]
        struct cups_job_t { public int id; public IntPtr dest, title, user, format; public int state, size, priority; public long completed_time, creation_time, processing_time; }

        [DllImport("libcups")] static extern IntPtr cupsGetNamedDest(IntPtr http, string name, string instance);
        [DllImport("libcups")] static extern void cupsFreeDests(int num_dests, IntPtr dests);
        [DllImport("libcups")] static extern IntPtr cupsGetOption(string name, int num_options, IntPtr options);
        [DllImport("libcups")] static extern int cupsGetJobs(out IntPtr jobs, string name, int myjobs, int whichjobs);
        [DllImport("libcups")] static extern void cupsFreeJobs(int num_jobs, IntPtr jobs);

        /// <summary>An attribute of the named queue, or null when CUPS has no such queue.</summary>
        internal static string Attribute(string printer, string attribute)
        {
            if (string.IsNullOrEmpty(printer)) return null;
            IntPtr dest = cupsGetNamedDest(IntPtr.Zero, printer, null);
            if (dest == IntPtr.Zero) return null;
            try
            {
                var d = (cups_dest_t)Marshal.PtrToStructure(dest, typeof(cups_dest_t));
                return Marshal.PtrToStringAnsi(cupsGetOption(attribute, d.num_options, d.options)) ?? "";
            }
            finally { cupsFreeDests(1, dest); }
        }

        internal static bool Exists(string printer) => Attribute(printer, "printer-state") != null;

        /// <summary>IPP printer-state: 3 idle, 4 processing, 5 stopped; 0 when unknown.</summary>
        internal static int State(string printer)
        {
            int.TryParse(Attribute(printer, "printer-state"), out int state);
            return state;
        }

        /// <summary>Prints left on the roll: the capacity less the jobs sent to the queue that were
        /// not cancelled or aborted (IPP job states 7 and 8).</summary>
        internal static int MediaLeft(string printer)
        {
            int n = cupsGetJobs(out IntPtr jobs, printer, 0, -1);
            int used = 0;
            for (int i = 0; i < n; i++)
            {
                var job = (cups_job_t)Marshal.PtrToStructure(jobs + i * Marshal.SizeOf(typeof(cups_job_t)), typeof(cups_job_t));
                if (job.state != 7 && job.state != 8) used++;
            }
            if (n > 0) cupsFreeJobs(n, jobs);
            return MediaCapacity - used;
        }

        /// <summary>The status texts of the DNP SDK (as in 024's DS_620Control.GetPrintStatus).</summary>
        internal static string StatusText(string printer)
        {
            switch (State(printer))
            {
                case 3: return "空闲";
                case 4: return "打印中";
                case 5: return "暂停";
                default: return "ERROR!";
            }
        }
    }
}
