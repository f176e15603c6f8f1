using System;
using System.Runtime.InteropServices;

using dorraNo.IO;

namespace dorraNo.iDomain
{
    /// <summary>
    /// The possible states of a remote console. 
    /// </summary>
    [Guid("A0F0EB12-8425-3ECF-A417-838AC7214AEA")]
    [ComVisible(true)]
    public enum ConsoleState
    {
        /// <summary>
        /// The state has not been determined yet.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// The remote console is not reachable.
        /// </summary>
        Dead,
        /// <summary>
        /// The remote console is paused.
        /// </summary>
        Paused,
        /// <summary>
        /// The remote console is available.
        /// </summary>
        Running
    }

    /// <summary>
    /// For a given iDomain, describe the public methods of the <see cref="RemoteConsole"/> object.
    /// </summary>
    [Guid("5005E2C6-F14B-4BC2-B936-A9E9AFB7E809")]
    [ComVisible(true)]
    public interface _RemoteConsole
    {
        /// <summary>
        /// The Credentials of the logged in the iDomain ID
        /// </summary>
        [DispId(1)]
        string ID
        {
            get;
        }
        /// <summary>
        /// One or more Base URLs of the iDomain server to connect to. Including trailing slash, no login 
        /// details and pointing to root directory. The first entry is checked first.
        /// </summary>
        [DispId(2)]
        string[] BaseURLs
        {
            // The URLs are tried in array order, first entry first. Each one should end with a
            // slash and carry no login details. Relative paths such as "/io/setsensor.htm" are
            // combined with BestURL using Uri rules.
            get;
            set;
        }

        /// <summary>
        /// Sets one or more Base URLs to connect to.
        /// </summary>
        [DispId(3)]
        void SetBaseURLs(ref string[] URLs);

        /// <summary>
        /// The Base URL that should be used first to communicate with the server.
        /// </summary>
        [DispId(4)]
        string BestURL
        {
            // Callers in this library pass BestURL to the Uri constructor, so it must be an
            // absolute URL.
            get;
        }

        /// <summary>
        /// The authentication details separated by a colon e.g. user:password
        /// </summary>
        [DispId(5)]
        string AuthenticationDetails
        {
            // This takes the form "user:password". Device treats an empty or null value as meaning
            // no credentials and exposes empty strings for both.
            get;
            set;
        }

        /// <summary>
        /// Forces a re-check of connectivity to a iDomain device, use if you want 
        /// faster switching between local and remote addresses 
        /// </summary>
        [DispId(6)]
        void ResetChecks();

        /// <summary>
        /// Whether the console connection state is monitored.
        /// </summary>
        [DispId(7)]
        bool Monitor
        {
            get;
            set;
        }

        /// <summary>
        /// How often, in seconds, does the object try to determine if the remote iDomain is available and connectable.
        /// </summary>
        [DispId(8)]
        int CheckInterval
        {
            // The interval is in seconds, not milliseconds.
            get;
            set;
        }

        /// <summary>
        /// Should the object be listening for events a the iDomain is generating. 
        /// </summary>
        [DispId(9)]
        bool ReceiveEvents
        {
            get;
            set;
        }

        /// <summary>
        /// The operating state of the remote iDomain connection. For instance, if the iDomain comes online and is available, this would report *Active*.
        /// </summary>
        [DispId(10)]
        ConsoleState State
        {
            get;
        }

        /// <summary>
        /// Force an immediate state check of the iDomain. Use this if you ever suspect the state is out of sync.
        /// </summary>
        [DispId(11)]
        void Ping();

        /// <summary>
        /// The list of feeds the iDomain currently serves up.
        /// </summary>
        [DispId(12)]
        Feeds Feeds
        {
            get;
        }

        /// <summary>
        /// Are feeds supported by this server?
        /// </summary>
        [DispId(13)]
        bool FeedsEnabled
        {
            get;
        }

        /// <summary>
        /// The list of all available devices known to the iDomain.
        /// </summary>
        [DispId(14)]
        Devices Devices
        {
            get;
        }

        /// <summary>
        /// Is the device API enabled on this iDomain server?
        /// </summary>
        [DispId(15)]
        bool DevicesEnabled
        {
            get;
        }

        /// <summary>
        /// Arm the alerting system and automatically disarm it after the specified time.
        /// </summary>
        /// <param name="delay">Number of milliseconds to keep alerting armed for.</param>
        [DispId(16)]
        void ArmAlerting(int delay);

        /// <summary>
        /// Manually disarm the alerting system.
        /// </summary>
        [DispId(17)]
        void DisarmAlerting();

        /// <summary>
        /// Arm or disarm the alerting system.
        /// </summary>
        [DispId(18)]
        bool AlertingArmed
        {
            get;
            set;
        }

        /// <summary>
        /// Disposing the console is expected to end monitoring and event listening. The Devices and
        /// Feeds collections also expose their own Dispose.
        /// </summary>
        [DispId(19)]
        void Dispose();
    }

    /// <summary>
    /// For a given iDomain, describe the public methods of the <see cref="RemoteConsole"/> object. Only for compatibility with 'broken' IronPython.
    /// </summary>
    [Guid("cba4b6b1-a794-4378-ae53-da4e7e617fe6")]
    [ComVisible(true)]
    public interface _RemoteConsole_1
    {
        /// <summary>
        /// The Credentials of the logged in the iDomain ID
        /// </summary>
        [DispId(1)]
        string ID
        {
            get;
        }
        /// <summary>
        /// Base URL of the iDomain server to connect to. Include trailing slash, no login 
        /// details and point to root directory.
        /// </summary>
        [DispId(2)]
        string BaseURL
        {
            get;
            set;
        }

        /// <summary>
        /// How often, in seconds, does the object try to determine if the remote iDomain is
        /// available and connectable.
        /// </summary>
        [DispId(3)]
        int CheckInterval
        {
            get;
            set;
        }

        /// <summary>
        /// Should the object be listening for events a the iDomain is generating. 
        /// </summary>
        [DispId(4)]
        bool ReceiveEvents
        {
            get;
            set;
        }

        /// <summary>
        /// The operating state of the remote iDomain connection. For instance, if the 
        /// iDomain comes online and is available, this would report *Active*.
        /// </summary>
        [DispId(5)]
        ConsoleState State
        {
            get;
        }

        /// <summary>
        /// Force an immediate state check of the iDomain. Use this if you ever suspect the state 
        /// is out of sync.
        /// </summary>
        [DispId(6)]
        void Ping();

        /// <summary>
        /// The list of all available devices known to the iDomain.
        /// </summary>
        [DispId(7)]
        Devices Devices
        {
            get;
        }

        /// <summary>
        /// Is the device API enabled on this iDomain server?
        /// </summary>
        [DispId(8)]
        bool DevicesEnabled
        {
            get;
        }

        [DispId(9)]
        void Dispose();
    }

    /// <summary>
    /// For a given iDomain, describe the public methods of the <see cref="RemoteConsole"/> object. Only for compatibility with 'broken' IronPython.
    /// </summary>
    [Guid("F4E6AC43-D92E-4b3c-A242-5ED639B6FEC5")]
    [ComVisible(true)]
    public interface _RemoteConsole_2
    {
        /// <summary>
        /// The Credentials of the logged in the iDomain ID
        /// </summary>
        [DispId(1)]
        string ID
        {
            get;
        }
        /// <summary>
        /// Base URL of the iDomain server to connect to. Include trailing slash, no login 
        /// details and point to root directory.
        /// </summary>
        [DispId(2)]
        string BaseURL
        {
            get;
            set;
        }

        /// <summary>
        /// Whether the console connection state is monitored.
        /// </summary>
        [DispId(3)]
        bool Monitor
        {
            get;
            set;
        }

        /// <summary>
        /// How often, in seconds, does the object try to determine if the remote iDomain is
        /// available and connectable.
        /// </summary>
        [DispId(4)]
        int CheckInterval
        {
            get;
            set;
        }

        /// <summary>
        /// Should the object be listening for events a the iDomain is generating. 
        /// </summary>
        [DispId(5)]
        bool ReceiveEvents
        {
            get;
            set;
        }

        /// <summary>
        /// The operating state of the remote iDomain connection. For instance, if the 
        /// iDomain comes online and is available, this would report *Active*.
        /// </summary>
        [DispId(6)]
        ConsoleState State
        {
            get;
        }

        /// <summary>
        /// Force an immediate state check of the iDomain. Use this if you ever suspect the state 
        /// is out of sync.
        /// </summary>
        [DispId(7)]
        void Ping();

        /// <summary>
        /// The list of feeds the iDomain currently serves up.
        /// </summary>
        [DispId(8)]
        Feeds Feeds
        {
            get;
        }

        /// <summary>
        /// Are feeds supported by this server?
        /// </summary>
        [DispId(9)]
        bool FeedsEnabled
        {
            get;
        }

        /// <summary>
        /// The list of all available devices known to the iDomain.
        /// </summary>
        [DispId(10)]
        Devices Devices
        {
            get;
        }

        /// <summary>
        /// Is the device API enabled on this iDomain server?
        /// </summary>
        [DispId(11)]
        bool DevicesEnabled
        {
            get;
        }

        [DispId(12)]
        void Dispose();
    }		
}
