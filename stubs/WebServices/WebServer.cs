// Stand-in for the maker's web servers, listening on 127.0.0.1 only. Under /WebServices/ it keeps the host
// advertisements that game servers post and withdraw, and lists them with the filters, sort and page that the
// request carries (one server a line, fields split by '|', as FindInternetGames.cs and ServerMainDisplay.cs read
// them). Every other path is a file in the folder: the update check (/updates), the update list and the update
// archives (/ProgramData/Versions/...).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace WebServices
{
	public class WebServer : IDisposable
	{
		private const int HostsPerPage = 100;
		/// <summary>A server posts every 5 minutes; one not heard from in 15 is taken as gone.</summary>
		private static readonly TimeSpan AdvertisementLifetime = TimeSpan.FromMinutes(15);

		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;
		private readonly List<HostAdvertisement> advertisements = new List<HostAdvertisement>();

		public WebServer(int port, string folder)
		{
			this.folder = Path.GetFullPath(folder);
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public void Start()
		{
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			listener.Close();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return; // stopped
				}
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Reply(context, 500, e.Message);
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			NameValueCollection query = context.Request.QueryString;
			IPAddress from = context.Request.RemoteEndPoint.Address.MapToIPv4();
			lock (advertisements)
			{
				advertisements.RemoveAll(delegate(HostAdvertisement ad) { return DateTime.UtcNow - ad.PostedAt > AdvertisementLifetime; });
				// The game names each service with its own prefix; the stand-in answers by what follows it.
				string service = !path.StartsWith("/WebServices/") ? "" : path.EndsWith("PostHostAdvertisement") ? "Post"
					: path.EndsWith("StopHostAdvertisement") ? "Stop" : path.EndsWith("GetRecentHostAdvertisements") ? "List" : "";
				switch (service)
				{
					case "Post":
						advertisements.RemoveAll(delegate(HostAdvertisement ad) { return ad.Address.Equals(from); });
						advertisements.Add(new HostAdvertisement
						{
							Address = from,
							PostedAt = DateTime.UtcNow,
							IsDevelopmentTest = query["IsDevelopmentTest"] == "1",
							GameVersion = Number(query["GameVersion"]),
							CurrentConnectedPlayers = Number(query["CurrentConnectedPlayers"]),
							MaxConnectedPlayers = Number(query["MaxConnectedPlayers"]),
							TotalPlayerAccounts = Number(query["TotalPlayerAccounts"]),
							WorldLevel = Number(query["WorldLevel"]),
							TurnNumber = Number(query["TurnNumber"]),
							ServerName = (query["ServerName"] ?? "").Replace("|", "").Replace("\n", ""),
							PortNumber = query["PortNumber"] == null ? -1 : Number(query["PortNumber"]),
							ActionDifficulty = Number(query["ActionDifficulty"]),
							StrategicDifficulty = Number(query["StrategicDifficulty"])
						});
						Reply(context, 200, "OK");
						return;
					case "Stop":
						advertisements.RemoveAll(delegate(HostAdvertisement ad) { return ad.Address.Equals(from); });
						Reply(context, 200, "OK");
						return;
					case "List":
						Reply(context, 200, List(query, from));
						return;
				}
			}
			string file = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(path).TrimStart('/')));
			if (!file.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(file))
			{
				Reply(context, 404, "Not found");
				return;
			}
			Reply(context, 200, File.ReadAllBytes(file));
		}

		/// <summary>
		/// Field 0 is the server's address as a number (IPAddress(long) reads it back), or "SamePublicIPAsRequestor"
		/// for a server at the asker's own address; then version, players, maximum players, player accounts,
		/// world level, turn, name, port, action difficulty, strategic difficulty.
		/// </summary>
		private string List(NameValueCollection query, IPAddress from)
		{
			bool excludeNoRoom = query["ExcludeRecordsWithNoRoom"] == "1";
			bool excludeOtherVersions = query["ExcludeRecordsWithDifferentVersion"] == "1";
			bool isDevelopmentTest = query["IsDevelopmentTest"] == "1";
			string nameMustContain = query["ExcludeServerNamesNotContaining"] ?? "";
			int version = Number(query["GameVersion"]);

			List<HostAdvertisement> found = advertisements.FindAll(delegate(HostAdvertisement ad)
			{
				return ad.IsDevelopmentTest == isDevelopmentTest
					&& (!excludeNoRoom || ad.CurrentConnectedPlayers < ad.MaxConnectedPlayers)
					&& (!excludeOtherVersions || ad.GameVersion == version)
					&& ad.ServerName.IndexOf(nameMustContain, StringComparison.OrdinalIgnoreCase) >= 0;
			});
			Comparison<HostAdvertisement> order = Order(query["SortOption"]);
			found.Sort(delegate(HostAdvertisement a, HostAdvertisement b)
			{
				int result = order(a, b);
				return query["SortUsingDescending"] == "1" ? -result : result;
			});

			StringBuilder reply = new StringBuilder();
			int first = Math.Max(Number(query["StartingPage"]), 0) * HostsPerPage;
			for (int i = first; i < found.Count && i < first + HostsPerPage; i++)
			{
				HostAdvertisement ad = found[i];
				string address = ad.Address.Equals(from) ? "SamePublicIPAsRequestor" : BitConverter.ToInt32(ad.Address.GetAddressBytes(), 0).ToString();
				reply.Append(string.Join("|", address, ad.GameVersion, ad.CurrentConnectedPlayers, ad.MaxConnectedPlayers, ad.TotalPlayerAccounts,
					ad.WorldLevel, ad.TurnNumber, ad.ServerName, ad.PortNumber, ad.ActionDifficulty, ad.StrategicDifficulty)).Append('\n');
			}
			return reply.ToString();
		}

		/// <summary>By the game's HostAdvertisementSortOption names; None (or anything else) lists the newest first.</summary>
		private static Comparison<HostAdvertisement> Order(string sortOption)
		{
			switch (sortOption)
			{
				case "ServerName": return delegate(HostAdvertisement a, HostAdvertisement b) { return string.Compare(a.ServerName, b.ServerName, StringComparison.OrdinalIgnoreCase); };
				case "NumberOfConnectedPlayers": return delegate(HostAdvertisement a, HostAdvertisement b) { return a.CurrentConnectedPlayers.CompareTo(b.CurrentConnectedPlayers); };
				case "NumberOfPlayerAccounts": return delegate(HostAdvertisement a, HostAdvertisement b) { return a.TotalPlayerAccounts.CompareTo(b.TotalPlayerAccounts); };
				case "WorldLevel": return delegate(HostAdvertisement a, HostAdvertisement b) { return a.WorldLevel.CompareTo(b.WorldLevel); };
				case "TurnNumber": return delegate(HostAdvertisement a, HostAdvertisement b) { return a.TurnNumber.CompareTo(b.TurnNumber); };
				case "GameVersion": return delegate(HostAdvertisement a, HostAdvertisement b) { return a.GameVersion.CompareTo(b.GameVersion); };
				case "ActionDifficulty": return delegate(HostAdvertisement a, HostAdvertisement b) { return a.ActionDifficulty.CompareTo(b.ActionDifficulty); };
				case "StrategicDifficulty": return delegate(HostAdvertisement a, HostAdvertisement b) { return a.StrategicDifficulty.CompareTo(b.StrategicDifficulty); };
				default: return delegate(HostAdvertisement a, HostAdvertisement b) { return b.PostedAt.CompareTo(a.PostedAt); };
			}
		}

		private static int Number(string value)
		{
			int number;
			return int.TryParse(value, out number) ? number : 0;
		}

		private static void Reply(HttpListenerContext context, int status, string text)
		{
			Reply(context, status, Encoding.UTF8.GetBytes(text));
		}

		private static void Reply(HttpListenerContext context, int status, byte[] body)
		{
			context.Response.StatusCode = status;
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}
}
