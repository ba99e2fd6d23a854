/*
 * Keeps the mutable state of one actor entity as public fields that other code reads and writes
 * directly: movement rates and modifiers, ground contact and jumping, facing and stance, life and
 * combat timers, and AI targeting. Its few methods work only on these fields. SetFacing throttles
 * turns through TimeSinceLastFacingChange, and SetDuckingStance derives Stance from IsDucking.
 * FindShortestPathBetweenTilesNonSim rebuilds PathToTargetEntity with a breadth-first search over
 * the actor's current chunk. The nested Scaler moves a value toward a target at a per-second rate
 * scaled by the game's frame delta, and flags when it arrives.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The per-instance state of an actor (GameEntity.ActorInstanceSubData): movement, facing and
/// stance, jumping, AI, telegraphing, cooldowns, spell bonuses and what each client was last sent.
/// </summary>
public class GameEntityInstanceActorSubData
{
    /// <summary>
    /// A scale that grows a soft outline to a target and then reports that it has finished.
    /// </summary>
    public class Scaler
    {
        /// <summary>
        /// Starts at 0, so with the default target and rate it grows from 0 to 1 over one second of
        /// game time.
        /// </summary>
        public float CurrentScale;
        public float TargetScale = 1f;
        public float ScalePerSecond = 1f;
        public bool HasFinished;

        /// <summary>
        /// Each call adds ScalePerSecond times the frame delta, so a rate of 2 over a 0.1 s frame
        /// adds 0.2. The sign of the rate decides which side of TargetScale counts as arrival, and
        /// overshoot is clamped: from 0.9, a 0.2 step reaches 1.1, snaps to 1 and sets HasFinished.
        /// A rate of exactly 0 counts as growing, so it finishes only if the scale already sits at
        /// or above the target. HasFinished is never cleared here, so a reused Scaler needs it
        /// reset by the caller.
        /// </summary>
        public void Update()
        {
            CurrentScale += ScalePerSecond * Game.Instance.GameDeltaTime;
            if ( ( ScalePerSecond >= 0f && CurrentScale >= TargetScale ) || ( ScalePerSecond < 0f && CurrentScale <= TargetScale ) )
            {
                CurrentScale = TargetScale;
                HasFinished = true;
            }
        }
    }

    /// <summary>
    /// Non-player actors turn round no more often than this.
    /// </summary>
    private const float MinimumSecondsBetweenFacingChanges = 0.25f;

    public readonly GameEntity Entity;

    #region Movement
    public float CurrentMovementRateX;
    public float CurrentMovementRateY;
    public float TargetMovementDeltaX;
    public float TargetMovementDeltaY;
    public bool IsOverridingZeroTargetMovementDeltaY;
    public float WindblownRate;
    public float KnockbackRate;
    public float KnockbackAngle;
    public float CurrentCalculatedSpeedModifier = 1f;
    public int BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions = 100;
    public int BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions = 100;
    public int BonusPositiveMoveSpeedMultiplierPercentFromPermanentSources = 100;
    public int BonusNegativeMoveSpeedMultiplierPercentFromPermanentSources = 100;
    public bool IsMovingOfOwnFreeWill;
    public double LastMovedXAdjusted;
    public double LastMovedYAdjusted;
    public double LastMovedXUnadjusted;
    public double LastMovedYUnadjusted;
    public float LastNonZeroMovedX;
    public float LastNonZeroMovedY;
    public ZenmevelPoint PriorLocation;
    public ZenmevelDoublePoint PriorLocationF;
    public ZenmevelPoint FirstSimmedPointThisSession;
    public int LastXPosition;
    public float AmountOfTimeAtLastXPosition;
    public int XPositionFromWhichAbsoluteTimeDifferenceIsChecked;
    public float AbsoluteTimeSinceXWasDifferent;
    public float TimeHasBeenStationary;
    public bool IsCurrentlyTrappedInInvalidPosition;
    public int PointHasBeenFallingSince = -1;
    public Queue<SmoothingQueueData> SmoothingQueue;
    public float OriginalDXForSineMovementCalculation;
    public float OriginalDYForSineMovementCalculation;
    public float SecondsRemainingForPoorAngularTurn;
    public float SecondsDuringCurrentMaximumAngularTurn;
    public float OverridingMaximumHomingRadiansChangePerSecond;
    public bool IsCurrentlyHoming;
    public float AmountOfTimeInCurrentRichochet;
    public bool IsFallingAndJumpingCurrentlyDisabledByAnotherEntitysGravityWell;
    #endregion

    #region Ground and jumping
    public bool IsStandingOnSolidGround;
    public bool IsStandingOnSolidGroundNoTopSolidAllowed;
    public bool WasLastStandingOnSolidGround;
    public bool HasEverTouchedGround;
    public bool HasTouchedGroundSinceLastSecondaryJump;
    public float SecondsHasBeenTouchingSolidGround;
    public float ElapsedJumpTimeThisJump;
    public int NumberOfJumpsUsed;
    public bool IsDucking;
    #endregion

    #region Facing, stance and display
    public ActorFacingDirection Facing = ActorFacingDirection.East;
    /// <summary>
    /// Starts far above the 0.25 s threshold, so the first unforced SetFacing is never throttled.
    /// </summary>
    public float TimeSinceLastFacingChange = 1000f;
    public ActorImageStance Stance = ActorImageStance.Standing;
    public ActorImageStance PriorStance = ActorImageStance.Standing;
    public Counter[] AnimationCounters;
    public int CurrentAnimationIndex;
    public int CurrentMaxAnimationIndex;
    public ActorImageStance SoftOutlineStance = ActorImageStance.Standing;
    public Scaler SoftOutlineScaler;
    public float SoftOutlineRotation;
    public float SoftOutlineRotationSpeed;
    public float CurrentRotationFromStandingOnAngledSurface;
    public float CurrentRotationFromBeingWallCrawler;
    public float CurrentRotationFromTargetMovementDegrees;
    public float AmountToOffsetImagesAndShrinkHeightY;
    public float CurrentNighttimeAlpha = 1f;
    public bool ShouldSkipRendering;
    public string MessageToShow = "";
    public WallCrawlerFacing WallCrawlerFacing = WallCrawlerFacing.None;
    public FourDirection WallCrawlerBaseDirection = FourDirection.Length;
    public DisplaySideType LastWallCrawlerAngle = DisplaySideType.None;
    #endregion

    #region Life, spawning and combat
    public float TimeToLive;
    public float TimeLeftBeforeAppearing;
    public GameEntity EntityToAppearNextToWhenTimeLeftBeforeAppearingExpires;
    public double RemainingDistanceToLive;
    public int OverridingLevel;
    public int SpawnedAtTileRow = -1;
    public int SpawnedAtTileCol = -1;
    public bool IsInvincibleThisFrame;
    public DateTime LastBlockedSpellWhenNotTelegraphing = DateTime.MinValue;
    public List<RefPair<long, float>> GameEntityIDsDamageCooldowns;
    public List<CooldownListEntry> Cooldowns;
    public List<OngoingConditionType> ProjectileModifiers;
    public int ConcentrationBonusToThisSpell;
    public int CaliberPercentModifierForThisSpell;
    public float LocalCaliberDamageTakenBySpell;
    public int ChargeLevel;
    public float TimeSinceLastLocationalDamageCheck;
    public ZenmevelPoint LastKnownPositionOfCreator = ZenmevelPoint.ZeroZeroPoint;
    #endregion

    #region AI
    public BehaviorPattern aiCurrentBehavior;
    public float aiTotalTimeSinceCurrentBehaviorWasDifferent;
    public MonsterAIType LastMonsterAIType;
    public GameEntity PursuingTarget;
    public GameEntity FiringAtTarget;
    public bool IsLockedOntoChaseTargetUntilWeDie;
    public bool HaveFacedChaseTarget;
    public float TimePursuingEnemyHasBeenOutOfSight;
    public List<Tile> PathToTargetEntity;
    public float TimeSinceLastPathToTargetEntityCheck;
    public ZenmevelPoint aiWanderPoint = ZenmevelPoint.ZeroZeroPoint;
    public float aiTimeRemainingBeforePickNextWanderPoint;
    public bool aiIsLeapingRecklessly;
    public bool aiNonMovementSettingMelee_MayDoCheckMoveUntilActuallyMoves;
    public AbilityType IsTelegraphingForAbilityType = AbilityType.None;
    public float RemainingTelegraphingTime;
    public long ProvisionalTargetOfTelegraphedAbility = -1;
    #endregion

    public List<EntityClientUpdateStatusEntry> UpdateStatusEntries;

    public GameEntityInstanceActorSubData( GameEntity Entity )
    {
        this.Entity = Entity;
    }

    /// <summary>
    /// True while walking or running.
    /// </summary>
    public bool IsMovingStance
    {
        get { return Stance == ActorImageStance.Walk || Stance == ActorImageStance.Run; }
    }

    /// <summary>
    /// -1 when aiming or moving up, 1 when down, 0 when neither.
    /// </summary>
    public int CalculateTargetYDirection()
    {
        if ( TargetMovementDeltaY < 0f ) return -1;
        if ( TargetMovementDeltaY > 0f ) return 1;
        return 0;
    }

    /// <summary>
    /// Turns the actor. Unless forced, an actor that is not a player turns at most once per
    /// MinimumSecondsBetweenFacingChanges, so it does not flicker back and forth.
    /// </summary>
    public void SetFacing( ActorFacingDirection NewFacing, bool Force = false )
    {
        // Checked before the throttle, so asking for the current facing never resets the timer,
        // even when forced.
        if ( Facing == NewFacing ) return;
        // A change refused here is dropped, not queued: at 0.1 s since the last turn, an unforced
        // request is simply ignored.
        if ( !Force && TimeSinceLastFacingChange < MinimumSecondsBetweenFacingChanges ) return;
        Facing = NewFacing;
        // Restarts the throttle window that the check above measures against.
        TimeSinceLastFacingChange = 0f;
    }

    /// <summary>
    /// Puts the stance back to ducking or standing, whichever the actor is doing.
    /// </summary>
    public void SetDuckingStance()
    {
        // Only DuckHold or Standing can result, so a walking or running stance is overwritten.
        Stance = IsDucking ? ActorImageStance.DuckHold : ActorImageStance.Standing;
    }

    public void SetAIWanderPoint( GameEntity Self, ZenmevelPoint Point )
    {
        aiWanderPoint = Point;
    }

    /// <summary>
    /// Fills PathToTargetEntity with the tiles from Start to End (Start excluded), searching
    /// breadth-first through tiles the actor would not collide with; empty when there is no way.
    /// </summary>
    public void FindShortestPathBetweenTilesNonSim( Tile Start, Tile End, GameEntity Self, GameEntity Target )
    {
        // The list is created on first use, then reused and cleared on every call, so callers see
        // an empty list whenever no path is produced.
        if ( PathToTargetEntity == null ) PathToTargetEntity = new List<Tile>();
        PathToTargetEntity.Clear();
        // Trivial or impossible requests return with the empty list. Coordinates come from Self's
        // current chunk, so the search never leaves that chunk.
        if ( Start == null || End == null || Start == End || Self.CurrentChunk == null ) return;
        Chunk chunk = Self.CurrentChunk;
        Dictionary<Tile, Tile> cameFrom = new Dictionary<Tile, Tile>();
        Queue<Tile> open = new Queue<Tile>();
        // cameFrom serves as both the visited set and the parent map; Start maps to null, which
        // ends the walk back below.
        cameFrom[Start] = null;
        open.Enqueue( Start );
        // Computed once and reused for every neighbour test.
        PlayerCollisionType playerCollisionType = Self.CalculatePlayerCollisionType();
        bool found = false;
        while ( open.Count > 0 && !found )
        {
            Tile current = open.Dequeue();
            for ( int d = 0; d < 4; d++ )
            {
                // d = 0 and 1 step the column by +1 and -1, and d = 2 and 3 step the row by +1 and
                // -1, giving four orthogonal neighbours and no diagonals.
                int col = current.ColumnInChunk + ( d == 0 ? 1 : d == 1 ? -1 : 0 );
                int row = current.RowInChunk + ( d == 2 ? 1 : d == 3 ? -1 : 0 );
                Tile next = chunk.GetTileAtTileCoordinate( col, row );
                // A null tile lies outside the chunk. Skipping tiles already in cameFrom means
                // each tile is enqueued at most once.
                if ( next == null || cameFrom.ContainsKey( next ) ) continue;
                // End is exempt from the collision test, so a path can reach a target standing on
                // a tile the actor would collide with.
                if ( next != End && next.GetBasicWouldEntityCollideWithLayers( Self.TypeData.CollisionProfile, playerCollisionType, false ) ) continue;
                cameFrom[next] = current;
                // Breadth-first order means the first time End is reached is by a route with the
                // fewest steps, so the search stops there.
                if ( next == End )
                {
                    found = true;
                    break;
                }
                open.Enqueue( next );
            }
        }
        if ( !found ) return;
        // Walks parents back from End and inserts each at the front, so the list runs from the
        // first step after Start to End. With Start A, B, End C: C's parent is B and B's parent is
        // A, giving [B, C].
        for ( Tile step = End; step != null && step != Start; step = cameFrom[step] )
            PathToTargetEntity.Insert( 0, step );
    }
}
