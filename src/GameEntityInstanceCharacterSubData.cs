/*
 * Holds a character's identity, rolled stats, ammo and concentration counters, dialogue state and
 * a block of totals from ongoing conditions, all as public fields.
 * ProcedurallyApplyStatAllocations derives MaxStamina, MaxAmmo and AttackPercentage from
 * RandomSeed for actors whose type has no monster scale. GetCurrentDialogueString reads the
 * current dialogue text, falling back to an empty string.
 */
using System;

/// <summary>
/// The per-instance state of a character (player, NPC or scaled monster): name and portrait, rolled
/// stats, ammo and concentration, dialogue, and the totals its ongoing conditions add up to each step.
/// </summary>
public class GameEntityInstanceCharacterSubData
{
    public string CharacterName = "";
    public int PortraitIndex;
    public GameEntityType TypeAsUntransformedCharacter = GameEntityType.None;
    /// <summary>
    /// The only input to the stat roll, so changing it and rolling again gives different stats.
    /// </summary>
    public int RandomSeed;

    #region Stats
    public float MaxStamina;
    public int MaxAmmo;
    public float AttackPercentage = 1f;
    public int CurrentAmmo;
    public int CurrentConcentration;
    public int CurrentConcentrationCounter;
    public int ConcentrationCounterPerLevel = 10;
    #endregion

    #region Dialogue
    public DialogueType DialogueType;
    /// <summary>
    /// Never null: callers clear and test its String.
    /// </summary>
    public DialogueString CurrentDialogue = DialogueString.Create( DialogueTopic.GeneralForNPCType, null );
    #endregion

    #region Fading in and chasing
    public float RemainingMonsterFadeInFromMidSimSpawn;
    public float HasBeenWaitingToFadeInFromMidSimSpawnFor;
    public ZenmevelSparseLookup<long, float> RemainingSecondsToChaseWithoutLineOfSightByPlayerEntityID;
    public float LastOffsetXOfOblivionCrystal;
    #endregion

    #region Totals from ongoing conditions (reset and refilled every step)
    public int TotalExtraHealth;
    public int TotalExtraAmmo;
    public int TotalExtraConcentration;
    public int TotalIncomingDamageModifierPercentFromOngoingConditions;
    public int TotalOutgoingDamageModifierPercentFromOngoingConditions;
    public int TotalPrimaryAttackDamageModifierPercentFromOngoingConditions;
    public int TotalSecondaryAttackDamageModifierPercentFromOngoingConditions;
    public int TotalSpecialAttackDamageModifierPercentFromOngoingConditions;
    public int TotalAmmoAttackDamageModifierPercentFromOngoingConditions;
    public int TotalShotSpeedModifierPercentFromOngoingConditions;
    public int TotalPrimaryAttackShotSpeedModifierPercentFromOngoingConditions;
    public int TotalSecondaryAttackShotSpeedModifierPercentFromOngoingConditions;
    public int TotalShotTimeToLiveModifierPercentFromOngoingConditions;
    public int TotalCooldownModifierPercentFromOngoingConditions;
    public int TotalJumpModifierPercentFromOngoingConditions;
    public int TotalFallingVelocityModifierPercentFromOngoingConditions_FromMission;
    public int TotalFallingVelocityModifierPercentFromOngoingConditions_FromGeneral;
    public int TotalRecoilModifierPercentFromOngoingConditions;
    public int TotalSwimmingPenaltyReductionPercentFromOngoingConditions;
    public int TotalMaxHealthModifierPercentFromOngoingConditions;
    public int TotalMaxAmmoModifierPercentFromOngoingConditions;
    public int TotalExtraShotsFromOngoingConditions;
    public int TotalCaliberModifierPercentFromOngoingConditions;
    public int TotalAddedJumpsFromOngoingConditions;
    public float CurrentExtraYVelocityFromOngoingConditions;
    public float MaximumScaleSimFromOngoingConditions = 1f;
    public bool IsAbleToSeeMonstersOnMinimapFromOngoingConditions;
    public bool IsEntityAbleToPowerslideFromOngoingConditions;
    public bool IsEntityAbleToMiniatureFromOngoingConditions;
    public bool IsEntityAbleToStormDashFromOngoingConditions;
    public bool IsEntityAbleToWaterDashFromOngoingConditions;
    public bool IsEntityAFloaterFromOngoingConditions;
    #endregion

    public string GetCurrentDialogueString( GameEntity Entity )
    {
        // A null dialogue and a null String both yield "", so callers can compare against empty
        // without a null check.
        if ( CurrentDialogue == null || CurrentDialogue.String == null ) return "";
        return CurrentDialogue.String;
    }

    /// <summary>
    /// Rolls a character's health, ammo and magical prowess from its RandomSeed, so the same
    /// character always gets the same stats. Monsters keep their type's stats.
    /// </summary>
    public void ProcedurallyApplyStatAllocations( GameEntity Entity )
    {
        // Returns without touching any field when the type has no actor data or has any monster
        // scale other than None, so AttackPercentage keeps its default of 1.
        if ( Entity.TypeData.ActorSubData == null || Entity.TypeData.ActorSubData.MonsterScale != MonsterScale.None ) return;
        // A fixed seed replays the same sequence of draws, so the three draws below must stay in
        // this order or every character's stats shift.
        Random random = new Random( RandomSeed );
        // The multiplier lies in [0.8, 1.25): an inherent 100 with a draw of 0.5 gives 100 × (0.8
        // + 0.225) = 102.5.
        MaxStamina = Entity.TypeData.InherentMaxStamina * ( 0.8f + (float)random.NextDouble() * 0.45f );
        // The upper bound of Next is exclusive, so MaxAmmo ranges from 10 to 60.
        MaxAmmo = random.Next( 10, 61 );
        // Lies in [0.75, 1.5): a draw of 0.2 gives 0.75 + 0.15 = 0.9.
        AttackPercentage = 0.75f + (float)random.NextDouble() * 0.75f;
        // Only lowers ammo to fit a smaller maximum and never refills it, so rolling again cannot
        // leave CurrentAmmo above MaxAmmo.
        if ( CurrentAmmo > MaxAmmo ) CurrentAmmo = MaxAmmo;
    }
}
