/*
 * Holds image and video details in a value type, beside an empty part of the static PlatHelper
 * class.
 */
using Lib.Model;
using Lib.Trans;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Newtonsoft.Json;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace PhotoApp
{
	public static partial class PlatHelper
	{
	}

	/// <summary>
	/// Copied on assignment; a default instance has null strings and zero videoSize.
	/// </summary>
	public struct ReportArInfo
	{
		public string imgUrl { get; set; }

		public string imgWidth { get; set; }

		public string imgHeight { get; set; }

		public string videoUrl { get; set; }

		public string videoImgUrl { get; set; }

		public double videoSize { get; set; }

		/// <summary>
		/// Only code in this assembly can set this, as with url_signimg.
		/// </summary>
		public string videoPath { get; internal set; }

		public string url_signimg { get; internal set; }
	}
}
