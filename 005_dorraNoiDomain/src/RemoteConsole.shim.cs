/*
 * Holds the remote consoles of one iDomain, keyed by console ID, and creates them through Add
 * overloads. Each overload narrows to the array form. RemoteConsole objects are constructed with
 * the parent iDomain. UpdateID re-keys an entry when a console's ID changes. Remove and Dispose
 * dispose the consoles they drop. Enumerators expose the live dictionary values, not a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
namespace dorraNo.iDomain {
    [System.Runtime.InteropServices.Guid("ab7e6ab9-144b-4cc9-ac1d-d675be084e88")]
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(_RemoteConsoles))]
    public class RemoteConsoles : _RemoteConsoles, System.Collections.Generic.IEnumerable<RemoteConsole>, System.Collections.IEnumerable, System.IDisposable
    {
        private System.Collections.Generic.Dictionary<string, RemoteConsole> consoles;
        private iDomain parent;
        internal RemoteConsoles(iDomain iDomain)
        {
            this.parent = iDomain;
            consoles = new System.Collections.Generic.Dictionary<string, RemoteConsole>();
        }
        RemoteConsole _RemoteConsoles.Add(string id, string url)
        {
            // The COM-facing overload takes a string, normalises it and then defers to the Uri
            // overload.
            url = Common.NormaliseURL(url);
            return Add(id, new System.Uri(url));
        }
        public RemoteConsole Add(string id, System.Uri url)
        {
            return Add(id, new System.Uri[] {
            url});
        }
        public RemoteConsole Add(string id, System.Uri[] urls)
        {
            RemoteConsole rc = new RemoteConsole(this.parent, id, urls);
            // Dictionary.Add throws ArgumentException if a console with the same ID is already
            // registered.
            consoles.Add(rc.ID, rc);
            return rc;
        }
        internal bool UpdateID(string id, string newId)
        {
            // The entry is moved only when the old key exists and the new key is free. Otherwise
            // the map is unchanged and false is returned.
            if ((consoles.ContainsKey(id) && !consoles.ContainsKey(newId)))
            {
                // The new key is added before the old one is removed, so the console is never
                // absent from the map.
                consoles.Add(newId, consoles[id]);
                consoles.Remove(id);
                return true;
            }
            else
            {
                return false;
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="int", Justification="Would break data binding")]
        public int Count
        {
            get
            {
                return consoles.Count;
            }
        }
        public void Remove(string id)
        {
            // The console is disposed before it is removed. An unknown ID throws
            // KeyNotFoundException here, and nothing is removed.
            consoles[id].Dispose();
            consoles.Remove(id);
        }
        public RemoteConsole this[string id]
        {
            get
            {
                return consoles[id];
            }
        }
        public System.Collections.Generic.IEnumerator<RemoteConsole> GetEnumerator()
        {
            // The enumerator wraps the live values, so adding or removing a console while
            // enumerating makes the enumerator throw InvalidOperationException.
            return ((System.Collections.Generic.IEnumerator<RemoteConsole>)(consoles.Values.GetEnumerator()));
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerator)(consoles.Values.GetEnumerator()));
        }
        System.Collections.IEnumerator _RemoteConsoles.GetEnumerator()
        {
            return ((System.Collections.IEnumerator)(consoles.Values.GetEnumerator()));
        }
        public void Dispose()
        {
            // Setting consoles to null below makes a second call, such as from the finalizer after
            // an explicit Dispose, do nothing.
            if ((this.consoles != null))
            {
                lock (this.consoles)
                {
                    foreach (RemoteConsole rc in consoles.Values)
                    {
                        rc.Dispose();
                    }
                    this.consoles.Clear();
                }
                // After disposal, Count, the indexer and Add fail with NullReferenceException.
                this.consoles = null;
            }
        }
        ~RemoteConsoles()
        {
            Dispose();
        }
    }
}
