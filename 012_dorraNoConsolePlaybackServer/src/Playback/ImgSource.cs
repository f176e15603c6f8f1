using System;

namespace dorraNo.Console.Playback
{
	/// <summary>
	/// History played through an image-source plug-in of the given type. The plug-ins are not part
	/// of this source, so no type is served: creating one reports that.
	/// </summary>
	public class ImgSource : Playback
	{
		public ImgSource(string type, string path)
		{
			throw new NotSupportedException(String.Format("No image source plug-in serves the playback type '{0}'.", type));
		} // ImgSource
	} // ImgSource
}
