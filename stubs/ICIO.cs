// Stands in for the console's device-driver type library ICIO (the contract an ICIO driver such
// as Lightwave, Morningstar or WirelessThings implements): only the members the drivers use.
namespace ICIO
{
	/// <summary>The direction of a driver's port.</summary>
	public enum IOPortDirection
	{
		Input = 0,
		Output = 1,
		/// <summary>Same as <see cref="Input"/>.</summary>
		In = Input
	}

	/// <summary>The error codes a driver reports in its HRESULTs.</summary>
	public enum IOErrors
	{
		ValueNonExistant = 1,
		IOErrIncorrectReadMode = 2,
		IOErrIncorrectWriteMode = 3
	}

	/// <summary>The driver interface: connect, then read and write the ports by index.</summary>
	public interface _IODevice
	{
		void Connect(string deviceString);
		void Disconnect();
		int Ports { get; }
		IOPortDirection get_PortDirection(int index);
		string get_PortName(int index);
		VBA.VbVarType get_PortType(int index);
		object get_PortValue(int index);
		void set_PortValue(int index, object value);
	}

	/// <summary>The driver coclass's interface.</summary>
	public interface IODevice : _IODevice
	{
	}
}
