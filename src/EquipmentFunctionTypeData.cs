/*
 * Builds a static table that maps each equipment function value to a localized display name and to
 * at most two ongoing condition types that the function grants. The constructor picks the
 * condition pair with a switch on the value and then fetches the name. Initialize runs that
 * constructor once per value and stores each result in Lookup at the value's integer slot. Other
 * code reads Lookup by index, such as the random equipment creator and the deserializer in
 * EquipmentPiece. Initialize must therefore run before them, and only once Language.Current is
 * usable, because each constructor reads localized text.
 */
using System;

public class EquipmentFunctionTypeData
{
    /// <summary>
    /// The function value this entry describes; when built by Initialize it equals the Lookup slot
    /// the entry is stored in.
    /// </summary>
    public EquipmentFunctionType Type;

    /// <summary>
    /// Localized display name; stays null for None and Length, which skip the lookup.
    /// </summary>
    public string Name;

    /// <summary>
    /// Both condition slots default to None. A case that assigns only the first, such as Stoutness,
    /// leaves the second at None, and None and Length keep both at None.
    /// </summary>
    public OngoingConditionType OngoingConditionType1 = OngoingConditionType.None;
    public OngoingConditionType OngoingConditionType2 = OngoingConditionType.None;

    
    /// <summary>
    /// Assigns the condition pair for Type, then looks up the name. The switch decides both whether
    /// a name is wanted and which conditions apply.
    /// </summary>
    public EquipmentFunctionTypeData( EquipmentFunctionType Type )
    {        
        this.Type = Type;


        // Cleared only for the sentinel values None and Length, which have no display text.
        bool hasName = true;
        switch (this.Type)
        {            
            // None marks the absence of a function, and Length marks the end of the range that
            // sizes Lookup.
            case EquipmentFunctionType.None:
            case EquipmentFunctionType.Length:
                hasName = false;
                break;

            case EquipmentFunctionType.Terribleness:
                // The only entry here that lowers outgoing damage, traded for a max health
                // increase, where the next four entries raise damage and lower max health.
                this.OngoingConditionType1 = OngoingConditionType.OutgoingDamageDecrease_Equipment_50;
                this.OngoingConditionType2 = OngoingConditionType.MaxHealthPercentIncrease_Equipment_40;
                break;

            case EquipmentFunctionType.Blahness:
                this.OngoingConditionType1 = OngoingConditionType.OutgoingDamageIncrease_Equipment_15;
                this.OngoingConditionType2 = OngoingConditionType.MaxHealthPercentReduction_Equipment_3;
                break;

            case EquipmentFunctionType.Averageness:
                this.OngoingConditionType1 = OngoingConditionType.OutgoingDamageIncrease_Equipment_30;
                this.OngoingConditionType2 = OngoingConditionType.MaxHealthPercentReduction_Equipment_9;
                break;

            case EquipmentFunctionType.SomewhatBetterness:
                this.OngoingConditionType1 = OngoingConditionType.OutgoingDamageIncrease_Equipment_50;
                this.OngoingConditionType2 = OngoingConditionType.MaxHealthPercentReduction_Equipment_8;
                break;

            case EquipmentFunctionType.Awesomeness:
                this.OngoingConditionType1 = OngoingConditionType.OutgoingDamageIncrease_Equipment_100;
                this.OngoingConditionType2 = OngoingConditionType.MaxHealthPercentReduction_Equipment_22;
                break;

            // Leprosy and Weakness raise incoming damage alongside outgoing damage. The Weakness
            // condition names carry about half of Leprosy's figures: 100 against 200 and 53
            // against 105.
            case EquipmentFunctionType.Leprosy:
                this.OngoingConditionType1 = OngoingConditionType.IncomingDamageIncrease_Equipment_200;
                this.OngoingConditionType2 = OngoingConditionType.OutgoingDamageIncrease_Equipment_105;
                break;

            case EquipmentFunctionType.Weakness:
                this.OngoingConditionType1 = OngoingConditionType.IncomingDamageIncrease_Equipment_100;
                this.OngoingConditionType2 = OngoingConditionType.OutgoingDamageIncrease_Equipment_53;
                break;

            case EquipmentFunctionType.Stoutness:
                this.OngoingConditionType1 = OngoingConditionType.IncomingDamageReduction_Equipment_30;
                break;

            case EquipmentFunctionType.Rockskin:
                this.OngoingConditionType1 = OngoingConditionType.IncomingDamageReduction_Equipment_60;
                break;

            case EquipmentFunctionType.GhastlyHealth:
                this.OngoingConditionType1 = OngoingConditionType.MaxHealthPercentReduction_Equipment_50;
                this.OngoingConditionType2 = OngoingConditionType.AmmoAttackCriticalHitChance_Equipment_40;
                break;

            case EquipmentFunctionType.LousyHealth:
                this.OngoingConditionType1 = OngoingConditionType.MaxHealthPercentReduction_Equipment_25;
                this.OngoingConditionType2 = OngoingConditionType.AmmoAttackCriticalHitChance_Equipment_20;
                break;

            case EquipmentFunctionType.PoorHealth:
                this.OngoingConditionType1 = OngoingConditionType.MaxHealthPercentReduction_Equipment_10;
                this.OngoingConditionType2 = OngoingConditionType.PrimaryAttackCriticalHitChance_Equipment_10;
                break;

            case EquipmentFunctionType.GoodHealth:
                this.OngoingConditionType1 = OngoingConditionType.MaxHealthPercentIncrease_Equipment_15;
                break;

            case EquipmentFunctionType.GreatHealth:
                this.OngoingConditionType1 = OngoingConditionType.MaxHealthPercentIncrease_Equipment_30;
                break;

            case EquipmentFunctionType.BadEyesight:
                this.OngoingConditionType1 = OngoingConditionType.ShotTimeToLiveDecrease_Equipment_50;
                this.OngoingConditionType2 = OngoingConditionType.SecondaryAttackDamageIncrease_Equipment_100;
                break;

            case EquipmentFunctionType.GoodEyesight:
                this.OngoingConditionType1 = OngoingConditionType.ShotTimeToLiveIncrease_Equipment_5;
                break;

            case EquipmentFunctionType.ExcellentEyesight:
                this.OngoingConditionType1 = OngoingConditionType.ShotTimeToLiveIncrease_Equipment_10;
                break;

            case EquipmentFunctionType.SuperiorEyesight:
                this.OngoingConditionType1 = OngoingConditionType.ShotTimeToLiveIncrease_Equipment_15;
                break;

            case EquipmentFunctionType.SelfImmolation:
                this.OngoingConditionType1 = OngoingConditionType.FireDamageOverTime_Equipment_0;
                this.OngoingConditionType2 = OngoingConditionType.OutgoingDamageIncrease_Equipment_800;
                break;

            case EquipmentFunctionType.ColdImmunity:
                this.OngoingConditionType1 = OngoingConditionType.AmbientColdImmunity_Equipment_0;
                break;

            case EquipmentFunctionType.HeatImmunity:
                this.OngoingConditionType1 = OngoingConditionType.AmbientHeatImmunity_Equipment_0;
                break;

            case EquipmentFunctionType.DeadlyLeadenness:
                this.OngoingConditionType1 = OngoingConditionType.JumpDecrease_Equipment_10;
                this.OngoingConditionType2 = OngoingConditionType.SpecialAttackDamageIncrease_Equipment_30;
                break;

            case EquipmentFunctionType.Helium:
                this.OngoingConditionType1 = OngoingConditionType.JumpIncrease_Equipment_10;
                break;

            case EquipmentFunctionType.GoodSwimming:
                this.OngoingConditionType1 = OngoingConditionType.SwimBetter_Equipment_25;
                break;

            case EquipmentFunctionType.LightningRunning:
                this.OngoingConditionType1 = OngoingConditionType.MayStormDash_Equipment_0;
                break;

            case EquipmentFunctionType.PaltryAmmunition:
                this.OngoingConditionType1 = OngoingConditionType.MaxAmmoPercentReduction_Equipment_50;
                this.OngoingConditionType2 = OngoingConditionType.AmmoAttackDamageIncrease_Equipment_200;
                break;

            case EquipmentFunctionType.Ammunition:
                this.OngoingConditionType1 = OngoingConditionType.MaxAmmoPercentIncrease_Equipment_5;
                this.OngoingConditionType2 = OngoingConditionType.AmmoAttackDamageIncrease_Equipment_40;
                break;

            case EquipmentFunctionType.MoreAmmunition:
                this.OngoingConditionType1 = OngoingConditionType.MaxAmmoPercentIncrease_Equipment_10;
                this.OngoingConditionType2 = OngoingConditionType.AmmoAttackDamageIncrease_Equipment_30;
                break;

            case EquipmentFunctionType.ExcessAmmunition:
                this.OngoingConditionType1 = OngoingConditionType.MaxAmmoPercentIncrease_Equipment_15;
                this.OngoingConditionType2 = OngoingConditionType.AmmoAttackDamageIncrease_Equipment_20;
                break;

            case EquipmentFunctionType.BrokenAnkles:
                this.OngoingConditionType1 = OngoingConditionType.MovementSpeedDecrease_Equipment_50;
                this.OngoingConditionType2 = OngoingConditionType.SpecialAttackDamageIncrease_Equipment_80;
                break;

            case EquipmentFunctionType.BrokenToes:
                this.OngoingConditionType1 = OngoingConditionType.MovementSpeedDecrease_Equipment_25;
                this.OngoingConditionType2 = OngoingConditionType.SpecialAttackDamageIncrease_Equipment_40;
                break;

            case EquipmentFunctionType.SleepyFeet:
                this.OngoingConditionType1 = OngoingConditionType.MovementSpeedDecrease_Equipment_10;
                this.OngoingConditionType2 = OngoingConditionType.SpecialAttackDamageIncrease_Equipment_20;
                break;

            case EquipmentFunctionType.QuickFeet:
                this.OngoingConditionType1 = OngoingConditionType.MovementSpeedIncrease_Equipment_20;
                break;

            case EquipmentFunctionType.HastyFeet:
                this.OngoingConditionType1 = OngoingConditionType.MovementSpeedIncrease_Equipment_50;
                break;

            case EquipmentFunctionType.ExtraShots:
                this.OngoingConditionType1 = OngoingConditionType.ExtraShots_Equipment_1;
                break;

            // An unlisted value is reported to the developer but still gets a name lookup, since
            // hasName stays true, and it keeps both conditions at None.
            default:
                ZenmevelDebugging.TellTheDeveloper("EquipmentFunctionTypeData.ctor: no switch case defined for enum value '" + this.Type.ToString() + "'!");
                break;
        }

        if (hasName)
        {            
            // The key is the enum value's name after a fixed prefix, so Stoutness reads
            // EquipmentFunctionType_Name_Stoutness; renaming an enum value changes which text is
            // found.
            this.Name = Language.Current.GetValue("EquipmentFunctionType_Name_" + this.Type.ToString());
        }
    }
    #region static cache
    /// <summary>
    /// Fills Lookup once; every later call returns at once.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        // The flag is set before the loop, so if a constructor throws partway, later calls do not
        // retry and the remaining slots stay null.
        HasInitialized = true;
        EquipmentFunctionTypeData implementation;
        EquipmentFunctionType i = EquipmentFunctionType.None;
        // Steps through every value from None up to but not including Length, so the None entry is
        // stored too and Length itself is never built.
        for (; i < EquipmentFunctionType.Length; ++i)
        {
            implementation = new EquipmentFunctionTypeData(i);

            Lookup[(int)i] = implementation;
        }
    }
    #endregion
    /// <summary>
    /// Indexed by (int)EquipmentFunctionType and sized by Length, so every value below Length has a
    /// slot. Entries stay null until Initialize runs, so reading a member of one before then
    /// throws.
    /// </summary>
    public static EquipmentFunctionTypeData[] Lookup = new EquipmentFunctionTypeData[(int)EquipmentFunctionType.Length];
    private static bool HasInitialized = false;
}
