/*
 * Declares the COM contracts for remote console, console collection and domain objects. Each
 * interface is pinned to a fixed GUID, and each member to a fixed DispId, so late-bound callers
 * can reach members by number. Interfaces without an InterfaceType attribute take the .NET default
 * of dual. The four marked InterfaceIsIDispatch are reachable only through IDispatch. Member
 * signatures refer to the RemoteConsole, RemoteConsoles, Feeds, Devices and ConsoleState types.
 */
namespace dorraNo.iDomain
{
    using System.Collections;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The GUID is the interface's registered identity, so clients built against the old identifier
    /// no longer find the interface if it changes.
    /// </summary>
    [GuidAttribute("20F585F8-A337-469A-AFFB-69D7C2197D3D")]
    [ComVisibleAttribute(true)]
    public interface _RemoteConsole_3
    {
        
        [DispIdAttribute(1)]
        string ID
        {
            get;
        }
        
        [DispIdAttribute(2)]
        string[] BaseURLs
        {
            get;
            set;
        }
        
        /// <summary>
        /// The array is passed by reference, so it is marshalled in both directions and the callee
        /// may hand back a different array in place of the caller's.
        /// </summary>
        [DispIdAttribute(3)]
        void SetBaseURLs(ref string[] URLs);
        
        [DispIdAttribute(4)]
        string BestURL
        {
            get;
        }
        
        [DispIdAttribute(5)]
        string AuthenticationDetails
        {
            get;
            set;
        }
        
        [DispIdAttribute(6)]
        void ResetChecks();
        
        [DispIdAttribute(7)]
        bool Monitor
        {
            get;
            set;
        }
        
        [DispIdAttribute(8)]
        int CheckInterval
        {
            get;
            set;
        }
        
        [DispIdAttribute(9)]
        bool ReceiveEvents
        {
            get;
            set;
        }
        
        [DispIdAttribute(10)]
        dorraNo.iDomain.ConsoleState State
        {
            get;
        }
        
        [DispIdAttribute(11)]
        void Ping();
        
        [DispIdAttribute(12)]
        dorraNo.iDomain.Feeds Feeds
        {
            get;
        }
        
        [DispIdAttribute(13)]
        bool FeedsEnabled
        {
            get;
        }
        
        [DispIdAttribute(14)]
        dorraNo.iDomain.Devices Devices
        {
            get;
        }
        
        [DispIdAttribute(15)]
        bool DevicesEnabled
        {
            get;
        }
        
        [DispIdAttribute(16)]
        void Dispose();
    }
    
    [GuidAttribute("22a5f910-ab48-4374-b89a-19f05c468aa8")]
    [ComVisibleAttribute(true)]
    public interface _RemoteConsoles
    {
        
        [DispIdAttribute(1)]
        dorraNo.iDomain.RemoteConsole Add(string id, string url);
        
        [DispIdAttribute(2)]
        int Count
        {
            get;
        }
        
        [DispIdAttribute(3)]
        void Remove(string id);
        
        /// <summary>
        /// DispId 0 is DISPID_VALUE, which makes this indexer the default member, so late-bound
        /// clients can write consoles(id) without naming it.
        /// </summary>
        [DispIdAttribute(0)]
        dorraNo.iDomain.RemoteConsole this[string id]
        {
            get;
        }
        
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM, which lets For Each loops in COM clients walk the
        /// collection through this enumerator.
        /// </summary>
        [DispIdAttribute(-4)]
        System.Collections.IEnumerator GetEnumerator();
        
        [DispIdAttribute(7)]
        void Dispose();
    }
    
    /// <summary>
    /// Dispatch-only, so callers invoke these members by DispId through IDispatch rather than
    /// through a vtable.
    /// </summary>
    [GuidAttribute("FE34B7AF-B62B-4A10-9886-E604E58486B0")]
    [InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisibleAttribute(true)]
    public interface __RemoteConsole
    {
        
        [DispIdAttribute(1)]
        void StateChangedP(string ID, dorraNo.iDomain.ConsoleState NewState);
        
        /// <summary>
        /// Because UpdateiDomain is passed by reference, the receiver can write a value back for
        /// the caller to read after the call returns.
        /// </summary>
        [DispIdAttribute(2)]
        void IDChangedP(string ID, string NewID, ref bool UpdateiDomain);
        
        [DispIdAttribute(3)]
        void FeedListUpdatedP(string ID);
        
        [DispIdAttribute(4)]
        void DeviceListUpdatedP(string ID);
    }
    
    [GuidAttribute("f21ec396-f4fc-4d9e-bb5c-7daac5fcc57c")]
    [InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisibleAttribute(true)]
    public interface __RemoteConsole_1
    {
        
        [DispIdAttribute(1)]
        void StateChangedP(string ID, dorraNo.iDomain.ConsoleState NewState);
        
        /// <summary>
        /// Unlike the P methods, this member and IDChanged take a sender and an event-args object
        /// nested in RemoteConsole rather than plain values.
        /// </summary>
        [DispIdAttribute(2)]
        void StateChanged(object sender, RemoteConsole.StateChangedEventArgs e);
        
        /// <summary>
        /// IDChangedP is DispId 3 here but DispId 2 in __RemoteConsole, so a client that binds by
        /// number must use the numbering of the interface it targets.
        /// </summary>
        [DispIdAttribute(3)]
        void IDChangedP(string ID, string NewID, ref bool UpdateiDomain);
        
        [DispIdAttribute(4)]
        void IDChanged(object sender, RemoteConsole.IDChangedEventArgs e);
    }
    
    [GuidAttribute("EB890697-4F4F-4fc8-8821-340B06B2C9CE")]
    [ComVisibleAttribute(true)]
    public interface _iDomain
    {
        
        [DispIdAttribute(1)]
        string ConsoleID
        {
            get;
            set;
        }
        
        [DispIdAttribute(2)]
        string BaseURL
        {
            get;
            set;
        }
        
        [DispIdAttribute(3)]
        dorraNo.iDomain.RemoteConsoles Consoles
        {
            get;
        }
        
        [DispIdAttribute(4)]
        void SendRequest(string URL);
        
        [DispIdAttribute(5)]
        bool CheckContactable(string URL, int Timeout);
        
        [DispIdAttribute(6)]
        void Dispose();
    }
    
    [GuidAttribute("a4c793c6-9131-484e-80de-86de5457d384")]
    [ComVisibleAttribute(true)]
    public interface _iDomain_1
    {
        
        [DispIdAttribute(1)]
        string ConsoleID
        {
            get;
            set;
        }
        
        [DispIdAttribute(2)]
        string BaseURL
        {
            get;
            set;
        }
        
        [DispIdAttribute(3)]
        dorraNo.iDomain.RemoteConsoles Consoles
        {
            get;
        }
        
        [DispIdAttribute(4)]
        void SendRequest(string URL);
        
        /// <summary>
        /// Dispose is DispId 5 here, the number CheckContactable holds in _iDomain. DispIds 1 to 4
        /// agree between the two interfaces, but 5 does not.
        /// </summary>
        [DispIdAttribute(5)]
        void Dispose();
    }
}
