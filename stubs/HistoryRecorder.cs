// Stands in for the console's recorder (not in this source), which keeps the classic recorded
// history of a feed: <feed folder>/<yyyyMMdd>/<yyyyMMddHHmmss><c>.jpg, one JPEG still per frame.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace stubs
{
	static class HistoryRecorder
	{
		/// <summary>Records one frame a second, the last at the given time, and returns the frame files.</summary>
		internal static string[] Record(string feedFolder, DateTime last, int count)
		{
			string[] files = new string[count];
			for (int i = 0; i < count; i++)
			{
				DateTime time = last.AddSeconds(i - count + 1);
				string day = Path.Combine(feedFolder, time.ToString("yyyyMMdd"));
				Directory.CreateDirectory(day);
				files[i] = Path.Combine(day, time.ToString("yyyyMMddHHmmss") + "1.jpg");
				using (Bitmap frame = new Bitmap(320, 240))
				using (Graphics graphics = Graphics.FromImage(frame))
				using (Font font = new Font(FontFamily.GenericSansSerif, 16))
				{
					graphics.Clear(Color.FromArgb(40, 60, 40 + i * 10 % 200));
					graphics.DrawString(time.ToString("yyyy-MM-dd HH:mm:ss"), font, Brushes.White, 10, 10);
					frame.Save(files[i], ImageFormat.Jpeg);
				}
			}
			return files;
		}
	}
}
