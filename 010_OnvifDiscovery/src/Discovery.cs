/*
 * Runs one WS-Discovery probe through WsDiscoveryProbe.Probe and wraps each reply's metadata in a
 * Device. Each Device is added to the shared devices list, logged, and passed to a per-call raise
 * action. That action fires FoundDevice, or for DeepDiscovery fires FoundCamera with a Camera
 * built from the device's name, hardware and address. discoverURIs and DeepDiscovery block the
 * caller for ProbeDuration, while discoverURIsAsyn runs the same probe on a background thread for
 * the given number of seconds. Every find ends by raising FindComplete, even after a socket
 * failure. The list is never cleared, so it keeps the devices of all earlier finds.
 */
using Loging;
using OnvifCamera;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace OnvifDiscovery
{
    /// <summary>
    /// Finds ONVIF cameras with a WS-Discovery probe, raises IDiscoveryEvents for them and logs
    /// through Loging.Writer.
    /// </summary>
    [Guid("7159c386-eef5-4d93-86a7-7dea84370412")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDiscovery))]
    [ComSourceInterfaces(typeof(IDiscoveryEvents))]
    public class Discovery : IDiscovery
    {
        public delegate void FoundDeviceDelegate(Device Device);
        public delegate void FoundCameraDelegate(Camera Camera);
        public delegate void FindCompleteDelegate();

        public event FoundDeviceDelegate FoundDevice;
        public event FoundCameraDelegate FoundCamera;
        public event FindCompleteDelegate FindComplete;

        /// <summary>How long discoverURIs and DeepDiscovery collect replies.</summary>
        public static TimeSpan ProbeDuration { get; set; } = TimeSpan.FromSeconds(5);

        private Writer log = new Writer("OnvifDiscovery");
        /// <summary>
        /// Shared by probe callbacks and doStuff, possibly on different threads; every access locks
        /// the list itself.
        /// </summary>
        private List<Device> devices = new List<Device>();

        /// <summary>The devices found so far, one "name - addr" line each.</summary>
        public string doStuff()
        {
            // Locked so the join never enumerates while a probe running from discoverURIsAsyn adds
            // a device.
            lock (devices)
            {
                return string.Join(Environment.NewLine, devices.Select(d => d.name + " - " + d.addr));
            }
        }

        public void discoverURIs()
        {
            find(ProbeDuration, device => FoundDevice?.Invoke(device));
        }

        public void discoverURIsAsyn(Int32 Duration)
        {
            // Duration is in whole seconds; as a background thread, a running probe does not keep
            // the process alive, and all events of this find are raised on that thread.
            new Thread(() => find(TimeSpan.FromSeconds(Duration), device => FoundDevice?.Invoke(device))) { IsBackground = true }.Start();
        }

        public void setLogSeverity(Int32 severity_)
        {
            log.severity = severity_;
        }

        public void DeepDiscovery()
        {
            // FoundDevice is not raised on this path; subscribers see each device only as a
            // Camera.
            find(ProbeDuration, device => FoundCamera?.Invoke(new Camera(device.name, device.hardware, device.addr)));
        }

        private void find(TimeSpan duration, Action<Device> raise)
        {
            log.toFile("Probing " + WsDiscoveryProbe.Address + ":" + WsDiscoveryProbe.Port + " for " + duration.TotalSeconds + " s", "201", "find", 3);
            try
            {
                // The cancel test always returns false, so the probe stops only when the duration
                // has passed.
                WsDiscoveryProbe.Probe(duration, () => false, metadata =>
                {
                    Device device = new Device(metadata);
                    lock (devices)
                    {
                        devices.Add(device);
                    }
                    log.toFile("Found " + device.name + " at " + device.addr, "202", "find", 2);
                    // Called after the lock is released, so a slow handler does not hold up
                    // doStuff on other threads.
                    raise(device);
                });
            }
            catch (SocketException ex)
            {
                // Only socket failures are caught; the run still falls through to the log line and
                // FindComplete.
                log.toFile("Probe failed: " + ex.Message, "204", "find", 1);
            }
            log.toFile("Find complete", "203", "find", 3);
            // Raised on the thread that ran find.
            FindComplete?.Invoke();
        }
    }
}
