using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using dorraNo.Console.Alert.Alerts;

namespace dorraNo.Console.Alert
{
    /// <summary>
    /// Represents an alert that may be performed.
    /// </summary>
    [Guid("873186ED-BD80-4390-8970-D6E669C38F6D")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IAlert))]
    public abstract class Alert : IAlert
    {
        // Class Members

        /// <summary>
        /// Track whether or not the alert has been sent and should be added to the history folder.
        /// </summary>
        internal bool SaveOnSend = false;

        /// <summary>
        /// Used to store the history location of the file.
        /// </summary>
        string backingFile = string.Empty;
        /// <summary>
        /// Name of the history file written by Send; derived classes build it from alert data so
        /// each alert gets its own file.
        /// </summary>
        internal abstract string BackingFileName { get; }

        internal abstract void SaveBackingFile(string path);
        internal abstract void LoadBackingFile(string path);

        /// <summary>
        /// MinValue marks a time that has not been set; the public constructor of a derived alert
        /// stamps the real time.
        /// </summary>
        private DateTime time = DateTime.MinValue;
        private IAlertSource sourceInfo = null;
        AlertQueueStatus status = AlertQueueStatus.Pending;
        /// <summary>
        /// MinValue means the alert may be retried at once.
        /// </summary>
        DateTime retryAfter = DateTime.MinValue;
        int sendAttempts = 0;

        public DateTime Time
        {
            get { return this.time; }
            protected set { this.time = value; }
        }

        public IAlertSource SourceInfo
        {
            get { return sourceInfo; }
            // Stores a new AlertSource built from the value rather than the caller's object, so
            // later changes to the argument do not alter this alert; null stays null.
            protected set { sourceInfo = (value == null) ? null : new AlertSource(value); }
        }

        public AlertQueueStatus Status
        {
            get { return status; }
            internal set { status = value; }
        }

        /// <summary>
        /// If an alert should not be tried until a certain time has passed that time can be set.
        /// Reading is done by the Alert Processor to decide when the alert should be resent.
        /// </summary>
        public DateTime RetryAfter
        {
            get { return retryAfter; }
            internal set { retryAfter = value; }
        }

        /// <summary>
        /// The number of times an alert has been attempted already.
        /// </summary>
        internal int SendAttempts
        {
            get { return this.sendAttempts; }
            set { this.sendAttempts = value; }
        }

        internal abstract void SendAlert();

        /// <summary>
        /// Sets the queue status to Ready, then writes the history copy only when SaveOnSend is
        /// set; delivery itself is done by SendAlert.
        /// </summary>
        public void Send()
        {
            status = AlertQueueStatus.Ready;

            if (SaveOnSend)
            {
                // The history folder is a fixed folder, so the backing file always lands there
                // regardless of the working directory.
                string backingFile = Path.Combine(HistoryFolder, this.BackingFileName);
                SaveBackingFile(backingFile);
            }
        }

        /// <summary>
        /// The History folder, under the common application data folder.
        /// </summary>
        internal static string HistoryFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\i-Catcher Console\\History"; }
        }

        public abstract string Description { get; }
    }
}
