/*
 * Turns one WS-Discovery result into a COM-visible device record with a display name, hardware
 * string and comma-separated host list. The constructor stores the metadata and runs build once,
 * so these fields reflect the metadata at construction.
 */
using Loging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Discovery;
using System.Runtime.InteropServices;

namespace OnvifDiscovery
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IDevice))]
    [Guid("a99c9dc7-b0ba-480c-b560-3c020e6eb2b4")]
    public class Device : IDevice
    {
        public EndpointDiscoveryMetadata item { get; set; }
        public string name { get; set; }
        public string addr { get; set; }

        public string hardware { get; set; }


        public Device(EndpointDiscoveryMetadata item_)
        {
            this.item = item_;
            this.name = "";
            this.addr = "";
            build();
        }


        private void build()
        {
            string name_ = "empty"; string hardware_ = "empty";
            foreach (var x in item.Scopes.ToList())
            {
                string s = x.AbsoluteUri;
                if (s.Contains("onvif://www.onvif.org/hardware/"))
                {
                    // 31 is the length of the hardware scope prefix, so the remainder is the model
                    // text.
                    if (s.Substring(31).Length > 0)
                    {
                        hardware_ = s.Substring(31);
                    }
                    // Set only when a hardware scope exists; otherwise hardware keeps its default.
                    hardware = hardware_;
                }
                else if (s.Contains("onvif://www.onvif.org/name/") && s.Substring(27).Length > 0)
                {
                    name_ = s.Substring(27);
                }
            }
            name = name_;
            // Example: name "Cam" and hardware "X1" give "Cam X1", while name "Cam%20X1" already
            // contains "X1" and becomes "Cam X1" after unescaping.
            if (!name_.Contains(hardware_))
            {
                name += " " + hardware_;
            }
            name = Uri.UnescapeDataString(name);
            foreach (var x in this.item.ListenUris)
            {
                addr += x.Host + ", ";
            }
            // Drops the trailing ", "; with no listen URIs addr stays empty.
            if (addr.Length >= 2)
            {
                addr = addr.Remove(addr.Length - 2);
            }
        }
    }
}
