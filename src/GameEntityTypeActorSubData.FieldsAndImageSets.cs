/*
 * Holds the per-type actor settings used by the game entity data, plus `ActorImageSet`, which
 * stores an actor's animation frames per stance. Most fields are plain tuning values with
 * defaults, read by logic elsewhere in the class. `ActorImageSet` keeps a fixed array of
 * `GameImageSet` slots indexed by the stance's integer value. Each slot must first be created with
 * `SetNumberOfAnimationFramesForStance` before `SetImage` can fill its frames. Lookups clamp frame
 * indexes and return null for missing stances. The preload and unload passes walk every filled
 * frame of every created stance.
 */
using System;
using System.Collections.Generic;

public partial class GameEntityTypeActorSubData
{
    /// <summary>
    /// Null until something assigns an image set; nothing in this file creates one.
    /// </summary>
    public ActorImageSet ImageSet = null;
    /// <summary>
    /// Every member is a distinct power of two, so several options can be OR-ed into one value and
    /// tested bit by bit, with `None` as the empty set.
    /// </summary>
    [Flags]
    public enum PoseFlags
    {
        None = 0,
        UsesWalkingAnimationsWhileStanding = 1 << 0,
        UseStandingAnimationForHit = 1 << 1,
        UseStandingAnimationForMagic = 1 << 2,
        UseHitAnimationForMagic = 1 << 3,
        /// <summary>
        /// Bit 4 has value 16; combining it with `UseJumpAnimation` (32) gives 48.
        /// </summary>
        UseFullPlayerAnimations = 1 << 4,
        UseJumpAnimation = 1 << 5,
        UseFallAnimation = 1 << 6,
        UsesWalkingAnimationsForEverything = 1 << 7,
        UseWalkingAnimationForHit = 1 << 8,
        /// <summary>
        /// The highest bit is 1 &lt;&lt; 9 = 512, so all ten options together fit in an `int` as
        /// 1023.
        /// </summary>
        UseWalkingAnimationForMagic = 1 << 9
    }
    private bool CanBeNPCAndPlayerCharacter = false;
    public NonPlayableNPCType NonPlayableNPCType = global::NonPlayableNPCType.None;
    public AbilityType HealingAbilityAppliedToCollidingPlayers = AbilityType.None;
    public bool CanCorrectInvalidPositions = true;
    /// <summary>
    /// Two independent flags are declared on one line; both start false, so by default an invalid
    /// position causes neither outcome.
    /// </summary>
    public bool SuicidesWhenPositionIsInvalid = false, DiesImmediatelyWhenPositionIsInvalid = false;
    public bool IsMonsterSpell = false;
    public float AmountOfFreezeAndShakeTime = 0.5f;
    public MonsterScale MonsterScale = global::MonsterScale.None;
    public bool IsMissionTowerOrBase = false;
    public bool UsesMagicCastingScaling = false;
    /// <summary>
    /// Defaults to the `Low` caliber, while the `Caliber` field further down defaults to `Normal`.
    /// </summary>
    public SpellCaliber CanOnlyBeStruckBySpellsWithACaliberOfAtLeast = SpellCaliber.Low;
    public int CanOnlyBeStruckWhileMovingAtLeastThisSpeed = 0;
    public TextInterjectionType CanOnlyBeStruckWhileMovingAtLeastASpeed = TextInterjectionType.None;
    public TextInterjectionType CanOnlyBeStruckWhileTelegraphing = TextInterjectionType.None;
    public TextInterjectionType TellLocalPlayerAboutBlockedByShieldingWeakspot = TextInterjectionType.None;
    /// <summary>
    /// Starts at -1, a negative value, unlike the speed threshold above, which starts at 0.
    /// </summary>
    public int CanOnlyBeStruckByGettingThisClose = -1;
    public float ScaleBlipsInAndOutByAmount = 0;
    public float ScaleBlipsInAndOutByAmountAtSpeed = 8;
    public MonsterAllyType MonsterAllyType = global::MonsterAllyType.None;
    public bool AnimationsIgnoreSpeedPercent = false;
    public bool RotatesImageToMatchMovement = false;
    public bool SpinsWhileJumping = false;
    public bool SpinsWhileFalling = false;
    public bool IsAmmoBasedSpell = false;
    public bool IntentionallyHasNoCollisionWithWorldOffsets = false;
    public bool CanUseAdjustedAngularMovements = false;
    public int NighttimeRangeBeyondWhichCannotBeSeen = -1;
    public bool IsDisallowedFromDroppingStuffOnDeath = false;
    public int AlwaysDropsAmmunition = 0;
    /// <summary>
    /// Readonly only fixes the list reference; entries can still be added to or removed from the
    /// same list.
    /// </summary>
    public readonly List<Weakspot> Weakspots = new List<Weakspot>();
    public ZenmevelPoint BaseMagicEmissionPointOffset = ZenmevelPoint.ZeroZeroPoint;
    public Counter MagicPoseCounterForCharacterSelect = null;
    public float TimeRemainingToNotCountMagicPoseCounterForCharacterSelect = 0f;
    public bool CasterSpeedCanBeAddedToSpellSpeedIfStraightShotSpell = false;
    public bool CasterSpeedCanBeAddedToSpellSpeedIfPatternSpell = true;
    public bool CanFlipImageBasedOnFacing = true;
    /// <summary>
    /// A static array of ten list slots shared by every instance. Each slot starts null, so a slot
    /// must be given a list before anything is added to it.
    /// </summary>
    public static List<GameEntityType>[] AllNPCTypesByTimePeriod = new List<GameEntityType>[10];
    /// <summary>
    /// Same shape as the array above: ten static slots, each null until assigned.
    /// </summary>
    public static List<GameEntityType>[] RescuableNPCTypesByTimePeriod = new List<GameEntityType>[10];
    /// <summary>
    /// A single static list shared across all instances; unlike the arrays above, it exists from
    /// the start.
    /// </summary>
    public static List<GameEntityType> AllNPCTypesRegardlessOfTimePeriod = new List<GameEntityType>();
    public bool HasAnyMeleeAttack = false;
    public bool HasAnyRangedAttack = false;
    public bool FloatsInWater = false;
    public bool CanBeChosenForNPCRescueIfNPC = true;
    public bool CanStillMoveDuringFreezeAndShakeTime = false;
    public bool IsImmuneToBeingWindblown = false;
    public int SlowingWhenInContactWithTypeBuffer = 30;
    public GameEntityType SlowingWhenInContactWithType = GameEntityType.None;
    public float SlowsAllCharactersInContactWithThisByAmount = -1f;
    /// <summary>
    /// Null by default, so code reading it has to handle a missing list.
    /// </summary>
    public List<BehaviorPattern> BehaviorPatterns = null;
    /// <summary>
    /// Two ints on one line; the default range runs from 4 up to 7.
    /// </summary>
    public int MinHeightInSkyToShootFor = 4, MaxHeightInSkyToShootFor = 7;
    public float MultiplierForWindstormDamage = 1f;
    public float MaxFlyingTimeBeforeOnePositionIsDifferent = 0.1f;
    public float MaxFlyingTimeBeforeBothPositionIsDifferent = 0.5f;
    public bool CutsThroughDamageReductionWeakspots = false;
    public bool CleavesOnCollisionWithEntityOnly = false;
    public bool ExplodesOnCollisionWithEntityOnly = false;
    public bool AllowCollisionsWithEntityEvenIfExplosiveOrCleaving = false;
    public bool HasEmptyMainImage = false;
    public bool ShouldAlwaysBeInvincible = false;
    public bool DrawsItemIconIfContainsOnlyOne = false;
    /// <summary>
    /// Both radii start at 0, alongside an intensity of 0 on the next line.
    /// </summary>
    public int ExplosionRadius = 0, ExplosionHalfRadius = 0;
    public float ExplosionIntensity = 0f;
    public Ability AbilityToApplyOnExplosion = null;
    public Ability AbilityToApplyOnCleave = null;
    public bool IsNeverConsideredCreatedByAnotherEntity = false;
    public bool IsPowerfulCleavingShot = false;
    public int MaxPathingDistance = 20;
    public float ScaleToSizeDownToFromMiniature = 0.5f;
    public bool RevealsTheMinimap = false;
    public string[] HitDamageSoundEffects = null;
    public MusicType BossMusicType = MusicType.None;
    public GameImage SpecialImageToUseOnMinimap = null;
    public bool SpecialImageToUseOnMinimapRequiresExplored = true;
    public MonsterSpawnerType MonsterSpawnerType = global::MonsterSpawnerType.None;
    public bool IsMonsterSpawnerThatIsImmuneToSuppression = false;
    public bool IsImmuneToBonusMoveSpeedMultipliers = false;
    /// <summary>
    /// Together with the maximum below, this gives a default band of 0.8 to 1.2 around a multiplier
    /// of 1.
    /// </summary>
    public float MinimumMonsterSpeedMultiplier = 0.8f;
    public float MaximumMonsterSpeedMultiplier = 1.2f;
    public float AllowsAnyTargetAngleWhenMovementSpeedBelow = -1f;
    public float MaximumHomingRadiansChangePerSecond = 0f;
    public float IncreasedMaximumHomingRadiansChangePerSecond = 0f;
    public float SecondsToReachIncreasedMaximumHomingRadiansFromTurning = 0f;
    public float SecondsRemainingForPoorAngularTurnAfterHit = 0f;
    public bool NeverSwitchesChaseTarget = false;
    public bool UsePoorAngularTurnAfterRangedAttacks = false;
    public int UsePoorAngularTurnAfterGetsWithinDistanceOfPursuer = -1;
    public float LaunchNoRangedAttacksWhenSpeedIsLessThan = -1f;
    public bool TimeToLiveIsShortenedByRemainingStationaryIfSpell = true;
    public int NumberToSeedWhenMiniBoss = 1;
    public string SoundEffectOnMelee = "";
    /// <summary>
    /// The two subdirectory names default to `VillainPart1` and `VillainPart2`, joined by the
    /// single-space separator on the next line.
    /// </summary>
    public string FirstNameSubdirectory = "VillainPart1", LastNameSubdirectory = "VillainPart2";
    public string BaseSeparatorBetweenFirstAndLastName = " ";
    public bool ShouldOnlyHaveFirstNames = false;
    /// <summary>
    /// Three ints share this declaration; only the acceleration starts non-zero, at 2400, matching
    /// the float maximum rate below.
    /// </summary>
    public int SecondaryGravityFixedRate = 0, PersonalGravityFixedRate = 0, PersonalGravityAcceleration = 2400;
    public float PersonalGravityMaxRate = 2400;
    /// <summary>
    /// The four flying options are private, so code outside the class cannot set them directly.
    /// </summary>
    private bool canFlyAllTheTime = false;
    private bool canFlyOnlyWhenTouchingAtLeastOneBackgroundTile = false;
    private bool canFlyOnlyWhenAdjacentToAtLeastOneSolidGroundTileNotBelowIt = false;
    private bool cannotFlyWhenOnGround = false;
    public bool AllMovementDegradesWhenStandingOnSolidGround = false;
    public float YMovementDegradation = 0f;
    public float YMovementDegradationAdditionalAfterHasEverTouchedGround = 0f;
    public float MovementDegradationOnCleave = 0f;
    public int YOffsetOnSummon = 0;
    public float PersonalWindblownAcceleration = 4000f;
    public bool IsImmuneToWindstorms = false;
    public TimePeriod LimitedToTimePeriod = TimePeriod.None;
    public DialogueType[] AvailableDialogueTypes = null;
    public int ColdResistance = 0, HeatResistance = 0;
    public bool CounterAttacksWithMeleeWhenTakesDamage = false;
    public AbilityType CounterattackAbilityType = AbilityType.None;
    public bool IsImmuneToLava = false;
    public bool IsStandardSizeHuman = false;
    public bool IntentionallyHasNoDropsDefined = false;
    public bool IsFemale = false;
    /// <summary>
    /// A private companion flag for `IsFemale`, starting false, which records separately whether a
    /// value has been set.
    /// </summary>
    private bool hasGenderBeenSet = false;
    public bool MustBeEncounteredInNativeAreaBeforeCanSeedInAllMonstersArea = false;
    public int NumberOfTilesExtraCheckingForFallingAvoidance = 3, NumberOfTilesHighToCheckForCanJump = 0;
    public float MinimumJumpRate = 0f, MaximumJumpRate = 0f, MaximumElapsedJumpTime = 0f, JumpAcceleration = 0f;
    public float MovementAcceleration = 0f, MovementDeceleration = 0f;
    /// <summary>
    /// The slowing threshold defaults to 100000000, which is far above the other movement defaults
    /// in this file.
    /// </summary>
    public float MovementAccelerationAfterSlowingPoint = 0f, MovementAccelerationSlowsAfter = 100000000f;
    public float MovementConsideredAWalkBefore = 0f;
    public float MaximumMovementRate = 0f;
    public float OverridingDYYMovementMultiplier = 1f;
    public bool IsOkayUsingReallyLowAndOddAcceleration = false;
    public bool MirrorsPositionChangesOfCreatedBy = false;
    public bool MirrorsPositionChangesOfCreatedByAddsThirdOnHorizontal = false;
    public bool SkipCountingYMovementsIntoRemainingDistanceToLive = false;
    public float OverridingActionSoftFocusRotationSpeed = 0f;
    public bool TimeToLiveExpiresWhenHasReturnedToCreator = false;
    public bool ShowTimeToLive = false;
    public int VerticalOffsetForShowingTimeToLive = 0;
    public float NoTargetingUntilTimeToLiveLessThan = -1f;
    public float InvincibleUntilTimeToLiveLessThan = -1f;
    public float StartingTimeToLive = -1f;
    public bool TimeToLiveDoesNotCountDownUntilGroundHasBeenTouched = false;
    public int DiesWhenThereAreAtLeastThisManyWithSameCreatorAsMeAndNewerThanMe = 0;
    public bool IsAllowedToHaveBlankRemainingDistanceToLive = false;
    /// <summary>
    /// Declared as a double, unlike the float time-to-live values around it; it starts at -1.
    /// </summary>
    public double StartingRemainingDistanceToLive = -1;
    public bool IsAllowedToHaveRemainingDistanceToLiveNoMatterWhat = false;
    public float StartingOverridingAttackPower = -1f;
    public bool StartingOutIsJumpDisabled = false;
    public float OffensiveValuesMultiplier = -1f;
    public bool CanMakeAbruptTurnsWhileFlying = false;
    public bool CanBeTargetedByMonsters = false;
    public bool TurnsTowardFiringTarget = false;
    public int KnockbackRateResistance = 2400;
    public bool IsStoppedFromMovingByActionStances = true;
    public bool IsStoppedFromMovingByTelegraphing = true;
    public float AmountOfTimeBetweenDoubleJumpsIfMonster = 0.4f;
    public bool TurnsAroundWhenOffSideOfGroundLevelChunk = false, TurnsAroundOverrideWhenOffSideOfGroundLevelChunk = false;
    public bool BouncesWhenMovingHorizontally = false;
    public bool BouncesAllTheTime = false;
    public float AmountOfTimeToRichochetUpwardOffGroundAfterTouching = -1f;
    public float SpeedAtWhichToRichochetUpwardOffGroundAfterTouching = -1f;
    public int JumpsWhenChasingHigherTargetThatIsWithinDistance = 0;
    public bool ShouldShowOblivionCrystal = false;
    public int AngleToRotateWhenOnAngledSurface = 20;
    /// <summary>
    /// Starts as `NotSet` and is private.
    /// </summary>
    private EntityMultiplayerModelType multiplayerModelType = EntityMultiplayerModelType.NotSet;
    public bool HasNoBehaviorPatterns = false;
    public OngoingConditionType OutOfControlCondition = OngoingConditionType.None;
    public float AimingRotationSpeed = 0f;
    public float AmountOfTimeMustBeOnSolidGroundBeforeJumping = 0f;
    public bool StupidlyDoesNotCareAboutLavaAvoidanceButThatsOkay = false;
    public bool CanOnlyChangeFacingOnceAfterDeserializationFromDisk = false;
    public float ForwardMovementSpeedMultiplier = 1f, BackwardMovementSpeedMultiplier = 1f;
    public GameEntityType MetamorphosesIntoOnDeath = GameEntityType.None;
    public bool OnlyMetamorphOnDeathIfControlledByPlayer = false;
    public bool StopsFlyingIfMaxMovementSpeedReducedToZero = false;
    /// <summary>
    /// Three sine-wave values on one line, all starting at 0.
    /// </summary>
    public float SineWaveDisplacementAtMaximumTimeToLive = 0f, AdditionalSineWaveDisplacementAtNoRemainingTimeToLive = 0f, SineWaveDisplacementPeriod = 0f;
    public GameEntityType UsesSpecialAbilityOnTouchingThisEntityType = GameEntityType.None;
    public AbilityType SpecialAbilityTypeForTouchingSpecialEntityType = AbilityType.None;
    public float DoesNotCheckForTouchSpecialAbilityUntilTimeToLiveLessThan = 0f;
    public bool DoNotDieWhenTimeToLiveExpires = false;
    public bool CanUseMeleeAgainstSpells = false;
    public bool IsInvisibleIfAnotherUnitWithThisFlagExistsTowardTheParentNode = false;
    public bool IsInvincibleIfAnotherUnitWithThisFlagExistsToTheRight = false, IsInvincibleIfAnotherUnitWithThisFlagExistsToTheLeft = false;
    public GameEntityType[] RemoveTheseTypesFromTheBagIfThisIsSeededInABossGang = null;
    public bool IsImmuneToGravity = false;
    /// <summary>
    /// An int percent floor that defaults to -1000.
    /// </summary>
    public int MinimumNegativeMoveSpeedMultiplierPercentFromOngoingConditions = -1000;
    public float HealthDropQuantityMultiplier = 1f;
    public bool PassesSoftOutlineTypeToParent = false;
    public bool AllowedInInteriorBossRoomsEvenWhenNotAllowedInInteriors = false;
    public bool DrawsUpArrowIfOffTopOfScreen = false;
    public int DiesIfThisFarBelowTheLowestPlayer = 0;
    public SpellCaliber Caliber = SpellCaliber.Normal;
    public float FlashesWhenTimeToLiveLessThan = 0f;
    public bool TimeToLiveDoesNotCountDownIfMoving = false;
    public bool DeathShrapnelOnlyOccursIfTimeToLiveIsZero = false;
    public GameImage[] PortraitImages = null;

    /// <summary>
    /// A single static list shared by all instances, so any use of it is shared across every entity
    /// type.
    /// </summary>
    private static List<BehaviorPattern> workingBehaviorPatterns = new List<BehaviorPattern>();
    /// <summary>
    /// Static and readonly: one list instance reused by every caller. Its contents persist between
    /// uses unless they are cleared.
    /// </summary>
    private static readonly List<string> RandomNameTempList = new List<string>();
}

/// <summary>
/// Stores animation frames for one entity type, grouped by stance. Also carries shared playback
/// settings such as speed and shader.
/// </summary>
public class ActorImageSet
{
    /// <summary>
    /// Used only in the debug messages that `SetImage` writes when a stance has no frame array.
    /// </summary>
    private GameEntityType EntityType;
    /// <summary>
    /// A single value for the whole set; each call to `SetNumberOfAnimationFramesForStance`
    /// overwrites it, so the last stance configured decides it.
    /// </summary>
    public float AnimationSpeed = 1f;
    public ShaderType Shader = ShaderType.Normal;
    public bool InvertsOnMissingOppositeSet = true;
    public bool IsUsingNewStyleCharacterAnimations = false;
    /// <summary>
    /// One slot per stance, indexed by `(int)Stance`. A null slot means that stance was never set
    /// up.
    /// </summary>
    private GameImageSet[] mainImagesByStanceAndFrame;

    /// <summary>
    /// Allocates seven empty stance slots; any stance whose integer value is 7 or more would fall
    /// outside the array when indexed.
    /// </summary>
    public ActorImageSet(GameEntityType EntityType)
    {
        this.EntityType = EntityType;
        this.mainImagesByStanceAndFrame = new GameImageSet[7];
    }

    public void SetStanceDataFromArray(ActorImageStance Stance, int MainImageSize, int[] FrameArray, float AnimationSpeed, bool CountsUpAndDown, GameImage DictionaryImage)
    {
        this.SetNumberOfAnimationFramesForStance(Stance, FrameArray.Length, AnimationSpeed, CountsUpAndDown);
        for (int I = 0; I < FrameArray.Length; I++)
            this.SetImage(Stance, I, new GameImageIndexer(DictionaryImage, MainImageSize, FrameArray[I]));
    }

    /// <summary>
    /// Creates a stance's frame array exactly once. A second call for the same stance throws rather
    /// than silently replacing frames already stored.
    /// </summary>
    public void SetNumberOfAnimationFramesForStance(ActorImageStance Stance, int Frames, float AnimationSpeed, bool CountsUpAndDown)
    {
        if (this.mainImagesByStanceAndFrame[(int)Stance] != null)
            throw new Exception("SetNumberOfAnimationFramesForStance(Main): called when already have an array for " + Stance);
        // Set before the array is created, so a call that throws above leaves the speed unchanged.
        this.AnimationSpeed = AnimationSpeed;
        this.mainImagesByStanceAndFrame[(int)Stance] = new GameImageSet(Frames, CountsUpAndDown);
    }

    /// <summary>
    /// Changes the flag on every stance already created; stances set up later keep whatever value
    /// they are given then.
    /// </summary>
    public void SetCountsUpAndDown(bool CountsUpAndDown)
    {
        for (int I = 0; I < this.mainImagesByStanceAndFrame.Length; I++)
        {
            GameImageSet Set = this.mainImagesByStanceAndFrame[I];
            if (Set == null)
                continue;
            Set.CountsUpAndDown = CountsUpAndDown;
        }
    }

    /// <summary>
    /// Stores one frame. If the stance was never created, it logs and returns without storing
    /// anything. `FrameIndex` is not checked, so it must lie between 0 and the frame count minus
    /// one, or the array access throws.
    /// </summary>
    public void SetImage(ActorImageStance Stance, int FrameIndex, IGameImage MainImage)
    {
        GameImageSet Set = this.mainImagesByStanceAndFrame[(int)Stance];
        if (Set == null || Set.Images == null)
        {
            ZenmevelDebugging.ZenmevelDebugLog("Missing images array for stance" + Stance + " for " + this.EntityType, Verbosity.Displayed);
            return;
        }
        Set.Images[FrameIndex] = MainImage;
    }

    /// <summary>
    /// Assigns the same image to every frame from start to end, both ends included. For example, 0
    /// and 1 fill two frames. The same missing-stance logging applies, and both bounds must be
    /// valid indexes.
    /// </summary>
    public void SetImage(ActorImageStance Stance, int StartFrameIndex, int EndFrameIndex, IGameImage MainImage)
    {
        GameImageSet Set = this.mainImagesByStanceAndFrame[(int)Stance];
        if (Set == null || Set.Images == null)
        {
            ZenmevelDebugging.ZenmevelDebugLog("Missing images array for stance" + Stance + " for " + this.EntityType, Verbosity.Displayed);
            return;
        }
        for (int I = StartFrameIndex; I <= EndFrameIndex; I++)
            Set.Images[I] = MainImage;
    }

    /// <summary>
    /// Gives six stances two identical frames at speed 15, so the actor shows one still image
    /// whatever it does. This must run on a set where none of these six stances exists yet;
    /// otherwise the first repeated stance throws, leaving the set partly built.
    /// </summary>
    public void SetSingleImageToUseForEverything(IGameImage MainImage)
    {
        float Speed = 15f;
        int Frames = 2;
        this.SetNumberOfAnimationFramesForStance(ActorImageStance.Standing, Frames, Speed, false);
        // `Frames - 1` makes the inclusive range 0..1, which covers both frames just created.
        this.SetImage(ActorImageStance.Standing, 0, Frames - 1, MainImage);
        this.SetNumberOfAnimationFramesForStance(ActorImageStance.Jump, Frames, Speed, false);
        this.SetImage(ActorImageStance.Jump, 0, Frames - 1, MainImage);
        this.SetNumberOfAnimationFramesForStance(ActorImageStance.Walk, Frames, Speed, false);
        this.SetImage(ActorImageStance.Walk, 0, Frames - 1, MainImage);
        this.SetNumberOfAnimationFramesForStance(ActorImageStance.Run, Frames, Speed, false);
        this.SetImage(ActorImageStance.Run, 0, Frames - 1, MainImage);
        this.SetNumberOfAnimationFramesForStance(ActorImageStance.Magic, Frames, Speed, false);
        this.SetImage(ActorImageStance.Magic, 0, Frames - 1, MainImage);
        this.SetNumberOfAnimationFramesForStance(ActorImageStance.Fall, Frames, Speed, false);
        this.SetImage(ActorImageStance.Fall, 0, Frames - 1, MainImage);
    }

    /// <summary>
    /// Returns null when the stance is missing or has zero frames. Otherwise it clamps the index
    /// into range instead of failing. For example, with 3 frames, index 5 returns frame 2 and -1
    /// returns frame 0. A frame slot that was never filled still comes back as null.
    /// </summary>
    public IGameImage GetActorMainImage(ActorImageStance Stance, int FrameIndex)
    {
        GameImageSet Set = this.GetImageArray(Stance);
        if (Set == null || Set.Images == null || Set.Images.Length == 0)
            return null;
        if (FrameIndex >= Set.Images.Length)
            FrameIndex = Set.Images.Length - 1;
        if (FrameIndex < 0)
            FrameIndex = 0;
        return Set.Images[FrameIndex];
    }

    /// <summary>
    /// Returns the stored set itself, so changes made to it show up in this actor set; the result
    /// is null for a stance never created.
    /// </summary>
    public GameImageSet GetImageArray(ActorImageStance Stance)
    {
        return this.mainImagesByStanceAndFrame[(int)Stance];
    }

    /// <summary>
    /// Walks every created stance and asks each non-null frame to load, skipping empty slots. An
    /// image shared by several frames is asked once per frame.
    /// </summary>
    public void PreloadAllImages()
    {
        for (int I = 0; I < this.mainImagesByStanceAndFrame.Length; I++)
        {
            GameImageSet Set = this.mainImagesByStanceAndFrame[I];
            if (Set == null || Set.Images == null)
                continue;
            for (int C = 0; C < Set.Images.Length; C++)
            {
                IGameImage Image = Set.Images[C];
                if (Image == null)
                    continue;
                Image.CheckIfNeedsToLoad();
            }
        }

    }

    /// <summary>
    /// Mirrors the preload pass, unloading the texture of each non-null frame in every created
    /// stance.
    /// </summary>
    public void UnloadAllImages()
    {
        for (int I = 0; I < this.mainImagesByStanceAndFrame.Length; I++)
        {
            GameImageSet Set = this.mainImagesByStanceAndFrame[I];
            if (Set == null || Set.Images == null)
                continue;
            for (int C = 0; C < Set.Images.Length; C++)
            {
                IGameImage Image = Set.Images[C];
                if (Image == null)
                    continue;
                Image.UnloadTexture();
            }
        }
    }
}

/// <summary>
/// A fixed-size frame array paired with one playback flag. Its length is set once in the
/// constructor.
/// </summary>
public class GameImageSet
{
    public IGameImage[] Images;
    public bool CountsUpAndDown = false;

    /// <summary>
    /// Every entry in `Images` starts null until `SetImage` fills it. A negative `MaxFrames` makes
    /// the array allocation throw.
    /// </summary>
    public GameImageSet(int MaxFrames, bool CountsUpAndDown)
    {
        this.Images = new IGameImage[MaxFrames];
        this.CountsUpAndDown = CountsUpAndDown;
    }
}
