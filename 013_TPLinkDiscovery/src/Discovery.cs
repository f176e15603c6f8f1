using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;


namespace TPLinkDiscovery
{
    [Guid("e6074017-353f-4d6e-97e2-5067b74d6f9f")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IDiscovery))]
    [ComSourceInterfaces(typeof(IDiscoveryEvents))]
    public class Discovery : IDiscovery
    {
        private CancellationToken ct;
        private CancellationTokenSource ts;

        public delegate void FoundDevicesDelegate(Device device);

        public event FoundDevicesDelegate FoundDevice;

        /// <summary>Where Discover sends the query: the broadcast address, 127.0.0.1 for tries and tests.</summary>
        public static string Address { get; set; } = "255.255.255.255";

        public Discovery()
        {
        }

        //The function which search all devices
        public void Discover()
        {
            UdpClient udp = new UdpClient(); //Create a UdpClient
            udp.EnableBroadcast = true; //Enable broadcast. By default udp is disabled to send broadcast messages.

            IPEndPoint iep = new IPEndPoint(IPAddress.Parse(Address), 9999); //Create a broadcast endpoint on port 9999

            //This message is the 'discovery message'
            List<byte> msg = new List<byte> { 0xd0, 0xf2, 0x81, 0xf8, 0x8b, 0xff, 0x9a, 0xf7, 0xd5, 0xef, 0xcf, 0xb4, 0x96, 
                                  0xf1, 0x94, 0xe0, 0xbf, 0xcc, 0xb5, 0xc6, 0xaf, 0xc1, 0xa7, 0xc8, 0xea, 0xd0, 0xf0, 0x9e, 
                                  0xeb, 0x87, 0xeb, 0x96, 0xba, 0x9a, 0xb8, 0xdd, 0xb0, 0xd5, 0xa1, 0xc4, 0xb6, 0x94, 0xae, 
                                  0x8e, 0xf5, 0xd7, 0xb0, 0xd5, 0xa1, 0xfe, 0x8c, 0xe9, 0x88, 0xe4, 0x90, 0xf9, 0x94, 0xf1, 
                                  0xd3, 0xe9, 0xc9, 0xa7, 0xd2, 0xbe, 0xd2, 0xaf, 0xd2};

            byte[] b = msg.ToArray();

            udp.Send(b, b.Length, iep); //Sending the discovery message to all devices in the network

            // The port is only assigned by the Send above, so it must be read after sending.
            int localport = ((IPEndPoint)(udp.Client.LocalEndPoint)).Port; //Get the port at which the packets will be received

            ts = new CancellationTokenSource();
            ct = ts.Token;
            // Cancelling closes the socket, which ends a Receive waiting for a reply.
            ct.Register(() => udp.Close());

            IPEndPoint from = new IPEndPoint(IPAddress.Any, localport); //Create a new endpoint at localport

            Task.Factory.StartNew(new Action(() =>
            {
                while (true)
                {
                    if (ct.IsCancellationRequested)
                    {
                        Console.WriteLine("Closing...");
                        udp.Close();
                        break;
                    }
                    
                    // Blocks until a reply arrives or StopDiscovery closes the socket.
                    byte[] recvbuf;
                    try
                    {
                        recvbuf = udp.Receive(ref from); //Receive the answer from a device
                    }
                    catch (Exception) when (ct.IsCancellationRequested)
                    {
                        continue;
                    }

                    Console.WriteLine("\nReceived from: " + from.Address + " - " + from.Port);

                    string discovery_response = Encoding.UTF8.GetString(DecryptMessage(recvbuf)); //Decrypt the message and parse it to a string.

                    Device device = createDevice(discovery_response, from.Address); //Create a new device from the string

                    if (device == null)
                        continue;

                    // Copying the event to a local keeps a listener removed between the check and
                    // the call from causing a null call.
                    FoundDevicesDelegate handler = FoundDevice;
                    if (handler != null)
                        handler(device);
                }
            }), ct);
        }

        public void StopDiscovery()
        {
            // Throws if Discover has not run yet, since ts is only created there.
            ts.Cancel();
        }

        //A function, which create a device from a String
        private static Device createDevice(string data, IPAddress ip)
        {
            string nameKey = "\"alias\":";
            string nameKeyEnd = ",\"dev_name\":";
            string hardwareKey = ",\"icon_hash\":";
            
            int startName = data.IndexOf(nameKey);
            int endName = data.IndexOf(nameKeyEnd);
            int endHardware = data.IndexOf(hardwareKey);

            // Each length comes out negative when its marker is missing or out of order, which the
            // check below rejects.
            int lenghtName = endName - startName - nameKey.Length;
            int lenghtHardware = endHardware - endName - nameKeyEnd.Length;

            if (startName < 0 || lenghtName < 0 || lenghtHardware < 0)
                return null;

            // Values keep their JSON quotes, since the slice runs from after the colon up to the
            // next comma.
            string name = data.Substring(startName + nameKey.Length, lenghtName);
            string hardware = data.Substring(endName + nameKeyEnd.Length, lenghtHardware);

            return new Device(name, ip.ToString(), hardware);
        }

        //The method to decrypt the message
        internal static byte[] DecryptMessage(byte[] pMessage)
        {
            List<Byte> list = new List<byte>();
            int k = 0xab;

            if (pMessage != null && pMessage.Length > 0)
            {
                // Skips a four-byte prefix, so a reply of four bytes or fewer decodes to an empty
                // array.
                for (int i = 4; i < pMessage.Length; i++)
                {
                    // Each output byte is the input byte XOR the previous input byte, starting
                    // from 0xab; for example 0xab then 0xd0 gives 0xab, 0x7b.
                    byte b = (byte)(k ^ pMessage[i]);
                    k = pMessage[i];

                    list.Add(b);
                }
            }
            return list.ToArray();
        }
    }
}
