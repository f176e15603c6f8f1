using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace dorraNo.IO.Morningstar
{
    /// <summary>
    /// Represents the COM interface for the charge controller driver.
    /// </summary>
    [ComVisible(true)]
    public class COMInterface : ICIO.IODevice, ICIO._IODevice
    {
        ChargeController controller;
        List<IDevice> readings;
        
        /// <summary>
        /// Connects the driver.
        /// </summary>
        /// <param name="deviceString">In the form <i>COMx</i> where <i>x</i> is the port number to use.</param>
        public void Connect(string deviceString)
        {
        	// Any failure while parsing or opening the port is rethrown as a plain Exception that
        	// keeps the original message and wraps the original as the inner exception.
        	try
        	{
		        string[] parameters = deviceString.Split(',');
				// Exactly one field is accepted, so a device string containing a comma is
				// rejected.
				if(parameters.Length != 1)
				{
					throw new ArgumentException("Invalid device string for the Morningstar relay board driver: (" + deviceString + ")");
				}
				controller = new ChargeController(parameters[0]);
				// The list is copied when Connect runs, so Ports and the port indexes stay fixed
				// until Connect is called again.
				readings = new List<IDevice>(controller.Readings);
			}
			catch(Exception e)
			{
			    throw new Exception(e.Message, e);
			}
        }
        
        /// <summary>
        /// Disconnects the driver.
        /// </summary>
        public void Disconnect()
        {
        	// Disconnect can be called more than once, and also before Connect, without error.
        	if(controller != null)
			{
		    	controller.Dispose();
		    	// readings is left as it is, so Ports still reports the old count after
		    	// Disconnect.
		    	controller = null;
        	}
        }
        
        /// <summary>
        /// Returns the number of readings available from the driver.
        /// </summary>
        public int Ports { get { return readings.Count; } }
		
		/// <summary>
		/// Returns the direction of the reading. All readings are input-only.
		/// </summary>
		/// <param name="index">The reading index. This argument is required for compatibility with the COM interface.</param>
        public ICIO.IOPortDirection get_PortDirection(int index) { return ICIO.IOPortDirection.Input; }
        
        /// <summary>
        /// Returns the name of the reading.
        /// </summary>
        /// <param name="index">Index of the reading.</param>
        public string get_PortName(int index) { return GetDevice(index).Name; }
        
        /// <summary>
        /// Returns the type of the reading as a VBA variant.
        /// </summary>
        /// <param name="index">Index of the reading.</param>
        public VBA.VbVarType get_PortType(int index)
        {
           switch(GetDevice(index).ValueType)
			{
				// Anything other than Float or String is reported as a Variant.
				case ValueType.Float: return VBA.VbVarType.vbDouble;
				case ValueType.String: return VBA.VbVarType.vbString;
				default: return VBA.VbVarType.vbVariant;
			}
        }
        
        /// <summary>
        /// Gets the value of the reading
        /// </summary>
        /// <param name="index">Index of the reading to access.</param>
        public object get_PortValue(int index)
		{
			// A pending update is turned into an ICIO ValueNonExistant error. Every other
			// exception passes through unchanged.
			try { return GetDevice(index).Value; }
			catch(UpdatePendingException) { throw new ICIOErrorException(ICIO.IOErrors.ValueNonExistant, "Value pending."); }
        }

        /// <summary>
        /// Sets the value of the port. On the charge controller, this method always throws an exception.
        /// </summary>
        /// <param name="index">Index of the input/output to access.</param>
        /// <param name="value">Value to set.</param>
        public void set_PortValue(int index, object value)
		{
			// Every reading throws IODeviceReadOnlyException from its Value setter, so this call
			// always fails.
			GetDevice(index).Value = value;
        }
		
		/// <summary>
		/// Returns the i'th device from the charge controller.
		/// </summary>
		private IDevice GetDevice(int index)
		{
			// There is no range check here, so an out-of-range index throws
			// ArgumentOutOfRangeException from the list.
			return readings[index];
		}
    }
}
