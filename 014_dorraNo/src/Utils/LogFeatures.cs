namespace dorraNo.Utils
{
	/// <summary>
	/// Feature of a log file entry.
	/// </summary>
	internal enum LogFeatures : byte
	{
		/// <summary>
		/// The severity or feature of the entry was not specified.
		/// </summary>
		Unknown	= 0x00,
		
		/// <summary>
		/// System.
		/// </summary>
		System	= 0x01,
		
		/// <summary>
		/// State management.
		/// </summary>
		State	= 0x02,
		
		/// <summary>
		/// Settings.
		/// </summary>
		Settings	= 0x03,
		
		/// <summary>
		/// Devices.
		/// </summary>
		Device	= 0x04,
		
		/// <summary>
		/// Archives.
		/// </summary>
		/// <remarks>Also includes export and deletion of archives.</remarks>
		Archive	= 0x05,
		
		/// <summary>
		/// Web server.
		/// </summary>
		WebServer	= 0x06,
		
		/// <summary>
		/// PTZ.
		/// </summary>
		PTZ	= 0x07,
		
		/// <summary>
		/// IO.
		/// </summary>
		IO	= 0x08,
		
		/// <summary>
		/// WebView.
		/// </summary>
		WebView	= 0x09,
		
		/// <summary>
		/// Event counters.
		/// </summary>
		Counter	= 0x0A,
		
		/// <summary>
		/// Storage.
		/// </summary>
		Storage	= 0x0B,
		
		/// <summary>
		/// Cameras.
		/// </summary>
		Camera	= 0x0C,
		
		/// <summary>
		/// Nodes.
		/// </summary>
		Node	= 0x0D,
		
		/// <summary>
		/// Joystick.
		/// </summary>
		Joystick	= 0x10,
		
		/// <summary>
		/// Authentication.
		/// </summary>
		Authentication	= 0x11,
		
		/// <summary>
		/// Mobile devices.
		/// </summary>
		MobileDevices	= 0x13,
		
		/// <summary>
		/// Automatic updates.
		/// </summary>
		AutoUpdates	= 0x14,
		
		/// <summary>
		/// Internet domain.
		/// </summary>
		iDomain	= 0x15,
	}
	
	/// <summary>
	/// Status of a log file entry.
	/// </summary>
	internal enum LogStatus : byte
	{
		/// <summary>
		/// The severity or feature of the entry was not specified.
		/// </summary>
		Unknown = 0x00,
		
		/// <summary>
		/// This entry is only for information.
		/// </summary>
		Info = 0x40,
		
		/// <summary>
		/// This entry is a warning.
		/// </summary>
		Warning = 0x80,
		
		/// <summary>
		/// This entry is an error.
		/// </summary>
		Error = 0xC0,
	}
}
