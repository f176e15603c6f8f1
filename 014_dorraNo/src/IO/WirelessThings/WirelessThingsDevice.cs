namespace dorraNo.IO.WirelessThings
{
	/// <summary>
	/// Device in the Wirless Things sensor collection.
	/// </summary>
	class WirelessThingsDevice
	{
		/// <summary>
		/// Full address with separator and other characters.
		/// </summary>
		internal string FullAddress;
		
		/// <summary>
		/// Address of the device.
		/// </summary>
		internal string Address;
		
		/// <summary>
		/// The sensor element's address.
		/// </summary>
		internal string Component;
		
		/// <summary>
		/// Current value of the port.
		/// </summary>
		internal string Value;
	}
}
