using System;

namespace dorraNo.iDomain
{
    /// <summary>
    /// The default interface for a feed.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("A818F7A3-B57F-4e8a-9DA0-77004F1BC1F6")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface _Feed
	{
		/// <summary>
		/// The unique identifier of the feed.
		/// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        string ID { get; }

		/// <summary>
		/// The text description of the feed.
		/// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        string Name { get; }

		/// <summary>
		/// Return the feed source.
		/// </summary>
        [System.Runtime.InteropServices.DispId(3)]
        FeedType Type { get; }

		/// <summary>
		/// Does this feed support cameras that can pan, tilt and/or zoom?
		/// </summary>
        [System.Runtime.InteropServices.DispId(4)]
        bool PTZ { get; }

		/// <summary>
		/// What does this feed support in terms of cameras that can pan, tilt and/or zoom?
		/// </summary>
        [System.Runtime.InteropServices.DispId(5)]
        PTZCapabilities PTZCapabilities { get; }
	}
}
