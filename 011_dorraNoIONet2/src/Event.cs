using System;
using System.Runtime.InteropServices;

namespace dorraNo.IO.Net2
{
    /// <summary>
    /// A fixed Guid keeps the COM class identity stable across builds.
    /// </summary>
    [Guid("5CBBEF9E-E568-3C46-B504-A699A33B8197")]
    [ComVisibleAttribute(true)]
    public class Event: IEvent
    {
        #region Constructors

        Net2 parent;
        int id;
        DateTime time;
        string description;
        string subDescription;
        int serialNumber;
        string userName;

        Event(Net2 parent)
        {
            this.parent = parent;
        }

        internal Event(Net2 parent, int eventId, DateTime eventTime, string eventTypeDescription, string eventSubDescription, int eventAddress, string eventUsername)
            : this(parent)
        {
            id = eventId;
            time = eventTime;
            description = eventTypeDescription;
            subDescription = eventSubDescription;
            // Stores a sub-description of "None" as empty so that Description adds no trailing ",
            // None".
            if (subDescription == "None")
            {
                subDescription = string.Empty;
            }

            serialNumber = eventAddress;
            userName = eventUsername;
        }

        internal Event(Net2 parent, System.Data.DataTableReader reader): this(parent)
        {
            id = (int) reader["EventID"];
            time = (DateTime) reader["EventDateTime"];
            description = reader["EventDescription"].ToString();
            subDescription = reader["EventSubDescription"].ToString();
            // A non-int Address, such as a database null, leaves serialNumber at 0, and ACU() then
            // looks up serial 0.
            if (reader["Address"] is int) serialNumber = (int) reader["Address"];
            userName = reader["UserName"].ToString();
        }
        
        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// The numeric identifier assigned to the event.  This will be unique within the Net2 system.
        /// </summary>   
        /// <value>The id.</value>
        public int ID
        {
            get { return id; }
        }
        
        /// <summary>
        /// COM clients see the ID as a string through IEvent, while .NET callers keep the int ID.
        /// </summary>
        string IEvent.ID
        {
            get { return id.ToString(); }
        }

        /// <summary>
        /// The date time at which the event occurred (as reported by the Net2 database).
        /// </summary>
        public DateTime Time
        {
            get { return time; }
        }

        /// <summary>
        /// Returns the Event Type Description for the event i.e. Access Granted.
        /// </summary>
        public string Type
        {
            get { return description; }
        }

        /// <summary>
        /// Details of the event.This combines the event Description and Sub-Description Strings
        /// </summary>
        public string Description
        {
            // For example, "Access Granted" with sub-description "Reader 1" gives "Access Granted,
            // Reader 1". An empty sub-description gives just "Access Granted".
            get { return description + (string.IsNullOrEmpty(subDescription) ? string.Empty : ", " + subDescription); }
        }

        EventPriority IEvent.Priority
        {
            // Every event reports ALARM priority to IEvent clients, whatever its type.
            get { return EventPriority.ALARM; }
        }


        #endregion

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Gets the ACU to which this event relates. 
        /// </summary>
        /// <returns>An ACU object, or null if the ACU doesn't exist or if the event wasn't raised by an ACU.</returns>
        public ACU ACU()
        {
            // Only IOItemNotFoundException is turned into null; other exceptions reach the caller.
            try
            {
                return parent.ACUs[serialNumber];
            }
            catch (IOItemNotFoundException)
            {
                return null;
            }
        }
        
        IController IEvent.Controller()
        {
            return ACU();
        }
        
        /// <summary>
        /// Gets the door device of the ACU to which this event relates.
        /// </summary>
        /// <returns>A Device object, or null if none could be identified.</returns>
        public IDevice Device()
        {
            // Returns null if either the ACU or its "door" device is not found.
            try
            {
                ACU acu = parent.ACUs[(int)serialNumber];
                return acu.Devices["door"];
            }
            catch (IOItemNotFoundException)
            {
                return null;
            }
        }
        /// <summary>
        /// The username associated with this event.
        /// </summary>
        public string Person
        {
            get { return userName; }
        }

        #endregion

        #region Private

        #endregion

        #region Internal

        #endregion

        #endregion
    }
}
