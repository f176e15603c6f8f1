using System;

namespace dorraNo.IO
{
	/// <summary>A value was written to a read-only device.</summary>
	public class IODeviceReadOnlyException : Exception
	{
		public IODeviceReadOnlyException() : base("The device is read-only.")
		{
		}
	}

	/// <summary>A device was given a value of a type it does not take.</summary>
	public class IODeviceUnsupportedValue : Exception
	{
		public IODeviceUnsupportedValue() : base("The value is not supported by the device.")
		{
		}
	}

	/// <summary>An I/O system could not be connected or logged in to.</summary>
	public class IOSystemConnectionException : Exception
	{
		public IOSystemConnectionException(string message) : base(message)
		{
		}
	}

	/// <summary>A controller or device was not found.</summary>
	public class IOItemNotFoundException : Exception
	{
		public IOItemNotFoundException(string item) : base(item + " not found.")
		{
		}
	}
}
