using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace dorraNo.IO.WirelessThings
{
    /// <summary>
	/// Represents an object to read data from the Wireless Things receiver.
    /// </summary>
    public class WirelessReceiver : IDisposable
    {
        /// <summary>
        /// Every packet is exactly 12 characters: the head 'a', a two-character address and nine
        /// characters of command and value, padded with '-'.
        /// </summary>
        private const int PacketLength = 12;
        private const char PacketHead = 'a';
		
        private SerialPort port;
		
		private string portName = string.Empty;
        private object bufferLock = new object();
        private StringBuilder buffer = new StringBuilder(1024);
		
        /// <summary>
        /// Opens a connection to the Wireless Things receiver on the specified serial port, wich will be at 9600 baud.
        /// </summary>
        /// <param name="port">COM port index to open.</param>
        public WirelessReceiver(uint port) : this(String.Format("COM{0}", port)) { }
		
        /// <summary>
        /// Opens a connection to the Wireless Things receiver on the specified serial port, wich will be at 9600 baud.
        /// </summary>
        /// <param name="port">COM port index to open.</param>
        public WirelessReceiver(string port)
        {
            if (string.IsNullOrEmpty(port))
				throw new ArgumentNullException("port");
			
            try
            {
				portName = port;				
				
                this.port = new SerialPort(port, 9600, Parity.None, 8, StopBits.One);
                this.port.Open();
                // The DataReceived event is not raised until at least one full packet's worth of
                // bytes is waiting.
                this.port.ReceivedBytesThreshold = PacketLength;
                this.port.DataReceived += port_DataReceived;                              
            }
            catch
            {
                // Closes a port that opened before a later step failed, so a failed constructor
                // leaves no port held open.
                Close();
                throw;
            }
        }
        
		private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
			if (e.EventType == SerialData.Chars)
            {				
                lock (bufferLock)
                {					
					// DataReceived runs on a thread-pool thread, so appends are taken under the
					// same lock that ProcessBuffer uses to consume data.
					buffer.Append(port.ReadExisting());
                }
				
                ProcessBuffer();                
            }
        }
		
		private void ProcessBuffer()
        {
            lock (bufferLock)
            {
                // Remove all data up until the start of a packet.
                while (buffer.Length > 0 && buffer[0] != PacketHead)
				    buffer.Remove(0, 1);
		
				// If there is enough data, start processing packets.
                while (buffer.Length >= PacketLength)
                {
                    // The packet is taken out of the buffer before the lock is released, so an
                    // event raised on another thread cannot read the same packet twice.
                    string packet = buffer.ToString(0, PacketLength);
                    buffer.Remove(0, PacketLength);
					
					// Unlock before calling custom code.
                    Monitor.Exit(bufferLock);
                    ProcessPacket(packet);
                    // The lock is taken again before the loop condition is checked, because the
                    // lock block expects to release it on exit.
                    Monitor.Enter(bufferLock);
                }
            }
        }
		
        private void ProcessPacket(string packet)
        {
            // Trim any padding.
			packet = packet.TrimEnd('-');
			
            string address = packet.Substring(1, 2);           
            // Padding is already trimmed, so "aAAAWAKE----" gives the command "AWAKE" with no
            // value.
            string command = packet.Substring(3);
			string value = string.Empty;
			
			switch (command)
			{
				case "AWAKE":
				case "SLEEPING":
					break;
				default:
		            // Any other command is four characters with the value after it, so
		            // "aAABATT2.95-" gives command "BATT" and value "2.95".
		            command = packet.Substring(3, 4);           
		            value = packet.Substring(7);
					break;
			}
			
            WirelessThingsPacket p = new WirelessThingsPacket(address, command, value);    
			
            if (PacketReceived != null)
                PacketReceived(this, new PacketReceivedEventArgs(p));
        }
		
        public event EventHandler<PacketReceivedEventArgs> PacketReceived;
        
		public class PacketReceivedEventArgs : EventArgs
        {
			public readonly WirelessThingsPacket Packet;
			
			public PacketReceivedEventArgs(WirelessThingsPacket packet)
			{
				Packet = packet;
			}
        }
        
		public void Close()
        {
			if (port != null)
			{
				if (port.IsOpen)
				    port.Close();
			
				port = null;
			}
        }
		
        void IDisposable.Dispose()
        {
            Close();
        }
    }
}
