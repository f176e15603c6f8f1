using System;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;

namespace dorraNo.iDomain
{
	/// <summary>
	/// The feed type of the server.
	/// </summary>
    [Guid("C1EDAEE5-C53D-3BA3-9C40-B8ACF482296C")]
    [ComVisible(true)]
    public enum FeedType
	{
		/// <summary>
		/// A local feed (device or file).
		/// </summary>
		Local,
		/// <summary>
		/// A remote feed (URL)
		/// </summary>
		Remote,
		/// <summary>
		/// A "virtual feed" through a Batch file
		/// </summary>
		Batch,
		/// <summary>
		/// A view served up by this iDomain.
		/// </summary>
		iDomain
	}

	/// <summary>
	/// Supported PTZ types.
	/// </summary>
    [Guid("03DB02C4-9044-3436-B3DD-9AA9692C569A")]
    [ComVisible(true)]
    [Flags]
    public enum PTZCapabilities
	{
		/// <summary>
		/// No PTZ supported.
		/// </summary>
		None = 0,
				
		/// <summary>
		/// Supports left and right movements.
		/// </summary>
		Pan = 1,
		
		/// <summary>
		/// Supports up and down movements.
		/// </summary>
		Tilt = 2,
		
		/// <summary>
		/// Supports zoom in and out actions.
		/// </summary>
		Zoom = 4
	}

    /// <summary>
    /// This object houses all details about a feed and provides all control functionality.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3B3BC85A-50AA-4e3e-A783-DA4E80298B1E")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(_Feed))]
    public class Feed : _Feed
	{
		/// <summary>
		/// Feeds hold the instance and console for control calls, though ReadXML itself uses
		/// neither.
		/// </summary>
		private iDomain instance;
		private RemoteConsole console;

		private string id;
        private string name;
		private FeedType type;
		private PTZCapabilities ptz;

		/// <summary>
		/// The id comes from an attribute, not a child element. A missing attribute gives an empty
		/// string instead of throwing.
		/// </summary>
		internal Feed(iDomain instance, RemoteConsole console, XmlElement node, XmlNamespaceManager namespaceManager)
		{
			this.instance = instance;
			this.console = console;
			
			// All feed is have an id, which cannot change between runs
			id = node.GetAttribute("id");

			ReadXML(node, namespaceManager);
		}

		/// <summary>
		/// This can be called again to refresh a feed. The id is kept, and the name, type and PTZ
		/// flags are re-read. A missing name attribute gives an empty name.
		/// </summary>
		internal void ReadXML(XmlElement node, XmlNamespaceManager namespaceManager)
		{
			name = node.GetAttribute("name");

            // Only these four lowercase strings are recognised. On the first read, an unknown or
            // missing type leaves the default, FeedType.Local. On a later read, it leaves the
            // previous type unchanged.
            switch (node.GetAttribute("type"))
            {
                case "local": 
                    type = FeedType.Local; 
                    break;
                    
                case "remote":
                    type = FeedType.Remote;
                    break;
                    
                case "batch":
                    type = FeedType.Batch;
                    break;
                    
                case "view":
                    type = FeedType.iDomain;
                    break;
            }
            // If there is no ptz element, the capabilities reset to None, so the flags from an
            // earlier read never linger.
            if (node.SelectSingleNode("default:ptz", namespaceManager) != null)
			{
				XmlElement video = (XmlElement) node.SelectSingleNode("default:ptz", namespaceManager);
				ptz = PTZCapabilities.None;
				// The attributes are matched exactly against lowercase "true". For example,
				// pan="true" together with zoom="true" gives Pan | Zoom, which is 5.
				if (video.GetAttribute("pan") == "true")
					ptz |= PTZCapabilities.Pan;
				if (video.GetAttribute("tilt") == "true")
					ptz |= PTZCapabilities.Tilt;
				if (video.GetAttribute("zoom") == "true")
					ptz |= PTZCapabilities.Zoom;
			
			}
			else
				ptz = PTZCapabilities.None;
		}

		/// <summary>
		/// The unique identifier of the feed.
		/// </summary>
		public string ID
		{
			get { return id; }
		}

		/// <summary>
		/// The text description of the feed.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Return the feed source.
		/// </summary>
		public FeedType Type
		{
			get { return type; }
		}

		/// <summary>
		/// Does this feed support cameras that can pan, tilt and/or zoom?
		/// </summary>
		public bool PTZ
		{
			// This is true when any one of the pan, tilt or zoom flags is set.
			get { return ptz != PTZCapabilities.None; }
		}

		/// <summary>
		/// What does this feed support in terms of cameras that can pan, tilt and/or zoom?
		/// </summary>
		public PTZCapabilities PTZCapabilities
		{
			get { return ptz; }
		}
	}
}
