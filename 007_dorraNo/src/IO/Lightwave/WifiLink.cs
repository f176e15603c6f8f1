using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using dorraNo.Utils;

namespace dorraNo.IO.Lightwave
{
  public class WifiLink : IDisposable
  {
    private EndPoint sendAddress, replyAddress;
    private Socket socket;

    private Queue<QueuedCommand> queue;
    private AutoResetEvent runQueue;
    private ManualResetEvent shutdownQueue;
    private Thread queueThread;
    private int commandIndex;

    /// <summary>
    /// Default link ports: commands go to 9760, replies are received on 9761 on any local address.
    /// </summary>
    public WifiLink( IPAddress address ) : this( new IPEndPoint( address, 9760 ), new IPEndPoint( IPAddress.Any, 9761 ) )
    {
    }

    /// <summary>
    /// Replies are expected on the port just above the send port.
    /// </summary>
    public WifiLink( IPEndPoint address ) : this( address, new IPEndPoint( IPAddress.Any, address.Port + 1 ) )
    {
    }

    /// <summary>
    /// Held around every send/receive pair so a meter query and a queued command never interleave
    /// on the shared socket and steal each other's reply.
    /// </summary>
    private object sendLock = new Object();

    public WifiLink( IPEndPoint sendAddress, IPEndPoint replyAddress )
    {
      this.sendAddress = sendAddress;
      this.replyAddress = replyAddress;

      socket = new Socket( sendAddress.AddressFamily, SocketType.Dgram, ProtocolType.Udp );
      socket.Bind( this.replyAddress );
      // Bounds each ReceiveFrom to one second, so a lost reply surfaces as a SocketException
      // rather than a hang.
      socket.ReceiveTimeout = 1000;

      queue = new Queue<QueuedCommand>();
      runQueue = new AutoResetEvent( false );
      shutdownQueue = new ManualResetEvent( false );
      queueThread = new Thread( QueueProc );
      queueThread.Start();
    }

    public void SetDevice( string address, bool state )
    {
      QueueCommand( address, state ? '1' : '0', String.Format( "Turn {0} {1}", address, state ? "on" : "off" ) );
    }

    public void SetDevice( string address, int level )
    {
      // Level 0 is sent as an off command, since it goes through the on/off path rather than as a
      // dim value.
      if( level == 0 )
      {
        SetDevice( address, false );
        return;
      }

      // Level 0..100 is scaled to the link's 0..32 dim range; 50% gives 16, 75% gives 24.
      QueueCommand( address, 'd', Math.Round( level / 100.0 * 32.0 ).ToString( "F0" ), String.Format( "Dim {0} to {1:F0}%", address, level ) );
    }

    public void SetDevice( byte room, byte device, bool state )
    {
      QueueCommand( room, device, state ? '1' : '0', String.Format( "Turn R{0:D}D{1:D} {2}", room, device, state ? "on" : "off" ) );
    }

    public void SetDevice( byte room, byte device, int level )
    {
      if( level == 0 )
      {
        SetDevice( room, device, false );
        return;
      }

      QueueCommand( room, device, 'd', Math.Round( level / 100.0 * 32.0 ).ToString( "F0" ), String.Format( "Dim R{0:D}D{1:D} to {2:F0}%", room, device, level ) );
    }

    public float[] GetMeterReading()
    {
      string status;
      // Sent directly rather than queued because the caller needs the reply now; it still waits on
      // sendLock behind any in-progress queued command.
      lock( sendLock ) status = SendCommand( "@?W", String.Empty );

      //Reply is in the form: ?W=0.000,0.000,0.0,0.0
      //where the value are instant power(kW), max power(kW), cumulative energy(kWh), cumulative energy yesterday (kWh)

      if( status.Length < 3 || status.Substring( 0, 3 ) != "?W=" )
        throw new WifiLinkException( "Unrecognised meter reading reply from the WifiLink module." );

      string[] components = status.Substring( 3 ).Trim().Split( ',' );
      // Exactly four values are required: instant power, max power, today's energy, yesterday's
      // energy.
      if( components.Length != 4 ) throw new WifiLinkException( "Unrecognised meter reading reply from the WifiLink module." );

      float[] values = new float[components.Length];
      for( int x = 0; x < components.Length; x++ )
        values[x] = float.Parse( components[x], CultureInfo.InvariantCulture );

      return values;
    }

    private void QueueCommand( byte room, char function, string message )
    {
      QueueCommand( String.Format( "!R{0:D}F{1}",
        room,
        function ), message );
    }

    private void QueueCommand( byte room, char function, string parameters, string message )
    {
      QueueCommand( String.Format( "!R{0:D}F{1}P{2}",
        room,
        function,
        parameters ), message );
    }

    private void QueueCommand( byte room, byte device, char function, string message )
    {
      QueueCommand( String.Format( "!R{0:D}D{1:D}F{2}",
        room,
        device,
        function ), message );
    }

    private void QueueCommand( byte room, byte device, char function, string parameters, string message )
    {
      QueueCommand( String.Format( "!R{0:D}D{1:D}F{2}P{3}",
        room,
        device,
        function,
        parameters ), message );
    }

    private void QueueCommand( byte room, char device, char function, string message )
    {
      QueueCommand( String.Format( "!R{0:D}D{1}F{2}",
        room,
        device,
        function ), message );
    }

    private void QueueCommand( byte room, char device, char function, string parameters, string message )
    {
      QueueCommand( String.Format( "!R{0:D}D{1}F{2}P{3}",
        room,
        device,
        function,
        parameters ), message );
    }

    private void QueueCommand( string address, char function, string message )
    {
      QueueCommand( String.Format( "!{0}F{1}",
        address,
        function ), message );
    }

    private void QueueCommand( string address, char function, string parameters, string message )
    {
      QueueCommand( String.Format( "!{0}F{1}P{2}",
        address,
        function,
        parameters ), message );
    }

    private void QueueCommand( string command, string message )
    {
      lock( queue )
      {
        queue.Enqueue( new QueuedCommand( command, message ) );
        // Set inside the lock so a wake-up is never lost between enqueue and the worker's wait.
        runQueue.Set();
      }
    }

    private void QueueProc()
    {
      for( ; ; )
      {
        // The 10s timeout only loops back to wait; index 1 is the shutdown event, which ends the
        // thread.
        int result = WaitHandle.WaitAny( new WaitHandle[] { runQueue, shutdownQueue }, 10000 );
        if( result == 1 ) break;
        if( result == WaitHandle.WaitTimeout ) continue;

        // Drains everything queued before waiting again, since one AutoResetEvent signal may stand
        // for several commands.
        for( ; ; )
        {
          QueuedCommand dequeuedCommand;
          lock( queue )
          {
            try
            {
              dequeuedCommand = queue.Dequeue();
            }
            catch( InvalidOperationException ) //Means that queue is empty
            {
              break; //we've drained the queue, so go back to the runQueue.WaitOne()
            }
          }

          // The 500ms sleep is inside sendLock, so a meter query also waits out the spacing after
          // the last command.
          lock( sendLock )
          {
            try
            {
              SendCommand( dequeuedCommand.Command, dequeuedCommand.Message );
            }
            catch( Exception e )
            {
              // Failed commands are logged and dropped; they are not retried.
              Logging.LogEntry( "Error communicating with WifiLink sensor: " + e.Message, LogFeatures.IO, LogStatus.Warning );
            }

            //Spec says 250ms interval required between each command with some leeway.
            //However testing showed that it was only reliable at 500ms interval.
            System.Threading.Thread.Sleep( 500 );
          }
        }
      }
    }

    private struct QueuedCommand
    {
      internal string Command, Message;
      internal QueuedCommand( string command, string message )
      {
        Command = command;
        Message = message;
      }
    }

    private string SendCommand( string command, string message )
    {
      //Commands are in the form x,@command|message where
      //x 1..999 is a repeating index
      //command is the command part
      //message is an optional marker or comment

      commandIndex++;

      // Keeps the index in 1..999 as the protocol expects; after 999 it wraps to 1.
      if( commandIndex >= 1000 ) commandIndex = 1;

      string preamble = String.Format( "{0:D},{1}|{2}\r\n", commandIndex, command, message );
      byte[] outgoingMessage = Encoding.ASCII.GetBytes( preamble );

      //Single copies of outbound messages seem to regularly get lost
      socket.SendTo( outgoingMessage, sendAddress );
      socket.SendTo( outgoingMessage, sendAddress );
      socket.SendTo( outgoingMessage, sendAddress );

      //We conservatively presume that a buffer 1/4 the size of a standard Ethernet frame will be sufficient. Response sizes seem to be rather short (<100 bytes)
      byte[] buffer = new byte[1024];
      // Receives into sendAddress by ref, so the endpoint used for later sends becomes whatever
      // address the reply came from.
      int length = socket.ReceiveFrom( buffer, ref sendAddress );
      string replyMessage = Encoding.ASCII.GetString( buffer, 0, length );

      //Response is in the form x,@command=function,room,device|stuff...
      //where x is the echo of the index
      //command is the command echo
      //function is value reflecting the result
      //room, device are the room and device codes that reacted to the tx
      //after | stuff will be the version string for commands like #W

      string[] outputs = replyMessage.Split( ',' );

      if( outputs.Length < 2 ) throw new WifiLinkException( "Unrecognised reply from the WifiLink module." );

      if( outputs[1] == "ERR" ) //For commands issued to the webserver port
        throw new WifiLinkTransmitterException( int.Parse( outputs[2] ), outputs[3].Trim( '\r', '\n', '"' ) );

      // Strips the echoed index, returning the rest; for a meter query this is the "?W=..." text.
      return string.Join( ",", outputs, 1, outputs.Length - 1 );
    }

    public void Close()
    {
      shutdownQueue.Set();
      // Join waits for the worker to finish any command and its 500ms spacing before the socket
      // closes.
      queueThread.Join();
      if( socket != null ) socket.Close();
    }

    void IDisposable.Dispose()
    {
      Close();
    }

  }
}
