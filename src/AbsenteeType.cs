/// <summary>
/// Which sense of "absent from the chunk" a check asks about.
/// </summary>
public enum AbsenteeType {
    FullSimulationChecking,
    NewAbilityUse,
    ExistingAbilityCompletions,
    HealthChangesAfterEntityIsDead,
    MostPessimisticForTargeting,
    MostPessimisticForMinimap,
    MostPessimisticForLighting,
    LessPessimisticForSimulationWaitsToHearFromServer,
    CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe,
    CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff,
    Display,
}
