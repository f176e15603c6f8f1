using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing;
using dorraNo.Console.Playback;

namespace dorraNo.Console.Alert
{
	/// <summary>
	/// A class holdinng an image and its timestamp. The source may be the file name
	/// that the image was loaded from.
	/// </summary>
	class AlertImage
	{
		private DateTime time;
		private byte[] imageData;
		private string path;
		private char suffix;

		/// <summary>
		/// Initializes a new instance of the <see cref="AlertImage"/> class.
		/// </summary>
		/// <param name="time">The time the image was took.</param>
		/// <param name="data">The raw image data.</param>
		public AlertImage(DateTime time, byte[] data)
		{
			this.time = time;
			this.imageData = data;
			this.path = "";
			BumpSuffix();
			this.suffix = AlertImage.lastSuffix;
		} // AlertImage
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AlertImage"/> class.
		/// </summary>
		/// <param name="time">The time the image was took.</param>
		/// <param name="path">The path to load the image from.</param>
		public AlertImage(DateTime time, string path)
		{
			this.time = time;
			this.imageData = new byte[0];
			this.path = path;
			BumpSuffix();
			this.suffix = AlertImage.lastSuffix;
		} // AlertImage

		/// <summary>
		/// The time, without milliseconds, of the last image given a suffix.
		/// </summary>
		private static DateTime lastTime = DateTime.MinValue;

		/// <summary>
		/// The last suffix used, giving a unique character for each image
		/// in the same second from 1, 2 ... 9, a, b ...
		/// </summary>
		private static char lastSuffix = '1';

		/// <summary>
		/// Increments the suffix to maintian a unique number for each image.
		/// </summary>
		private void BumpSuffix()
		{
			DateTime thisTime = this.time.AddMilliseconds(-this.time.Millisecond);
			if (lastTime != thisTime)
			{
				lastSuffix = '1';
				lastTime = thisTime;
			}
			else if (lastSuffix == '9')
				lastSuffix = 'a';
			else
				lastSuffix++;
		} // BumpSuffix

		/// <summary>
		/// Gets the time the image was captured.
		/// </summary>
		public DateTime Time
		{
			get { return this.time; }
		} // Time

		/// <summary>
		/// Gets the prefered name to save the image as.
		/// </summary>
		public string SimpleName
		{
			get { return String.Format("{0:yyyy-MM-dd HH-mm-ss.fff}.jpg", this.time); }
		} // SimpleName

		/// <summary>
		/// Gets the old iCatcher version 4 image name.
		/// </summary>
		/// <value>The old name.</value>
		public string OldName
		{
			get { return String.Format("{0:yyyyMMddHHmmss}{1}.jpg", this.Time, this.suffix); }
		} // OldName

		/// <summary>
		/// Gets/Sets the raw image data. Clears the backing path if set.
		/// </summary>
		public byte[] ImageData
		{
			get { return this.imageData; }
			set { this.imageData = value; this.path = String.Empty; }
		} // ImageData

		/// <summary>
		/// Gets the backing path name.
		/// </summary>
		public string Path
		{
			get { return this.path; }
		} // Path

		/// <summary>
		/// Gets whether the image has a backing path that can be used as an alternative
		/// to the raw image data.
		/// </summary>
		public bool HasPath
		{
			get { return !String.IsNullOrEmpty(this.path); }
		} // HasPath
	} // AlertImage

	/// <summary>
	/// Helper class to extract images from the source at the time of an event.
	/// </summary>
	[Guid("00CA6690-2D7F-34EF-AECC-1E1EA29AF82E")]
	[ComVisible(true)]
	public class AlertImages
	{
		private uint count;
		private uint interval;

		/// <summary>
		/// Initializes a new instance of the <see cref="AlertImages"/> class. 
		/// </summary>
		/// <param name="count">The number of images to get.</param>
		public AlertImages(string playbackType, string path, uint count) : this(playbackType, path, DateTime.Now, count, 0)
		{
		} // AlertImages

		/// <summary>
		/// Initializes a new instance of the <see cref="AlertImages"/> class. 
		/// </summary>
		/// <param name="count">The number of images to get.</param>
		/// <param name="time">The time of the event.</param>
		public AlertImages(string playbackType, string path, DateTime time, uint count) : this(playbackType, path, time, count, 0)
		{
		} // AlertImages

		private string playbackType = String.Empty;
		private string path = String.Empty;
		private DateTime time = DateTime.MinValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="AlertImages"/> class. 
		/// </summary>
		/// <param name="playbackType">The type of source to play the images from.</param>
		/// <param name="path">The historicla data source path.</param>
		/// <param name="time">The time of the event.</param>
		/// <param name="count">The number of images to get.</param>
		/// <param name="interval">Interval between the images.</param>
		public AlertImages(string playbackType, string path, DateTime time, uint count, uint interval)
		{
			if (String.IsNullOrEmpty(path))
				throw new ArgumentException("The path to the history data has not been specified.", "path");
			this.playbackType = playbackType;
			this.path = path;
			this.time = time;
			this.count = count;
			this.interval = interval;
		} // AlertImages

		/// <summary>
		/// Gets the number of images to get.
		/// </summary>
		internal uint Count
		{
			get { return this.count; }
		} // Count

		/// <summary>
		/// An enumerator for the images in the playback stream.
		/// </summary>
		internal virtual IEnumerable<AlertImage> GetImages()
		{
			if (this.count <= 0) yield break;
			Playback.Playback playback = null;
			try
			{
				if (String.IsNullOrEmpty(this.playbackType) || (this.playbackType.Equals("classic", StringComparison.InvariantCultureIgnoreCase) == true))
				{
					playback = new Classic(this.path);
				}
				else
				{
					playback = new ImgSource(this.playbackType, this.path);
					playback.PreviewWindow = IntPtr.Zero;
				}//if
				playback.Load(this.time.Date);
				if (playback.HasImages == false)
                {
                    yield break;
                }
				TimeSpan offset = TimeSpan.FromSeconds(this.count + 1);
				DateTime fromTime = this.time.Subtract(offset);
				int frameCount = playback.StartVideoSequence(fromTime, this.time);
				if (frameCount == 0)
				{
                    yield break;
				}
				List<DateTime> allImages = new List<DateTime>();
				do
				{
					allImages.Add(playback.GetVideoTime());
				}
				while (playback.NextVideoFrame());
				playback.EndVideoSequence();

				// Work out frame times allowing for the interval
				List<DateTime> allowedImages = new List<DateTime>();
				DateTime lastImage = DateTime.MinValue;
				for (int index = allImages.Count - 1; index >= 0; index--)
				{
					DateTime imageTime = allImages[index];
					bool takeit = false;
					if (lastImage == DateTime.MinValue)
						takeit = true;
					else
					{
						TimeSpan diff = lastImage.Subtract(allImages[index]);
						takeit = (diff.TotalMilliseconds >= this.interval);
					}//if
					if (takeit)
					{
						allowedImages.Add(imageTime);
						lastImage = imageTime;
					}//if
					if (allowedImages.Count >= this.count) break;
				} // for
				// Sort with last image last
				allowedImages.Reverse();
                playback.StartVideoSequence(fromTime, this.time);
                int imageIndex = 0;
				do
				{
					if (playback.GetVideoTime() == allowedImages[imageIndex])
					{
						byte[] imageData = playback.GetVideoData();

                        // #517073 - Image data may be invalid format, so grab it as raw DIB with the correct
						// fields and convert it manually.
                        if ((imageData[0] != 0xFF) || (imageData[1] != 0xD8))
                        {
                            GCHandle dataPin = GCHandle.Alloc(imageData, GCHandleType.Pinned);
                            try
                            {
                                BitmapData bmdt = new BitmapData();
                                using (BinaryReader reader = new BinaryReader(new MemoryStream(imageData)))
                                {
                                    reader.ReadInt32(); // biSize
                                    bmdt.Width = reader.ReadInt32(); // biWidth
                                    bmdt.Height = reader.ReadInt32(); // biHeight
                                    // Chances are it's 32bpp RGB, so use off-the-bat for simplicity.
                                    bmdt.PixelFormat = PixelFormat.Format32bppRgb;
                                    // NOTE: RGB = BGR here due to int ordering on Intel platforms. (C# WM_JPEG_GRABBED handler
                                    //       needed Red and Blue swapping for conformance to Bitmap.
                                    // stride must measure all channels or sample (8bpp) we're dealing with
                                    bmdt.Stride = bmdt.Width * 4;
                                    // Get the address in memory of the frame data.
                                    bmdt.Scan0 = Marshal.UnsafeAddrOfPinnedArrayElement(imageData, 40); // follows the 40 byte header
                                }
                                // Create a potentially-unreferenced Bitmap to represent the sample.
                                using (Bitmap original = new Bitmap(bmdt.Width, bmdt.Height, bmdt.Stride, bmdt.PixelFormat, bmdt.Scan0))
                                {
                                	// Oddly the DIB is stored upside down, so correct for that.
                                    original.RotateFlip (RotateFlipType.Rotate180FlipX);
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        original.Save(ms, ImageFormat.Jpeg);
                                        imageData = ms.GetBuffer();
                                    }//using
                                }//using
                            }
                            finally
                            {
                                dataPin.Free();
                            }//try
                        }//if

                        yield return new AlertImage(playback.GetVideoTime(), imageData);

						imageIndex++;
					}//if
				}
				while (playback.NextVideoFrame());
				playback.EndVideoSequence();
			}
			finally
			{
				if (playback != null) playback.Dispose();
			}//try
		} // GetImages
    } // AlertImages

	/// <summary>
	/// Helper class to extract images from the source at the time of an event.
	/// </summary>
	[Guid("47ACBD14-DC87-4eaf-B5B6-4D7DDC0FDEA1")]
	[ComVisible(true)]
    public class AlertImagesResized : AlertImages
	{
		private Size resolution = Size.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="AlertImagesResized"/> class. 
		/// </summary>
		/// <param name="path">The historical data source path.</param>
		/// <param name="count">The number of images to get.</param>
		/// <param name="resolution"></param>
		public AlertImagesResized(string playbackType, string path, uint count, Size resolution) : base(playbackType, path, count)
		{
			this.resolution = resolution;
		} // AlertImages

		/// <summary>
		/// Initializes a new instance of the <see cref="AlertImagesResized"/> class. 
		/// </summary>
		/// <param name="path">The historical data source path.</param>
		/// <param name="count">The number of images to get.</param>
		/// <param name="time">The time of the event.</param>
		/// <param name="resolution"></param>
		public AlertImagesResized(string playbackType, string path, DateTime time, uint count, Size resolution) : base(playbackType, path, time, count)
		{
			this.resolution = resolution;
		} // AlertImages

		/// <summary>
		/// Initializes a new instance of the <see cref="AlertImagesResized"/> class. 
		/// </summary>
		/// <param name="playbackType">The type of source to play the images from.</param>
		/// <param name="path">The historicla data source path.</param>
		/// <param name="time">The time of the event.</param>
		/// <param name="count">The number of images to get.</param>
		/// <param name="interval">Interval between the images.</param>
		/// <param name="resolution"></param>
		public AlertImagesResized(string playbackType, string path, DateTime time, uint count, uint interval, Size resolution) : base(playbackType, path, time, count, interval)
		{
			this.resolution = resolution;
		} // AlertImages

		/// <summary>
		/// An enumerator for the images in the playback stream.
		/// </summary>
		internal override IEnumerable<AlertImage> GetImages()
		{
			foreach (AlertImage image in base.GetImages())
			{
				if ((this.resolution.Width != 0) && (this.resolution.Height != 0))
				{
					this.ResizeImage(image);
				}//if
				yield return image;
			}//for
		} // GetImages

		/// <summary>
		/// Converts the image to a new size.
		/// </summary>
		/// <param name="image">The image to resize.</param>
		private void ResizeImage(AlertImage image)
		{
			Stream memory = null;
			try
			{
				if (image.HasPath)
					memory = new FileStream(image.Path, FileMode.Open, FileAccess.Read, FileShare.Read);
				else
					memory = new MemoryStream(image.ImageData);
				using (Bitmap big = new Bitmap(memory))
				{
					using (Bitmap small = new Bitmap(big, this.resolution))
					{
						using (MemoryStream store = new MemoryStream())
						{
							small.Save(store, ImageFormat.Jpeg);
							image.ImageData = store.GetBuffer();
						}//using
					}//using
				}//using
			}
			finally
			{
				if (memory != null)
				{
					memory.Close();
					memory.Dispose();
				}//if
			}//try
		} // ResizeImage
	} // AlertImagesResized
}
