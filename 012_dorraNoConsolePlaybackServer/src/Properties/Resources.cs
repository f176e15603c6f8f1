/*
 * Placeholder images are built on first request and then served from a cache. Each property passes
 * image() a cache key, a colour, a size and a format. image() fills a bitmap of that size with the
 * colour, encodes it in the format and stores the bytes under the key. Later calls with the same
 * key return the stored array without drawing again.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace dorraNo.Console.Playback.Server.Properties
{
	/// <summary>
	/// The status images the session sends in place of a frame: each a plain placeholder of one
	/// colour, made once in its format (GIF for the stream, BMP for the single-image statuses).
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// Only the name decides a cache hit, so each image needs its own key; the status versions
		/// use separate keys from the stream ones because they are encoded differently.
		/// </summary>
		private static Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();

		internal static byte[] populating { get { return image("populating", Color.SteelBlue, 160, 120, System.Drawing.Imaging.ImageFormat.Gif); } }
		/// <summary>
		/// One pixel is enough here, so this placeholder is much smaller than the 160x120 ones.
		/// </summary>
		internal static byte[] keepalive { get { return image("keepalive", Color.Black, 1, 1, System.Drawing.Imaging.ImageFormat.Gif); } }
		internal static byte[] noimages { get { return image("noimages", Color.Gray, 160, 120, System.Drawing.Imaging.ImageFormat.Gif); } }
		internal static byte[] endofimages { get { return image("endofimages", Color.DarkGray, 160, 120, System.Drawing.Imaging.ImageFormat.Gif); } }
		internal static byte[] corrupt { get { return image("corrupt", Color.DarkRed, 160, 120, System.Drawing.Imaging.ImageFormat.Gif); } }
		internal static byte[] populating_status { get { return image("populating_status", Color.SteelBlue, 160, 120, System.Drawing.Imaging.ImageFormat.Bmp); } }
		internal static byte[] noimages_status { get { return image("noimages_status", Color.Gray, 160, 120, System.Drawing.Imaging.ImageFormat.Bmp); } }
		internal static byte[] endofimages_status { get { return image("endofimages_status", Color.DarkGray, 160, 120, System.Drawing.Imaging.ImageFormat.Bmp); } }

		private static byte[] image(string name, Color colour, int width, int height, System.Drawing.Imaging.ImageFormat format)
		{
			// The lookup and the insert happen under one lock, so two threads cannot both miss and
			// draw the same image, and the Dictionary is never written by two threads at once.
			lock (images)
			{
				byte[] data;
				if (!images.TryGetValue(name, out data))
				{
					using (Bitmap bitmap = new Bitmap(width, height))
					using (MemoryStream stream = new MemoryStream())
					{
						// The Graphics is disposed before Save, so the fill is finished when the
						// bitmap is encoded.
						using (Graphics g = Graphics.FromImage(bitmap))
							g.Clear(colour);
						bitmap.Save(stream, format);
						data = stream.ToArray();
					}
					images[name] = data;
				}
				// Every caller gets the same cached array, so changing its contents would change
				// every later reply that uses it.
				return data;
			}
		}
	}
}
