/*
 * Declares the IDispatch event interface a COM client implements to receive notifications about
 * discovered devices and cameras, plus a completion signal; each DispId fixes how clients bind
 * that event.
 */
using OnvifCamera;
using System;
using System.Runtime.InteropServices;

namespace OnvifDiscovery
{
    [Guid("2518a883-9064-43a8-a476-b07d9c010366")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface IDiscoveryEvents
    {
        [DispId(1)]
        void FoundDevice(OnvifDiscovery.Device Device);
        [DispId(2)]
        void FoundCamera(OnvifCamera.Camera Camera);
        [DispId(3)]
        void FindComplete();
    }
}
