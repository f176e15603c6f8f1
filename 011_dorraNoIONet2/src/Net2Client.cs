/*
 * Wraps a Paxton Net2 OemClient connection and keeps two flags, connected and authenticated, that
 * the server's disconnect and reconnect events update and that CheckClientState enforces before
 * most calls. Both flags start false, so a caller must first get true from CheckConnection, then
 * from AuthenticateUser, before the door, event and monitoring methods will run. MonitorAllDoors
 * subscribes to the library's access and door-status events and re-raises them through this
 * class's own events with the fields unpacked. Dispose detaches the connection handlers and
 * releases the client.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Paxton.Net2.OemClientLibrary;

namespace dorraNo.IO.Net2
{
    internal class Net2Client : IDisposable
    {
        OemClient client;
        /// <summary>
        /// Only CheckConnection, AuthenticateUser and the two server event handlers change these
        /// flags.
        /// </summary>
        bool connected;
        bool authenticated;

        internal Net2Client(string remotingHost, int remotingPort)
        {
            client = new OemClient(remotingHost, remotingPort);
            client.Net2ServerDisconnected += client_Net2ServerDisconnected;
            client.Net2ServerReconnected += client_Net2ServerReconnected;
            connected = false;
            authenticated = false;
        }

        void client_Net2ServerDisconnected(object sender, Net2OemDisconnectedEventArgs e)
        {
            connected = false;
            authenticated = false;
        }

        /// <summary>
        /// After a reconnect the session counts as authenticated only when the server reports that
        /// re-authentication is not needed.
        /// </summary>
        void client_Net2ServerReconnected(object sender, Net2OemReconnectedEventArgs e)
        {
            connected = true;
            authenticated = !e.ReAuthenticationRequired;
        }

        /// <summary>
        /// Connection is checked first, so a client that is both disconnected and unauthenticated
        /// reports the disconnection.
        /// </summary>
        internal void CheckClientState(bool authenticationRequired)
        {
            if (!connected)
                throw new IOSystemConnectionException("Disconnected from the Paxton Net2 server.");
            else if (authenticationRequired && !authenticated)
                throw new IOSystemConnectionException("Not authenticated to the Paxton Net2 server.");
        }

        internal bool CheckConnection()
        {
            // A null operator list is taken to mean no connection, and a non-null list sets
            // connected to true.
            connected = (client.GetListOfOperators() != null);
            return connected;
        }

        internal string ServerHostName 
        {
            get 
            {
                CheckClientState(false);
                return client.ServerHostName;
            }
        }

        /// <summary>
        /// Tries the password against every operator id whose name equals userName exactly, and
        /// stops at the first non-null login result. A return of false leaves any earlier
        /// authenticated state in place.
        /// </summary>
        internal bool AuthenticateUser(string userName, string password)
        {
            CheckClientState(false);
            IOperators operators = client.GetListOfOperators();
            var users = operators.UsersDictionary();
            foreach (var id in users.Keys)
            {
                // Log in using given username.
                if (users[id] == userName)
                {
                    var loginresult = client.AuthenticateUser(id, password);
                    if (loginresult != null)
                    {
                        authenticated = true;
                        return true;
                    }
                }
            }
            return false;
        }


        internal string LastErrorMessage { get { return client.LastErrorMessage; } }
        internal delegate void Net2AccessEventHandler(object sender, int eventId, DateTime eventTime, string eventTypeDescription, string eventSubDescription, int eventAddress, string eventUsername);
        internal event Net2AccessEventHandler Net2AccessEvent;        
        internal delegate void Net2DoorStatusChangedEventHandler(object sender, int doorAddress, DoorStatusFlags doorStatus);
        internal event Net2DoorStatusChangedEventHandler Net2DoorStatusChangedEvent;

        /// <summary>
        /// Each call adds another subscription to the library events, so calling this twice raises
        /// each forwarded event twice.
        /// </summary>
        internal void MonitorAllDoors()
        {
            CheckClientState(true);

            client.Net2AccessEvent += Client_Net2AccessEvent;
            client.Net2DoorStatusChangedEvent += Client_Net2DoorStatusChangedEvent;

            IDoors doors = client.ViewDoors();
            foreach (IDoorView door in doors.DoorsList())
            {
                client.MonitorAcu(door.Address);
                client.MonitorAcuStatus(door.Address);
            }
        }

        private void Client_Net2AccessEvent(object sender, IEventView e)
        {
            // Copying the delegate to a local before the null check keeps a handler that is
            // removed between the check and the call from causing a null invocation.
            var eventAccess = Net2AccessEvent;
            if (eventAccess != null)
                eventAccess(this, e.EventId, e.EventDateTime, e.EventTypeDescription, e.EventSubDescription, e.Address, e.Username);
        }

        /// <summary>
        /// AcuStatus is cast straight to DoorStatusFlags. For example, 40 reads as
        /// DoorContactClosed combined with DoorOpen, since 8 + 32 = 40.
        /// </summary>
        private void Client_Net2DoorStatusChangedEvent(object sender, IEventView e)
        {
            var doorStatusChanged = Net2DoorStatusChangedEvent;
            if (doorStatusChanged != null)
                doorStatusChanged(this, e.Address, (DoorStatusFlags)e.AcuStatus);
        }

        /// <summary>
        /// Because this is an iterator, the state check and ViewDoors run only when enumeration
        /// begins, not when GetDoors is called.
        /// </summary>
        internal IEnumerable<Tuple<int, string, DoorStatusFlags>> GetDoors()
        {
            CheckClientState(true);
            IDoors doors = client.ViewDoors();
            foreach (IDoorView door in doors.DoorsList())
                yield return new Tuple<int, string, DoorStatusFlags>(door.Address, door.Name, (DoorStatusFlags)door.StatusFlag);
        }

        internal void OpenDoor(int serialNumber)
        {
            CheckClientState(true);
            client.OpenDoor(serialNumber);
        }

        internal void CloseDoor(int serialNumber)
        {
            CheckClientState(true);
            client.CloseDoor(serialNumber);
        }

        internal void ControlDoorEx(int serialNumber, byte relay, byte function, uint interval, byte ledFlash)
        {
            CheckClientState(true);
            client.ControlDoorEx(serialNumber, relay, function, interval, ledFlash);
        }

        /// <summary>
        /// timeFilter and orderBy are passed to the library unchanged, and the library's
        /// EventsDataSource is returned as is.
        /// </summary>
        internal DataSet ViewEvents(string timeFilter, string orderBy)
        {
            CheckClientState(true);
            IEvents events = client.ViewEvents(int.MaxValue, timeFilter, orderBy);
            return events.EventsDataSource;
        }

        /// <summary>
        /// Setting client to null makes a second Dispose do nothing. The access and door-status
        /// subscriptions are not removed here.
        /// </summary>
        public void Dispose()
        {
            if (client != null)
            {
                client.Net2ServerReconnected -= client_Net2ServerReconnected;
                client.Net2ServerDisconnected -= client_Net2ServerDisconnected;
                client.Dispose();
                client = null;
            }
        }
    }

    /// <summary>
    /// Each value is a separate bit, so one status can hold several flags at once, and NoFlagSet
    /// means no bit is set.
    /// </summary>
    internal enum DoorStatusFlags
    { 
        NoFlagSet = 0,
        IntruderAlarm = 1,
        PSUIsOK = 2,
        TamperStatusGood = 4,
        DoorContactClosed = 8,
        AlarmTripped = 16,
        DoorOpen = 32
    }
}
