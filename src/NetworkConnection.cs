using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// One TCP link between a multiplayer client and the server. A message travels as the text "type|message"
/// (the NetworkMessageType as a number), preceded by its length in bytes. Nothing here blocks: Poll sends what
/// the socket will take and hands back each whole message that has arrived, so the wrappers can run it from
/// the frame loop. Every two seconds each side pings the other (type None, which never reaches the game) to
/// know the round-trip time.
/// </summary>
public class NetworkConnection {
    private const double SECONDS_BETWEEN_PINGS = 2.0;

    private readonly Socket socket;
    private readonly List<byte> incoming = new List<byte>();
    private readonly List<byte> outgoing = new List<byte>();
    private readonly byte[] readBuffer = new byte[65536];
    private DateTime lastPingSent = DateTime.MinValue;

    /// <summary>
    /// Seconds; negative until the first ping has come back.
    /// </summary>
    public double RoundTripSeconds = -1;
    public bool IsClosed = false;
    public string CloseReason = "";

    public NetworkConnection( Socket Socket ) {
        socket = Socket;
        socket.Blocking = false;
        socket.NoDelay = true;
    }

    public void Send( NetworkMessageType Type, string Message ) {
        if ( IsClosed ) return;
        byte[] body = Encoding.UTF8.GetBytes( ( (int)Type ).ToString() + "|" + Message );
        outgoing.AddRange( BitConverter.GetBytes( body.Length ) );
        outgoing.AddRange( body );
        Flush();
    }

    /// <summary>
    /// The messages that have arrived whole since the last call, each as "type|message". A closed link still
    /// hands back what came before it closed.
    /// </summary>
    public List<string> Poll() {
        List<string> messages = new List<string>();
        if ( !IsClosed ) {
            if ( ( DateTime.Now - lastPingSent ).TotalSeconds >= SECONDS_BETWEEN_PINGS ) {
                lastPingSent = DateTime.Now;
                Send( NetworkMessageType.None, "P" + DateTime.Now.Ticks );
            }
            Flush();
            try {
                while ( socket.Available > 0 ) {
                    int read = socket.Receive( readBuffer );
                    for ( int i = 0; i < read; i++ ) incoming.Add( readBuffer[i] );
                }
                // Readable with nothing to read means the other side has closed the link.
                if ( socket.Poll( 0, SelectMode.SelectRead ) && socket.Available == 0 )
                    Close( "The other side closed the connection." );
            } catch ( SocketException e ) {
                Close( e.Message );
            }
        }

        while ( incoming.Count >= 4 ) {
            int length = BitConverter.ToInt32( incoming.GetRange( 0, 4 ).ToArray(), 0 );
            if ( incoming.Count < 4 + length ) break;
            string text = Encoding.UTF8.GetString( incoming.GetRange( 4, length ).ToArray() );
            incoming.RemoveRange( 0, 4 + length );
            if ( text.StartsWith( "0|P" ) )
                Send( NetworkMessageType.None, "Q" + text.Substring( 3 ) ); //a ping from the other side goes straight back
            else if ( text.StartsWith( "0|Q" ) )
                RoundTripSeconds = ( DateTime.Now.Ticks - Convert.ToInt64( text.Substring( 3 ) ) ) / (double)TimeSpan.TicksPerSecond;
            else
                messages.Add( text );
        }
        return messages;
    }

    public void Close( string Reason ) {
        if ( IsClosed ) return;
        IsClosed = true;
        CloseReason = Reason;
        socket.Close();
    }

    /// <summary>
    /// Sends as much of what is waiting as the socket takes now; the rest goes on the next call.
    /// </summary>
    private void Flush() {
        if ( IsClosed || outgoing.Count == 0 ) return;
        SocketError error;
        int sent = socket.Send( outgoing.ToArray(), 0, outgoing.Count, SocketFlags.None, out error );
        if ( sent > 0 ) outgoing.RemoveRange( 0, sent );
        if ( error != SocketError.Success && error != SocketError.WouldBlock )
            Close( error.ToString() );
    }
}
