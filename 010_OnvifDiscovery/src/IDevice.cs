/*
 * COM dispatch interface exposing a found device's name, address and hardware as strings under
 * fixed DispIds.
 */
using System;
using System.Runtime.InteropServices;

namespace OnvifDiscovery
{
    [Guid("51f808ff-f45d-4441-80a1-54662d59d572")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface IDevice
    {
        [DispId(1)]
        string name { get; }

        [DispId(2)]
        string addr { get; }

        [DispId(3)]
        string hardware { get; }
    }
}
