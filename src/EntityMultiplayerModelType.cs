/// <summary>
/// Where an entity type is spawned and simulated in multiplayer.
/// </summary>
public enum EntityMultiplayerModelType {
    NotSet,
    MustBeSpawnedOnServerSimmedOnEachClient,
    MustBeSpawnedOnClientSimmedOnEachClient,
    MustBeSpawnedOnClientSimmedOnSPAWNINGClientONLYBECAREFUL,
    MustBeSpawnedOnServerAIOnServerCollidedOnEachClientAndOnServer,
    MustBeSpawnedOnServerAIOnServerCollidedOnEachClientButNOTServer,
}
