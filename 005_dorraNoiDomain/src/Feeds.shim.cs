/*
 * Keeps a COM-visible collection of the feeds published by one remote console, keyed by feed ID.
 * Update fetches the console's feed list as XML, including stopped feeds, and reconciles it under
 * a lock: known feeds are refreshed in place, new ones are added and unlisted ones are removed.
 * Any failure during a refresh is swallowed, so the previous contents stay as they were. Exists,
 * the indexer and all three enumerators take the same lock and hand back snapshots, so enumeration
 * is not disturbed by a concurrent Update.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
namespace dorraNo.iDomain
{
    [System.Runtime.InteropServices.Guid("B1C1585D-72EB-4a2f-B5F4-F983A732C00F")]
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(_Feeds))]
    public class Feeds : _Feeds, System.Collections.Generic.IEnumerable<Feed>, System.Collections.IEnumerable, System.IDisposable
    {
        private iDomain instance;
        private RemoteConsole console;
        /// <summary>
        /// Maps each feed ID attribute to its Feed object. Entries are kept and refreshed across
        /// updates, so a caller's Feed reference stays current.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, Feed> feeds;
        /// <summary>
        /// A single client is reused for every refresh, with credentials copied from the console
        /// each time.
        /// </summary>
        private dorraNo.Utils.WebClientEx client;
        internal Feeds(iDomain instance, RemoteConsole console)
        {
            this.instance = instance;
            this.console = console;
            this.feeds = new System.Collections.Generic.Dictionary<string, Feed>();
            client = new dorraNo.Utils.WebClientEx();
            client.UserAgent = "iCatcher iDomain HTTP client";
            client.Encoding = System.Text.Encoding.UTF8;
        }
        internal void Update()
        {
            // Unlike Devices, no error disables later updates here. Every call makes a fresh
            // request.
            try
            {
                string path = "/feedlist.xml?showstopped&" + console.ForceUserString;
                if (!String.IsNullOrEmpty(instance.ConsoleID))
                {
                    path += "sourceid=" + Uri.EscapeDataString(instance.ConsoleID);
                }
                Uri url = new Uri(console.BestURL, path);
                client.Credentials = console.Credentials;
                client.PreAuthenticate = true;
                string response = client.DownloadString(url);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(response);
                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                // Maps the document's default namespace to a prefix so the "default:feed" XPath
                // can match the elements.
                ns.AddNamespace("default", doc.DocumentElement.NamespaceURI);
                lock (this.feeds)
                {
                    // Begins as every stored ID. Each ID that appears in the response is removed
                    // from it, so the IDs left over are feeds the console no longer lists.
                    List<string> feedToRemove = new List<string>();
                    foreach (Feed feed in this.feeds.Values)
                    {
                        feedToRemove.Add(feed.ID);
                    }
                    foreach (XmlElement feedNode in doc.DocumentElement.SelectNodes("default:feed", ns))
                    {
                        // GetAttribute returns an empty string when the attribute is absent, so
                        // such feeds are looked up under that key.
                        string id = feedNode.GetAttribute("id");
                        if (feeds.ContainsKey(id))
                        {
                            feeds[id].ReadXML(feedNode, ns);
                            // Only IDs already stored are struck off. New feeds were never in this
                            // list, so they are never removed in the same pass.
                            feedToRemove.Remove(id);
                        }
                        else
                        {
                            Feed feed = new Feed(instance, console, feedNode, ns);
                            this.feeds.Add(feed.ID, feed);
                        }
                    }
                    foreach (string id in feedToRemove)
                    {
                        // remove elements that have been removed
                        this.feeds.Remove(id);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Has no state to reset. It exists so that callers can treat Feeds the same as Devices.
        /// </summary>
        internal void ResetChecks()
        {
        }
        public int Count
        {
            get
            {
                // Reads the count without taking the lock.
                return feeds.Count;
            }
        }
        public bool Exists(string id)
        {
            bool result;
            lock (this.feeds)
            {
                result = feeds.ContainsKey(id);
            }
            return result;
        }
        public Feed this[string id]
        {
            get
            {
                Feed result;
                lock (this.feeds)
                {
                    // Throws KeyNotFoundException when the ID is unknown.
                    result = feeds[id];
                }
                return result;
            }
        }
        /// <summary>
        /// Returns an enumerator that iterates thorugh the listitems in the collection
        /// </summary>
        /// <returns>Enumerator</returns>
        public System.Collections.Generic.IEnumerator<Feed> GetEnumerator()
        {
            // Builds a copy under the lock so enumeration cannot hit a collection that Update is
            // changing.
            List<Feed> result = new List<Feed>();
            lock (this.feeds)
            {
                foreach (Feed feed in this.feeds.Values)
                {
                    result.Add(feed);
                }
            }
            return result.GetEnumerator();
        }
        // Explicit interface member
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            List<object> result = new List<object>();
            lock (this.feeds)
            {
                foreach (Feed feed in this.feeds.Values)
                {
                    result.Add(feed);
                }
            }
            return result.GetEnumerator();
        }
        // explicit interface member
        System.Collections.IEnumerator _Feeds.GetEnumerator()
        {
            List<Object> result = new List<object>();
            lock (this.feeds)
            {
                foreach (Feed feed in this.feeds.Values)
                {
                    result.Add(feed);
                }
            }
            return result.GetEnumerator();
        }
        public void Dispose()
        {
        }
        ~Feeds()
        {
            Dispose();
        }
    }
}
