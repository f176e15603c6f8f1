/*
 * Keeps a COM-visible collection of the devices reported by one remote console, keyed by device
 * ID. Update downloads the console's sensor XML over HTTP and reconciles it with the dictionary:
 * it refreshes known entries in place, adds new ones and drops any that are no longer listed.
 * Exists, the indexer and the enumerators take the same lock on the dictionary as the
 * reconciliation step. A failed host lookup or an HTTP 4xx/5xx reply turns Update into a no-op
 * until ResetChecks is called.
 */
using System;
using System.Net;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using dorraNo.IO;
namespace dorraNo.iDomain
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(_Devices))]
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("5b12ad59-2a21-485a-8b99-34acdcb74916")]
    public class Devices : _Devices, dorraNo.IO.IDevices, System.Collections.Generic.IEnumerable<dorraNo.IO.IDevice>, System.Collections.Generic.IEnumerable<Device>, System.Collections.IEnumerable, System.IDisposable
    {
        /// <summary>
        /// Owner passed into every Device created here, and source of the ConsoleID filter.
        /// </summary>
        private iDomain instance;
        /// <summary>
        /// Supplies the base URL, credentials and user-forcing query text for each download.
        /// </summary>
        private RemoteConsole console;
        private System.Collections.Generic.Dictionary<string, dorraNo.IO.IDevice> devices;
        /// <summary>
        /// One client is reused by every Update call, and credentials are reassigned before each
        /// download.
        /// </summary>
        private dorraNo.Utils.WebClientEx client;
        /// <summary>
        /// Set to false by Update on errors that look permanent for this console, and set back to
        /// true only by ResetChecks.
        /// </summary>
        private bool canHaveDevices = true;
        internal Devices(iDomain instance, RemoteConsole console)
        {
            this.instance = instance;
            this.console = console;
            this.devices = new System.Collections.Generic.Dictionary<string, dorraNo.IO.IDevice>();
            client = new dorraNo.Utils.WebClientEx();
            client.UserAgent = "iCatcher iDomain HTTP client";
            client.Encoding = System.Text.Encoding.UTF8;
        }
        internal void Update()
        {
            // Skips the HTTP request entirely once an earlier call has judged that this console
            // has no sensor list.
            if (!this.canHaveDevices)	{
                return;
            }
            try
            {
                string path = "/io/sensors.xml?" + console.ForceUserString;
                if (!String.IsNullOrEmpty(instance.ConsoleID))
                {
                    path += "sourceid=" + Uri.EscapeDataString(instance.ConsoleID);
                }
                Uri url = new Uri(console.BestURL, path);
                // Credentials are copied on every call, so a change on the console takes effect at
                // the next refresh.
                client.Credentials = console.Credentials;
                client.PreAuthenticate = true;
                // The download runs outside the lock, so readers are not blocked while the request
                // is in progress.
                string response = client.DownloadString(url);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(response);
                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                // Binds the root element's namespace to the prefix "default". XPath 1.0 unprefixed
                // names match only elements with no namespace, so the queries below need this
                // prefix.
                ns.AddNamespace("default", doc.DocumentElement.NamespaceURI);
                lock (this.devices)
                {
                    // Starts as every current ID. Each ID found in the response is struck off, so
                    // the IDs left at the end are exactly the devices the console stopped
                    // reporting.
                    List<string> deviceToRemove = new List<string>();
                    foreach (Device device in this.devices.Values)
                    {
                        deviceToRemove.Add(device.ID);
                    }
                    // If an ID appears twice in one response, Dictionary.Add throws. The general
                    // catch swallows the exception, so the entries already applied stay and the
                    // removal pass is skipped.
                    foreach (XmlElement deviceNode in doc.DocumentElement.SelectNodes("default:sensor", ns))
                    {
                        string id = deviceNode.SelectSingleNode("default:id", ns).InnerText;
                        if (devices.ContainsKey(id))
                        {
                            ((Device)devices[id]).ReadXML(deviceNode, ns);
                            // Removing an ID from a list that does not hold it does nothing, so a
                            // repeated ID here is harmless.
                            deviceToRemove.Remove(id);
                        }
                        else
                        {
                            Device device = new Device(instance, console, deviceNode, ns);
                            this.devices.Add(device.ID, device);
                        }
                    }
                    foreach (string id in deviceToRemove)
                    {
                        // remove elements that have been removed
                        this.devices.Remove(id);
                    }
                }
            }
            catch (WebException exception)
            {
                switch (exception.Status)
                {
                    // The host cannot be resolved, so later calls skip the request until
                    // ResetChecks.
                    case WebExceptionStatus.NameResolutionFailure:
                        canHaveDevices = false;
                        break;
                    case WebExceptionStatus.ProtocolError:
                        int statuscode = (int)((System.Net.HttpWebResponse)exception.Response).StatusCode;
                        // For example, 404 or 503 stops further polling, while a ProtocolError
                        // with a 3xx code leaves the flag set and the next Update tries again.
                        if (statuscode >= 400 && statuscode < 600)
                        {
                            canHaveDevices = false;
                        }
                        break;
                    // Timeouts, refused connections and other transient failures keep the flag
                    // set, so the next call retries.
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Lets a caller re-enable polling after the console has been fixed or changed.
        /// </summary>
        internal void ResetChecks()
        {
            canHaveDevices = true;
        }
        /// <summary>
        /// Reads the count without taking the lock.
        /// </summary>
        public int Count
        {
            get
            {
                return devices.Count;
            }
        }
        public bool Exists(string id)
        {
            bool result;
            lock (this.devices)
            {
                result = devices.ContainsKey(id);
            }
            return result;
        }
        public dorraNo.IO.IDevice this[string id]
        {
            get
            {
                dorraNo.IO.IDevice result;
                lock (this.devices)
                {
                    // Throws KeyNotFoundException for an unknown ID. Check with Exists first.
                    result = devices[id];
                }
                return result;
            }
        }
        /// <summary>
        /// Returns an enumerator that iterates thorugh the listitems in the collection
        /// </summary>
        /// <returns>Enumerator</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Copies the values under the lock, so callers can enumerate while Update changes the
            // dictionary.
            List<object> result = new List<object>();
            lock (this.devices)
            {
                foreach (Device device in this.devices.Values)
                {
                    result.Add(device);
                }
            }
            return result.GetEnumerator();
        }
        System.Collections.Generic.IEnumerator<Device> System.Collections.Generic.IEnumerable<Device>.GetEnumerator()
        {
            List<Device> result = new List<Device>();
            lock (this.devices)
            {
                foreach (Device device in this.devices.Values)
                {
                    result.Add(device);
                }
            }
            return result.GetEnumerator();
        }
        System.Collections.Generic.IEnumerator<dorraNo.IO.IDevice> System.Collections.Generic.IEnumerable<dorraNo.IO.IDevice>.GetEnumerator()
        {
            List<dorraNo.IO.IDevice> result = new List<dorraNo.IO.IDevice>();
            lock (this.devices)
            {
                foreach (Device device in this.devices.Values)
                {
                    result.Add(device);
                }
            }
            return result.GetEnumerator();
        }
        public void Dispose()
        {
        }
        /// <summary>
        /// Dispose holds no work, so this finalizer has no effect.
        /// </summary>
        ~Devices()
        {
            Dispose();
        }
    }
}
