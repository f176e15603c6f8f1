using System;
using System.Runtime.InteropServices;

namespace TPLinkDiscovery
{
    /// <summary>
    /// Event sink interface of Discovery; late-bound COM clients find the handler by its DispId.
    /// </summary>
    [ComVisible(true)]
    [Guid("5a040295-695f-48c8-963b-0613b35020e9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDiscoveryEvents
    {
        [DispId(1)]
        void FoundDevice(Device device);
    }
}
