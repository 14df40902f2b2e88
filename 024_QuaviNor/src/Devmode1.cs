using System.Drawing.Printing;
using Microsoft.VisualBasic.CompilerServices;

namespace PanoramaPrintSample
{
	/// <summary>
	/// The sample's print-settings module: the DEVMODE fields the sample sets, and their transfer
	/// to a PrintDocument. The DNP fields beyond the standard DEVMODE (overcoat, high density,
	/// sharpness, colour adjustment, ...) belong to the maker's driver and are kept in the struct.
	/// </summary>
	[StandardModule]
	public sealed class Devmode1
	{
		public struct StructPrintSetting
		{
			public short PrintQuality;
			public short YResolution;
			public short PaperSize;
			public short Orientation;
			public int OvercoatFinish;
			public int HighDensityMode;
			public int Border;
			public int Sharpness;
			public int ICMMethod;
			public int AdjGammaR;
			public int AdjGammaG;
			public int AdjGammaB;
			public int AdjBrightnessR;
			public int AdjBrightnessG;
			public int AdjBrightnessB;
			public int AdjContrastR;
			public int AdjContrastG;
			public int AdjContrastB;
			public int AdjChromaR;
			public int AdjChromaG;
			public int AdjChromaB;
			public int PrintRetry;
			public int Cut2inch;
			public int ColorAdjustment;
		}

		public static string sDevPrinterName;

		// The printer's own default page settings, the base PrintSetting starts from.
		public static PageSettings sDevTop;

		// Reads the default settings of sDevPrinterName; false when the printer is not valid.
		public static bool ExDevModeTopSearch()
		{
			PrinterSettings settings = new PrinterSettings();
			settings.PrinterName = sDevPrinterName;
			if (!settings.IsValid)
			{
				sDevTop = null;
				return false;
			}
			sDevTop = settings.DefaultPageSettings;
			return true;
		}

		public static void PrintSetting(ref StructPrintSetting set, ref PrintDocument doc)
		{
			PageSettings page = doc.DefaultPageSettings;
			if (sDevTop != null)
			{
				page.PaperSize = sDevTop.PaperSize;
			}
			// DMORIENT_LANDSCAPE
			page.Landscape = set.Orientation == 2;
			foreach (PrinterResolution resolution in doc.PrinterSettings.PrinterResolutions)
			{
				if (resolution.X == set.PrintQuality && resolution.Y == set.YResolution)
				{
					page.PrinterResolution = resolution;
				}
			}
			foreach (System.Drawing.Printing.PaperSize paper in doc.PrinterSettings.PaperSizes)
			{
				if (set.PaperSize != 0 && paper.RawKind == set.PaperSize)
				{
					page.PaperSize = paper;
				}
			}
		}
	}
}
