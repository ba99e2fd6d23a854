/// <summary>
/// Holds one parsed server advertisement for the internet games list; the constructor fills every
/// field except TotalNumberOfUnlocks, and ToString joins the address and the message with a space.
/// </summary>
public class ServerEntryForFindInternetGames {
    
    /// <summary>
    /// Holds either a dotted address string or the HadSamePublicIP marker set by the parser; it is
    /// passed to the client connect call.
    /// </summary>
    public string ServerName; //stores the IP address for now
    public string ServerMessage;
    /// <summary>
    /// Version times 1000, compared with Game.GameVersion before connecting.
    /// </summary>
    public short GameVersion;
    public short CurrentConnectedPlayers;
    public short MaxConnectedPlayers;
    public int TotalPlayerAccounts;
    public int WorldLevel;
    public int TurnNumber;
    public int TotalNumberOfUnlocks;
    /// <summary>
    /// A negative value makes the Connect click use the locally configured network port.
    /// </summary>
    public int PortNumber;
    public CombatDifficultyLevel ActionDifficulty;
    public StrategicDifficultyLevel StrategicDifficulty;

    public ServerEntryForFindInternetGames(string ServerName, string ServerMessage, short GameVersion,
                                short CurrentConnectedPlayers, short MaxConnectedPlayers, int TotalPlayerAccounts,
                                int WorldLevel, int TurnNumber, int PortNumber,
                                CombatDifficultyLevel ActionDifficulty, StrategicDifficultyLevel StrategicDifficulty) {
        this.ServerName = ServerName;
        this.ServerMessage = ServerMessage;
        this.GameVersion = GameVersion;
        this.CurrentConnectedPlayers = CurrentConnectedPlayers;
        this.MaxConnectedPlayers = MaxConnectedPlayers;
        this.TotalPlayerAccounts = TotalPlayerAccounts;
        this.WorldLevel = WorldLevel;
        this.TurnNumber = TurnNumber;
        this.PortNumber = PortNumber;
        this.ActionDifficulty = ActionDifficulty;
        this.StrategicDifficulty = StrategicDifficulty;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    public override string ToString() {
        return ServerName + ' ' + ServerMessage;
    }
}
