using System;

/// <summary>
/// Metadata about a given RandomWorldEventType.
/// </summary>
public class RandomWorldEventTypeData
{
    /// <summary>
    /// Use for readonly lookup
    /// </summary>
    public static RandomWorldEventTypeData[] Lookup = new RandomWorldEventTypeData[(int)RandomWorldEventType.Length];

    /// <summary>
    /// Index into Lookup; set before the switch, which reads it.
    /// </summary>
    public readonly RandomWorldEventType Type;

    private readonly string BaseName = "";
    private readonly string BaseDescription = "";

    private static bool HasInitialized = false;

    public RandomWorldEventTypeData ( RandomWorldEventType Type )
    {
        // Assigned first because the switch and the language keys below read this.Type.
        this.Type = Type; //set first because we need it for stuff below

        bool shouldLookUpBaseValues = true;
        switch ( this.Type )
        {
            // None and Length are markers, not real events, so they get no localized text.
            case RandomWorldEventType.None:
            case RandomWorldEventType.Length:
                shouldLookUpBaseValues = false;
                break;
            case RandomWorldEventType.FreeFood:
            case RandomWorldEventType.FreeScrap:
            case RandomWorldEventType.FreeMana:
                break;
            default:
                // Any newly added enum value must get a case here, or Initialize throws.
                throw new Exception( "RandomWorldEventTypeData.ctor: no switch case defined for RandomWorldEventType '" + Type.ToString() + "'!" );
        }
        if ( shouldLookUpBaseValues )
        {
            if ( this.BaseName == "" )
            {
                // The key is built from the enum name, so renaming an enum value needs a matching
                // language key.
                this.BaseName = Language.Current.GetValue("RandomWorldEventType_Name_" + this.Type.ToString());
            }
            if ( this.BaseDescription == "" )
            {
                this.BaseDescription = Language.Current.GetValue("RandomWorldEventType_Description_" + this.Type.ToString());
            }
        }
    }

    /// <summary>
    /// Runs only once; fills every slot from None up to but not including Length, so
    /// Lookup[(int)type] is never null for a valid type after this call.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( RandomWorldEventType type = RandomWorldEventType.None; type < RandomWorldEventType.Length; type++ )
            Lookup[(int)type] = new RandomWorldEventTypeData( type );
    }

    /// <summary>
    /// Returns AbilityUseResultType.Unknown if this trigger type IS eligible to happen, otherwise the
    /// specific reason the condition failed.
    /// 
    /// If Executing is executing in a prediction scenario, Result here may be supplied. (It will be, if being
    /// called from inside Execute.) If so, Result.IsBeingGeneratedByThisProcess will be true. Though that's
    /// not supported as of right now, this logic enables it to be implemented in the future if needed.
    /// </summary>
    public AbilityUseResultType GetIsEligibleToHappen( int NetFoodProductionThisTurn, AbilityUseResult Result )
    {
        // Each event type happens at most once per world; Execute records it in
        // TriggeredRandomEventTypes.
        if ( World.Instance.TriggeredRandomEventTypes.Contains( this.Type ) )
            return AbilityUseResultType.FailedDueToThatRandomEventTypeHasAlreadyHappenedInThisWorld;
        else if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToThatRandomEventTypeHasAlreadyHappenedInThisWorld )
            return AbilityUseResultType.FailedDueToThatRandomEventTypeHasAlreadyHappenedInThisWorld;

        switch ( this.Type )
        {
            case RandomWorldEventType.FreeFood:
                // Fails unless food is shrinking and fewer than 3 turns of stock remain. Example:
                // 100 stored at -40 per turn gives 100/40 = 2 (integer division), which is
                // eligible; at -30 it gives 3, which is not. The >= 0 test runs first, so the
                // division never happens with a zero divisor.
                if ( NetFoodProductionThisTurn >= 0 || World.Instance.StockpiledFood / -NetFoodProductionThisTurn >= 3 )
                    return AbilityUseResultType.FailedDueToFoodSituationNotBadEnough;
                else if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToFoodSituationNotBadEnough )
                    return AbilityUseResultType.FailedDueToFoodSituationNotBadEnough;
                break;
            case RandomWorldEventType.FreeScrap:
                // Eligible only when fewer than 20 scrap are stockpiled.
                if ( World.Instance.StockpiledScrap >= 20 )
                    return AbilityUseResultType.FailedDueToScrapSituationNotBadEnough;
                else if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToScrapSituationNotBadEnough )
                    return AbilityUseResultType.FailedDueToScrapSituationNotBadEnough;
                break;
            case RandomWorldEventType.FreeMana:
                break;
        }

        // Unknown means eligible here; it is not an error code.
        return AbilityUseResultType.Unknown;
    }
    
    /// <summary>
    /// Checks eligibility first and returns the reason if the event may not happen;
    /// otherwise applies the event and returns AbilityUseResultType.Unknown.
    /// 
    /// ResultsMessage will contain the resulting information for UI purposes if applicable.
    /// </summary>
    public AbilityUseResultType Execute( int NetFoodProductionThisTurn, AbilityUseResult Result, int MessageIDForRandomSeed, out string ResultsMessage )
    {
        ResultsMessage = "";
        AbilityUseResultType resultType = GetIsEligibleToHappen(NetFoodProductionThisTurn, Result);
        if ( resultType != AbilityUseResultType.Unknown )
            return resultType;

        // The shared random generator is reseeded from the message id, so the same message gives
        // the same random results.
        NPCStateDescriptor.workingRandom.ReinitializeWithSeed( MessageIDForRandomSeed );
        switch ( this.Type )
        {
            case RandomWorldEventType.FreeFood:
                World.Instance.StockpiledFood += 50;
                break;
            case RandomWorldEventType.FreeScrap:
                World.Instance.StockpiledScrap += 50;
                break;
            case RandomWorldEventType.FreeMana:
                break;
        }

        // Recorded even for FreeMana, which grants nothing, so every type fires only once.
        World.Instance.TriggeredRandomEventTypes.Add( this.Type );

        ResultsMessage = "";

        return AbilityUseResultType.Unknown;
    }

    public string GetName()
    {
        // Falls back to a visible error string when no language text was loaded, which is always
        // the case for None and Length.
        if ( BaseName != "" && BaseName != null )
            return BaseName;
        return "ERROR NO NAME SET";
    }

    public string GetDescription()
    {
        string toReturn = GetDescriptionInner();

        return toReturn;
    }
    private string GetDescriptionInner()
    {
        if ( BaseDescription != "" && BaseDescription != null )
            return BaseDescription;

        return "ERROR NO DESCRIPTION SET";
    }
}
