/*
 * Builds a transparent PNG of the requested size covered by a faint, tiled, diagonal watermark
 * made from the logo image bytes. The logo is scaled to at most a sixth of the canvas in each
 * direction. It is drawn at 15% opacity through a color matrix and repeated on a grid rotated 45
 * degrees about the canvas centre. Any error, such as undecodable bytes or an unwritable path, is
 * logged and swallowed, so the caller gets neither a file nor an exception.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace PhotoApp.Tool
{
	class LogoHelper
	{
		public static void CreateTrialLogoImg(byte[] logoPath, int saveWd, int saveHt, string saveFile)
		{
			try
			{
				using (Image sourceImage = Image.FromStream(new MemoryStream(logoPath)))
				{
					using (Bitmap bmp = new Bitmap(saveWd, saveHt))
					{
						using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
						{
							// 设置绘图质量
							g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
							g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
							g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

							g.Clear(System.Drawing.Color.Transparent);
							// Keeps the logo's aspect ratio by using the smaller of the two scale
							// factors. Example: a 1200x600 canvas and a 400x100 logo give min(0.5,
							// 1.0) = 0.5, so each tile is 200x50.
							float brand = (float)Math.Min((float)saveWd / sourceImage.Width / 6, (float)saveHt / sourceImage.Height / 6);
							int adjustBrandWidth = (int)(sourceImage.Width * brand);
							int adjustBrandHeight = (int)(sourceImage.Height * brand);

							// 设置Logo透明度
							float logoOpacity = 0.15f;
							System.Drawing.Imaging.ColorMatrix logoMatrix = new System.Drawing.Imaging.ColorMatrix();
							// Matrix33 scales the alpha channel, so each logo pixel keeps its
							// colour at 15% of its original opacity.
							logoMatrix.Matrix33 = logoOpacity;
							System.Drawing.Imaging.ImageAttributes imgAttributes = new System.Drawing.Imaging.ImageAttributes();
							imgAttributes.SetColorMatrix(logoMatrix,
								System.Drawing.Imaging.ColorMatrixFlag.Default,
								System.Drawing.Imaging.ColorAdjustType.Bitmap);

							// 重复平铺填充
							int adjustBrandSpace = (int)(Math.Max(adjustBrandWidth, adjustBrandHeight) * 1.5);
							// Tiles start one spacing before the origin and run one spacing past
							// each edge, so the rotated grid still reaches the corners. With the
							// 200x50 tile above, the spacing is 300.
							int startX = -(adjustBrandSpace);
							int startY = -(adjustBrandSpace);

							System.Drawing.Drawing2D.Matrix rotationMatrix = new System.Drawing.Drawing2D.Matrix();
							rotationMatrix.RotateAt(45, new PointF(saveWd / 2f, saveHt / 2f));
							g.Transform = rotationMatrix;

							for (int topsrc = startY; topsrc < saveHt + adjustBrandSpace; topsrc += adjustBrandSpace)
							{
								for (int leftsrc = startX; leftsrc < saveWd + adjustBrandSpace; leftsrc += adjustBrandSpace)
								{
									g.DrawImage(sourceImage,
										new System.Drawing.Rectangle(leftsrc, topsrc, adjustBrandWidth, adjustBrandHeight),
										0, 0, sourceImage.Width, sourceImage.Height,
										GraphicsUnit.Pixel, imgAttributes);
								}
							}
							g.ResetTransform();
							// 保存为 PNG，保留透明背景
							bmp.Save(saveFile, System.Drawing.Imaging.ImageFormat.Png);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Loger.error(ex);
			}
		}
	}
}
