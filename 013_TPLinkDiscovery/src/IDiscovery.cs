/*
 * COM dual interface through which clients start and stop discovery by dispatch id.
 */
using System;
using System.Runtime.InteropServices;

namespace TPLinkDiscovery
{
    [ComVisible(true)]
    [Guid("4ff8adf6-c247-478f-b7b5-88bbe4cda230")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDiscovery
    {
        [DispId(1)]
        void Discover();

        [DispId(2)]
        void StopDiscovery();
    }
}
