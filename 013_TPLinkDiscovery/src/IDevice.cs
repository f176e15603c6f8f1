/*
 * Declares the dual COM interface for a device, with fixed dispatch IDs so late-bound clients can
 * reach each read-only property and toString.
 */
using System;
using System.Runtime.InteropServices;

namespace TPLinkDiscovery
{
    [ComVisible(true)]
    [Guid("8b166f82-15fc-4385-b3a7-e11445c59746")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDevice
    {
        [DispId(1)]
        string addr { get; }

        [DispId(2)]
        string name { get; }

        [DispId(3)]
        string hardware { get; }

        [DispId(4)]
        string toString();
    }
}
