using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using dorraNo.Console.Playback.Server;

namespace dorraNo.Console.Playback
{
	/// <summary>
	/// The classic recorded history of one feed: day folders &lt;path&gt;/&lt;yyyyMMdd&gt;/ holding
	/// one JPEG file per frame named &lt;yyyyMMddHHmmss&gt;&lt;c&gt;.jpg, where c tells apart the frames of
	/// one second (1 ... 9, a, b ...). The frame time comes from the name.
	/// </summary>
	public class Classic : Playback
	{
		protected string path;

		/// <summary>
		/// The frames of the loaded day in time order: their times and files.
		/// </summary>
		protected List<DateTime> frameTimes = new List<DateTime>();
		protected List<string> frameFiles = new List<string>();

		/// <summary>
		/// The first frame, the current frame and the last frame of the sequence.
		/// </summary>
		protected int sequenceFirst;
		protected int sequenceIndex = -1;
		protected int sequenceLast = -1;

		/// <summary>
		/// The current frame, for playing the day.
		/// </summary>
		protected int frame;

		public Classic(string path)
		{
			this.path = path;
		} // Classic

		public override void Load(DateTime date)
		{
			this.frameTimes.Clear();
			this.frameFiles.Clear();
			this.EndVideoSequence();
			this.frame = 0;
			string dayFolder = Path.Combine(this.path, date.ToString("yyyyMMdd"));
			if (!Directory.Exists(dayFolder))
				return;
			List<string> files = new List<string>(Directory.GetFiles(dayFolder, "*.jpg"));
			files.Sort(StringComparer.OrdinalIgnoreCase);
			foreach (string file in files)
			{
				string name = Path.GetFileNameWithoutExtension(file);
				DateTime time;
				if (name.Length == 15 && DateTime.TryParseExact(name.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
				{
					this.frameTimes.Add(time);
					this.frameFiles.Add(file);
				}//if
			}//foreach
		} // Load

		public override bool HasImages
		{
			get { return this.frameTimes.Count > 0; }
		} // HasImages

		public override int StartVideoSequence(DateTime from, DateTime to)
		{
			this.sequenceFirst = this.frameTimes.FindIndex(time => time >= from);
			this.sequenceLast = this.frameTimes.FindLastIndex(time => time <= to);
			if (this.sequenceFirst < 0 || this.sequenceLast < this.sequenceFirst)
			{
				this.EndVideoSequence();
				return 0;
			}//if
			this.sequenceIndex = this.sequenceFirst;
			return this.sequenceLast - this.sequenceFirst + 1;
		} // StartVideoSequence

		public override DateTime GetVideoTime()
		{
			return this.frameTimes[this.sequenceIndex];
		} // GetVideoTime

		public override bool NextVideoFrame()
		{
			if (this.sequenceIndex < 0 || this.sequenceIndex >= this.sequenceLast)
				return false;
			this.sequenceIndex++;
			return true;
		} // NextVideoFrame

		public override byte[] GetVideoData()
		{
			return File.ReadAllBytes(this.frameFiles[this.sequenceIndex]);
		} // GetVideoData

		public override void EndVideoSequence()
		{
			this.sequenceFirst = 0;
			this.sequenceIndex = -1;
			this.sequenceLast = -1;
		} // EndVideoSequence

		public override DateTime FullTime
		{
			get { return this.HasImages ? this.frameTimes[this.frame] : base.FullTime; }
		} // FullTime

		public override TimeSpan Time
		{
			get { return base.Time; }
			set
			{
				int index = this.frameTimes.FindIndex(time => time.TimeOfDay >= value);
				this.frame = Math.Max(0, index < 0 ? this.frameTimes.Count - 1 : index);
			}
		} // Time

		public override int FrameIndex
		{
			get { return this.HasImages ? this.frame : base.FrameIndex; }
		} // FrameIndex

		public override Size Size
		{
			get
			{
				using (Bitmap image = new Bitmap(new MemoryStream(this.GetImageData(ImageFormat.Raw))))
					return image.Size;
			}
		} // Size

		/// <summary>
		/// The frames recorded in the second of the current frame.
		/// </summary>
		public override float RealTimeFrameRate
		{
			get { return this.frameTimes.FindAll(time => time == this.FullTime).Count; }
		} // RealTimeFrameRate

		public override bool IsAtEnd(PlaybackDirection direction)
		{
			return !this.HasImages || (direction == PlaybackDirection.Forwards ? this.frame >= this.frameTimes.Count - 1 : this.frame <= 0);
		} // IsAtEnd

		public override void Seek(PlaybackDirection direction, uint frames)
		{
			long index = this.frame + (direction == PlaybackDirection.Forwards ? frames : -frames);
			this.frame = (int)Math.Max(0, Math.Min(this.frameTimes.Count - 1, index));
		} // Seek

		public override void Seek(PlaybackDirection direction, bool byTime, uint quarterSeconds)
		{
			if (!byTime || !this.HasImages)
			{
				this.Seek(direction, quarterSeconds);
				return;
			}//if
			int step = (direction == PlaybackDirection.Forwards ? 1 : -1);
			DateTime target = this.FullTime.AddMilliseconds(step * 250.0 * quarterSeconds);
			int index = this.frame + step;
			while (index > 0 && index < this.frameTimes.Count - 1 && (step > 0 ? this.frameTimes[index] < target : this.frameTimes[index] > target))
				index += step;
			this.frame = Math.Max(0, Math.Min(this.frameTimes.Count - 1, index));
		} // Seek

		public override void Seek(int frameIndex)
		{
			if (frameIndex < 0 || frameIndex >= this.frameTimes.Count)
				throw new ArgumentOutOfRangeException("frameIndex");
			this.frame = frameIndex;
		} // Seek

		public override void SeekEnd(PlaybackDirection direction)
		{
			this.frame = (direction == PlaybackDirection.Forwards ? Math.Max(0, this.frameTimes.Count - 1) : 0);
		} // SeekEnd

		/// <summary>
		/// The stored JPEG of the current frame (Raw and CompressedJpeg alike); the frames are not
		/// kept as bitmaps.
		/// </summary>
		public override byte[] GetImageData(ImageFormat format)
		{
			if (format == ImageFormat.Bmp)
				throw new NotSupportedException("Classic history holds JPEG frames.");
			return File.ReadAllBytes(this.frameFiles[this.frame]);
		} // GetImageData

		public override Image TimelineImage(Size size)
		{
			Image image = base.TimelineImage(size);
			bool[] recorded = new bool[size.Width];
			foreach (DateTime time in this.frameTimes)
				recorded[this.timelineX(time, size.Width)] = true;
			using (Graphics g = Graphics.FromImage(image))
			{
				for (int x = 0; x < size.Width; x++)
				{
					if (recorded[x])
						g.DrawLine(Pens.LimeGreen, x, 0, x, size.Height - 1);
				}//for
				if (this.HasImages)
				{
					int current = this.timelineX(this.FullTime, size.Width);
					g.DrawLine(Pens.Red, current, 0, current, size.Height - 1);
				}//if
			}//using
			return image;
		} // TimelineImage

		private int timelineX(DateTime time, int width)
		{
			return (int)(time.TimeOfDay.TotalSeconds * (width - 1) / TimeSpan.FromDays(1).TotalSeconds);
		} // timelineX
	} // Classic
}
