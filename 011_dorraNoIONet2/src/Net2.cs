using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace dorraNo.IO.Net2
{
    /// <summary>
    /// Provides access to a Paxton Net2 system.
    /// </summary>
    /// <example>Simple example using JScript.NET
    /// <code>
    /// import System;
    /// import dorraNo.IO;
    /// 
    /// var system:ISystem = new dorraNo.IO.Net2.Net2("localhost", "Admin", "admin");
    /// Console.WriteLine("Capabilities={0:x8}", system.Capabilities);
    /// 
    /// var controllers=system.Controllers;
    /// Console.WriteLine("# controllers={0}", controllers.Count);
    /// 
    /// controllers.Update();
    /// for (var controller in controllers)
    /// {
    /// 	Console.WriteLine("controller {0}", controller.Name);
    /// 	var devices = controller.Devices;
    /// 	
    /// 	for (var device in devices) Console.WriteLine("device {0}, value = {1}", device.Name, device.Value);
    /// 	
    /// 	if (controller.SerialNumber == 123456789)
    /// 	{
    /// 		Console.WriteLine("Selected controller = {0}", controller.SerialNumber);
    /// 
    /// 		devices["door"].Value = true;
    /// 		Console.WriteLine("device {0}, value = {1}", devices["door"].Name, devices["door"].Value);
    /// 	}
    /// }
    /// 
    /// events = system.EmergencyEvents();
    /// Console.WriteLine("# emergency event={0}", events.Count);
    /// 
    /// while (events.Count > 0)
    /// {
    /// 	var event:IEvent = events.RemoveLast();
    /// 	Console.WriteLine("  event {0}, controller={1}, value={2}", event.ID, event.Controller.Name, event.Value);
    /// 	event.Acknowledge();
    /// 	event.Clear();
    /// 	Console.WriteLine("    # emergency event={0}", system.EmergencyEvents().Count);
    /// }
    /// 
    /// system.Shutdown();
    /// </code>
    /// </example>
    /// <threadsafety static="true" instance="false"/>
    [Guid("C8D7375A-6EC6-3603-991D-2027158C3EE8"), ComVisible(true),
    ClassInterface(ClassInterfaceType.AutoDual)]
	public class Net2 : System_COMEvents, ISystem
    {
        /// <summary>
        /// Specifies the default port for the Net2 client protocol.
        /// </summary>
        public const uint DefaultPort = 8025;

        internal Net2Client Client;
        private ACUs units;

        /// <summary>
        /// Gets the system's capabilities
        /// </summary>
        /// <returns>The system's capabilities</returns>
        SystemCapabilities ISystem.Capabilities { get { return SystemCapabilities.Controllers | SystemCapabilities.Devices | SystemCapabilities.Events | SystemCapabilities.ControllerDevices | SystemCapabilities.RealTimeEvents | SystemCapabilities.Connect | SystemCapabilities.Login | SystemCapabilities.Writable; } }

        /// <summary>
        /// Initialises the class
        /// </summary>
        public Net2()
        {
        }

        /// <summary>
        /// Initialises the class using defaults for host (localhost) and port (8025)
        /// </summary>
        /// <param name="hostName">The name of the machine acting as server</param>
        /// <param name="userName">The name of the Net2 user with which to login.</param>
        /// <param name="password">The password of the Net2 user with which to login.</param>
        public Net2(string hostName, string userName, string password) : this()
        {
            // The connection must be made before logging in, because LogIn registers events on the
            // client created here.
            ConnectTo(hostName);
            LogIn(userName, password);
        }

        void ISystem.OpenDatabase(string connectionString)
        {
            throw new IOSystemConnectionException("No database access required.");
        }

        /// <summary>
        /// Sets host address for connection to the Net2 message exchange server
        /// using the default port (8025).
        /// </summary>
        /// <param name="hostName">The name of the machine acting as server</param>
        public void ConnectTo(string hostName)
        {
            ConnectTo(hostName, DefaultPort);
        }

        /// <summary>
        /// Sets host address for connection to the Net2 message exchange server
        /// using a given port.
        /// </summary>
        /// <param name="hostName">The name of the machine acting as server</param>
        /// <param name="port">The port at which to connect to the server on.</param>
        /// <exception cref="IOSystemConnectionException">Unable to load the .Net to Net2 Client library or
        /// connect to the Net2 server.</exception>
        public void ConnectTo(string hostName, uint port)
        {
            // An empty host falls back to localhost, and LogIn relies on this when no connection
            // has been made yet.
            if (hostName == string.Empty) hostName = "localhost";
            try
            {
                // The port is narrowed from uint to int; values above Int32.MaxValue wrap to
                // negative numbers.
                this.Client = new Net2Client(hostName, (int)port);
            }
            catch
            {
                throw new IOSystemConnectionException("Unable to load the Paxton Net2 client library. Please ensure it is installed correctly.\r\nIt can be downloaded from http://www.paxton.co.uk/spotlight.asp?strStage=SDK");
            }

            // Creating the client does not confirm the server is reachable, so the connection is
            // checked here before it is used.
            if (!this.Client.CheckConnection())
            {
                throw new IOSystemConnectionException("Unable to connect to the Paxton Net2 server. " + this.Client.LastErrorMessage);
            }
        }

        void ISystem.Login(string userName, string password)
        {
            LogIn(userName, password);
        }
        
        /// <summary>
        /// Logs into a Net2 server on a given machine using a given userName and password.
        /// </summary>
        /// <param name="userName">The name of the user with which to log in with.</param>
        /// <param name="password">The password of the user.</param>
        /// <remarks>Calling this method has the side effect setting up the <see cref="Net2"/> object to
        /// receive <see cref="IEvent"/>s.</remarks>
        public void LogIn(string userName, string password)
        {
            // If no client exists yet, it connects to localhost on the default port.
            if (Client == null) ConnectTo("");
            
            if (this.Client.AuthenticateUser(userName, password))
            {
                // Events are only wired after a successful login; calling LogIn again adds the
                // handlers a second time.
                RegisterEvents();
            }
            else
            {
                throw new IOSystemConnectionException("Unable to login.");
            }
        }

        /// <summary>
        /// Gets the name of the system.
        /// </summary>
        /// <value>The name of the system.</value>
        /// <returns>The name of the system</returns>
        string ISystem.Name { get { return "Net2 access control system on " + Client.ServerHostName; } }

        /// <summary>
        /// Gets the set of Paxton Net2 ACUs.
        /// </summary>
        /// <returns>The set of Paxton Net2 ACUs.</returns>
        public ACUs ACUs
        {
            get
            {
                if (units == null) units = new ACUs(this);
                return units;
            }
        }

        IControllers ISystem.Controllers { get { return ACUs; } }

        void RegisterEvents()
        {
            Client.Net2AccessEvent += new Net2Client.Net2AccessEventHandler(Client_Net2AccessEvent);
            Client.Net2DoorStatusChangedEvent += new Net2Client.Net2DoorStatusChangedEventHandler(Client_Net2DoorStatusChangedEvent);
            Client.MonitorAllDoors();
        }

        /// <summary>
        /// Occurs when a new <see cref="IEvent"/> occurs on the system.
        /// </summary>
        public event EventHandler<NewIOEventEventArgs> NewIOEvent;
        private void Client_Net2AccessEvent(object sender, Int32 eventId, DateTime eventTime, string eventTypeDescription, string eventSubDescription, Int32 eventAddress, string eventUsername)
        {
            Event newEvent = new Event(this, eventId, eventTime, eventTypeDescription, eventSubDescription, eventAddress, eventUsername);

            // The .NET subscribers are notified first, and COM subscribers second through
            // OnNewIOEventC.
            if (NewIOEvent != null)
            {
                NewIOEvent((object)this, new NewIOEventEventArgs(newEvent));
            }
            OnNewIOEventC(newEvent);
        }

        private void Client_Net2DoorStatusChangedEvent(object sender, Int32 doorAddress, DoorStatusFlags doorStatus)
        {
            // Status changes that arrive before ACUs have been listed are dropped; the ACUs pick
            // up their status when they are first loaded.
            if (units == null) return;
            try
            {
                ACU unit = units[doorAddress];
                unit.StatusChanged(doorStatus);
            }
            catch (IOItemNotFoundException)
            {
            }
        }

        /// <summary>
        /// Gets the events held in the underlying system between two given dates.
        /// </summary>
        /// <param name="start">The earliest time/date to examine.</param>
        /// <param name="end">The latest time/date to examine.</param>
        /// <returns>The set of all events which occurred in the underlying system between the given dates</returns>
        public IEnumerable<IEvent> GetEvents(DateTime start, DateTime end)
        {
            // Events are sorted by EventID after EventTime so that events with the same timestamp
            // come out in a stable order.
            string sort = "EventTime asc, EventID asc";
            // Dates are formatted to whole seconds, so anything below a second is dropped from
            // both bounds.
            string filter = String.Format("EventTime between '{0:yyyy-MM-dd HH:mm:ss}' and '{1:yyyy-MM-dd HH:mm:ss}'", start, end);
            DataSet newEvents = Client.ViewEvents(filter, sort);
            DataTable events = newEvents.Tables["Event"];

            // The method is an iterator, so the server query runs only when enumeration starts,
            // not when GetEvents is called.
            using (var reader = newEvents.CreateDataReader(events))
            {
                while (reader.Read())
                {
                    yield return new Event(this, reader);
                }
            }
        }

        /// <summary>
        /// Shuts down the connection to the server.
        /// </summary>
        public void Shutdown()
        {
            // Dropping the ACU list means the next access to ACUs queries the server again.
            if (units != null) units = null;

            if (this.Client != null)
            {
                // The client is set to null after Dispose, so calling Shutdown a second time does
                // nothing.
                this.Client.Dispose();
                this.Client = null;
            }
        }

        void IDisposable.Dispose()
        {
            Shutdown();
        }
    }
}
