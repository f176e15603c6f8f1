/*
 * Declares a COM-visible IDispatch interface with five operations; late-bound COM clients reach
 * each method through the DispId given here, so those numbers must stay stable for existing
 * callers.
 */
using System;
using System.Runtime.InteropServices;

namespace OnvifDiscovery
{
    [Guid("744ffc6b-a073-4141-a7cf-184682f3bee1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface IDiscovery
    {
        [DispId(1)]
        string doStuff();

        [DispId(2)]
        void discoverURIs();

        [DispId(3)]
        void discoverURIsAsyn(Int32 Duration);

        [DispId(4)]
        void setLogSeverity(Int32 severity_);

        [DispId(5)]
        void DeepDiscovery();
    }
}
