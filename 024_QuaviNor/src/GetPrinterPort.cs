using System;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic.CompilerServices;
using QuaviNor;

namespace PanoramaPrintSample
{
	/// <summary>
	/// The sample's port lookup: the port of an installed printer from the spooler
	/// (GetPrinter level 5), or "" when the printer cannot be opened.
	/// </summary>
	[StandardModule]
	public sealed class GetPrinterPort
	{
		public static string GetPortName(ref string printerName)
		{
			IntPtr hPrinter = IntPtr.Zero;
			string portName = "";
			if (!PrinterGlobal.OpenPrinter(printerName, ref hPrinter, 0))
			{
				return portName;
			}
			try
			{
				int needed = 0;
				PrinterGlobal.GetPrinter(hPrinter, 5, IntPtr.Zero, 0, ref needed);
				if (needed > 0)
				{
					IntPtr buffer = Marshal.AllocHGlobal(needed);
					try
					{
						if (PrinterGlobal.GetPrinter(hPrinter, 5, buffer, needed, ref needed))
						{
							PrinterGlobal.PRINTER_INFO_5 info = (PrinterGlobal.PRINTER_INFO_5)Marshal.PtrToStructure(buffer, typeof(PrinterGlobal.PRINTER_INFO_5));
							portName = Marshal.PtrToStringAnsi(info.pPortName, PrinterGlobal.lstrlen(info.pPortName));
						}
					}
					finally
					{
						Marshal.FreeHGlobal(buffer);
					}
				}
			}
			finally
			{
				PrinterGlobal.ClosePrinter(hPrinter);
			}
			return portName;
		}
	}
}
