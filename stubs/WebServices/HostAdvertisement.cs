// Stand-in for the maker's web servers: one game server's advertisement as it posted it.
using System;
using System.Net;

namespace WebServices
{
	public class HostAdvertisement
	{
		public IPAddress Address;
		public DateTime PostedAt;
		public bool IsDevelopmentTest;
		public int GameVersion;
		public int CurrentConnectedPlayers;
		public int MaxConnectedPlayers;
		public int TotalPlayerAccounts;
		public int WorldLevel;
		public int TurnNumber;
		public string ServerName = "";
		public int PortNumber;
		public int ActionDifficulty;
		public int StrategicDifficulty;
	}
}
