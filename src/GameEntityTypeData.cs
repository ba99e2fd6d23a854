using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Static table of every entity type: what it is (Category, with ActorSubData or
/// StaticObjectSubData), how it collides, draws, lights, rotates, dies and sounds. Each type's
/// sub-data fills in what differs from the defaults below (InitializeType of
/// GameEntityTypeStaticObjectSubData or GameEntityTypeActorSubData). The offsets and sizes that
/// the entity alignment editor changes are its external configuration, saved to and read back
/// from one file.
/// </summary>
public class GameEntityTypeData
{
    public GameEntityType Type;
    /// <summary>
    /// There are no elite variants, so both are the type itself.
    /// </summary>
    public GameEntityType FinalType;
    public GameEntityType BaseTypeIgnoringElite;
    public GameEntityType TypeForUnlockComparisons;
    public string TypeAsString;
    public string Name;

    public GameEntityCategory Category = GameEntityCategory.None;
    /// <summary>
    /// Only one of the two is set, matching Category.
    /// </summary>
    public GameEntityTypeActorSubData ActorSubData = null;
    public GameEntityTypeStaticObjectSubData StaticObjectSubData = null;
    public CollisionProfile CollisionProfile = new CollisionProfile();

    #region collision
    public GameEntityDepth EntityCollisionDepth = GameEntityDepth.Unknown;
    /// <summary>
    /// Collision box against actors: the location is the bottom centre, the box reaches
    /// HalfWidth to each side and Height upward (to smaller Y). Both stay zero until the sub-data
    /// sets them or sizes them from the image.
    /// </summary>
    public int BaseCollisionWithActorHalfWidth = 0;
    public int BaseCollisionWithActorHeight = 0;
    /// <summary>
    /// Added to the actor box when either party is a spell.
    /// </summary>
    public int CollisionWithSpellOffsetX = 0, CollisionWithSpellOffsetY = 0, CollisionWithSpellOffsetHalfWidth = 0, CollisionWithSpellOffsetHeight = 0;
    /// <summary>
    /// How far the box against the world is pulled in from the west, east and north edges of the
    /// actor box.
    /// </summary>
    public int CollisionWithWorldOffsetWest = 0, CollisionWithWorldOffsetEast = 0, CollisionWithWorldOffsetNorth = 0;
    public CollisionType WithWorldStartingCollisionType = CollisionType.WithWorldNoOverlap;
    public bool HasCollisionRectangle = true;
    public bool SkipsAllCollisionsFromSelf = false;
    public bool SkipsAllCollisionsWhenCreatedOnly = false;
    public bool SkipsWithWorldFirstCollisionsWithTileBehaviors = false;
    public bool CanCollideWithCreator = true;
    public bool CanCollideWithActorsOfTheSameAllegianceAsTheCreator = true;
    public bool CannotBeMovedAsResultOfCollision = false;
    public bool CausesAnyCleavingShotsToDieOnCollision = false;
    public bool DoesNotBlockCleavingShotsWhenHitDespiteBeingForeground = false;
    public bool DoesNotBlockPowerfulCleavingShotsWhenHit = false;
    public bool ClearsAnyTopSolidTilesBehindSelf = false;
    public bool IsImmuneToHostileTerrain = false;
    /// <summary>
    /// Passes the movement solver may spend on one move (GameEntity.CollisionResolutionAndHostility.cs); grounded actors get
    /// two upward nudges and then burn the rest, so it must be above 2.
    /// </summary>
    public int NumberPositionRechecksAllowed = 10;
    #endregion

    #region health and death
    public float InherentMaxStamina = 100f;
    public bool CanBeDestroyed = false;
    public bool CanShowHealthBar = true;
    public bool DoesHealthPopupsLikeMonster = false;
    public bool PassesAllHealthChangesToParentEntity = false;
    public bool IgnoresDamageBecauseParentTakesIt = false;
    public bool ShouldNotHealWhenDeserializingFromDisk = false;
    public List<OngoingCondition> StartingConditions = null;
    public DeathEffect DeathEffect = DeathEffect.Shrink;
    public AbilityType DeathShrapnelAbility = AbilityType.None;
    public int DefaultDeathDropCount = 0;
    public float DropsHealthOnDeathEvenIfNotMonsterMultiplier = 0f;
    public bool PopsUpNameOnDeath = false;
    public string SoundToPlayOnDeath = "";
    public List<NonSimEffectSpawningProfile> OnDeathNonSimEffectSpawningProfiles = null;
    public List<NonSimFloatingTextTemplate> OnDeathNonSimFloatingTextTemplates = null;
    #endregion

    #region drawing, scale and rotation
    public GameEntityDepth EntityDrawDepth = GameEntityDepth.Unknown;
    public DrawFrom DrawFrom = DrawFrom.UpperLeftGameUnits;
    public ZenmevelPoint MainImageOffset = ZenmevelPoint.ZeroZeroPoint;
    public int ExtraImageOffsetWhenInside = 0;
    public bool DoNotRenderOrInteractAtAll = false;
    public bool DrawsBeforeParent = false;
    public bool MustBeVisibleToPlayer = false;
    public bool IsVisibleToPauseMenuHover = true;
    public bool CountsAsLightShadingOnMinimap = false;
    public bool CountsAsBlockedOnMinimapIfNotCanBeDestroyed = true;
    public int ViewportCullingDistanceNorth = 0, ViewportCullingDistanceSouth = 0, ViewportCullingDistanceEast = 0, ViewportCullingDistanceWest = 0;
    /// <summary>
    /// Below 0 means unused.
    /// </summary>
    public float StartingScaleRegardlessOfCreatedBy = -1f;
    public float StartingScaleWhenCreatedByNotNull = 1f;
    public bool OverridesStartingScaleAndAlwaysStartsFullSized = false;
    public float MinimumScaleMultiplier = 1f;
    public float MaximumScaleMultiplier = 1f;
    public AnchorLocation RotationAnchorType = AnchorLocation.Center;
    public float BaseRotationDegrees = 0f;
    public float MaxAdditionalRandomRotationDegrees = 0f;
    public float MinRandomRotationSpeed = 0f;
    public float MaxRandomRotationSpeed = 0f;
    public bool RotateThroughMaxInsteadOfReversing = false;
    public bool RotationSpeedBasedOffParentMovementSpeed = false;
    public bool NoRotationIfParentCannotFly = false;
    public List<NonSimEffectSpawningProfile> PerFrameNonSimEffectSpawningProfiles = null;
    public string AutomaticFloatingTextLocaKey = "";
    public float AutomaticFloatingTextPeriod = 0f;
    public float AutomaticFloatingTextFontSize = 12f;
    #endregion

    #region light and sound
    public LightType LightType = LightType.Normal;
    public Color LightColor = ColorMath.White;
    public float LightIntensityMax = 0f;
    public float LightIntensityGrowSpeed = 1f;
    public float LightIntensityShrinkSpeed = 1f;
    public string[] IntermittentSoundEffects = null;
    public float MinTimeBetweenIntermittentSoundEffects = 0f;
    public float MaxTimeBetweenIntermittentSoundEffects = 0f;
    #endregion

    #region extra pieces
    public GameEntityType[] SubExtraPieces = null;
    public bool IsExtraPiece = false;
    public int ThisExtraPieceLocationOffsetX = 0;
    public int ThisExtraPieceLocationOffsetY = 0;
    /// <summary>
    /// Out of 100; 100 always adds it.
    /// </summary>
    public int ThisExtraPieceChanceOfBeingAdded = 100;
    public float ExtraPieceMinimumRotationSpeed = 0f;
    public bool IfPresentAllowsParentToMove = false;
    public bool NotAbleToMoveWithoutAppropriateChildEntity = false;
    #endregion

    #region seeding and interaction
    public bool IsSeededFromTopOfCell = false;
    public int OffsetAboveTileLevelWhenSeeding = 0;
    /// <summary>
    /// 0 or less means no limit.
    /// </summary>
    public int MaxNumberPerChunkFromScriptSeeding = 0;
    public bool SelfDestructsIfNotStandingOnSolidGround = false;
    public bool OnlyAppearsWhenResistanceMembersArePresent = false;
    public bool IsSerializedToDisk = true;
    public bool CountsAsSwitchForSwitchRoom = false;
    public GameEntityType TransformsIntoUponPlayerInteraction = GameEntityType.None;
    public AbilityType AbilityTypeToUseWhenTransforming = AbilityType.None;
    public string MessageToShowAboutTransformationUponPlayerInteraction = "";
    /// <summary>
    /// Length means no status blocks the transformation.
    /// </summary>
    public RegionSpecialStatus CannotTransformUponPlayerInteractionIfRegionSpecialStatusIs = RegionSpecialStatus.Length;
    public PlayerInteractionInterfaceType PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.None;
    #endregion

    public GameEntityTypeData( GameEntityType Type )
    {
        this.Type = Type;
        this.FinalType = Type;
        this.BaseTypeIgnoringElite = Type;
        this.TypeForUnlockComparisons = Type;
        this.TypeAsString = Type.ToString();

        if ( Type == GameEntityType.None )
            return;

        // The language key is built from the enum name, as in the other tables.
        this.Name = Language.Current.GetValue( "GameEntityType_Name_" + this.TypeAsString );

        if ( ActorTypes.Contains( Type ) )
        {
            this.Category = GameEntityCategory.Actor;
            this.ActorSubData = new GameEntityTypeActorSubData();
            this.ActorSubData.InitializeType( this );
        }
        else
        {
            this.Category = GameEntityCategory.StaticObject;
            this.StaticObjectSubData = new GameEntityTypeStaticObjectSubData();
            this.StaticObjectSubData.InitializeType( this );
        }
    }

    public void SetBaseCollisionWithWorldOffset( int Offset )
    {
        this.CollisionWithWorldOffsetWest = Offset;
        this.CollisionWithWorldOffsetEast = Offset;
        this.CollisionWithWorldOffsetNorth = Offset;
    }

    public void SetBaseViewportCullingDistance( int Distance )
    {
        this.ViewportCullingDistanceNorth = Distance;
        this.ViewportCullingDistanceSouth = Distance;
        this.ViewportCullingDistanceEast = Distance;
        this.ViewportCullingDistanceWest = Distance;
    }

    /// <summary>
    /// Shares the pattern's per-frame profiles (not a copy), falling back to its on-trigger
    /// profiles when that list is empty.
    /// </summary>
    public void AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern Pattern )
    {
        ParticlePatternData data = ParticlePatternData.Lookup[(int)Pattern];
        if ( data == null ) return;
        this.PerFrameNonSimEffectSpawningProfiles = data.PerFrameNonSimEffectSpawningProfiles;
        if ( this.PerFrameNonSimEffectSpawningProfiles == null || this.PerFrameNonSimEffectSpawningProfiles.Count == 0 )
            this.PerFrameNonSimEffectSpawningProfiles = data.OnTriggerNonSimEffectSpawningProfiles;
    }

    public ZenmevelRectangle GetCollisionRectangle( int X, int Y, float Scale, float HeightOnlyScale, CollisionType CollisionType )
    {
        return GetCollisionRectangle( X, Y, Scale, HeightOnlyScale, CollisionType, CollisionFlavor.Regular, 0 );
    }

    public ZenmevelRectangle GetCollisionRectangle( int X, int Y, float Scale, float HeightOnlyScale, CollisionType CollisionType, CollisionFlavor CollisionFlavor )
    {
        return GetCollisionRectangle( X, Y, Scale, HeightOnlyScale, CollisionType, CollisionFlavor, 0 );
    }

    /// <summary>
    /// The box with its bottom centre at X,Y, scaled; against the world it is pulled in by the
    /// world offsets, against actors it is moved and grown by the spell offsets when either
    /// party is a spell. ExtraBuffer widens every side.
    /// </summary>
    public ZenmevelRectangle GetCollisionRectangle( int X, int Y, float Scale, float HeightOnlyScale, CollisionType CollisionType, CollisionFlavor CollisionFlavor, int ExtraBuffer )
    {
        int left = -this.BaseCollisionWithActorHalfWidth;
        int right = this.BaseCollisionWithActorHalfWidth;
        int top = -this.BaseCollisionWithActorHeight;
        int bottom = 0;
        if ( CollisionType == CollisionType.WithActor )
        {
            if ( CollisionFlavor == CollisionFlavor.EitherPartyIsASpell )
            {
                left += this.CollisionWithSpellOffsetX - this.CollisionWithSpellOffsetHalfWidth;
                right += this.CollisionWithSpellOffsetX + this.CollisionWithSpellOffsetHalfWidth;
                top += this.CollisionWithSpellOffsetY - this.CollisionWithSpellOffsetHeight;
                bottom += this.CollisionWithSpellOffsetY;
            }
        }
        else
        {
            left += this.CollisionWithWorldOffsetWest;
            right -= this.CollisionWithWorldOffsetEast;
            top += this.CollisionWithWorldOffsetNorth;
        }
        if ( right < left ) right = left;
        if ( bottom < top ) bottom = top;
        float heightScale = Scale * HeightOnlyScale;
        int x1 = X + Mathf.RoundToInt( left * Scale ) - ExtraBuffer;
        int x2 = X + Mathf.RoundToInt( right * Scale ) + ExtraBuffer;
        int y1 = Y + Mathf.RoundToInt( top * heightScale ) - ExtraBuffer;
        int y2 = Y + Mathf.RoundToInt( bottom * heightScale ) + ExtraBuffer;
        return ZenmevelRectangle.Create( x1, y1, x2 - x1, y2 - y1 );
    }

    /// <summary>
    /// Entities at two different known depths pass each other; otherwise the collision profiles
    /// decide.
    /// </summary>
    public bool CollidesWith( GameEntityTypeData Other, GameEntityDepth ThisDepth, GameEntityDepth OtherDepth, bool IsOtherFallingFromAbove, bool IsThisMovingDownward, CollisionType CollisionType, CollisionFlags CollisionFlags, PlayerCollisionType PlayerCollisionType )
    {
        if ( Other == null ) return false;
        if ( ThisDepth != GameEntityDepth.Unknown && OtherDepth != GameEntityDepth.Unknown && ThisDepth != OtherDepth )
            return false;
        bool isTopSolidCollision;
        return this.CollisionProfile.CollidesWithLeastSpecific( Other.CollisionProfile, DisplaySideType.None, TileLayerFunction.CenterWalls,
            IsOtherFallingFromAbove, IsThisMovingDownward, CollisionType, CollisionFlags, PlayerCollisionType, out isTopSolidCollision );
    }

    /// <summary>
    /// Images are drawn facing east; facing west mirrors the offset when the actor flips.
    /// </summary>
    public int GetMainImageOffsetX( ActorFacingDirection Facing )
    {
        if ( Facing == ActorFacingDirection.West && this.ActorSubData != null && this.ActorSubData.CanFlipImageBasedOnFacing )
            return -this.MainImageOffset.X;
        return this.MainImageOffset.X;
    }

    public EntranceDefinition GetEntranceDefinitionByIndex( int Index )
    {
        if ( this.StaticObjectSubData == null || this.StaticObjectSubData.EntranceDefinitions == null ) return null;
        if ( Index < 0 || Index >= this.StaticObjectSubData.EntranceDefinitions.Length ) return null;
        return this.StaticObjectSubData.EntranceDefinitions[Index];
    }

    /// <summary>
    /// No type has a per-chunk variant, so it is always seeded as itself.
    /// </summary>
    public GameEntityType GetEffectiveEntityTypeToSeed( Chunk Chunk )
    {
        return this.FinalType;
    }

    /// <summary>
    /// No type is locked, so every type may be seeded in any world.
    /// </summary>
    public bool GetHasBeenUnlockedInCurrentWorld( bool IsForDisplay )
    {
        return true;
    }

    /// <summary>
    /// Multiplier on the actor's movement speed; no region or type changes it.
    /// </summary>
    public float CalculateMonsterSpellSpeedPercent( Region Region, bool IsMeleeOnlyMonster )
    {
        return 1f;
    }

    public void PreloadAllImages()
    {
        if ( this.ActorSubData != null && this.ActorSubData.ImageSet != null )
            this.ActorSubData.ImageSet.PreloadAllImages();
        ForEachStaticAnimator( delegate( OtherAnimator Animator ) { Animator.PreloadAllImages(); } );
    }

    public void UnloadAllImages( bool AlsoUnloadStaticObjects )
    {
        if ( this.ActorSubData != null && this.ActorSubData.ImageSet != null )
            this.ActorSubData.ImageSet.UnloadAllImages();
        ForEachStaticAnimator( delegate( OtherAnimator Animator ) { Animator.UnloadAllImages(); } );
    }

    private void ForEachStaticAnimator( Action<OtherAnimator> Do )
    {
        if ( this.StaticObjectSubData == null || this.StaticObjectSubData.AnimatorsByRegionStatus == null ) return;
        for ( int i = 0; i < this.StaticObjectSubData.AnimatorsByRegionStatus.Length; i++ )
        {
            OtherAnimator[] animators = this.StaticObjectSubData.AnimatorsByRegionStatus[i];
            if ( animators == null ) continue;
            for ( int j = 0; j < animators.Length; j++ )
                if ( animators[j] != null ) Do( animators[j] );
        }
    }

    #region external configuration
    private const int EXTERNAL_CONFIGURATION_VERSION = 1;
    /// <summary>
    /// One line per type: the type name, then its offsets, sizes, magic
    /// emission point, entrances and weakspots.
    /// </summary>
    private static string ExternalConfigurationFile { get { return Configuration.CurrentDirectory + "EntityConfiguration.txt"; } }

    private void SerializeExternalConfigurationTo( ZenmevelSerializationBuffer Buffer )
    {
        Buffer.Add( EXTERNAL_CONFIGURATION_VERSION );
        Buffer.AddDelimiterAnd( this.MainImageOffset.X ).AddDelimiterAnd( this.MainImageOffset.Y );
        Buffer.AddDelimiterAnd( this.BaseCollisionWithActorHalfWidth ).AddDelimiterAnd( this.BaseCollisionWithActorHeight );
        Buffer.AddDelimiterAnd( this.CollisionWithSpellOffsetX ).AddDelimiterAnd( this.CollisionWithSpellOffsetY );
        Buffer.AddDelimiterAnd( this.CollisionWithSpellOffsetHalfWidth ).AddDelimiterAnd( this.CollisionWithSpellOffsetHeight );
        Buffer.AddDelimiterAnd( this.CollisionWithWorldOffsetWest ).AddDelimiterAnd( this.CollisionWithWorldOffsetEast ).AddDelimiterAnd( this.CollisionWithWorldOffsetNorth );
        Buffer.AddDelimiterAnd( this.ThisExtraPieceLocationOffsetX ).AddDelimiterAnd( this.ThisExtraPieceLocationOffsetY );
        ZenmevelPoint emission = this.ActorSubData != null ? this.ActorSubData.BaseMagicEmissionPointOffset : ZenmevelPoint.ZeroZeroPoint;
        Buffer.AddDelimiterAnd( emission.X ).AddDelimiterAnd( emission.Y );
        EntranceDefinition[] entrances = this.StaticObjectSubData != null ? this.StaticObjectSubData.EntranceDefinitions : null;
        Buffer.AddDelimiterAnd( entrances == null ? 0 : entrances.Length );
        if ( entrances != null )
            for ( int i = 0; i < entrances.Length; i++ )
                Buffer.AddDelimiterAnd( entrances[i].RelativeFootprint.X ).AddDelimiterAnd( entrances[i].RelativeFootprint.Y )
                    .AddDelimiterAnd( entrances[i].RelativeFootprint.Width ).AddDelimiterAnd( entrances[i].RelativeFootprint.Height );
        List<Weakspot> weakspots = this.ActorSubData != null ? this.ActorSubData.Weakspots : null;
        Buffer.AddDelimiterAnd( weakspots == null ? 0 : weakspots.Count );
        if ( weakspots != null )
            for ( int i = 0; i < weakspots.Count; i++ )
            {
                Buffer.AddDelimiter();
                weakspots[i].SerializeTo( Buffer );
            }
    }

    private void DeserializeExternalConfigurationFrom( ZenmevelDeserializationBuffer InputBuffer )
    {
        int version = InputBuffer.ReadInt32();
        this.MainImageOffset.X = InputBuffer.ReadInt32();
        this.MainImageOffset.Y = InputBuffer.ReadInt32();
        this.BaseCollisionWithActorHalfWidth = InputBuffer.ReadInt32();
        this.BaseCollisionWithActorHeight = InputBuffer.ReadInt32();
        this.CollisionWithSpellOffsetX = InputBuffer.ReadInt32();
        this.CollisionWithSpellOffsetY = InputBuffer.ReadInt32();
        this.CollisionWithSpellOffsetHalfWidth = InputBuffer.ReadInt32();
        this.CollisionWithSpellOffsetHeight = InputBuffer.ReadInt32();
        this.CollisionWithWorldOffsetWest = InputBuffer.ReadInt32();
        this.CollisionWithWorldOffsetEast = InputBuffer.ReadInt32();
        this.CollisionWithWorldOffsetNorth = InputBuffer.ReadInt32();
        this.ThisExtraPieceLocationOffsetX = InputBuffer.ReadInt32();
        this.ThisExtraPieceLocationOffsetY = InputBuffer.ReadInt32();
        int emissionX = InputBuffer.ReadInt32();
        int emissionY = InputBuffer.ReadInt32();
        if ( this.ActorSubData != null )
        {
            this.ActorSubData.BaseMagicEmissionPointOffset.X = emissionX;
            this.ActorSubData.BaseMagicEmissionPointOffset.Y = emissionY;
        }
        int entranceCount = InputBuffer.ReadInt32();
        EntranceDefinition[] entrances = new EntranceDefinition[entranceCount];
        for ( int i = 0; i < entranceCount; i++ )
            entrances[i] = EntranceDefinition.Create( ZenmevelRectangle.Create( InputBuffer.ReadInt32(), InputBuffer.ReadInt32(), InputBuffer.ReadInt32(), InputBuffer.ReadInt32() ) );
        if ( this.StaticObjectSubData != null && entranceCount > 0 )
            this.StaticObjectSubData.EntranceDefinitions = entrances;
        int weakspotCount = InputBuffer.ReadInt32();
        for ( int i = 0; i < weakspotCount; i++ )
        {
            Weakspot weakspot = Weakspot.DeserializeFrom( InputBuffer, version );
            if ( this.ActorSubData != null )
                this.ActorSubData.AddWeakspot( weakspot );
        }
    }

    /// <summary>
    /// Writes the editable configuration of every type, replacing the file.
    /// </summary>
    public static void SaveAllExternalConfigurationDataToDisk()
    {
        List<string> lines = new List<string>();
        ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
        for ( int i = 1; i < Lookup.Length; i++ )
        {
            if ( Lookup[i] == null ) continue;
            buffer.Clear();
            Lookup[i].SerializeExternalConfigurationTo( buffer );
            lines.Add( Lookup[i].TypeAsString + "=" + buffer.ToString() );
        }
        File.WriteAllLines( ExternalConfigurationFile, lines.ToArray() );
    }

    /// <summary>
    /// A missing file leaves every type as the code set it; lines naming unknown types are skipped.
    /// </summary>
    private static void ReadAllExternalConfigurationDataFromDisk()
    {
        if ( !File.Exists( ExternalConfigurationFile ) ) return;
        ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
        try
        {
            foreach ( string line in File.ReadAllLines( ExternalConfigurationFile ) )
            {
                int equals = line.IndexOf( '=' );
                if ( equals <= 0 ) continue;
                GameEntityType type = ParseFromString( line.Substring( 0, equals ) );
                if ( type == GameEntityType.None ) continue;
                buffer.ClearAndSwitchTo( line.Substring( equals + 1 ) );
                Lookup[(int)type].DeserializeExternalConfigurationFrom( buffer );
            }
        }
        finally
        {
            ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
        }
    }
    #endregion

    #region static cache
    public static GameEntityTypeData[] Lookup = new GameEntityTypeData[Enum.GetValues( typeof( GameEntityType ) ).Length];
    private static bool HasInitialized = false;
    private static readonly HashSet<GameEntityType> ActorTypes = new HashSet<GameEntityType>();

    /// <summary>
    /// Only the first call builds the table; chunk scripts and entities index Lookup straight
    /// away, so this must run before them.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        FillActorTypes();
        foreach ( GameEntityType type in Enum.GetValues( typeof( GameEntityType ) ) )
            Lookup[(int)type] = new GameEntityTypeData( type );
        ReadAllExternalConfigurationDataFromDisk();
    }

    /// <summary>
    /// The type named (ignoring case), or None for an unknown name, which is also reported.
    /// </summary>
    public static GameEntityType ParseFromString( string Value )
    {
        try
        {
            GameEntityType result = (GameEntityType)Enum.Parse( typeof( GameEntityType ), Value, true );
            // Numeric strings parse to any number; only defined values count.
            if ( Enum.IsDefined( typeof( GameEntityType ), result ) )
                return result;
        }
        catch
        {
        }
        ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown GameEntityType '" + Value + "'", ColorMath.LightRed );
        ZenmevelDebugging.ZenmevelDebugLog( "Unknown GameEntityType '" + Value + "'", Verbosity.Displayed );
        return GameEntityType.None;
    }

    /// <summary>
    /// Steps the static objects' animators once per frame.
    /// </summary>
    public static void UpdateNonSim()
    {
        for ( int i = 0; i < Lookup.Length; i++ )
            if ( Lookup[i] != null )
                Lookup[i].ForEachStaticAnimator( delegate( OtherAnimator Animator ) { Animator.UpdateNonSim(); } );
    }
    #endregion

    /// <summary>
    /// The types that are not static objects: the player's character, monsters, henchmen, the
    /// overlord, drops, tokens, traps and signposts. Every other type (but None) is a static object.
    /// </summary>
    private static void FillActorTypes()
    {
        GameEntityType[] types = {
            GameEntityType.PlayerJustCreatedAccountIntermediateState, GameEntityType.Player1, GameEntityType.HenchmanElder,
            GameEntityType.HenchmanLilith, GameEntityType.HenchmanWordrak, GameEntityType.HenchmanFanzara,
            GameEntityType.HenchmanVorgga, GameEntityType.MonsterElder, GameEntityType.MonsterBossLilith,
            GameEntityType.MonsterBossFanzara, GameEntityType.MonsterBossWordrak, GameEntityType.MonsterBossVorgga,
            GameEntityType.MonsterBossOverlord, GameEntityType.OverlordDemonaicaGameIntroPassive, GameEntityType.OverlordDemonaicaFirstFinalFight,
            GameEntityType.OverlordDemonaicaSecondFinalFight, GameEntityType.OverlordDemonaicaThirdFinalFight, GameEntityType.DemonaicaRemains,
            GameEntityType.OblivionCrystalMass, GameEntityType.MinorHealingAttractiveDrop, GameEntityType.MinorAttractiveAmmoDrop,
            GameEntityType.MercenaryCoin, GameEntityType.PerkToken, GameEntityType.CommandFlare,
            GameEntityType.Sphinx, GameEntityType.Spikes, GameEntityType.Stairs,
            GameEntityType.StormTrap, GameEntityType.StormTrapDuplicate, GameEntityType.EnemyResistanceHideSpotGeneratorOneTime,
            GameEntityType.ArmorySignpostMageClass, GameEntityType.ArmorySignpostPerks, GameEntityType.MessageTombstone,
            GameEntityType.MessageSignpost, GameEntityType.SpikeTrap, GameEntityType.BladeTrapVerticalNormal,
            GameEntityType.BladeTrapVerticalSlow, GameEntityType.BladeTrapVerticalFast, GameEntityType.BladeTrapHorizontalNormal,
            GameEntityType.BladeTrapHorizontalSlow, GameEntityType.BladeTrapHorizontalFast, GameEntityType.MineStationary,
            GameEntityType.MineMoving,
        };
        for ( int i = 0; i < types.Length; i++ )
            ActorTypes.Add( types[i] );
    }
}
