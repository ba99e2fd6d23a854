/*
 * Maps an EntitySimulationProcessRole to yes-or-no answers about what this process may do for one
 * entity: request abilities, send condition pulses, move it, collide and issue AI commands. Each
 * method reads only its arguments, so callers may query them in any order, but only after the role
 * has been computed. NotYetComputed, and any value a switch does not name, goes to
 * ZenmevelDebugging.ProcessAssertionFailure and yields false if that call returns. In every method
 * DoNotSimulateAtAll answers false. PrimarySimulation answers true everywhere except
 * GetMayNotDoLocalCollisionForThisEntity and the against-this collision check when its flag is
 * false.
 */
using System;

public static class EntitySimulationProcessRoleExtensionMethods {
    /// <summary>
    /// True for the three roles whose names include AsTarget, for the SimulateAI role that allows
    /// server commands targeting this entity, and for both simulation roles. False for
    /// DoNotSimulateAtAll, ProcessMovementUpdatesOnly and SimulateAIAndTileCollisionOnly.
    /// </summary>
    public static bool GetMayRequestAbilityUsesTargetingThisEntity(this EntitySimulationProcessRole Role) {
        switch (Role) {
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation:
                return true;
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
                return false;
            case EntitySimulationProcessRole.NotYetComputed:
                break;
        }
        // Reached only for NotYetComputed or a value no case names; false is the fallback if the
        // assertion call returns, and every method below ends the same way.
        ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
        return false;
    }

    /// <summary>
    /// Differs from the targeting check above. ProcessAsTargetOnly and
    /// ProcessMovementUpdatesAndAsTargetOnly answer false here, while
    /// SimulateAIAndTileCollisionOnly answers true.
    /// ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly, the AllowServer SimulateAI role and
    /// both simulation roles answer true in both checks.
    /// </summary>
    public static bool GetMayRequestAbilityUsesForThisEntity(this EntitySimulationProcessRole Role) {
        switch (Role) {
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation:
                return true;
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
                return false;
            case EntitySimulationProcessRole.NotYetComputed:
                break;
        }
        ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
        return false;
    }

    /// <summary>
    /// True only for the two SimulateAI roles and PrimarySimulation; SecondarySimulation answers
    /// false. Exactly the same three roles pass GetMayPropogateOwnMovementUpdatesForThisEntity and
    /// GetMayIssueNonMeleeAttackAICommandsForThisEntity.
    /// </summary>
    public static bool GetMayGenerateOngoingConditionPulsesForThisEntity(this EntitySimulationProcessRole Role) {
        switch (Role) {
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.PrimarySimulation:
                return true;
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
                return false;
            case EntitySimulationProcessRole.NotYetComputed:
                break;
        }
        ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
        return false;
    }

    /// <summary>
    /// Only ProcessMovementUpdatesOnly answers true. Every other named role, DoNotSimulateAtAll and
    /// PrimarySimulation included, answers false, so this is the one method where PrimarySimulation
    /// gives false.
    /// </summary>
    public static bool GetMayNotDoLocalCollisionForThisEntity(this EntitySimulationProcessRole Role) {
        switch (Role) {
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
                return true;
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation:
                return false;
            case EntitySimulationProcessRole.NotYetComputed:
                break;
        }
        ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
        return false;
    }

    /// <summary>
    /// Same true set as the pulse check: the two SimulateAI roles and PrimarySimulation.
    /// SecondarySimulation and every role that only processes movement updates answer false.
    /// </summary>
    public static bool GetMayPropogateOwnMovementUpdatesForThisEntity(this EntitySimulationProcessRole Role) {
        switch (Role) {
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.PrimarySimulation:
                return true;
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
                return false;
            case EntitySimulationProcessRole.NotYetComputed:
                break;
        }
        ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
        return false;
    }

    /// <summary>
    /// Only SecondarySimulation and PrimarySimulation answer true; every other named role, both
    /// SimulateAI roles included, answers false.
    /// </summary>
    public static bool GetMayDirectlySimulateMovementsOnThisClient(this EntitySimulationProcessRole Role) {
        switch (Role) {
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation:
                return true;
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
                return false;
            case EntitySimulationProcessRole.NotYetComputed:
                break;
        }
        ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
        return false;
    }

    /// <summary>
    /// True for ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly, SecondarySimulation and
    /// PrimarySimulation, the same three that pass the melee AI check. Both SimulateAI roles answer
    /// false here although they pass the non-melee AI check.
    /// </summary>
    public static bool GetMayInitiateCollisionsByThisEntityAgainstOtherEntities(this EntitySimulationProcessRole Role) {
        switch (Role) {
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation:
                return true;
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
                return false;
            case EntitySimulationProcessRole.NotYetComputed:
                break;
        }
        ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
        return false;
    }

    /// <summary>
    /// The caller's flag decides first, and the role only matters once the flag is true.
    /// ThisEntityType is accepted but not read by this code.
    /// </summary>
    public static bool GetMayInitiateCollisionsByAnEntityAgainstThisEntity(this EntitySimulationProcessRole Role, Boolean ThisProcessCanInitiateCollisionsForTheOtherEntity, GameEntityType ThisEntityType) {
        // With the flag false, every named role answers false. The role then only decides whether
        // NotYetComputed or an unnamed value also raises the assertion.
        if (!ThisProcessCanInitiateCollisionsForTheOtherEntity) {
            switch (Role) {
                case EntitySimulationProcessRole.DoNotSimulateAtAll:
                    return false;
                case EntitySimulationProcessRole.ProcessAsTargetOnly:
                case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
                case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
                case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
                case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
                case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
                case EntitySimulationProcessRole.SecondarySimulation:
                case EntitySimulationProcessRole.PrimarySimulation:
                    return false;
                case EntitySimulationProcessRole.NotYetComputed:
                default:
                    ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
                    return false;
            }
        }
        // With the flag true, ProcessAsTargetOnly,
        // ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly, SecondarySimulation and
        // PrimarySimulation answer true. For example, ProcessMovementUpdatesAndAsTargetOnly
        // answers false here while ProcessAsTargetOnly answers true.
        switch (Role) {
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation:
                return true;
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
                return false;
            case EntitySimulationProcessRole.NotYetComputed:
                break;
        }
        ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
        return false;
    }

    /// <summary>
    /// Same true set as GetMayGenerateOngoingConditionPulsesForThisEntity: the two SimulateAI roles
    /// and PrimarySimulation. SecondarySimulation therefore answers false here but true for melee
    /// commands below.
    /// </summary>
    public static bool GetMayIssueNonMeleeAttackAICommandsForThisEntity(this EntitySimulationProcessRole Role) {
        switch (Role) {
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.PrimarySimulation:
                return true;
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
                return false;
            case EntitySimulationProcessRole.NotYetComputed:
                break;
        }
        ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
        return false;
    }

    /// <summary>
    /// True for ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly, SecondarySimulation and
    /// PrimarySimulation, while both SimulateAI roles answer false. No role but PrimarySimulation
    /// passes both this and the non-melee check.
    /// </summary>
    public static bool GetMayIssueMeleeAttackAICommandsForThisEntity(this EntitySimulationProcessRole Role) {
        switch (Role) {
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
            case EntitySimulationProcessRole.PrimarySimulation:
                return true;
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
                return false;
            case EntitySimulationProcessRole.NotYetComputed:
                break;
        }
        ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
        return false;
    }

    /// <summary>
    /// Only PrimarySimulation answers true; SecondarySimulation and every partial role answer
    /// false.
    /// </summary>
    public static bool GetMayIssueTouchingStaticObjectAbilitiesForThisEntity(this EntitySimulationProcessRole Role) {
        switch (Role) {
            case EntitySimulationProcessRole.PrimarySimulation:
                return true;
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
                return false;
            case EntitySimulationProcessRole.NotYetComputed:
                break;
        }
        ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
        return false;
    }

    /// <summary>
    /// Same rule as the static-object check: PrimarySimulation is the only role answering true.
    /// </summary>
    public static bool GetMayInitiateTimeToLifeShorteningAbilityChanges(this EntitySimulationProcessRole Role) {
        switch (Role) {
            case EntitySimulationProcessRole.PrimarySimulation:
                return true;
            case EntitySimulationProcessRole.DoNotSimulateAtAll:
            case EntitySimulationProcessRole.ProcessAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly:
            case EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly:
            case EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly:
            case EntitySimulationProcessRole.SecondarySimulation:
                return false;
            case EntitySimulationProcessRole.NotYetComputed:
                break;
        }
        ZenmevelDebugging.ProcessAssertionFailure("EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity: unexpected Role: " + Role);
        return false;
    }
}
