namespace dorraNo.IO.WirelessThings
{
	/// <summary>
	/// Represents a packet received by a Wireless Receiver.
	/// </summary>
	public class WirelessThingsPacket
	{
		/// <summary>
		/// Device address.
		/// </summary>
		public readonly string Address;
		
		/// <summary>
		/// Command broadcast by the device.
		/// </summary>
		public readonly string Command;
		
		/// <summary>
		/// Value broadcast by the device.
		/// </summary>
		public readonly string Value;
		
		/// <summary>
		/// Only the receiver builds packets; all three fields are fixed once set, so a packet may
		/// be passed between threads.
		/// </summary>
		internal WirelessThingsPacket(string address, string command, string value)
		{
			Address = address;
			Command = command;
			Value = value;
		}
	}
}
