using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace dorraNo.IO.WirelessThings
{
	/// <summary>
	/// Wireless Things device interface.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("7BD7D9FC-4B59-4747-9368-609D2D41B805")]
	[ComVisible(true)]
	public class COMInterface : ICIO.IODevice
	{
		WirelessReceiver receiver;
		List<WirelessThingsDevice> devices;
		
		/// <summary>
		/// Connects to the receiver using a port number.
		/// </summary>
		/// <param name="deviceString">COM port number.</param>
		public void Connect(string deviceString)
		{
			// Throws if the text is not a plain unsigned number, so a "COM" prefix is not accepted
			// here.
			uint port = uint.Parse(deviceString);
			
			receiver = new WirelessReceiver(port);
			// The list is created only after the receiver opened, so a failed open leaves any
			// earlier device list as it was.
			devices = new List<WirelessThingsDevice>();
			
			receiver.PacketReceived += receiver_PacketReceived;
		}
		
		/// <summary>
		/// Adds a device to the device list using its address string.
		/// </summary>
		/// <param name="address">Address string.</param>
		/// <returns>Index of the port in the device list.</returns>
		public int AddDevice(string address)
		{
			string component = string.Empty;
			
			// The first two characters are the device address and the rest names the component,
			// with one optional '-', '.' or space between them: "AB-TEMP" and "ABTEMP" both give
			// address "AB" and component "TEMP".
			if (address.Length > 3)
			{
				if (address[2] == '-' || address[2] == '.' || address[2] == ' ')
				{
					component = address.Substring(3);
				}	
				else
				{
					component = address.Substring(2);
				}
			}
			else if (address.Length > 2)
			{
				component = address.Substring(2);
			}	
			
			// An address shorter than two characters makes Substring throw, and no device is
			// added.
			devices.Add(new WirelessThingsDevice { FullAddress = address, Address = address.Substring(0, 2), Component = component, Value = null });
			
			// Port indexes are positions in the list, so they hold only while devices are never
			// removed.
			return devices.Count - 1;
		}
		
		void receiver_PacketReceived(object sender, WirelessReceiver.PacketReceivedEventArgs e)
		{
			WirelessThingsPacket packet = e.Packet;
			
			// AWAKE, SLEEPING and BATT are status messages, so they never overwrite a device that
			// has no component.
			bool logCommand = packet.Command != "AWAKE" && packet.Command != "SLEEPING" && packet.Command != "BATT";
			
			foreach (WirelessThingsDevice device in devices)
			{
				if (string.Equals(device.Address, packet.Address, StringComparison.InvariantCultureIgnoreCase))
				{					
					if (string.Equals(device.Component, packet.Command, StringComparison.InvariantCultureIgnoreCase))
					{
						device.Value = packet.Value;
					}
					else if (logCommand && string.IsNullOrEmpty(device.Component))
					{
						device.Value = packet.Value;
					}
				}
			}
		}
		
		#region ICIO.IODevice Members

		public int Ports
		{
			get { return devices.Count; }
		}

		/// <summary>
		/// Gets the direction of the port.
		/// </summary>
		/// <param name="index">Port to determine the direction of.</param>
		/// <returns>Direction of the port.</returns>
		public ICIO.IOPortDirection get_PortDirection(int index)
		{
			return ICIO.IOPortDirection.In;
		}

		/// <summary>
		/// Gets the name of the port as a string.
		/// </summary>
		/// <param name="index">Port to get the name from.</param>
		/// <returns>Name of the port.</returns>
		public string get_PortName(int index)
		{
			return devices[index].FullAddress;
		}

		/// <summary>
		/// Gets the type of the data being read.
		/// </summary>
		public VBA.VbVarType get_PortType(int index)
		{
			return VBA.VbVarType.vbString;
		}
		
		/// <summary>
		/// Returns the value of a port.
		/// </summary>
		/// <param name="index">The index of the port to be checked.</param>
		public object get_PortValue(int index)
		{
			if (devices[index].Value == null)
				throw new ICIOErrorException(ICIO.IOErrors.IOErrIncorrectWriteMode, "No value has been received for this sensor yet.");
			
			return devices[index].Value;
		}

		/// <summary>
		/// Sets the value of a port, this method is only used for device interfaces that have input capabilities.
		/// </summary>
		/// <param name="index">The index of the port to set.</param>
		/// <param name="value">Value to be written to the port.</param>
		/// <remarks>Wireless Thing's wireless sensors do not support setting the values of ports.</remarks>
		public void set_PortValue(int index, object value)
		{
			throw new ICIOErrorException(ICIO.IOErrors.IOErrIncorrectReadMode, "Device values can not be set.");
		}

		/// <summary>
		/// Disconnects the device.
		/// </summary>
		public void Disconnect()
		{
			// After this, any port query or arriving packet that reads the list fails until
			// Connect runs again.
			devices = null;
			
			if (receiver != null)
			{
				receiver.Close();
				receiver = null;
			}
		}
		
		#endregion
	}
}
