using System;
using System.Net;
using System.Threading;

using dorraNo.IO.Modbus;

namespace dorraNo.IO.Morningstar
{
	/// <summary>
	/// A class providing access to a Morningstar charge controller via
	/// a network connection
	/// </summary>
	public class ChargeController : IController, IDisposable
	{
    /// <summary>
    /// Scaling factor of 1 / 2^15
    /// </summary>
    /// <remarks>
    /// Voltage and current values are 16-bit numbers of "units" in the form <c>[0.15]</c>.
    /// Together with the device's scaling values they are scaled to floating point
    /// volts and amps, so the constant is in units of 1 / 2^15.
    /// </remarks>
    private const double Scaling2n15 = 3.0517578125E-5;

    /// <summary>
    /// Scaling factor of 1 / 2^17
    /// </summary>
    /// <remarks>
    /// Power values are 16-bit numbers of "units" in the form <c>[17.15]</c>.
    /// Together with the device's scaling values they are scaled to floating point
    /// watts, so the constant is in units of 1 / 2^17.
    /// </remarks>
    private const double Scaling2n17 = 7.62939453125E-6;

    /// <summary>The first register held in the register cache</summary>
    private const ushort RegisterCacheStart = 16;

    /// <summary>The number of registers held in the register cache</summary>
    private const byte RegisterCacheLength = 48;

    private IPEndPoint address;

    private IModbus connection;
    private Readings values;

    private double voltageScaling, currentScaling, powerScaling;

    /// <summary>
    /// Holds registers 16 to 63, indexed by address minus 16; register 0x0018 (24) is at index 8.
    /// </summary>
    private short[] registerValues;
    /// <summary>
    /// MinValue makes the first call find the cache stale and start a read.
    /// </summary>
    private DateTime lastRegisterUpdate = DateTime.MinValue;

    /// <summary>
    /// Rethrown only while the last successful update is under a second old.
    /// </summary>
    private Exception lastException;

    /// <summary>
    /// Guards readPending so that at most one background read runs at a time.
    /// </summary>
    private object readPendingLock = new object();
    private bool readPending;
    private Thread readThread;

		/// <summary>
    /// Create an object for reading a Tristar MPPT charge controller
		/// </summary>
		/// <param name="address">The address of the device, which can
		/// be a host name or IP address with an optional port number.</param>
    public ChargeController(string address)
    {
      // The address is split at the first colon. A port that isn't numeric makes int.Parse throw
      // FormatException.
      if(address.Contains(":"))
      {
        string host = address.Substring(0, address.IndexOf(':'));
        int port = int.Parse(address.Substring(address.IndexOf(':')+1));

        Connect(host, port);
      }
      else
      {
        Connect(address, ModbusT.DefaultPort);
      }
    }

    /// <summary>
    /// Create an object for reading a Tristar MPPT charge controller
    /// </summary>
    /// <param name="address">The address of the device or serial server</param>
    /// <param name="port">The port of the device or serial server</param>
    public ChargeController(string address, int port)
    {
      Connect(address, port);
    }

    /// <summary>
    /// Create an object for reading a Tristar MPPT charge controller
    /// </summary>
    /// <param name="address">The address of the device or serial server</param>
    public ChargeController(IPEndPoint address)
    {
      Connect(address);
    }

    /// <summary>Connect to the Tristar MPPT</summary>
    private void Connect(string address, int port)
    {
      // Only the first resolved address is used.
      IPAddress[] addresses = Dns.GetHostAddresses(address);

      Connect(new IPEndPoint(addresses[0], port));
    }

    /// <summary>Connect to the Tristar MPPT</summary>
    private void Connect(IPEndPoint address)
    {
      this.address = address;

      // Connect to the Modbus
      connection = new ModbusT(address);

      // Calculate the scaling factors
      ushort[] scaleValues = connection.ReadUnsignedInputRegisters(0, 4);

      // Each scaling value is 16.16 fixed point, with the whole part in the first register and the
      // fraction in the second; 180 and 0x8000 give 180.5. These must be read before
      // SetupReadings, which bakes them into each reading.
      voltageScaling = scaleValues[0] + (scaleValues[1] / (double)(0x10000));
      currentScaling = scaleValues[2] + (scaleValues[3] / (double)(0x10000));
      // Power values are scaled by the product of the two, combined with 2^-17 rather than 2^-15.
      powerScaling = voltageScaling * currentScaling;

      // Check the device can read and discard the first 24 coils
      connection.ReadCoilStates(0, 24);

      // Setup the readings available
      SetupReadings();
    }

    /// <summary>Setup the Tristar's reading objects</summary>
    private void SetupReadings()
    {
      // The collection may already exist if the Readings property ran first. Every address added
      // below must lie in 16..63 or ReadRegister will index outside the cache.
      if (this.values == null)
        this.values = new Readings();

      // Battery volts -- Unsigned 2-byte: input registers 0x0018
      values.AddReading(new SingleReading(this, "Battery voltage", 0x0018, (voltageScaling*Scaling2n15)));

      // Target voltage -- Unsigned 2-byte: input register address: 0x0033
      values.AddReading(new SingleReading(this, "Target voltage", 0x0033, (voltageScaling * Scaling2n15)));

      // Charging amps -- Unsigned 2-byte: input register address: 0x001C
      values.AddReading(new SingleReading(this, "Charge current", 0x001C, (currentScaling * Scaling2n15)));
                         
      // Charge state -- Input register address: 0x0032
      string[] chargeStatusStrings = 
          {"Start", "Night check", "Disconnect", "Night", "Fault", "MPPT", "Absorption", "Float", "Equalize", "Slave"};

      values.AddReading(new StatusReading(this, "Charge state", 0x0032, chargeStatusStrings));

      // Power out in watts -- _U17n15 input register address: 0x003A
      values.AddReading(new SingleReading(this, "Output power", 0x003A, (powerScaling*Scaling2n17)));

      // Array voltage -- Unsigned 2-byte: input registers 0x001B
      values.AddReading(new SingleReading(this, "Array voltage", 0x001B, (voltageScaling*Scaling2n15)));

      // Array current -- Unsigned 2-byte: input registers 0x001D
      values.AddReading(new SingleReading(this, "Array current", 0x001D, (currentScaling*Scaling2n15)));

      // PV Vmp -- _U15n15 input registers 0x003D
      values.AddReading(new SingleReading(this, "Sweep Vmp", 0x003D, (voltageScaling*Scaling2n15)));

      // PV Voc -- _U15n15 input registers 0x003E
      values.AddReading(new SingleReading(this, "Sweep Voc", 0x003E, (voltageScaling*Scaling2n15)));

      // PV max output power -- _U17n15 input registers 0x003C
      values.AddReading(new SingleReading(this, "Sweep max power", 0x003C, (powerScaling*Scaling2n17)));

      // Input power in watts -- _U17n15 input registers 0x003B
      values.AddReading(new SingleReading(this, "Input power", 0x003B, (powerScaling*Scaling2n17)));

      // Battery regulator temperature -- Unsigned input register address 0x0025
      values.AddReading(new SingleReading(this, "Battery regulator temperature", 0x0025, 1));

      // Heatsink temperature (multipled by 1 in case we want to change this later) -- Unsigned 2-byte: input register address 0x0023
      values.AddReading(new SingleReading(this, "Heatsink temperature", 0x0023, 1));

      // Charge kWh -- Unsigned 2-byte: input register address 0x0038
      values.AddReading(new SingleReading(this, "Charge kWh", 0x0038, 1));

      // Charge Ah -- Resetable 2-byte Ah counters: input register address 0x0034 (5 0)
      values.AddReading(new DualReading(this, "Charge Ah", 0x0034, 0.1));
    }

    /// <summary>
    /// Check whether the register cache is current, starting a background
    /// update if it is out of date
    /// </summary>
    /// <returns><see langword="true"/> if the cache is current.</returns>
    /// <exception cref="Exception">
    /// The last update failed with this exception</exception>
    private bool updateRegisters()
    {
      // Get the delta t
      TimeSpan delta = DateTime.UtcNow.Subtract(lastRegisterUpdate);
      // Within 1000 ms the cache counts as current and the device is not queried.
      double milliseconds = delta.TotalMilliseconds;

      // Check the threshold
      if(milliseconds < 1000)
      {
        if(lastException != null)
          throw lastException;

        return true;
      }

      // Start an update in the background
      lock(readPendingLock)
      {
        // A read is already running, so the caller gets UpdatePendingException and must retry.
        if(readPending) return false;

        readPending = true;

        // Start the reader thread
        readThread = new Thread(updateRegistersProc);

        // The thread is started while the lock is held, so no second caller can see readPending
        // false before readThread is set.
        readThread.Start();
      }

      // Also false right after starting a read, so the first access after each stale period always
      // fails with UpdatePendingException.
      return false;
    }

    /// <summary>Procedure for reading registers in a separate thread</summary>
    private void updateRegistersProc()
    {
      try
      {
        // Pull 48 registers
        short[] readValues = connection.ReadInputRegisters(RegisterCacheStart, RegisterCacheLength);

        // A short reply would leave cache indexes out of range for later reads, so it is treated
        // as a failure.
        if(readValues.Length < RegisterCacheLength)
          throw new ModbusException("Invalid response length.");

        // The array is swapped in as a whole, so readers see either the old values or the new
        // ones.
        registerValues = readValues;

        lastException = null;
        // The timestamp advances only on success, so after a failure the next stale access starts
        // a new read.
        lastRegisterUpdate = DateTime.UtcNow;
      }
      catch(Exception ex)
      {
        lastException = ex;
      }
      finally
      {
        // This runs in finally so a failed read does not block all later reads.
        lock(readPendingLock)
          readPending = false;
      }
    }

    /// <summary>Read a register value from the device</summary>
    /// <param name="address">The register to read</param>
    /// <returns>The register value</returns>
    /// <exception cref="UpdatePendingException">
    /// An update is currently in progress</exception>
    internal short ReadRegister(ushort address)
    {
      if(!updateRegisters())
        throw new UpdatePendingException();

      // Addresses outside 16..63 throw IndexOutOfRangeException.
      return registerValues[address-16];
    }

    /// <summary>Read a register value from the device</summary>
    /// <param name="address">The register to read</param>
    /// <returns>The register value</returns>
    /// <exception cref="UpdatePendingException">
    /// An update is currently in progress</exception>
    internal ushort ReadUnsignedRegister(ushort address)
    {
      if(!updateRegisters())
        throw new UpdatePendingException();

      return (ushort)registerValues[address-16];
    }

    /// <summary>Read a register value from the device</summary>
    /// <param name="address">The register to read</param>
    /// <returns>The register value</returns>
    /// <exception cref="UpdatePendingException">
    /// An update is currently in progress</exception>
    internal ushort[] ReadUnsignedRegisters(ushort start, byte count)
    {
      if(!updateRegisters())
        throw new UpdatePendingException();

      ushort[] values = new ushort[count];

      for(int i=0; i<count; i++)
      {
        // Registers start through start+count-1 must all lie within 16..63.
        values[i] = (ushort)registerValues[i+start-16];
      }

      return values;
    }

    string IController.ID
    {
      get { return this.address.ToString(); }
    }

    string IController.Name
    {
      get { return "Tristar MPPT at " + this.address.ToString(); }
    }


    IDevices IController.Devices
    {
      get { return this.values; }
    }

    /// <summary>
    /// Gets the <see cref="Readings"/> available from this device
    /// </summary>
    public Readings Readings
    {
      get
      {
        if (this.values == null)
          this.values = new Readings();

        return this.values;
      }
    }

    #region IDisposable Members

    /// <summary>Dispose of the object and close the shared connection</summary>
    public void Dispose()
    {
      // The field is cleared so a later Dispose, including from the finalizer, does not dispose it
      // twice.
      if(connection != null)
      {
        connection.Dispose();
        connection = null;
      }
    }

    /// <summary>Close the shared connection when the object is collected</summary>
    ~ChargeController()
    {
      Dispose();
    }

    #endregion
	}
}
