using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace dorraNo.ONVIF
{
    /// <summary>
    /// Finds ONVIF cameras with the WS-Discovery probe (OnvifDiscovery.WsDiscoveryProbe, whose
    /// Address setting says where the Probe goes) and raises IDeviceDiscoveryEvents for them.
    /// </summary>
    [Guid("AD2FA04B-DE5F-4408-8958-ABAF39561289")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDeviceDiscovery))]
    [ComSourceInterfaces(typeof(IDeviceDiscoveryEvents))]
    public class DeviceDiscovery : IDeviceDiscovery
    {
        public delegate void FoundDeviceDelegate(DeviceInfo Device);
        public delegate void FindCompleteDelegate();

        public event FoundDeviceDelegate FoundDevice;
        public event FindCompleteDelegate FindComplete;

        volatile bool cancelled;

        /// <summary>Probes for Duration seconds on a background thread, raising FoundDevice per
        /// camera that answers, then FindComplete.</summary>
        public void BeginGetDevices(Int32 Duration)
        {
            cancelled = false;
            new Thread(() =>
            {
                try
                {
                    OnvifDiscovery.WsDiscoveryProbe.Probe(TimeSpan.FromSeconds(Duration), () => cancelled,
                        metadata => FoundDevice?.Invoke(new DeviceInfo(metadata)));
                }
                catch (SocketException)
                {
                    // No probe could be sent: nothing is found.
                }
                FindComplete?.Invoke();
            }) { IsBackground = true }.Start();
        }

        /// <summary>Ends the probe of BeginGetDevices early; FindComplete follows.</summary>
        public void CancelGetDevices()
        {
            cancelled = true;
        }
    }
}
