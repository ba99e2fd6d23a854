/// <summary>
/// Holds one monster behaviour setup: an AI type, melee and ranged abilities with their power
/// values, pursuit and firing ranges, level and health-percentage bounds, and speed, cooldown and
/// wander tuning. Instances come only from the static factories or Copy, since the constructor is
/// private. The chained setters each return the same object, so a pattern can be refined in one
/// expression. FinishSetup takes the owning entity's type data and puts the range fields into a
/// consistent order, so setters called after it can undo that order. It may also write melee or
/// ranged flags into the shared ability entries.
/// </summary>
public class BehaviorPattern {
    public MonsterAIType AIType_DoNotReferenceDirectly;

    #region Members
    public int PrecalculatedIndex = -1;
    public float MovementSpeedModifier = 1f;
    /// <summary>
    /// Both power values stay -1 unless a factory supplies them; for example CreateMelee leaves
    /// RangedAttackPower at -1 and CreateRanged leaves MeleeAttackPower at -1.
    /// </summary>
    public float RangedAttackPower = -1f;
    public float MeleeAttackPower = -1f;
    public float CooldownModifier = 1f;
    public float TargetScaleSim = 1f;
    /// <summary>
    /// Wander interval bounds default to 8 and 20; the two-argument SetCooldownMultiplier overload
    /// is the only setter here that changes them.
    /// </summary>
    public float MinimumTimeBetweenWanderPointChanges = 8;
    public float MaximumTimeBetweenWanderPointChanges = 20;
    /// <summary>
    /// These hold entries taken from AbilityTypeData.Lookup and stay null when the factory used
    /// does not set them; FinishSetup tests each one for null before touching it.
    /// </summary>
    public AbilityTypeData RangedAttackAboveHalfHealth = null;
    public AbilityTypeData RangedAttackBelowHalfHealth = null;
    public AbilityTypeData MeleeAttack = null;
    /// <summary>
    /// Level and health-percentage bounds default to -1; here only their setters and Copy touch
    /// them.
    /// </summary>
    public int MinimumLevel = -1;
    public int MaximumLevel = -1;
    public int MinimumHealthPercentage = -1;
    public int MaximumHealthPercentage = -1;
    public bool StaysOnThisPatternUntilInvalid = false;
    /// <summary>
    /// Ranges start at 0, and FinishSetup treats a firing range of 0 or less as unset and may fill
    /// it from the matching pursuit start range.
    /// </summary>
    public int RangedFiringRange = 0, RangedFiringRangeWhenDamaged = 0;
    public int PursuitStartRange = 0, PursuitStopRange = 0;
    public int PursuitStartRangeWhenDamaged = 0, PursuitStopRangeWhenDamaged = 0;
    public GameEntityType ChangesIntoForm = GameEntityType.None;
    #endregion

    #region Constructors
    /// <summary>
    /// Private, so every instance comes from one of the Create factories or from Copy.
    /// </summary>
    private BehaviorPattern() { }
    /// <summary>
    /// Sets only the AI type, so all three abilities stay null and both powers remain -1.
    /// </summary>
    public static BehaviorPattern CreateAITypeOnly(MonsterAIType AIType) {
        return new BehaviorPattern() { AIType_DoNotReferenceDirectly = AIType };
    }
    /// <summary>
    /// The one ranged ability fills both health bands, so above and below half health refer to the
    /// same entry. The enum is cast to int to index Lookup directly, so the value must fall inside
    /// that array.
    /// </summary>
    public static BehaviorPattern CreateRanged(MonsterAIType AIType, AbilityType RangedAttack, float RangedAttackPower) {
        BehaviorPattern b = new BehaviorPattern();
        b.AIType_DoNotReferenceDirectly = AIType;
        b.RangedAttackAboveHalfHealth = AbilityTypeData.Lookup[(int)RangedAttack];
        b.RangedAttackBelowHalfHealth = b.RangedAttackAboveHalfHealth;
        b.RangedAttackPower = RangedAttackPower;
        return b;
    }
    /// <summary>
    /// Two-ability variant: a separate entry is looked up for each health band, and both bands
    /// share one power value.
    /// </summary>
    public static BehaviorPattern CreateRanged(MonsterAIType AIType, AbilityType RangedAttackAboveHalfHealth, AbilityType RangedAttackBelowHalfHealth, float RangedAttackPower) {
        return new BehaviorPattern() {
            AIType_DoNotReferenceDirectly = AIType,
            RangedAttackAboveHalfHealth = AbilityTypeData.Lookup[(int)RangedAttackAboveHalfHealth],
            RangedAttackBelowHalfHealth = AbilityTypeData.Lookup[(int)RangedAttackBelowHalfHealth],
            RangedAttackPower = RangedAttackPower
        };
    }
    /// <summary>
    /// No ranged ability is set, so RangedAttackPower stays -1.
    /// </summary>
    public static BehaviorPattern CreateMelee(MonsterAIType AIType, AbilityType MeleeAttack, float MeleeAttackPower) {
        return new BehaviorPattern() {
            AIType_DoNotReferenceDirectly = AIType,
            MeleeAttack = AbilityTypeData.Lookup[(int)MeleeAttack],
            MeleeAttackPower = MeleeAttackPower
        };
    }
    /// <summary>
    /// Combines CreateMelee with the single-ability CreateRanged: the one ranged entry fills both
    /// health bands.
    /// </summary>
    public static BehaviorPattern CreateMeleeAndRanged(MonsterAIType AIType, AbilityType MeleeAttack, float MeleeAttackPower, AbilityType RangedAttack, float RangedAttackPower) {
        BehaviorPattern b = new BehaviorPattern();
        b.AIType_DoNotReferenceDirectly = AIType;
        b.MeleeAttack = AbilityTypeData.Lookup[(int)MeleeAttack];
        b.MeleeAttackPower = MeleeAttackPower;
        b.RangedAttackAboveHalfHealth = AbilityTypeData.Lookup[(int)RangedAttack];
        b.RangedAttackBelowHalfHealth = b.RangedAttackAboveHalfHealth;
        b.RangedAttackPower = RangedAttackPower;
        return b;
    }
    public static BehaviorPattern CreateMeleeAndRanged(MonsterAIType AIType, AbilityType MeleeAttack, float MeleeAttackPower, AbilityType RangedAttackAboveHalfHealth, AbilityType RangedAttackBelowHalfHealth, float RangedAttackPower) {
        return new BehaviorPattern() {
            AIType_DoNotReferenceDirectly = AIType,
            MeleeAttack = AbilityTypeData.Lookup[(int)MeleeAttack],
            MeleeAttackPower = MeleeAttackPower,
            RangedAttackAboveHalfHealth = AbilityTypeData.Lookup[(int)RangedAttackAboveHalfHealth],
            RangedAttackBelowHalfHealth = AbilityTypeData.Lookup[(int)RangedAttackBelowHalfHealth],
            RangedAttackPower = RangedAttackPower
        };
    }
    #endregion

    #region Builder/Fluent API
    /// <summary>
    /// Sets only the start range and leaves the stop range as it is; if the stop range ends up
    /// smaller, FinishSetup raises it to the start range.
    /// </summary>
    public BehaviorPattern SetPursuitRange(int StartRange) {
        this.PursuitStartRange = StartRange;
        return this;
    }
    public BehaviorPattern SetPursuitRange(int StartRange, int StopRange) {
        this.PursuitStartRange = StartRange;
        this.PursuitStopRange = StopRange;
        return this;
    }

    /// <summary>
    /// Damaged variant; FinishSetup later raises this to at least PursuitStartRange.
    /// </summary>
    public BehaviorPattern SetPursuitRangeWhenDamaged(int StartRange) {
        this.PursuitStartRangeWhenDamaged = StartRange;
        return this;
    }
    public BehaviorPattern SetPursuitRangeWhenDamaged(int StartRange, int StopRange) {
        this.PursuitStartRangeWhenDamaged = StartRange;
        this.PursuitStopRangeWhenDamaged = StopRange;
        return this;
    }

    /// <summary>
    /// Puts the same entry in both health bands but leaves RangedAttackPower unchanged, so a
    /// pattern built by CreateAITypeOnly or CreateMelee keeps a power of -1.
    /// </summary>
    public BehaviorPattern SetRangedAttack(AbilityType RangedAttack) {
        this.RangedAttackAboveHalfHealth = AbilityTypeData.Lookup[(int)RangedAttack];
        this.RangedAttackBelowHalfHealth = this.RangedAttackAboveHalfHealth;
        return this;
    }
    public BehaviorPattern SetRangedAttack(AbilityType RangedAttackAboveHalfHealth, AbilityType RangedAttackBelowHalfHealth) {
        this.RangedAttackAboveHalfHealth = AbilityTypeData.Lookup[(int)RangedAttackAboveHalfHealth];
        this.RangedAttackBelowHalfHealth = AbilityTypeData.Lookup[(int)RangedAttackBelowHalfHealth];
        return this;
    }
    /// <summary>
    /// One value fills both the normal and the damaged firing range.
    /// </summary>
    public BehaviorPattern SetRangedFiringRange(int RangedFiringRange) {
        this.RangedFiringRange = RangedFiringRange;
        this.RangedFiringRangeWhenDamaged = RangedFiringRange;
        return this;
    }
    public BehaviorPattern SetRangedFiringRange(int RangedFiringRange, int RangedFiringRangeWhenDamaged) {
        this.RangedFiringRange = RangedFiringRange;
        this.RangedFiringRangeWhenDamaged = RangedFiringRangeWhenDamaged;
        return this;
    }

    public BehaviorPattern SetMinLevel(int MinLevel) {
        this.MinimumLevel = MinLevel;
        return this;
    }
    public BehaviorPattern SetMaxLevel(int MaxLevel) {
        this.MaximumLevel = MaxLevel;
        return this;
    }
    public BehaviorPattern SetMinMaxLevels(int MinLevel, int MaxLevel) {
        this.MinimumLevel = MinLevel;
        this.MaximumLevel = MaxLevel;
        return this;
    }

    public BehaviorPattern SetMinHealthPercent(int Value) {
        this.MinimumHealthPercentage = Value;
        return this;
    }
    public BehaviorPattern SetMaxHealthPercent(int Value) {
        this.MaximumHealthPercentage = Value;
        return this;
    }

    public BehaviorPattern SetStaysOnThisPatternUntilInvalid(bool Value) {
        this.StaysOnThisPatternUntilInvalid = Value;
        return this;
    }

    public BehaviorPattern SetAIType(MonsterAIType AIType) {
        this.AIType_DoNotReferenceDirectly = AIType;
        return this;
    }

    public BehaviorPattern SetSpeedMultiplier(float SpeedModifier) {
        this.MovementSpeedModifier = SpeedModifier;
        return this;
    }
    public BehaviorPattern SetCooldownMultiplier(float CooldownModifier) {
        this.CooldownModifier = CooldownModifier;
        return this;
    }
    public BehaviorPattern SetChangesIntoForm(GameEntityType Value) {
        this.ChangesIntoForm = Value;
        return this;
    }
    public BehaviorPattern SetTargetScaleSim(float Value) {
        TargetScaleSim = Value;
        return this;
    }
    /// <summary>
    /// This overload sets the minimum and maximum wander-point intervals, not CooldownModifier; the
    /// compiler tells it apart from the other SetCooldownMultiplier because it takes two floats.
    /// </summary>
    public BehaviorPattern SetCooldownMultiplier(float MinTimeBetweenWanderPointChanges, float MaxTimeBetweenWanderPointChanges) {
        this.MinimumTimeBetweenWanderPointChanges = MinTimeBetweenWanderPointChanges;
        this.MaximumTimeBetweenWanderPointChanges = MaxTimeBetweenWanderPointChanges;
        return this;
    }
    #endregion

    /// <summary>
    /// Normalises the range fields, logs a warning for pursuing AI types without a melee attack,
    /// and for large monsters marks ability entries as melee or ranged. TypeData must not be null,
    /// because its ActorSubData is read unconditionally; a null ActorSubData only skips the last
    /// two steps.
    /// </summary>
    public void FinishSetup(GameEntityTypeData TypeData) {
        // The four pursuit checks only raise values, and they leave Stop >= Start,
        // StartWhenDamaged >= Start, StopWhenDamaged >= StartWhenDamaged and StopWhenDamaged >=
        // Stop. Example: a start of 10 with the other three at 0 ends as stop 10,
        // start-when-damaged 10 and stop-when-damaged 10.
        if ( this.PursuitStartRange > this.PursuitStopRange )
            this.PursuitStopRange = this.PursuitStartRange;
        if ( this.PursuitStartRange > this.PursuitStartRangeWhenDamaged )
            this.PursuitStartRangeWhenDamaged = this.PursuitStartRange;
        if ( this.PursuitStartRangeWhenDamaged > this.PursuitStopRangeWhenDamaged )
            this.PursuitStopRangeWhenDamaged = this.PursuitStartRangeWhenDamaged;
        if ( this.PursuitStopRange > this.PursuitStopRangeWhenDamaged )
            this.PursuitStopRangeWhenDamaged = this.PursuitStopRange;

        //do a mulligan: if the ranged attack range not set, and the pursuit range is, just use the pursuit range
        if ( this.RangedFiringRange <= 0 && this.PursuitStartRange > 0 )
            this.RangedFiringRange = this.PursuitStartRange;
        // Continuing the example, both firing ranges are 0, so each takes 10 from its start range.
        // The last check keeps the damaged firing range at least the normal one: normal 12 with
        // damaged 8 ends as 12 and 12.
        if ( this.RangedFiringRangeWhenDamaged <= 0 && this.PursuitStartRangeWhenDamaged > 0 )
            this.RangedFiringRangeWhenDamaged = this.PursuitStartRangeWhenDamaged;
        if ( this.RangedFiringRangeWhenDamaged < this.RangedFiringRange )
            this.RangedFiringRangeWhenDamaged = this.RangedFiringRange;

        // The check below only writes a log line and changes no field. It fires when there is no
        // melee ability, the sub data has an explosion or cleave ability, and the AI type is one
        // of the seven listed.
        if ( TypeData.ActorSubData != null ) {
            //OK: there are cases that should have specific special melees, but probably don't
            //likewise, some using this data type are homing in on the player, which has often caused explosions or cleaves

            if ( this.MeleeAttack == null &&
                ( TypeData.ActorSubData.AbilityToApplyOnExplosion != null ||
                  TypeData.ActorSubData.AbilityToApplyOnCleave != null ) &&
                ( this.AIType_DoNotReferenceDirectly == MonsterAIType.Pursuing ||
                  this.AIType_DoNotReferenceDirectly == MonsterAIType.PursuingOrStationaryNonAttacker ||
                  this.AIType_DoNotReferenceDirectly == MonsterAIType.PathingFlying ||
                  this.AIType_DoNotReferenceDirectly == MonsterAIType.PursuingClosestHostileOnly ||
                  this.AIType_DoNotReferenceDirectly == MonsterAIType.PursuingWithHoming ||
                  this.AIType_DoNotReferenceDirectly == MonsterAIType.StaysNearCreator ||
                  this.AIType_DoNotReferenceDirectly == MonsterAIType.PursuingOrStationary ) )
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Homing Behavior (type=" + this.AIType_DoNotReferenceDirectly + ") " +
                    "on Entity (type=" + TypeData.BaseTypeIgnoringElite +
                    ") with no melee attack (meaning it will fail to hit in MP)!", Verbosity.Displayed );
        }


        //also, make sure our melee/range marks are enforced. The abilities might already have this, but just make sure
        if ( TypeData.ActorSubData != null && TypeData.ActorSubData.MonsterScale >= MonsterScale.Large ) {
            // This runs only for Large or bigger monster scales. The flags are written into the
            // AbilityTypeData entries themselves, which other patterns may share through Lookup,
            // so the mark reaches every user of that ability. A conflicting flag that is already
            // set is reported as a local GUI message and left in place.
            if ( this.MeleeAttack != null ) {
                this.MeleeAttack.IsConsideredMeleeAttack = true;
                if ( this.MeleeAttack.IsConsideredRangedAttack )
                    ZenmevelGUIManager.Instance.AddLocalMessage( "Melee attack " + this.MeleeAttack.BaseType + " also considered a ranged attack!", ColorMath.LightRed );
            }
            if ( this.RangedAttackAboveHalfHealth != null ) {
                this.RangedAttackAboveHalfHealth.IsConsideredRangedAttack = true;
                if ( this.RangedAttackAboveHalfHealth.IsConsideredMeleeAttack )
                    ZenmevelGUIManager.Instance.AddLocalMessage( "Ranged attack " + this.RangedAttackAboveHalfHealth.BaseType + " also considered a melee attack!", ColorMath.LightRed );
            }
            if ( this.RangedAttackBelowHalfHealth != null ) {
                this.RangedAttackBelowHalfHealth.IsConsideredRangedAttack = true;
                if ( this.RangedAttackBelowHalfHealth.IsConsideredMeleeAttack )
                    ZenmevelGUIManager.Instance.AddLocalMessage( "Ranged attack " + this.RangedAttackBelowHalfHealth.BaseType + " also considered a melee attack!", ColorMath.LightRed );
            }

        }
    }

    /// <summary>
    /// Shallow copy: the ability entries are shared, not cloned. PrecalculatedIndex is not
    /// copied, so the copy gets its default.
    /// </summary>
    public BehaviorPattern Copy() {
        // Since the ability entries are shared, FinishSetup on the copy also sets flags that the
        // original sees.
        return new BehaviorPattern() {
            MovementSpeedModifier = this.MovementSpeedModifier,
            MeleeAttackPower = this.MeleeAttackPower,
            RangedAttackPower = this.RangedAttackPower,
            CooldownModifier = this.CooldownModifier,
            MinimumTimeBetweenWanderPointChanges = this.MinimumTimeBetweenWanderPointChanges,
            MaximumTimeBetweenWanderPointChanges = this.MaximumTimeBetweenWanderPointChanges,
            RangedAttackAboveHalfHealth = this.RangedAttackAboveHalfHealth,
            RangedAttackBelowHalfHealth = this.RangedAttackBelowHalfHealth,
            MeleeAttack = this.MeleeAttack,
            MinimumLevel = this.MinimumLevel,
            MaximumLevel = this.MaximumLevel,
            MinimumHealthPercentage = this.MinimumHealthPercentage,
            MaximumHealthPercentage = this.MaximumHealthPercentage,
            AIType_DoNotReferenceDirectly = this.AIType_DoNotReferenceDirectly,
            RangedFiringRange = this.RangedFiringRange,
            RangedFiringRangeWhenDamaged = this.RangedFiringRangeWhenDamaged,
            PursuitStartRange = this.PursuitStartRange,
            PursuitStopRange = this.PursuitStopRange,
            PursuitStartRangeWhenDamaged = this.PursuitStartRangeWhenDamaged,
            PursuitStopRangeWhenDamaged = this.PursuitStopRangeWhenDamaged,
            StaysOnThisPatternUntilInvalid = this.StaysOnThisPatternUntilInvalid,
            ChangesIntoForm = this.ChangesIntoForm,
            TargetScaleSim = this.TargetScaleSim,
        };
    }
}
