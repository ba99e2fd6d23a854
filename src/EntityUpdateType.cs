/// <summary>
/// Kind of entity update sent over the network.
/// </summary>
public enum EntityUpdateType {
    Unknown = 0,
    NormalActor = 1,
    Player = 2,
    RotationalEnemy = 3,
    WallCrawler = 4,
}
