/// <summary>
/// What this process does for an entity in the simulation (see EntitySimulationProcessRoleExtensionMethods).
/// </summary>
public enum EntitySimulationProcessRole {
    NotYetComputed,
    DoNotSimulateAtAll,
    ProcessAsTargetOnly,
    ProcessMovementUpdatesOnly,
    ProcessMovementUpdatesAndAsTargetOnly,
    ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly,
    SimulateAIAndTileCollisionOnly,
    SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly,
    SecondarySimulation,
    PrimarySimulation,
}
