/// <summary>
/// Sort keys for host advertisements, 1 through 8 after None=0, so Length is 9.
/// </summary>
public enum HostAdvertisementSortOption : int {
  None=0,
  ServerName=1,
  NumberOfConnectedPlayers=2,
  NumberOfPlayerAccounts=3,
  WorldLevel=4,
  TurnNumber=5,
  GameVersion=6,
  ActionDifficulty=7,
  StrategicDifficulty=8,
  Length
}
