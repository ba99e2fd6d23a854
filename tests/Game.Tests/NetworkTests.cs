/*
 * Networking tests that run the real server, client, LAN discovery and web-service code inside
 * this process. Pump drives them by calling CheckServer, CheckClient and the discovery check,
 * starting queued downloads and advancing coroutines every 10 ms until a condition holds, and it
 * fails after 10 seconds. FreePort gives each test its own loopback port. ReadFrom reads a log
 * from an offset taken before the test, so only new lines are searched. The wrappers and Game are
 * shared, so each test shuts the wrappers down and restores ProcessMode in its finally block.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Ionic.Zip;
using UnityEngine;
using Xunit;

namespace Tests;

[Collection("GUI windows")] //the wrappers and Game are one per process, and the failure paths show windows
public class NetworkTests
{
	[Fact]
	public void TheServersMessageReachesTheClientAndTheClientsAnswerReachesTheServer()
	{
		global::Game game = global::Game.Instance;
		game.GameSettings ??= new GameSettings();
		// A fresh port keeps this server from clashing with a listener another test left behind.
		game.GameSettings.NetworkPort = FreePort();
		game.SetProcessMode(ProcessMode.SinglePlayer);
		string serverLog = Configuration.GetLocalApplicationDataFolder() + "ServerReceivingData.txt";
		// Only log text past this length is searched later, so earlier runs' lines cannot satisfy
		// the check.
		long logLengthBefore = File.Exists(serverLog) ? new FileInfo(serverLog).Length : 0;
		try
		{
			NetworkServerWrapper.Instance.StartServer();
			NetworkClientWrapper.Instance.ConnectClient("127.0.0.1", game.GameSettings.NetworkPort);
			// On connecting, the server asks for the customer ID, which puts the client into client mode.
			Pump(() => game.ProcessMode == ProcessMode.MultiplayerClient);

			// The client is expected to take the number 7 from this message as its
			// LocalPlayerNumber.
			NetworkServerWrapper.Instance.SendGlobalMessage(false, NetworkMessageType.C_ReconnectPlayer, "7");
			Pump(() => game.LocalPlayerNumber == 7);
			// The client echoes the number back; the server has no case for it, so it logs the message whole.
			Pump(() => File.Exists(serverLog) && ReadFrom(serverLog, logLengthBefore).Contains("S_RememberPlayerConnection|7"));
		}
		finally
		{
			NetworkClientWrapper.Instance.ShutDown(false);
			NetworkServerWrapper.Instance.ShutDown(false);
			game.SetProcessMode(ProcessMode.SinglePlayer);
			// LocalPlayerNumber is reset to -1 so later tests start with no player number.
			game.LocalPlayerNumber = -1;
		}
	}

	[Fact]
	public void AServerCycleSendsAnAccountItsQueuedEntityUpdatesAsOneMessage()
	{
		StartTests.EnsureStarted(); //the tables accounts and entities are made from
		global::Game game = global::Game.Instance;
		game.GameSettings.NetworkPort = FreePort();
		game.SetProcessMode(ProcessMode.MultiplayerServer);
		// The account is removed again from World.Instance.AllPlayerAccounts in the finally block.
		PlayerAccount account = PlayerAccount.CreateBrandNew(-1, "Far Away");
		using Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
		try
		{
			NetworkServerWrapper.Instance.StartServer();
			socket.Connect(IPAddress.Loopback, game.GameSettings.NetworkPort);
			// A bare socket wrapped in NetworkConnection stands in for a client without
			// NetworkClientWrapper, so the raw messages can be inspected.
			NetworkConnection client = new NetworkConnection(socket);
			List<string> received = new List<string>();
			// The first message arriving shows the server has accepted this socket.
			Pump(() => { received.AddRange(client.Poll()); return received.Count > 0; }); //the server took the link and asks who is there
			// The test reads the server's private counter and takes one less as this socket's
			// index, which assumes it was the last connection accepted.
			account.CurrentConnectionIndex = (int)Drive.Field(NetworkServerWrapper.Instance, "nextConnectionIndex") - 1;
			GameEntity entity = GameEntity.CreateNewPlayableEntityInNonChunkSpace(World.Instance.GetNextGameEntityPrimaryKeyID(GameEntityType.Player1), GameEntityType.Player1, 0, 0);
			account.QueueEntityUpdateFromServerToClient(entity); //as the entity's sim step does for each account in its chunk

			// One server cycle is expected to send the queued update.
			NetworkServerWrapper.Instance.CheckServer();

			string prefix = (int)NetworkMessageType.C_SendEntityUpdates + "|";
			Pump(() => { received.AddRange(client.Poll()); return received.Any(m => m.StartsWith(prefix)); });
			string update = Assert.Single(received, m => m.StartsWith(prefix));
			// The payload is GZip-compressed after the type prefix, and its decompressed text
			// starts with the entity count, here 1.
			Assert.StartsWith("1", Compressor.DecompressStringGZip(update.Substring(prefix.Length), true)); //one entity
			// After sending, the account's private queue must be empty, so the update cannot be
			// sent twice.
			Assert.Empty((List<GameEntity>)Drive.Field(account, "GameEntitiesToTransmitUpdatesOnFromServerToClient"));
		}
		finally
		{
			NetworkServerWrapper.Instance.ShutDown(false);
			World.Instance.AllPlayerAccounts.Remove(account);
			// Going back to SinglePlayer keeps the server process mode from leaking into other
			// tests.
			game.SetProcessMode(ProcessMode.SinglePlayer);
		}
	}

	[Fact]
	public void AClientToldAPortWhereNoServerListensReportsTheFailedConnection()
	{
		global::Game game = global::Game.Instance;
		game.GameSettings ??= new GameSettings();
		// The flag is cleared first, so only this failed connection can set it.
		game.DisconnectedFromServer = false;
		StrategicDifficultyLevelData.Initialize();
		if (Language.Current == null)
			Language.Initialize("English");
		// The failure path shows a popup, which needs the language, renderer and difficulty data
		// set up above.
		game.renderer ??= new UnityRenderer();

		// FreePort released the port, so nothing is listening there.
		NetworkClientWrapper.Instance.ConnectClient("127.0.0.1", FreePort());

		Pump(() => game.DisconnectedFromServer);
		Assert.True(Popup.Instance.ShouldBeDrawnNextGUIFrame);
	}

	[Fact]
	public void AnAdvertisementPostedThroughTheWebServicesIsListedBack()
	{
		int port = FreePort();
		using WebServices.WebServer webServer = new WebServices.WebServer(port, Path.GetTempPath());
		webServer.Start();
		global::Game.Instance.GameSettings ??= new GameSettings();
		// UpdatesURL points at the local WebServer started above, and both web-service calls in
		// this test are expected to reach it.
		global::Game.Instance.GameSettings.UpdatesURL = "http://127.0.0.1:" + port + "/updates";
		// A MainCameraLogic is made only if none exists; Pump advances coroutines on every pass.
		MainCameraLogic.Instance ??= new GameObject("Main Camera").AddComponent<MainCameraLogic>();

		bool posted = false;
		ZenmevelWebServices.Instance.InvokeWebService("PostHostAdvertisement", new List<Pair<string, string>> {
			Pair<string, string>.Create("ServerName", "Quiet Hills"),
			Pair<string, string>.Create("PortNumber", "40123"),
			Pair<string, string>.Create("CurrentConnectedPlayers", "1"),
			Pair<string, string>.Create("MaxConnectedPlayers", "8") }, delegate { posted = true; });
		Pump(() => posted);
		string listing = null;
		ZenmevelWebServices.Instance.InvokeWebService("GetRecentHostAdvertisements", new List<Pair<string, string>> {
			Pair<string, string>.Create("StartingPage", "0"),
			Pair<string, string>.Create("ExcludeRecordsWithNoRoom", "1"),
			Pair<string, string>.Create("ExcludeServerNamesNotContaining", "hills") }, delegate(string result) { listing = result; });
		Pump(() => listing != null);

		// Only the first line of the listing is checked, split on '|' into fields.
		string[] fields = listing.Split('\n')[0].Split('|');
		// The request and the advertisement both came from this machine, so the first field
		// reports the same public IP.
		Assert.Equal("SamePublicIPAsRequestor", fields[0]);
		Assert.Equal(global::Game.GameVersion.ToString(), fields[1]);
		Assert.Equal("1", fields[2]);
		Assert.Equal("Quiet Hills", fields[7]);
		Assert.Equal("40123", fields[8]);
	}

	[Fact]
	public void AServerOnThisMachineAnswersLANDiscoveryWithItsNameAndPort()
	{
		global::Game game = global::Game.Instance;
		game.GameSettings ??= new GameSettings();
		game.GameSettings.NetworkPort = FreePort();
		// Discovery is expected to report this name for the server.
		game.GameSettings.LastServerName = "Quiet Hills";
		try
		{
			NetworkServerWrapper.Instance.StartServer();
			NetworkClientWrapper.Instance.StartLANDiscovery();

			Pump(() => NetworkClientWrapper.Instance.DiscoveredLANServers.Count > 0);
			// LeftItem holds the server's name and RightItem its endpoint.
			Assert.Equal("Quiet Hills", NetworkClientWrapper.Instance.DiscoveredLANServers[0].LeftItem);
			Assert.Equal(game.GameSettings.NetworkPort, NetworkClientWrapper.Instance.DiscoveredLANServers[0].RightItem.Port);
		}
		finally
		{
			NetworkClientWrapper.Instance.ShutDown(false);
			NetworkServerWrapper.Instance.ShutDown(false);
		}
	}

	[Fact]
	public void AClientWhoseServerShutsDownIsDisconnectedAndBackAtTheMainMenu()
	{
		global::Game game = global::Game.Instance;
		game.GameSettings ??= new GameSettings();
		game.GameSettings.NetworkPort = FreePort();
		game.DisconnectedFromServer = false;
		StrategicDifficultyLevelData.Initialize();
		if (Language.Current == null)
			Language.Initialize("English");
		game.renderer ??= new UnityRenderer();
		try
		{
			NetworkServerWrapper.Instance.StartServer();
			NetworkClientWrapper.Instance.ConnectClient("127.0.0.1", game.GameSettings.NetworkPort);
			Pump(() => game.ProcessMode == ProcessMode.MultiplayerClient);

			// Only the server goes down; the client is still connected.
			NetworkServerWrapper.Instance.ShutDown(false);

			Pump(() => game.DisconnectedFromServer);
			// A disconnect puts the client back into SinglePlayer, with the main menu and a popup
			// showing.
			Assert.Equal(ProcessMode.SinglePlayer, game.ProcessMode);
			Assert.True(MainMenu.Instance.ShouldBeDrawnNextGUIFrame);
			Assert.True(Popup.Instance.ShouldBeDrawnNextGUIFrame);
		}
		finally
		{
			NetworkClientWrapper.Instance.ShutDown(false);
			NetworkServerWrapper.Instance.ShutDown(false);
			game.SetProcessMode(ProcessMode.SinglePlayer);
		}
	}

	[Fact]
	public void TheUpdateCheckListsANewerUpdateAndItsArchiveIsDownloadedAndUnpacked()
	{
		// This temporary folder is the root the local WebServer serves.
		string folder = Directory.CreateTempSubdirectory().FullName;
		// The update list is XML inside a '|'-split reply, so the '|' within each entry travels as &#124;.
		File.WriteAllText(Path.Combine(folder, "updates"), "News|Poster|||V<updates><update>1501&#124;x</update><update>1400&#124;x</update></updates>|GREEN|OK||");
		// Update archives are served from ProgramData/Versions, named by platform and version
		// number.
		Directory.CreateDirectory(Path.Combine(folder, "ProgramData", "Versions"));
		using (ZipFile zip = new ZipFile())
		{
			// Storing the entry without compression keeps notes.txt at exactly 2000 bytes, which
			// is checked after unpacking.
			zip.CompressionLevel = Ionic.Zlib.CompressionLevel.None;
			zip.AddEntry("1501/notes.txt", new string('u', 2000));
			zip.Save(Path.Combine(folder, "ProgramData", "Versions", "OGame." + Configuration.NewPlatform + ".1501.zVERSION"));
		}
		int port = FreePort();
		using WebServices.WebServer webServer = new WebServices.WebServer(port, folder);
		webServer.Start();
		global::Game game = global::Game.Instance;
		game.GameSettings ??= new GameSettings();
		game.GameSettings.UpdatesURL = "http://127.0.0.1:" + port + "/updates";
		MainCameraLogic.Instance ??= new GameObject("Main Camera").AddComponent<MainCameraLogic>();
		if (Language.Current == null)
			Language.Initialize("English");

		try
		{
			// The check reads the "updates" file written above through UpdatesURL.
			game.CheckForUpdates(MainCameraLogic.Instance);
			Pump(() => game.OfficialUpdates.Count > 0);
			// Of the two listed entries, only 1501 remains.
			Assert.Equal(1501, Assert.Single(game.OfficialUpdates).VersionNumber); //1400 is older than this version

			// StartUpdateProcess queues the download; Pump then starts it because
			// UpdatesToDownload is not empty.
			game.StartUpdateProcess(); //the updater window's Download button
			// updatelist.txt appearing in the cache folder is taken as the sign that the download
			// finished.
			Pump(() => File.Exists(game.UpdateCacheFolder + "updatelist.txt"));
			Assert.Equal("1501", File.ReadAllText(game.UpdateCacheFolder + "updatelist.txt"));
			// The archive's 1501/notes.txt must be unpacked into the cache folder at full length.
			Assert.Equal(2000, new FileInfo(game.UpdateCacheFolder + "1501/notes.txt").Length);
		}
		finally
		{
			// The "new update" popup queued for the main menu would stand in front of other tests' menus.
			game.OfficialUpdates.Clear();
			((Queue<KeyValuePair<string, ZenmevelButtonClickDelegate>>)typeof(global::Game).GetField("nonBlockingPopups", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(game)).Clear();
			// The finally block also deletes the served folder and the archive in it.
			Directory.Delete(folder, true);
		}
	}

	/// <summary>
	/// Waits for done by running one pass of every network and coroutine step every 10 ms. If done
	/// is already true, no pass runs. After 10 seconds the wait fails with "timed out".
	/// </summary>
	private static void Pump(Func<bool> done)
	{
		Stopwatch waited = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(waited.Elapsed < TimeSpan.FromSeconds(10), "timed out");
			NetworkServerWrapper.Instance.CheckServer();
			NetworkClientWrapper.Instance.CheckClient();
			NetworkClientWrapper.Instance.DiscoveryStatusCheck();
			if (global::Game.Instance.UpdatesToDownload.Count > 0)
				global::Game.Instance.StartDownloadingNextUpdate(); //as Game.UpdateStreaming does each frame
			MonoBehaviour.AdvanceCoroutines();
			Thread.Sleep(10);
		}
	}

	private static int FreePort()
	{
		// Binding to port 0 makes the operating system pick a free loopback port, which is read
		// back and then released for the test to use.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>
	/// Seeks to offset and returns the rest of the file; FileShare.ReadWrite lets it read a log the
	/// game may still have open.
	/// </summary>
	private static string ReadFrom(string file, long offset)
	{
		using FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		stream.Seek(offset, SeekOrigin.Begin);
		return new StreamReader(stream).ReadToEnd();
	}
}
