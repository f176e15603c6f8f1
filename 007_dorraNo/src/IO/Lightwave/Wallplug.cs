/*
 * Exposes Lightwave switches, dimmers and an energy meter as a COM-visible set of indexed ports
 * over one WifiLink connection. Connect must run before AddDevice, because it creates both the
 * link and the device list. Each port index is the order in which AddDevice was called. Meter
 * ports are inputs that read from a cache refreshed at most once per second. Other ports are
 * outputs whose state and level are kept locally after each command is sent.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ICIO;
using VBA;

namespace dorraNo.IO.Lightwave
{
  [ClassInterface( ClassInterfaceType.AutoDual )]
  [Guid( "5B330A65-801B-4FDA-9BBF-2B36CDB42D12" )]
  [System.Runtime.InteropServices.ComVisibleAttribute( true )]
  public class COMInterface : IODevice, _IODevice
  {
    private WifiLink lightwave;
    private List<LightwaveDevice> devices;

    public void Connect( String deviceString )
    {
      lightwave = new WifiLink( IPAddress.Parse( deviceString ) );
      devices = new List<LightwaveDevice>();
    }

    public void Disconnect()
    {
      devices = null;
      if( lightwave != null )
      {
        lightwave.Close();
        lightwave = null;
      }
    }

    /// <summary>
    /// Addresses starting with "meter" (any case) become meter inputs and ignore the dimmable flag.
    /// Others become outputs that start off, at level 50. Returns the new port index.
    /// </summary>
    public int AddDevice( string address, bool dimmable )
    {
      //If found in the form 'meter', 'meter-'
      if( address.Length >= 5 && 
        address.Substring( 0, 5 ).Equals( "meter", StringComparison.InvariantCultureIgnoreCase ) )
      {
        string suffix = String.Empty;
        // One separator character may follow "meter": "meter-max" gives suffix "max", while
        // "metermax" also gives "max". "meterx" is only 6 long, so its suffix stays empty.
        if( address.Length > 6 )
        {
          if( address[5] == '-' || address[5] == '.' || address[5] == ' ' )
            suffix = address.Substring( 6 );
          else if( address.Length > 5 ) suffix = address.Substring( 5 );
        }

        int component;

        // The component indexes the four values of a meter reading. An empty or unknown suffix
        // selects the current power.
        switch( suffix )
        {
          case "":
          case "current":
          case "power":
          component = 0;
          break;

          case "max":
          case "maximum":
          component = 1;
          break;

          case "today":
          case "cumulative":
          component = 2;
          break;

          case "yesterday":
          component = 3;
          break;

          default:
          component = 0;
          break;
        }
        
        devices.Add( new LightwaveDevice { Address = address, Meter = true, MeterComponent = component } );
      }
      else
        devices.Add( new LightwaveDevice { Address = address, Dimmable = dimmable, State = false, Level = 50 } );

      return devices.Count - 1;
    }

    public int Ports
    {
      get { return devices.Count; }
    }

    public IOPortDirection get_PortDirection( int index )
    {
      if( devices[index].Meter ) return IOPortDirection.Input;
      else return IOPortDirection.Output;
    }

    public String get_PortName( int index )
    {
      if( devices[index].Meter )
      {
        switch( devices[index].MeterComponent )
        {
          case 0: return "Current power consumption";
          case 1: return "Maximum power consumption for today";
          case 2: return "Cumulative power consumption for today";
          case 3: return "Cumulative power consumption for yesterday";
          default: return "Meter reading";
        }
      }

      return devices[index].Address;
    }

    /// <summary>
    /// The port type tells COM callers what get_PortValue returns: a double reading, an integer
    /// level or an on/off boolean.
    /// </summary>
    public VbVarType get_PortType( int index )
    {
      if( devices[index].Meter ) return VbVarType.vbDouble;
      else if( devices[index].Dimmable ) return VbVarType.vbInteger;
      else return VbVarType.vbBoolean;
    }

    private DateTime lastMeterReadings = DateTime.MinValue;

    /// <summary>
    /// Holds the four values of the last meter query, shared by all meter ports.
    /// </summary>
    private float[] meterReadings;

    public Object get_PortValue( int index )
    {
      if( devices[index].Meter )
      {
        UpdateMeterReadings();

        return meterReadings[devices[index].MeterComponent];
      }

      if( !devices[index].Dimmable )
        return devices[index].State;
      else if( devices[index].State == false )
        return false;
      else
        return (int)devices[index].Level;
    }

    public void set_PortValue( int index, Object value )
    {
      if( devices[index].Meter )
        throw new Win32Exception( 45004, "Meter readisn cna not be set." );
      
      int intVal;
      bool boolVal;

      // Strings are tried as integers first, so "0" becomes 0 and then false, and "true" becomes a
      // boolean.
      if( value is String && int.TryParse( (String)value, out intVal ) ) value = intVal; 
      else if( value is String && Boolean.TryParse( (String)value, out boolVal ) ) value = boolVal;

      if( !( value is Boolean ) )
      {
        // For example, -5 becomes true and 0 becomes false. Any nonzero int sent to a plain switch
        // becomes true.
        if( value is int && (int)value < 0 ) value = true;
        else if( value is int && (int)value == 0 ) value = false;
        else if( value is int && !devices[index].Dimmable ) value = true;
        else if( value is Int16 || value is Single || value is Double ) value = Convert.ToInt32( value );
        else if( !( value is int ) ) throw new ArgumentException( "Unsupported data type" );
      }

      // A dimmer given an int records itself as on, with that int as its level.
      if( devices[index].Dimmable && value is int )
      {
        lightwave.SetDevice( devices[index].Address, (int)value );
        devices[index].State = true;
        devices[index].Level = (int)value;
      }
      else
      {
        lightwave.SetDevice( devices[index].Address, (bool)value );
        devices[index].State = (bool)value;
      }
    }

    //Gets a new set of meter readings if the existing ones are more than a second old. This is a workaround to prevent
    //multiple queries to the sensor.
    private void UpdateMeterReadings()
    {
      // The first call always queries, because the timestamp starts at DateTime.MinValue.
      double elapsed = DateTime.UtcNow.Subtract( lastMeterReadings ).TotalMilliseconds;
      if( elapsed < 1000 ) return; //less than a second has passed
      lastMeterReadings = DateTime.UtcNow;
      meterReadings = lightwave.GetMeterReading();
    }
  }

  /// <summary>
  /// Per-port record. Meter ports use only Meter and MeterComponent, while outputs use Dimmable,
  /// State and Level.
  /// </summary>
  class LightwaveDevice
  {
    internal String Address;

    internal bool Meter;
    internal int MeterComponent;

    internal bool Dimmable;

    internal bool State;
    internal int Level;
  }
}
