using System.Collections.Generic;

public partial class AbilityTypeData
{
    #region Chunk transitions and player-entity changes
    /// <summary>
    /// The ability may queue a ProcessChunkSwitch for its user (GameEntity.EnqueueSwitchToChunk).
    /// </summary>
    public bool CanQueueProcessChunkSwitchAbilityUse;
    /// <summary>
    /// The ability itself moves its user into another chunk (GameEntity.ActuallyPerformSwitchToChunk).
    /// </summary>
    public bool CanActuallyChangeWhichChunkAPlayerEntityIsIn;
    /// <summary>
    /// The ability may hand a player account a different entity to control.
    /// </summary>
    public bool CanResultInLocalPlayerAccountControllingEntityHavingDifferentID;
    #endregion

    #region Networking
    public bool MustBeProcessedByAllClients;
    public bool ShouldBeSentToAllPlayersInRegion;
    public bool ShouldNotBeSentToRemoteClients;
    public bool DoesNotRequireTargetingPermissionNetworkingPurposes;
    public bool IsMonsterMeleeAttackForNetworkingPurposes;
    public bool SuppressRejectedAbilityUseMessages;
    public bool CanHaveMacrogameConsequences;
    public bool CanBeUsedToTargetNPC;
    public bool IsUsedToTargetTalkingToNPC;
    /// <summary>
    /// Result types a replaying process may get back where the generating process got another,
    /// without that being a fault.
    /// </summary>
    public readonly List<AbilityUseResultType> ResultTypesThatDoNotRepresentBugsIfPlaybackReturnsThemInsteadOfWhatGenerationReturned = new List<AbilityUseResultType>();
    #endregion

    #region Use and timing
    /// <summary>
    /// The key bind that fires this ability for the player; None when no key does.
    /// </summary>
    public KeyBind CanBeTriggeredByKeyBind = KeyBind.None;
    public bool CanBeTriggeredByDoubleJump;
    public bool OnlyTriggeredByFirstKeyPress;
    public bool ExplcitlyDoesNotCheckCooldowns;
    /// <summary>
    /// Seconds before the same user may send the ability again; also the floor of its cooldowns.
    /// </summary>
    public float ResendThresholdInSeconds = 0f;
    /// <summary>
    /// How strongly the combat difficulty scales the ability's cooldowns; 1 is fully.
    /// </summary>
    public float CooldownDifficultyEffectiveness = 1f;
    #endregion

    #region Attack shape
    public bool IsConsideredMeleeAttack;
    public bool IsConsideredRangedAttack;
    public bool CanOnlyHitAMonsterOnce;
    /// <summary>
    /// Where the shot leaves the user, relative to the aimed-at point.
    /// </summary>
    public ZenmevelPoint TargetEmissionOffset = ZenmevelPoint.Create( 0, 0 );
    public int PercentageAdditionalShotSpeed;
    /// <summary>
    /// Scales the height of the knockback's centre on the target; 1 leaves it as it is.
    /// </summary>
    public float KnockbackHeightOffsetMultiplier = 1f;
    public GameEntityType TransmogrifiesUserInto = GameEntityType.None;
    #endregion

    /// <summary>
    /// Every entry starts as the plain ability of its type: its own root, no cooldowns, no
    /// projectile. The switch sets what the ability's name and its callers require: the chunk
    /// transitions may move their user between chunks, and the abilities that start or swap a
    /// player's character may change the entity the account controls.
    /// </summary>
    public AbilityTypeData( AbilityType Type )
    {
        this.RawType = Type;
        this.BaseType = Type;
        this.Cooldowns = EmptyCooldownSet;
        this.RelatedGameEntityType = GameEntityType.None;
        this.BaseAbilityName = Type.ToString();
        this.BaseAbilityDescription = string.Empty;
        // Art is not required: a missing icon loads as a blank placeholder.
        this.AbilityIcon = Game.Instance.LoadImage( "AbilityIcons/" + Type.ToString(), 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp );

        switch ( Type )
        {
            // Chunk transitions: they queue the switch, which ProcessChunkSwitch then performs.
            case AbilityType.ExitToWorldMapChunk:
            case AbilityType.ExitToWorldMapSpell:
            case AbilityType.EnterGroundLevelChunkOfCurrentRegion:
            case AbilityType.EnterGroundLevelChunkMovingInward:
            case AbilityType.EnterGroundLevelChunkMovingOutward:
            case AbilityType.EnterLinkedChunkThroughDoor:
            case AbilityType.EnterLinkedChunkViaOpenPassage:
            case AbilityType.ExitToParentDungeonFromInterior:
            case AbilityType.SpawnInChunkFromInGame:
            case AbilityType.PutPlayerAtRespawnPointWithoutFadeOut:
            case AbilityType.RecreateDefunctChunk:
            case AbilityType.DevOnly_JumpToOblivionCrystalRoom:
            case AbilityType.DevOnly_JumpToLastChunkInCurrentDungeon:
                this.CanQueueProcessChunkSwitchAbilityUse = true;
                break;

            // These also put a (possibly new) character into its chunk.
            case AbilityType.SpawnInChunkFromMainMenu:
            case AbilityType.PlayExitCrossChunkEffectFromMainMenu:
            case AbilityType.SelectNewCharacter:
            case AbilityType.ProcessPlayerRespawn:
            case AbilityType.BringBackIntoTime:
                this.CanQueueProcessChunkSwitchAbilityUse = true;
                this.CanResultInLocalPlayerAccountControllingEntityHavingDifferentID = true;
                break;

            // The switch itself, and the spawn that skips the transition (which queues the
            // switch too).
            case AbilityType.ProcessChunkSwitch:
            case AbilityType.SpawnInChunkWithoutTransitions:
                this.CanQueueProcessChunkSwitchAbilityUse = this.RawType == AbilityType.SpawnInChunkWithoutTransitions;
                this.CanActuallyChangeWhichChunkAPlayerEntityIsIn = true;
                this.CanResultInLocalPlayerAccountControllingEntityHavingDifferentID = true;
                break;

            // Leaving or swapping the character the account plays; quitting clears the world,
            // which leaves the account without one.
            case AbilityType.StartNewCharacterSelection:
            case AbilityType.AbandonCharacter:
            case AbilityType.QuitGame:
            case AbilityType.QuitGameAndExitToOS:
            case AbilityType.TransmogrifyIntoBat:
            case AbilityType.TransmogrifyIntoDeinonychus:
            case AbilityType.UntransformPlayer:
                this.CanResultInLocalPlayerAccountControllingEntityHavingDifferentID = true;
                break;

            // Macrogame actions on NPCs, who may be on the world map rather than in a chunk.
            case AbilityType.SendNPCOnDispatchMission:
            case AbilityType.UndoNPCMove:
            case AbilityType.RenameNPC:
                this.CanHaveMacrogameConsequences = true;
                this.CanBeUsedToTargetNPC = true;
                break;

            // Melee hits of monsters: a tenth of the default 100 health, before the monster's
            // strength and the world's scaling.
            case AbilityType.MonsterMeleeHitBasic:
            case AbilityType.MonsterMeleeHitSetOnFire:
            case AbilityType.MonsterMeleeHitSlowing:
            case AbilityType.MonsterMeleeHitVampiric:
            case AbilityType.MonsterMeleeHitSelfDestruct:
                this.IsMonsterMeleeAttackForNetworkingPurposes = true;
                this.IsConsideredMeleeAttack = true;
                this.BaseAttack = 10f;
                break;

            // Puts down the flare that following allies head for.
            case AbilityType.CommandFlare:
                this.RelatedGameEntityType = GameEntityType.CommandFlare;
                break;

            // The primary spells of the first tier, where every new character's class is drawn
            // from: blows, fists, a touch and whips, each named for its class's element, that
            // strike in front of the caster (no shot entity).
            case AbilityType.ThornPunch:
                this.SetAsMeleeStylePrimarySpellOfFirstTier( MageClassType.Lvl1_Lumbermancer, MagicElement.GreenEarth );
                break;
            case AbilityType.EarthWhip:
                this.SetAsMeleeStylePrimarySpellOfFirstTier( MageClassType.Lvl1_Stonebinder, MagicElement.GreenEarth );
                break;
            case AbilityType.WaterPunch:
                this.SetAsMeleeStylePrimarySpellOfFirstTier( MageClassType.Lvl1_Aquaurgist, MagicElement.BlueWater );
                break;
            case AbilityType.IcePunch:
                this.SetAsMeleeStylePrimarySpellOfFirstTier( MageClassType.Lvl1_Sleetlock, MagicElement.BlueWater );
                break;
            case AbilityType.EnergySlice:
                this.SetAsMeleeStylePrimarySpellOfFirstTier( MageClassType.Lvl1_Apothekineticist, MagicElement.None );
                break;
            case AbilityType.SolarPunch:
                this.SetAsMeleeStylePrimarySpellOfFirstTier( MageClassType.Lvl1_Illuminologist, MagicElement.WhiteLight );
                break;
            case AbilityType.FirePunch:
                this.SetAsMeleeStylePrimarySpellOfFirstTier( MageClassType.Lvl1_Forgician, MagicElement.RedFire );
                break;
            case AbilityType.BoneWhip:
                this.SetAsMeleeStylePrimarySpellOfFirstTier( MageClassType.Lvl1_Technozoologist, MagicElement.None );
                break;
            case AbilityType.StormFist:
                this.SetAsMeleeStylePrimarySpellOfFirstTier( MageClassType.Lvl1_Draftlock, MagicElement.YellowAir );
                break;
            case AbilityType.EntropicTouch:
                this.SetAsMeleeStylePrimarySpellOfFirstTier( MageClassType.Lvl1_Entropicist, MagicElement.PurpleEntropy );
                break;
        }

        // A spell of a mage class fires from the key bind of its slot, as the HUD pairs them.
        switch ( this.MageClassAbilityCategory )
        {
            case MageClassAbilityCategory.Primary:
                this.CanBeTriggeredByKeyBind = KeyBind.Ingame_UsePrimaryAbility_UKB1;
                break;
            case MageClassAbilityCategory.Secondary:
                this.CanBeTriggeredByKeyBind = KeyBind.Ingame_UseSecondaryAbility_UKB2;
                break;
            case MageClassAbilityCategory.Special:
                this.CanBeTriggeredByKeyBind = KeyBind.Ingame_UseSpecialAbility_UKB1;
                break;
            case MageClassAbilityCategory.Ammo:
                this.CanBeTriggeredByKeyBind = KeyBind.Ingame_UseAmmoAbility_UKB1;
                break;
        }
        if ( this.CanBeTriggeredByKeyBind != KeyBind.None && !KeyBindsThatCanDirectlyTriggerAbilities.Contains( this.CanBeTriggeredByKeyBind ) )
            KeyBindsThatCanDirectlyTriggerAbilities.Add( this.CanBeTriggeredByKeyBind );

        if ( this.IsUsedByMageClassType != MageClassType.None )
        {
            this.BaseAbilityName = Language.Current.GetValue( "AbilityType_Name_" + Type.ToString() );
            this.BaseAbilityDescription = Language.Current.GetValue( "AbilityType_Description_" + Type.ToString() );
        }
    }

    /// <summary>
    /// A first-tier player attack that hits what stands in front of its caster (Ability's melee-style
    /// handling), at the standard first-tier attack strength, twice a second. IsUsedByMageClassOfTier
    /// stays 0: the attack rating (PostInitializeAll) rates only spells that fire a shot entity.
    /// </summary>
    private void SetAsMeleeStylePrimarySpellOfFirstTier( MageClassType Class, MagicElement Element )
    {
        this.IsUsedByMageClassType = Class;
        this.MageClassAbilityCategory = MageClassAbilityCategory.Primary;
        this.Element = Element;
        this.UsesMeleeStyleFiring = true;
        this.IsConsideredMeleeAttack = true;
        this.BaseAttack = StandardPlayerAttackTier1;
        this.Cooldowns = new AbilityTypeCooldownEntry[] { AbilityTypeCooldownEntry.Create( CooldownType.AbilityBarSpell, 0.5f ) };
    }
}
