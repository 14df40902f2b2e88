using System.Collections.Generic;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.CompilerServices;

namespace PanoramaPrintSample
{
	/// <summary>
	/// The sample's paper table: the papers of the printer in Devmode1.sDevPrinterName, with the
	/// index of each size the sample prints (-1 when the printer lacks it). 6x8 is kept under
	/// PAPER_A5, as the callers use it.
	/// </summary>
	[StandardModule]
	public sealed class Paper
	{
		public struct PaperSizeInfo
		{
			public string Name;
			// The driver's paper number (DEVMODE dmPaperSize).
			public int Number;
			// Prints per sheet: 2 for a "(6x4)x2" multi-cut paper, else 1.
			public int MultiCut;
		}

		public static PaperSizeInfo[] PaperSize = new PaperSizeInfo[0];

		public static int PAPER_A5 = -1;

		public static int PAPER_8x10 = -1;

		public static int PAPER_8x12 = -1;

		public static int PAPER_A4 = -1;

		public static void GetPaperSizeInfo()
		{
			PrinterSettings settings = new PrinterSettings();
			settings.PrinterName = Devmode1.sDevPrinterName;
			List<PaperSizeInfo> list = new List<PaperSizeInfo>();
			PAPER_A5 = -1;
			PAPER_8x10 = -1;
			PAPER_8x12 = -1;
			PAPER_A4 = -1;
			foreach (System.Drawing.Printing.PaperSize ps in settings.PaperSizes)
			{
				PaperSizeInfo info;
				info.Name = ps.PaperName;
				info.Number = ps.RawKind;
				Match multi = Regex.Match(ps.PaperName, @"\)\s*x(\d+)");
				info.MultiCut = multi.Success ? int.Parse(multi.Groups[1].Value) : 1;
				list.Add(info);
				int index = list.Count - 1;
				string name = ps.PaperName.Trim('(', ')', ' ');
				if (PAPER_A5 == -1 && (name == "6x8" || name == "A5"))
				{
					PAPER_A5 = index;
				}
				if (PAPER_8x10 == -1 && name == "8x10")
				{
					PAPER_8x10 = index;
				}
				if (PAPER_8x12 == -1 && name == "8x12")
				{
					PAPER_8x12 = index;
				}
				if (PAPER_A4 == -1 && name == "A4")
				{
					PAPER_A4 = index;
				}
			}
			PaperSize = list.ToArray();
		}
	}
}
