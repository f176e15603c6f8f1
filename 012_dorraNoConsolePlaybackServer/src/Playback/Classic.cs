using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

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

		public Classic(string path)
		{
			this.path = path;
		} // Classic

		public override void Load(DateTime date)
		{
			this.frameTimes.Clear();
			this.frameFiles.Clear();
			this.EndVideoSequence();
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
	} // Classic
}
