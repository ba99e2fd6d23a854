/*
 * Initialize builds each entry once into the static Lookup array, indexed by the enum value. The
 * static list helpers then read those entries, turning a list of condition types into summed
 * percentages or yes/no answers by looking each type up through Of. The constructor fills the stat
 * fields either by hand for a few types or from the parsed name. It also keeps the parsed effect
 * and amount for EnchantOnly_WriteDescriptionToBuffer. PreloadAllImages walks the effect profiles
 * and pulse abilities an entry refers to. Every Lookup slot is null before Initialize, so the
 * helpers that go through Of need it to have run first.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static table with one entry per ongoing condition type. Most condition names carry their whole
/// effect as "Effect_Source_Amount": "JumpIncrease_Perk4_10" adds 10 percent jump and comes from a
/// perk, "MaxHealthPercentReduction_Equipment_25" takes 25 percent of max health and comes from
/// equipment. The constructor reads those three parts; the few named effects without them are set
/// by hand.
/// </summary>
public class OngoingConditionTypeData
{
    public OngoingConditionType Type;
    /// <summary>
    /// TypeForStacking starts as the entry's own type; nothing in this class points it elsewhere.
    /// </summary>
    public OngoingConditionType TypeForStacking;
    /// <summary>
    /// Only a source part of OnHitDebuffStacking changes this from NoStacking.
    /// </summary>
    public OngoingConditionStackingType StackingType = OngoingConditionStackingType.NoStacking;

    #region Where it comes from
    /// <summary>
    /// At most one of these flags is set, taken from the name's second part. Hand-set types and
    /// names that do not parse set none of them.
    /// </summary>
    public bool ComesFromEquipment;
    public bool ComesFromPerk;
    public bool ComesFromFeat;
    public bool ComesFromWorldwideEffect;
    public bool ComesFromMissionOrChunkEffect;
    #endregion

    #region Lifetime and pulses
    /// <summary>
    /// 0 means the condition lasts until removed.
    /// </summary>
    public float DurationInSeconds = 0f;
    public bool IsDurationSetByInstance = false;
    public float SecondsPerPulse = 0f;
    public Ability AbilityToApplyPerPulseLevelless = null;
    public Ability AbilityToApplyPerPulseWithLevel = null;
    public Ability AbilityToApplyWhenStopping = null;
    public int PulseAbilityMagnitude = 0;
    public float MinTimeBetweenPulseBreaks = 0f;
    public float MaxTimeBetweenPulseBreaks = 0f;
    public float MinTimeOfPulseBreaks = 0f;
    public float MaxTimeOfPulseBreaks = 0f;
    public int StartingAccumulatedMagnitude = 0;
    public bool EndsWhenSwitchingChunks = false;
    public bool EndsIfLocalTargetNotHoldingDownSecondaryFire = false;
    public bool EndsIfTargetDXIsNear0OrDucking = false;
    public bool EndsIfTargetDYIsNear0 = false;
    public bool MustBePartOfStartingConditionsOrGetsRemoved = false;
    public bool IsNotSerializedToDisk = false;
    public bool IsDisplayOnlyEffect_DoNotApply = false;
    public bool IsHarmfulEffectToSelfEntity = false;
    public bool ZeroesOutVelocityWhenApplied = false;
    public bool IsMitigatedByColdResistance = false;
    public bool IsGravWellThatAffectsSpellActors = false;
    public bool IsGravWellThatAffectsNonSpellActors = false;
    public bool ShouldBeAppliedToAllTargetsOfRelatedSpell = false;
    public bool ShouldBeAppliedToCasterOfRelatedSpell = false;
    public string FloatingTextOnAddedToEntityLocaKey = "";
    #endregion

    #region Stat modifiers
    public int MovementSpeedModifierPercent;
    public int JumpModifierPercent;
    public int OutgoingDamageModifierPercent;
    public int IncomingDamageModifierPercent;
    public int PrimaryAttackDamageModifierPercent;
    public int SecondaryAttackDamageModifierPercent;
    public int SpecialAttackDamageModifierPercent;
    public int AmmoAttackDamageModifierPercent;
    public int ShotSpeedModifierPercent;
    public int PrimaryAttackShotSpeedModifierPercent;
    public int SecondaryAttackShotSpeedModifierPercent;
    public int ShotTimeToLiveModifierPercent;
    public int CooldownModifierPercent;
    public int FallingVelocityModifierPercent_FromGeneral;
    public int FallingVelocityModifierPercent_FromMission;
    public int CaliberModifierPercent;
    public int RecoilModifierPercent;
    public int SwimmingPenaltyReductionPercent;
    public int MaxHealthModifierPercent;
    public int MaxAmmoModifierPercent;
    public int ExtraHealth;
    public int ExtraAmmo;
    public int ExtraConcentration;
    public int ExtraShots;
    public int AddedNumberOfJumps;
    /// <summary>
    /// Critical hit chance in percent for spells of criticalHitCategory.
    /// </summary>
    private int criticalHitChance;
    /// <summary>
    /// Stays NotSet until the name parses to one of the four critical-hit effects, which set this
    /// and criticalHitChance together.
    /// </summary>
    private MageClassAbilityCategory criticalHitCategory = MageClassAbilityCategory.NotSet;
    public bool MakesChararaterAbleToSeeMonstersOnMinimap;
    public bool MakesEntityAbleToPowerslide;
    public bool MakesEntityAbleToMiniature;
    public bool MakesEntityAbleToStormDash;
    public bool MakesEntityAbleToWaterDash;
    public bool MakesEntityFloat;
    /// <summary>
    /// No condition limits the spells it modifies to day or night.
    /// </summary>
    private readonly bool forbidsDayUse = false;
    private readonly bool forbidsNightUse = false;
    #endregion

    #region Non-sim effects
    /// <summary>
    /// These lists are null by default; PreloadProfiles skips null lists.
    /// </summary>
    public List<NonSimEffectSpawningProfile> PerFrameNonSimEffectSpawningProfiles = null;
    public List<NonSimEffectSpawningProfile> OnTriggerNonSimEffectSpawningProfiles = null;
    public List<NonSimEffectSpawningProfile> AlwaysOnRepeatingNonSimEffectSpawningProfiles = null;
    public bool NonSimEffectsDoNotFireWhenReducedStimulationIsOn = false;
    public bool RepeatingNonSimEffectsShouldDieImmediatelyWithEntity = false;
    #endregion

    /// <summary>
    /// The effect part of the name, the language key of its description line, and its amount.
    /// </summary>
    private string effectName = null;
    /// <summary>
    /// Kept from parsing. It stays null and 0 for hand-set types and for names that do not parse,
    /// which makes the description fall back to the type's name text.
    /// </summary>
    private int effectAmount = 0;

    public OngoingConditionTypeData( OngoingConditionType Type )
    {
        this.Type = Type;
        this.TypeForStacking = Type;

        // Hand-set types return before the name parsing below, so their names are never read for
        // an effect or a source.
        switch ( this.Type )
        {
            // None and Length are enum bounds with no effect.
            case OngoingConditionType.None:
            case OngoingConditionType.Length:
                return;
            case OngoingConditionType.RegenOneTenthPerSecond:
                this.AbilityToApplyPerPulseLevelless = Ability.Create( AbilityType.RegenOneTenthPerSecondPulse );
                this.SecondsPerPulse = 1f;
                return;
            case OngoingConditionType.StormDash:
                this.MakesEntityAbleToStormDash = true;
                return;
            case OngoingConditionType.Miniature:
                this.MakesEntityAbleToMiniature = true;
                return;
            case OngoingConditionType.GravityWell:
                this.IsGravWellThatAffectsSpellActors = true;
                this.IsGravWellThatAffectsNonSpellActors = true;
                return;
            case OngoingConditionType.GravityWell_PlayerSpell:
                this.IsGravWellThatAffectsNonSpellActors = true;
                return;
        }

        // A name with no underscore gives a single part. With fewer than three parts, or a last
        // part that is not an integer, the entry keeps all its defaults and gets no effect name.
        string[] parts = this.Type.ToString().Split( '_' );
        int amount;
        if ( parts.Length < 3 || !int.TryParse( parts[parts.Length - 1], out amount ) )
            return;

        // Only the first, second and last parts are read. For a name Effect_Source_Extra_10, Extra
        // is skipped and the amount is 10.
        string effect = parts[0];
        string source = parts[1];
        this.effectName = effect;
        this.effectAmount = amount;

        // Source flags are set before the effect switch because the falling-velocity case reads
        // ComesFromMissionOrChunkEffect. Perk sources match by prefix, so Perk4 counts, while the
        // others must match exactly. An unknown source sets no flag, but its effect is still
        // applied.
        if ( source == "Equipment" ) this.ComesFromEquipment = true;
        else if ( source.StartsWith( "Perk" ) ) this.ComesFromPerk = true;
        else if ( source == "Feat" ) this.ComesFromFeat = true;
        else if ( source == "World" ) this.ComesFromWorldwideEffect = true;
        else if ( source == "Mission" ) this.ComesFromMissionOrChunkEffect = true;
        else if ( source == "OnHitDebuffStacking" ) this.StackingType = OngoingConditionStackingType.CreateSeparateEffect;

        // Increase and Decrease or Reduction pairs store the same field with opposite signs, so
        // the list helpers can simply add them: a 10 increase and a 25 reduction of one stat sum
        // to -15. An unknown effect leaves every stat at zero, though its name is still kept for
        // the description.
        switch ( effect )
        {
            case "JumpIncrease": this.JumpModifierPercent = amount; break;
            case "JumpDecrease": this.JumpModifierPercent = -amount; break;
            case "MovementSpeedIncrease": this.MovementSpeedModifierPercent = amount; break;
            case "MovementSpeedDecrease": this.MovementSpeedModifierPercent = -amount; break;
            case "OutgoingDamageIncrease": this.OutgoingDamageModifierPercent = amount; break;
            case "OutgoingDamageDecrease": this.OutgoingDamageModifierPercent = -amount; break;
            case "IncomingDamageIncrease": this.IncomingDamageModifierPercent = amount; break;
            case "IncomingDamageReduction": this.IncomingDamageModifierPercent = -amount; break;
            case "PrimaryAttackDamageIncrease": this.PrimaryAttackDamageModifierPercent = amount; break;
            case "SecondaryAttackDamageIncrease": this.SecondaryAttackDamageModifierPercent = amount; break;
            case "SpecialAttackDamageIncrease": this.SpecialAttackDamageModifierPercent = amount; break;
            case "AmmoAttackDamageIncrease": this.AmmoAttackDamageModifierPercent = amount; break;
            case "ShotSpeedIncrease": this.ShotSpeedModifierPercent = amount; break;
            case "PrimaryAttackShotSpeedIncrease": this.PrimaryAttackShotSpeedModifierPercent = amount; break;
            case "SecondaryAttackShotSpeedIncrease": this.SecondaryAttackShotSpeedModifierPercent = amount; break;
            case "ShotTimeToLiveIncrease": this.ShotTimeToLiveModifierPercent = amount; break;
            case "ShotTimeToLiveDecrease": this.ShotTimeToLiveModifierPercent = -amount; break;
            case "CooldownIncrease": this.CooldownModifierPercent = amount; break;
            case "RecoilIncrease": this.RecoilModifierPercent = amount; break;
            case "CaliberIncrease": this.CaliberModifierPercent = amount; break;
            case "SwimBetter": this.SwimmingPenaltyReductionPercent = amount; break;
            case "FallingVelocityIncrease":
            case "FallingVelocityDecrease":
                // A mission or chunk source goes into its own field so it stays apart from the
                // general falling modifier. Decrease stores the amount negated.
                int falling = effect == "FallingVelocityIncrease" ? amount : -amount;
                if ( this.ComesFromMissionOrChunkEffect )
                    this.FallingVelocityModifierPercent_FromMission = falling;
                else
                    this.FallingVelocityModifierPercent_FromGeneral = falling;
                break;
            // Perks add flat points; equipment scales by percent.
            case "MaxHealthIncrease": this.ExtraHealth = amount; break;
            case "MaxHealthPercentIncrease": this.MaxHealthModifierPercent = amount; break;
            case "MaxHealthPercentReduction": this.MaxHealthModifierPercent = -amount; break;
            case "MaxAmmoIncrease": this.ExtraAmmo = amount; break;
            case "MaxAmmoPercentIncrease": this.MaxAmmoModifierPercent = amount; break;
            case "MaxAmmoPercentReduction": this.MaxAmmoModifierPercent = -amount; break;
            case "IncreaseConcentration": this.ExtraConcentration = amount; break;
            case "ExtraShots": this.ExtraShots = amount; break;
            case "ExtraJumps": this.AddedNumberOfJumps = amount; break;
            // One field holds the chance for whichever category was parsed; that category decides
            // GetShouldBePassedOnToProjectile.
            case "PrimaryAttackCriticalHitChance": this.criticalHitChance = amount; this.criticalHitCategory = MageClassAbilityCategory.Primary; break;
            case "SecondaryAttackCriticalHitChance": this.criticalHitChance = amount; this.criticalHitCategory = MageClassAbilityCategory.Secondary; break;
            case "SpecialAttackCriticalHitChance": this.criticalHitChance = amount; this.criticalHitCategory = MageClassAbilityCategory.Special; break;
            case "AmmoAttackCriticalHitChance": this.criticalHitChance = amount; this.criticalHitCategory = MageClassAbilityCategory.Ammo; break;
            case "Awareness": this.MakesChararaterAbleToSeeMonstersOnMinimap = true; break;
            case "Powerslide": this.MakesEntityAbleToPowerslide = true; break;
            case "MayStormDash": this.MakesEntityAbleToStormDash = true; break;
            case "MayWaterDash": this.MakesEntityAbleToWaterDash = true; break;
            case "MayMiniature": this.MakesEntityAbleToMiniature = true; break;
        }
    }

    #region Modifier lists
    private static OngoingConditionTypeData Of( OngoingConditionType Type )
    {
        // Indexes by the enum's integer value; before Initialize the slot is null.
        return Lookup[(int)Type];
    }

    /// <summary>
    /// Adds the general outgoing percent to the category's own: 10 general and 15 primary give 25
    /// for Primary. Categories without a case, such as NotSet, get the general percent alone.
    /// </summary>
    private int GetDamageModifierPercentFor( MageClassAbilityCategory Category )
    {
        switch ( Category )
        {
            case MageClassAbilityCategory.Primary: return this.OutgoingDamageModifierPercent + this.PrimaryAttackDamageModifierPercent;
            case MageClassAbilityCategory.Secondary: return this.OutgoingDamageModifierPercent + this.SecondaryAttackDamageModifierPercent;
            case MageClassAbilityCategory.Special: return this.OutgoingDamageModifierPercent + this.SpecialAttackDamageModifierPercent;
            case MageClassAbilityCategory.Ammo: return this.OutgoingDamageModifierPercent + this.AmmoAttackDamageModifierPercent;
            default: return this.OutgoingDamageModifierPercent;
        }
    }

    /// <summary>
    /// Only Primary and Secondary have their own shot-speed fields; Special, Ammo and the rest get
    /// the general percent alone.
    /// </summary>
    private int GetShotSpeedModifierPercentFor( MageClassAbilityCategory Category )
    {
        switch ( Category )
        {
            case MageClassAbilityCategory.Primary: return this.ShotSpeedModifierPercent + this.PrimaryAttackShotSpeedModifierPercent;
            case MageClassAbilityCategory.Secondary: return this.ShotSpeedModifierPercent + this.SecondaryAttackShotSpeedModifierPercent;
            default: return this.ShotSpeedModifierPercent;
        }
    }

    /// <summary>
    /// Sums each entry's percent once per occurrence, so a type listed twice counts twice. A null
    /// or empty list gives 0.
    /// </summary>
    public static int GetTotalOutgoingDamageModifierPercentFromModifierList( List<OngoingConditionType> Modifiers, MageClassAbilityCategory Category )
    {
        int total = 0;
        if ( Modifiers != null )
            for ( int i = 0; i < Modifiers.Count; i++ )
                total += Of( Modifiers[i] ).GetDamageModifierPercentFor( Category );
        return total;
    }

    public static int GetTotalShotSpeedModifierPercentFromModifierList( List<OngoingConditionType> Modifiers, MageClassAbilityCategory Category )
    {
        int total = 0;
        if ( Modifiers != null )
            for ( int i = 0; i < Modifiers.Count; i++ )
                total += Of( Modifiers[i] ).GetShotSpeedModifierPercentFor( Category );
        return total;
    }

    /// <summary>
    /// Gives the same sum as the overload above, but reads it from each instance's TypeData, so it
    /// does not go through Lookup.
    /// </summary>
    public static int GetTotalShotSpeedModifierPercentFromModifierList( List<OngoingCondition> Conditions, MageClassAbilityCategory Category )
    {
        int total = 0;
        if ( Conditions != null )
            for ( int i = 0; i < Conditions.Count; i++ )
                total += Conditions[i].TypeData.GetShotSpeedModifierPercentFor( Category );
        return total;
    }

    public static int GetTotalTimeToLiveModifierPercentFromModifierList( List<OngoingConditionType> Modifiers )
    {
        int total = 0;
        if ( Modifiers != null )
            for ( int i = 0; i < Modifiers.Count; i++ )
                total += Of( Modifiers[i] ).ShotTimeToLiveModifierPercent;
        return total;
    }

    public static int GetTotalCooldownModifierPercentFromModifierList( List<OngoingConditionType> Modifiers )
    {
        int total = 0;
        if ( Modifiers != null )
            for ( int i = 0; i < Modifiers.Count; i++ )
                total += Of( Modifiers[i] ).CooldownModifierPercent;
        return total;
    }

    /// <summary>
    /// Adds each entry's chance as it is, whatever its category: entries of 5 and 10 give 15.
    /// </summary>
    public static int GetTotalCriticalHitChanceModifierFromModifierList( List<OngoingConditionType> Modifiers )
    {
        int total = 0;
        if ( Modifiers != null )
            for ( int i = 0; i < Modifiers.Count; i++ )
                total += Of( Modifiers[i] ).criticalHitChance;
        return total;
    }

    /// <summary>
    /// Stops at the first entry that forbids; a null or empty list gives false.
    /// </summary>
    public static bool GetDoesModifierListForbidDayUse( List<OngoingConditionType> Modifiers )
    {
        if ( Modifiers != null )
            for ( int i = 0; i < Modifiers.Count; i++ )
                if ( Of( Modifiers[i] ).forbidsDayUse )
                    return true;
        return false;
    }

    public static bool GetDoesModifierListForbidNightUse( List<OngoingConditionType> Modifiers )
    {
        if ( Modifiers != null )
            for ( int i = 0; i < Modifiers.Count; i++ )
                if ( Of( Modifiers[i] ).forbidsNightUse )
                    return true;
        return false;
    }

    /// <summary>
    /// A caster's condition rides along on the projectiles of a spell when it gives critical hits
    /// to spells of that category, or is to be applied to everything the spell hits.
    /// </summary>
    public bool GetShouldBePassedOnToProjectile( MageClassAbilityCategory Category )
    {
        // A condition meant for every target is passed on for any category. Otherwise only a
        // nonzero chance with a matching category counts, so a primary critical chance is passed
        // on for Primary but not for Secondary.
        if ( this.ShouldBeAppliedToAllTargetsOfRelatedSpell )
            return true;
        return this.criticalHitChance != 0 && this.criticalHitCategory == Category;
    }
    #endregion

    /// <summary>
    /// Adds one line describing the effect: its language text with the amount, scaled by the
    /// equipment attribute's EffectivenessPercent (a fraction) when Multiplier is not negative.
    /// None adds nothing.
    /// </summary>
    public void EnchantOnly_WriteDescriptionToBuffer( ZenmevelCharacterDoubleBuffer Buffer, OngoingCondition Instance, GameEntity Owner, float Multiplier )
    {
        if ( this.Type == OngoingConditionType.None )
            return;
        // The newline comes first, so each call starts its own line after whatever the buffer
        // already holds.
        Buffer.Add( '\n' );
        // Without a parsed effect there is no amount to show, so the type's name text is written
        // instead.
        if ( this.effectName == null )
        {
            Buffer.Add( Language.Current.GetValue( "OngoingConditionType_Name_" + this.Type.ToString() ) );
            return;
        }
        float amount = this.effectAmount;
        // An amount of 25 with Multiplier 0.5 prints 12.5, and with -1 prints 25. The 0.# format
        // keeps at most one decimal, so 3.33 prints as 3.3 and 10 prints without a point.
        if ( Multiplier >= 0f )
            amount = amount * Multiplier;
        // The amount fills placeholder {0} of the language text.
        Buffer.Add( string.Format( Language.Current.GetValue( "OngoingConditionEffect_" + this.effectName ), amount.ToString( "0.#" ) ) );
    }

    /// <summary>
    /// Each referenced profile and ability loads its own images through its type data; null lists
    /// and abilities are skipped.
    /// </summary>
    public void PreloadAllImages()
    {
        PreloadProfiles( this.PerFrameNonSimEffectSpawningProfiles );
        PreloadProfiles( this.OnTriggerNonSimEffectSpawningProfiles );
        PreloadProfiles( this.AlwaysOnRepeatingNonSimEffectSpawningProfiles );
        if ( this.AbilityToApplyPerPulseLevelless != null ) this.AbilityToApplyPerPulseLevelless.TypeData.PreloadAllImages();
        if ( this.AbilityToApplyPerPulseWithLevel != null ) this.AbilityToApplyPerPulseWithLevel.TypeData.PreloadAllImages();
        if ( this.AbilityToApplyWhenStopping != null ) this.AbilityToApplyWhenStopping.TypeData.PreloadAllImages();
    }

    private static void PreloadProfiles( List<NonSimEffectSpawningProfile> Profiles )
    {
        if ( Profiles == null )
            return;
        for ( int i = 0; i < Profiles.Count; i++ )
            Profiles[i].TypeData.PreloadAllImages();
    }

    #region static cache
    /// <summary>
    /// Must run after AbilityTypeData.Initialize, whose entries the pulse abilities use.
    /// </summary>
    public static void Initialize()
    {
        // Repeat calls return at once, so entries are built only once and existing Lookup contents
        // are never replaced.
        if ( HasInitialized )
            return;
        HasInitialized = true;
        // Runs from None up to the value before Length, so every slot of Lookup gets an entry,
        // including None, whose entry has no effect.
        for ( OngoingConditionType i = OngoingConditionType.None; i < OngoingConditionType.Length; ++i )
            Lookup[(int)i] = new OngoingConditionTypeData( i );
    }
    #endregion
    /// <summary>
    /// Sized to the enum's Length and filled only by Initialize.
    /// </summary>
    public static OngoingConditionTypeData[] Lookup = new OngoingConditionTypeData[(int)OngoingConditionType.Length];
    private static bool HasInitialized = false;
}
