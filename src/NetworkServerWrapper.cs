using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// The multiplayer server's network side: listens for clients on GameSettings.NetworkPort (TCP), answers LAN
/// discovery on the same port number (UDP), and each frame (CheckServer) hands what the clients sent to
/// Game.ServerReceivingData on the main thread. Each client is known by a connection index, never reused
/// while the server runs. What it sends is gzipped, as Game.ClientReceivingData expects.
/// </summary>
public class NetworkServerWrapper {
    public static NetworkServerWrapper Instance = new NetworkServerWrapper();

    private TcpListener listener = null;
    private UdpClient discovery = null;
    private readonly Dictionary<int, NetworkConnection> connections = new Dictionary<int, NetworkConnection>();
    private int nextConnectionIndex = 0;
    /// <summary>
    /// The client whose message is being handed to the game, or -1.
    /// </summary>
    private int connectionIndexBeingHandled = -1;

    private NetworkServerWrapper() {}

    public bool IsServerRunning {
        get { return listener != null; }
    }

    public void StartServer() {
        if ( listener != null ) return;
        int port = Game.Instance.GameSettings.NetworkPort;
        try {
            listener = new TcpListener( IPAddress.Any, port );
            listener.Start();
        } catch ( SocketException e ) {
            listener = null;
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Could not start the server on port " + port + ": " + e.Message, Verbosity.Displayed );
            return;
        }
        try {
            discovery = new UdpClient( port );
        } catch ( SocketException e ) {
            discovery = null; //the server still runs; it just can't be found on the LAN
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "LAN discovery is off; port " + port + " (UDP) is taken: " + e.Message, Verbosity.Displayed );
        }
    }

    /// <summary>
    /// Called every frame: takes new clients (asking each for its customer ID, which begins the login),
    /// answers LAN discovery, hands each client's messages and disconnection to the game, then sends each
    /// account its queued entity updates and drops an inactive one.
    /// </summary>
    public void CheckServer() {
        if ( listener == null ) return;

        while ( listener.Pending() ) {
            int connectionIndex = nextConnectionIndex++;
            connections[connectionIndex] = new NetworkConnection( listener.AcceptSocket() );
            SendPerConnectionIndexMessage( false, NetworkMessageType.C_ReceiveRequestForCustomerID, "", connectionIndex );
        }

        AnswerLANDiscovery();

        foreach ( KeyValuePair<int, NetworkConnection> pair in new List<KeyValuePair<int, NetworkConnection>>( connections ) ) {
            connectionIndexBeingHandled = pair.Key;
            foreach ( string text in pair.Value.Poll() ) {
                int separator = text.IndexOf( '|' );
                byte type;
                if ( separator < 0 || !byte.TryParse( text.Substring( 0, separator ), out type ) ) continue; //invalid message
                Game.Instance.ServerReceivingData( pair.Key, (NetworkMessageType)type, text.Substring( separator + 1 ) );
                if ( listener == null ) { //the game shut the server down while handling a message
                    connectionIndexBeingHandled = -1;
                    return;
                }
            }
            if ( pair.Value.IsClosed && connections.Remove( pair.Key ) )
                Game.Instance.ServerHasDisconnectedClient( -1, pair.Key ); //the wrapper knows connections, not player numbers
        }
        connectionIndexBeingHandled = -1;

        // Each account gets the entity updates queued for it since the last cycle. The link of one silent for too
        // long is closed, so the next cycle hands its disconnection to the game as for any closed link.
        for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
            PlayerAccount account = World.Instance.AllPlayerAccounts[i];
            account.SendQueuedEntityUpdatesFromServerToClient();
            NetworkConnection connection;
            if ( connections.TryGetValue( account.CurrentConnectionIndex, out connection ) && account.ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity() )
                connection.Close( "No message from the player for too long." );
        }
    }

    private void AnswerLANDiscovery() {
        if ( discovery == null ) return;
        try {
            while ( discovery.Available > 0 ) {
                IPEndPoint from = null;
                byte[] request = discovery.Receive( ref from );
                if ( Encoding.UTF8.GetString( request ) != NetworkClientWrapper.LANDiscoveryRequest ) continue;
                byte[] answer = Encoding.UTF8.GetBytes( Game.Instance.GameSettings.LastServerName + "|" + ( (IPEndPoint)listener.LocalEndpoint ).Port );
                discovery.Send( answer, answer.Length, from );
            }
        } catch ( SocketException ) {
            //a reply that could not be delivered; the asker tries again
        }
    }

    /// <summary>
    /// SkipConnectionBeingHandled: leave out the client whose message the game is handling right now.
    /// </summary>
    public void SendPerConnectionIndexMessage( bool SkipConnectionBeingHandled, NetworkMessageType Type, string Message, int ConnectionIndex ) {
        if ( SkipConnectionBeingHandled && ConnectionIndex == connectionIndexBeingHandled ) return;
        NetworkConnection connection;
        if ( !connections.TryGetValue( ConnectionIndex, out connection ) ) return;
        connection.Send( Type, Message == "" ? "" : Compressor.CompressStringGZip( Message, true ) );
    }

    /// <summary>
    /// To every connected client; SkipConnectionBeingHandled leaves out the one whose message is being handled.
    /// </summary>
    public void SendGlobalMessage( bool SkipConnectionBeingHandled, NetworkMessageType Type, string Message ) {
        foreach ( int connectionIndex in new List<int>( connections.Keys ) )
            SendPerConnectionIndexMessage( SkipConnectionBeingHandled, Type, Message, connectionIndex );
    }

    /// <summary>
    /// Seconds, as last measured; ValueIfUnknown before the first measurement or for an unknown connection.
    /// </summary>
    public double GetRoundTripTimeByConnectionIndex( int ConnectionIndex, float ValueIfUnknown ) {
        NetworkConnection connection;
        if ( !connections.TryGetValue( ConnectionIndex, out connection ) || connection.RoundTripSeconds < 0 )
            return ValueIfUnknown;
        return connection.RoundTripSeconds;
    }

    /// <summary>
    /// Drops every client and stops listening. Restart (after the port setting changed) starts a server that
    /// was running again, on the new port.
    /// </summary>
    public void ShutDown( bool Restart ) {
        bool wasRunning = listener != null;
        foreach ( NetworkConnection connection in connections.Values )
            connection.Close( "The server shut down." );
        connections.Clear();
        if ( listener != null ) {
            listener.Stop();
            listener = null;
        }
        if ( discovery != null ) {
            discovery.Close();
            discovery = null;
        }
        if ( Restart && wasRunning )
            StartServer();
    }
}
