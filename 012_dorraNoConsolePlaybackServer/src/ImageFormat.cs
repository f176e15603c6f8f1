namespace dorraNo.Console.Playback.Server
{
	/// <summary>
	/// The form in which a playback source gives the current frame: Raw as stored, CompressedJpeg
	/// (a JPEG file), or Bmp (a 40-byte BITMAPINFOHEADER and 32-bit bottom-up pixels).
	/// </summary>
	public enum ImageFormat
	{
		Raw = 0,
		CompressedJpeg = 1,
		Bmp = 2
	}
}
