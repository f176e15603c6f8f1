using System;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using dorraNo.IO;
using ValueType = dorraNo.IO.ValueType;

namespace dorraNo.iDomain
{
    /// <summary>
    /// This object houses all details about a device.
    /// </summary>
	[ClassInterface(ClassInterfaceType.None),Guid("7274d8a1-490b-4104-9592-65800d47dcee")]
    [ComVisible(true), ComDefaultInterface(typeof(_Device))]
	public class Device : _Device, IDevice
	{
		/// <summary>
		/// Every device request is sent through this instance's SendRequest, with the console's
		/// base URL and credentials.
		/// </summary>
		private iDomain instance;
		private RemoteConsole console;
		
		private string id;
		private string name;
		private int category;
		private string value;
		private string nativeValue;
		private string URL;
		private string username;
		private string password;

		// Output devices have different properties, in particular, ability to have
		// a value set.
		private bool output;

		private DeviceValues values;
	
		/// <summary>
		/// The node must contain an id element or the constructor throws. ReadXML then fills every
		/// other field, so a device is never left half-built.
		/// </summary>
		internal Device(iDomain instance, RemoteConsole console, XmlElement node, XmlNamespaceManager namespaceManager)
		{
			this.instance = instance;
			this.console = console;

			// Pre-assign some strings so they can be passed around later.
			if (string.IsNullOrEmpty(console.AuthenticationDetails))
			{
				username = "";
				password = "";
			}
			else
			{
				username = console.Credentials.UserName;
				password = console.Credentials.Password;
			}
			// This is the best URL at construction time only. If the console switches address
			// later, DisplayURL still reports the old one, while Value and Toggle read BestURL
			// again on every call.
			URL = console.BestURL.ToString();
			
			// All devices have an ID, which doesn't change during run-time
			id = node.SelectSingleNode("default:id", namespaceManager).InnerText;

			ReadXML(node, namespaceManager);
		}

		/// <summary>
		/// This can be called again on an existing device to refresh it from new XML. The id is
		/// deliberately left alone so the device keeps its identity. The name, category, output,
		/// value and nativevalue elements are all required: a missing one throws
		/// NullReferenceException, and a non-numeric category throws FormatException.
		/// </summary>
		internal void ReadXML(XmlElement node, XmlNamespaceManager namespaceManager)
		{
            // <default:device>
            //  <default:id>{id}</default:id>
            //  <default:name>{name}</default:name>
            //  <default:category>{category}</default:category>
            //  <default:output>{True|False}</default:output>
            //  <default:value>{value}</default:value>
            //  <default:nativevalue>{nativevalue}</default:nativevalue>
            //  <default:values>
            //      <default:value value="{value}">{text}</default:value>
            //      <default:value value="{value}">{text}</default:value>
            //  </default:values>
            // </default:device>
			
                
            name = node.SelectSingleNode("default:name", namespaceManager).InnerText;
			category = int.Parse(node.SelectSingleNode("default:category", namespaceManager).InnerText);
			// The comparison is exact and case-sensitive, so "true" or "TRUE" reads as an input
			// device.
			output = (node.SelectSingleNode("default:output", namespaceManager).InnerText == "True");
			value = node.SelectSingleNode("default:value", namespaceManager).InnerText;
			nativeValue = node.SelectSingleNode("default:nativevalue", namespaceManager).InnerText;
			
			// Get modeling set
			List<DeviceValue> values = new List<DeviceValue>();
			// When the values element is missing, the result is an empty DeviceValues, never null.
			if (node.SelectSingleNode("default:values", namespaceManager) != null)
			{
				foreach (XmlElement value in node.SelectSingleNode("default:values", namespaceManager).SelectNodes("default:value", namespaceManager))
				{
                   
					// GetAttribute returns an empty string when the value attribute is missing, so
					// an entry with no attribute gets an empty value rather than null.
					values.Add(new DeviceValue(value.GetAttribute("value"), value.InnerText));
				}
			}
			// A new collection replaces the old one on each read, so an IDeviceValues handed out
			// earlier keeps the previous set.
			this.values = new DeviceValues(values);

		}

		
		#region IDevice Members

		/// <summary>
		/// The unique identifier of the device.
		/// </summary>
		public string ID
		{
			get { return id; }
		}
		
		/// <summary>
		/// The text description of the device.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Whether the device is an input (read) or output (write) device.
		/// </summary>
		public bool ReadOnly
		{
			get { return !output; }
		}
		
		/// <summary>
		/// The <see cref="PSIOTypes"/> category of the device.
		/// </summary>
		public int Category
		{
			get { return category; }
		}

		/// <summary>
		/// The current value of the device.
		/// </summary>
		public string Value
		{
			// Value returns the native value, while DisplayValue returns the formatted one. The
			// setter writes to the native value as well.
			get { return nativeValue; }
			set
			{
				// Both the id and the value are percent-escaped. For example, id "a b" and value
				// "50%" give "sensor=a%20b&value=50%25". ForceUserString sits before "sensor=", so
				// if it is not empty it must end with its own '&'.
				string URL = "/io/setsensor.htm?" + console.ForceUserString + "sensor=" + Uri.EscapeDataString(id) + "&value=" + Uri.EscapeDataString(value);
				instance.SendRequest(new Uri(console.BestURL, URL), console.Credentials);
				// The local copy is updated only after SendRequest returns. If the request throws,
				// nativeValue keeps its old value. The display value is not changed until the next
				// ReadXML.
				this.nativeValue = value;
            
            }
		}
		
		/// <summary>
		/// Set the device's value from a string source.
		/// </summary>
		object IDevice.Value
		{
			get { return Value; }
			set
			{
				// COM callers pass a VARIANT, so any non-string value, including null, is rejected
				// here.
				if (value is string)
					Value = (string) value;
				else
					throw new IODeviceUnsupportedValue();
			}
		}

		/// <summary>
		/// Using predefined commands, set a digital device to *high*. The underlying plugin needs to support this function and this command
		/// </summary>
		public void Toggle()
		{
            

			// This is the same endpoint as the Value setter but with no value parameter, which the
			// server is expected to treat as a toggle.
			string URL = "/io/setsensor.htm?" + console.ForceUserString + "sensor=" + Uri.EscapeDataString(id);
			instance.SendRequest(new Uri(console.BestURL, URL), console.Credentials);
            
        }

		/// <summary>
		/// The current value of the device, formatted to display-only.
		/// </summary>
		public string DisplayValue
		{
			get { return value; }
		}

		/// <summary>
		/// URL of current device.
		/// </summary>
		public string DisplayURL
		{
			get { return URL; }
		}


		public string getUsername
		{
			get { return username; }
		}

		public string getPassword
		{
			get { return password; }
		}

		/// <summary>
		/// A list of possible settings, particularly useful to is 
		/// analog outputs such as dimmer values, etc.
		/// </summary>
		public IDeviceValues Values
		{
			get { return values; }
		}

		void IDevice.SetValue(object newValue)
		{
			// This is a direct cast, so a non-string argument throws InvalidCastException, unlike
			// IDevice.Value, which throws IODeviceUnsupportedValue.
			this.Value = (string)newValue;
		}

		DeviceType IDevice.Type
		{
			get { return DeviceType.iDomain; }
		}

		ValueType IDevice.ValueType
		{
			get { return ValueType.String; }
		}


        ValueType _Device.ValueType
        {
            get { return ValueType.String; }
        }

		#endregion

	}
}
