using System;

namespace dorraNo.Console.Playback
{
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
	} // Playback
}
