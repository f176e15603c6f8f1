using System;
using System.Drawing;
using System.IO;
using dorraNo.Console.Playback.Server;

namespace dorraNo.Console.Playback
{
	public enum PlaybackDirection
	{
		Forwards,
		Backwards
	}

	[Flags]
	public enum ImageSourceCapabilities
	{
		None = 0,
		RealTimeFeed = 1,
		HistoryProtocol = 2
	}

	/// <summary>
	/// The console's playback library: the common type of every recorded-history source. A source
	/// loads one day of history and plays a sequence of its frames. The base holds no frames (an
	/// empty day); the derived sources (Classic, ImgSource) serve theirs.
	/// </summary>
	public abstract class Playback : IDisposable
	{
		/// <summary>
		/// Gets or sets the window a source may draw its preview into (IntPtr.Zero for none).
		/// </summary>
		public virtual IntPtr PreviewWindow { get; set; }

		/// <summary>
		/// Loads the history of the day of the given date.
		/// </summary>
		public virtual void Load(DateTime date)
		{
		} // Load

		/// <summary>
		/// Gets whether the loaded day holds any images.
		/// </summary>
		public virtual bool HasImages
		{
			get { return false; }
		} // HasImages

		/// <summary>
		/// Starts a sequence of the frames from one time to another (both included) and goes to
		/// its first frame.
		/// </summary>
		/// <returns>The number of frames in the sequence.</returns>
		public virtual int StartVideoSequence(DateTime from, DateTime to)
		{
			return 0;
		} // StartVideoSequence

		/// <summary>
		/// Gets the time of the current frame of the sequence.
		/// </summary>
		public virtual DateTime GetVideoTime()
		{
			return DateTime.MinValue;
		} // GetVideoTime

		/// <summary>
		/// Goes to the next frame of the sequence; false at its end.
		/// </summary>
		public virtual bool NextVideoFrame()
		{
			return false;
		} // NextVideoFrame

		/// <summary>
		/// Gets the image data (JPEG) of the current frame of the sequence.
		/// </summary>
		public virtual byte[] GetVideoData()
		{
			return new byte[0];
		} // GetVideoData

		/// <summary>
		/// Ends the sequence.
		/// </summary>
		public virtual void EndVideoSequence()
		{
		} // EndVideoSequence

		public virtual void Dispose()
		{
		} // Dispose

		/// <summary>
		/// The source for a feed's history folder: an image source for a folder that holds only
		/// videos, else the classic day folders.
		/// </summary>
		public static Playback GetPlaybackObject(string folder)
		{
			if (Directory.Exists(Path.Combine(folder, "Videos")) && Directory.GetDirectories(folder, "????????").Length == 0)
				return new ImgSource("video", folder);
			return new Classic(folder);
		} // GetPlaybackObject

		// The current frame, for playing the loaded day. The base (an empty day) has none.

		public virtual ImageSourceCapabilities Capabilities
		{
			get { return ImageSourceCapabilities.None; }
		} // Capabilities

		/// <summary>
		/// Gets the date and time of the current frame.
		/// </summary>
		public virtual DateTime FullTime
		{
			get { return DateTime.MinValue; }
		} // FullTime

		/// <summary>
		/// Gets the time of day of the current frame; setting it goes to the first frame at or
		/// after that time (the last frame when none is).
		/// </summary>
		public virtual TimeSpan Time
		{
			get { return this.FullTime.TimeOfDay; }
			set { }
		} // Time

		public virtual int FrameIndex
		{
			get { return -1; }
		} // FrameIndex

		/// <summary>
		/// Gets the size of the current frame.
		/// </summary>
		public virtual Size Size
		{
			get { return Size.Empty; }
		} // Size

		/// <summary>
		/// Gets the rate (frames per second) at which the frames around the current one were recorded.
		/// </summary>
		public virtual float RealTimeFrameRate
		{
			get { return 0; }
		} // RealTimeFrameRate

		/// <summary>
		/// Gets whether the current frame is the last (Forwards) or the first (Backwards).
		/// </summary>
		public virtual bool IsAtEnd(PlaybackDirection direction)
		{
			return true;
		} // IsAtEnd

		/// <summary>
		/// Moves by a number of frames, stopping at the first or last frame.
		/// </summary>
		public virtual void Seek(PlaybackDirection direction, uint frames)
		{
		} // Seek

		/// <summary>
		/// Moves by time (byTime) in quarter seconds: to the first frame at least that far from the
		/// current one, and by one frame at least.
		/// </summary>
		public virtual void Seek(PlaybackDirection direction, bool byTime, uint quarterSeconds)
		{
		} // Seek

		/// <summary>
		/// Goes to the frame of the given index (ArgumentOutOfRangeException when there is none).
		/// </summary>
		public virtual void Seek(int frameIndex)
		{
			throw new ArgumentOutOfRangeException("frameIndex");
		} // Seek

		/// <summary>
		/// Goes to the last (Forwards) or the first (Backwards) frame.
		/// </summary>
		public virtual void SeekEnd(PlaybackDirection direction)
		{
		} // SeekEnd

		/// <summary>
		/// Gets the current frame in the given form.
		/// </summary>
		public virtual byte[] GetImageData(ImageFormat format)
		{
			return new byte[0];
		} // GetImageData

		/// <summary>
		/// Draws the day as a bar: where frames exist, and the current frame.
		/// </summary>
		public virtual Image TimelineImage(Size size)
		{
			Bitmap image = new Bitmap(size.Width, size.Height);
			using (Graphics g = Graphics.FromImage(image))
				g.Clear(Color.DimGray);
			return image;
		} // TimelineImage
	} // Playback
}
