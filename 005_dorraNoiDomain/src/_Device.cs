using dorraNo.IO;

namespace dorraNo.iDomain
{
    /// <summary>
    /// The default interface for a device.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("e9edbb58-1333-40d9-a59c-28f60ab47e17")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface _Device
    {
        /// <summary>
        /// The unique identifier of the device.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        string ID { get; }

        /// <summary>
        /// The text description of the device.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        string Name { get; }

        /// <summary>
        /// Whether the device is an input (read) or output (write) device.
        /// </summary>
        [System.Runtime.InteropServices.DispId(3)]
        bool ReadOnly { get; }

        /// <summary>
        /// The <see cref="PSIOTypes"/> category of the device.
        /// </summary>
        [System.Runtime.InteropServices.DispId(4)]
        int Category { get; }

        /// <summary>
        /// The current value of the device.
        /// </summary>
        [System.Runtime.InteropServices.DispId(5)]
        string Value { get; set; }

        /// <summary>
        /// Using predefined commands, set a digital device to *high*. The underlying plugin needs to support this function and this command
        /// </summary>
        [System.Runtime.InteropServices.DispId(6)]
        void Toggle();

        /// <summary>
        /// The current value of the device, formatted to display-only.
        /// </summary>
        [System.Runtime.InteropServices.DispId(7)]
        string DisplayValue { get; }

        /// <summary>
        /// A list of possible settings, particularly useful to is 
        /// analog outputs such as dimmer values, etc.
        /// </summary>
        [System.Runtime.InteropServices.DispId(8)]
        IDeviceValues Values { get; }

        /// <summary>
        /// Possible Value Type
        /// </summary>
        [System.Runtime.InteropServices.DispId(9)]
        ValueType ValueType { get; }

        /// <summary>
        /// iDomain URL of current device.
        /// </summary>
        [System.Runtime.InteropServices.DispId(10)]
        string DisplayURL { get; }


        /// <summary>
        /// User name used to connect to the iDomain.
        /// </summary>
        [System.Runtime.InteropServices.DispId(11)]
        string getUsername { get; }


        /// <summary>
        /// Password used to connect to the iDomain.
        /// </summary>
        [System.Runtime.InteropServices.DispId(12)]
        string getPassword { get; }
    }
}
