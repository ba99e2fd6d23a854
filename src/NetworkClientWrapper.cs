using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// The multiplayer client's network side: one TCP connection to a server, whose messages CheckClient hands to
/// Game.ClientReceivingEncodedData each frame on the main thread; a failed connection or a lost one goes to
/// Game.ClientDisconnectedFromServer. Also finds servers on the local network: StartLANDiscovery asks by UDP
/// broadcast on GameSettings.NetworkPort, and DiscoveryStatusCheck gathers the answers into DiscoveredLANServers.
/// </summary>
public class NetworkClientWrapper {
    public static NetworkClientWrapper Instance = new NetworkClientWrapper();

    /// <summary>
    /// What a client broadcasts to find servers; a server answers "server name|port".
    /// </summary>
    public const string LANDiscoveryRequest = "GameLANDiscovery";

    private Socket connectingSocket = null;
    private Task connecting = null;
    private NetworkConnection connection = null;
    private UdpClient discovery = null;

    /// <summary>
    /// Servers that answered the last StartLANDiscovery: the server's name, and where to connect.
    /// </summary>
    public readonly List<Pair<string, IPEndPoint>> DiscoveredLANServers = new List<Pair<string, IPEndPoint>>();

    private NetworkClientWrapper() {}

    /// <summary>
    /// Starts connecting; CheckClient sees it through. The server then asks for the customer ID.
    /// </summary>
    public void ConnectClient( string Host, int Port ) {
        ShutDown( false );
        connectingSocket = new Socket( SocketType.Stream, ProtocolType.Tcp );
        connecting = connectingSocket.ConnectAsync( Host, Port );
    }

    /// <summary>
    /// Called every frame.
    /// </summary>
    public void CheckClient() {
        if ( connecting != null && connecting.IsCompleted ) {
            Task finished = connecting;
            Socket socket = connectingSocket;
            connecting = null;
            connectingSocket = null;
            if ( finished.IsFaulted || finished.IsCanceled ) {
                socket.Close();
                Game.Instance.ClientDisconnectedFromServer( finished.Exception != null ? finished.Exception.GetBaseException().Message : "The connection attempt was canceled." );
                return;
            }
            connection = new NetworkConnection( socket );
        }
        if ( connection == null ) return;

        NetworkConnection current = connection;
        foreach ( string text in current.Poll() ) {
            Game.Instance.ClientReceivingEncodedData( text );
            if ( connection != current ) return; //the game shut the client down while handling a message
        }
        if ( current.IsClosed ) {
            connection = null;
            Game.Instance.ClientDisconnectedFromServer( current.CloseReason );
        }
    }

    public void SendMessageToServer( NetworkMessageType Type, string Message ) {
        if ( connection == null ) return;
        connection.Send( Type, Message );
    }

    public void SendMessageToServer( NetworkMessageType Type, ZenmevelSerializationBuffer Buffer ) {
        SendMessageToServer( Type, Buffer.ToString() );
    }

    /// <summary>
    /// Seconds, as last measured; ValueIfUnknown while not connected or before the first measurement.
    /// </summary>
    public double GetRoundTripTimeToServer( int ValueIfUnknown ) {
        if ( connection == null || connection.RoundTripSeconds < 0 ) return ValueIfUnknown;
        return connection.RoundTripSeconds;
    }

    public void StartLANDiscovery() {
        DiscoveredLANServers.Clear();
        if ( discovery == null ) {
            discovery = new UdpClient( 0 );
            discovery.EnableBroadcast = true;
        }
        byte[] request = Encoding.UTF8.GetBytes( LANDiscoveryRequest );
        int port = Game.Instance.GameSettings.NetworkPort;
        try {
            discovery.Send( request, request.Length, new IPEndPoint( IPAddress.Broadcast, port ) );
        } catch ( SocketException ) {
            //no network to broadcast on; this machine is still asked below
        }
        discovery.Send( request, request.Length, new IPEndPoint( IPAddress.Loopback, port ) );
    }

    /// <summary>
    /// Called every frame: gathers the answers to StartLANDiscovery.
    /// </summary>
    public void DiscoveryStatusCheck() {
        if ( discovery == null ) return;
        try {
            while ( discovery.Available > 0 ) {
                IPEndPoint from = null;
                string[] answer = Encoding.UTF8.GetString( discovery.Receive( ref from ) ).Split( '|' );
                int port;
                if ( answer.Length != 2 || !int.TryParse( answer[1], out port ) ) continue;
                IPEndPoint server = new IPEndPoint( from.Address, port );
                if ( !DiscoveredLANServers.Exists( delegate( Pair<string, IPEndPoint> known ) { return known.RightItem.Equals( server ); } ) )
                    DiscoveredLANServers.Add( Pair<string, IPEndPoint>.Create( answer[0], server ) );
            }
        } catch ( SocketException ) {
            //an asked address had no server; the others still answer
        }
    }

    /// <summary>
    /// Drops the connection (or the attempt) and stops discovery. Restart (after the port setting changed)
    /// asks the LAN again on the new port if discovery was on.
    /// </summary>
    public void ShutDown( bool Restart ) {
        bool wasDiscovering = discovery != null;
        if ( connectingSocket != null ) {
            connectingSocket.Close();
            connectingSocket = null;
        }
        connecting = null;
        if ( connection != null ) {
            connection.Close( "The client shut down." );
            connection = null;
        }
        if ( discovery != null ) {
            discovery.Close();
            discovery = null;
        }
        if ( Restart && wasDiscovering )
            StartLANDiscovery();
    }
}
