/// <summary>
/// Outcome of an ability use or of an eligibility check. Sent and saved as its int value, so the
/// order is fixed once data exists.
/// </summary>
public enum AbilityUseResultType {
    /// <summary>
    /// Zero: no failure; the use went ahead (or may go ahead).
    /// </summary>
    Unknown,
    FailedDueToInvalidPurchaseType,
    FailedDueToNotBeingAbleToFindTargetChunkMetadata,
    FailedDueToNotBeingAbleToFindTargetChunk,
    StoppedExecutionDueToReferencedChunkNotBeingRelevantToLocalProcess,
    FailedDueToNotBeingAbleToFindTargetRegion,
    FailedDueToInsufficientOverlordSpellPower,
    FailedDueToRegionAlreadyHasDebuff,
    DeferExecution,
    ExceptionOccurredDoNotEchoUnderAnyCircumstances,
    FailedDueToMissingTargetEntity,
    FailedDueToHasAlreadyActed,
    FailedDueToConflictsWithTutorialRequirements,
    FailedDueToTargetRegionHasOverlordToken,
    FailedDueToCannotEnterCorruptedRegion,
    FailedDueToCannotWorkInFirestorm,
    FailedDueToDoesNotMatchRequiredTileType,
    FailedDueToDoesNotMatchRequiredClassType_Scout,
    FailedDueToDoesNotMatchRequiredClassType_Skirmisher,
    FailedDueToDoesNotMatchRequiredClassType_Soldier,
    FailedDueToNoNPCsInRangeToDoMission,
    FailedDueToCannotScavengeProductionTile,
    FailedDueToNoFoodProductionInRegion,
    FailedDueToNoScrapProductionInRegion,
    FailedDueToNotClinicRegion,
    FailedDueToNPCAlreadyThere,
    FailedDueToCannotAdvanceTimeUntilContinentPurified,
    FailedDueToTargetRegionNotBeingConvertableToThat,
    FailedDueToInsufficientScrap,
    FailedDueToTargetRegionNotBeingEligibleForAttackMission,
    FailedDueToTargetRegionHasNoSurvivor,
    FailedDueToNotBeingAbleToFindNPC,
    FailedDueToUnableToCreateNPCDispatchMissionData,
    FailedDueToThatRandomEventTypeHasAlreadyHappenedInThisWorld,
    FailedDueToFoodSituationNotBadEnough,
    FailedDueToScrapSituationNotBadEnough,
    /// <summary>
    /// The ability did what it does (Ability.TryExecuteInner).
    /// </summary>
    Success,
}
