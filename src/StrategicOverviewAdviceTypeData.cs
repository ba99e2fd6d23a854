/*
 * Builds one record per strategic advice type, holding its localized name and descriptions plus
 * the earliest turn it may appear, and decides whether that advice belongs in the strategic
 * overview. Initialize fills the static Lookup table once by running the constructor for every
 * enum value. CheckForAddingToOverview first applies the turn gate, then lazily builds a shared
 * set of per-tile-type region filters and tests the world state for its advice type. When the
 * advice applies, it adds an entry to the given reference section whose click opens a popup. Up to
 * two numbers found during the test, such as map coordinates or a percentage, are substituted into
 * the localized text by string.Format.
 */
using System;

public class StrategicOverviewAdviceTypeData
{

    public StrategicOverviewAdviceType Type;
    public string Name;
    public string BriefDescription;
    public string ExpandedDescription;
    /// <summary>
    /// Minimum World.Instance.GameTurn at which CheckForAddingToOverview will evaluate this advice.
    /// Types the constructor does not assign keep the default 0, so they can be evaluated from the
    /// first turn. Example: Explore is set to 8, so on turn 7 the method returns before any world
    /// query.
    /// </summary>
    public int DoNotShowBeforeTurnNumber;

    /// <summary>
    /// Indexed by the integer value of StrategicOverviewAdviceType and sized by the Length
    /// sentinel, so every real enum value has a slot. Slots stay null until Initialize runs.
    /// </summary>
    public static StrategicOverviewAdviceTypeData[] Lookup = new StrategicOverviewAdviceTypeData[(int)StrategicOverviewAdviceType.Length];
    /// <summary>
    /// Guards Initialize so repeated calls keep the existing records instead of rebuilding them and
    /// re-reading localization.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Set by InitializeHelperDelegates. CheckForAddingToOverview reads it to build the region
    /// filters on first use rather than at startup.
    /// </summary>
    private static bool HaveDelegatesBeenInitialized = false;

    /// <summary>
    /// Sets the turn gate for this type and, for localized types, loads its texts from the current
    /// language. The keys are a prefix plus the enum value's name, e.g.
    /// StrategicAdvice_Name_FindScrap.
    /// </summary>
    public StrategicOverviewAdviceTypeData(StrategicOverviewAdviceType Type)
    {
        this.Type = Type;

        bool UsesLocalization = true;
        // Cases that only break keep DoNotShowBeforeTurnNumber at 0. The grouped cases give the
        // families of exploration and tower advice staggered start turns of 8, 11, 14, 17, 20, 23
        // and 26.
        switch (this.Type)
        {
            // None, the Length sentinel and this deprecated value load no text, so their Name and
            // descriptions stay null.
            case StrategicOverviewAdviceType.None:
            case StrategicOverviewAdviceType.DeprecatedDoNotRemove_FindMana:
            case StrategicOverviewAdviceType.Length:
                UsesLocalization = false;
                break;
            case StrategicOverviewAdviceType.FleeTheOverlord:
            case StrategicOverviewAdviceType.FleeTheOverlord2:
            case StrategicOverviewAdviceType.BewareDemonaica:
            case StrategicOverviewAdviceType.FindFoodNow:
            case StrategicOverviewAdviceType.FindFood:
            case StrategicOverviewAdviceType.FindCover:
            case StrategicOverviewAdviceType.RaiseMorale:
            case StrategicOverviewAdviceType.PurifyLand:
            case StrategicOverviewAdviceType.AdvanceFurtherIntoTheOverlordLair:
            case StrategicOverviewAdviceType.SmashTheOblivionCrystal:
            case StrategicOverviewAdviceType.KillTheOverlord:
            case StrategicOverviewAdviceType.WorldMapMonsters:
            case StrategicOverviewAdviceType.WhatToDoUntilOverlordEmerges:
            case StrategicOverviewAdviceType.ActiveDeepGate:
            case StrategicOverviewAdviceType.InactiveDeepGate:
                break;
            case StrategicOverviewAdviceType.FindTheLevelUpTowers:
            case StrategicOverviewAdviceType.ClearPathToLevelUpTower:
            case StrategicOverviewAdviceType.AttackLevelUpTower:
            case StrategicOverviewAdviceType.Explore:
                this.DoNotShowBeforeTurnNumber = 8;
                break;
            case StrategicOverviewAdviceType.FindScrap:
                this.DoNotShowBeforeTurnNumber = 11;
                break;
            case StrategicOverviewAdviceType.PurifyAmplificationTower:
            case StrategicOverviewAdviceType.RebuildAmplificationTower:
                this.DoNotShowBeforeTurnNumber = 14;
                break;
            case StrategicOverviewAdviceType.FindTheIvoryTowers:
            case StrategicOverviewAdviceType.PurifyIvoryTower:
            case StrategicOverviewAdviceType.RebuildIvoryTower:
                this.DoNotShowBeforeTurnNumber = 17;
                break;
            case StrategicOverviewAdviceType.FindTheColdDispersalTower:
            case StrategicOverviewAdviceType.PurifyColdDispersalTower:
            case StrategicOverviewAdviceType.RebuildColdDispersalTower:
                this.DoNotShowBeforeTurnNumber = 20;
                break;
            case StrategicOverviewAdviceType.FindTheHeatDispersalTower:
            case StrategicOverviewAdviceType.PurifyHeatDispersalTower:
            case StrategicOverviewAdviceType.RebuildHeatDispersalTower:
                this.DoNotShowBeforeTurnNumber = 23;
                break;
            case StrategicOverviewAdviceType.FindTheRoboticResearchFacilities:
            case StrategicOverviewAdviceType.ClearPathToRoboticResearchFacility:
            case StrategicOverviewAdviceType.HackRoboticResearchFacility:
                this.DoNotShowBeforeTurnNumber = 26;
                break;
            // A value added to the enum without a case here is reported to the developer.
            // UsesLocalization remains true, so its texts are still loaded, and its turn gate
            // stays 0.
            default:
                ZenmevelDebugging.TellTheDeveloper("StrategicOverviewAdviceTypeData.ctor: no switch case defined for enum value '" + Type + "'!");
                break;
        }


        if (UsesLocalization)
        {
            // The name and brief description are read without a presence check, while the expanded
            // text is read only when its key exists.
            Name = Language.Current.GetValueOnce("StrategicAdvice_Name_" + this.Type);
            BriefDescription = Language.Current.GetValueOnce("StrategicAdvice_Description_" + this.Type);
            // Empty rather than null when no expanded key exists, so CheckForAddingToOverview can
            // test Length to decide whether a details handler is created.
            ExpandedDescription = "";
            if (Language.Current.Contains("StrategicAdvice_ExpandedDescription_" + this.Type))
                ExpandedDescription = Language.Current.GetValueOnce("StrategicAdvice_ExpandedDescription_" + this.Type);
        }
        
        
    }

    /// <summary>
    /// Creates one record per enum value, from None up to but excluding the Length sentinel, and
    /// stores it at that value's index. A second call returns at once. It must run before Lookup is
    /// read, and Language.Current must be ready because the constructor pulls localized strings.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;
        for (StrategicOverviewAdviceType type = StrategicOverviewAdviceType.None; type < StrategicOverviewAdviceType.Length; type++)
        {
            StrategicOverviewAdviceTypeData data = new StrategicOverviewAdviceTypeData(type);
            Lookup[(int)type] = data;
        }
    }

    /// <summary>
    /// Seven parallel tables of region filters, each indexed by WorldMapTileType. Only the six tile
    /// types passed in InitializeHelperDelegates get entries; every other slot stays null. The
    /// array references are readonly, but their slots are written once during filter construction.
    /// </summary>
    private static readonly Region.RegionEvaluatorDelegate[] purifiedDelegateArray = new Region.RegionEvaluatorDelegate[(int)WorldMapTileType.Length];
    private static readonly Region.RegionEvaluatorDelegate[] accessibleDelegateArray = new Region.RegionEvaluatorDelegate[(int)WorldMapTileType.Length];
    private static readonly Region.RegionEvaluatorDelegate[] scoutedDelegateArray = new Region.RegionEvaluatorDelegate[(int)WorldMapTileType.Length];
    private static readonly Region.RegionEvaluatorDelegate[] unscoutedDelegateArray = new Region.RegionEvaluatorDelegate[(int)WorldMapTileType.Length];
    private static readonly Region.RegionEvaluatorDelegate[] nonPurifiedButScoutedDelegateArray = new Region.RegionEvaluatorDelegate[(int)WorldMapTileType.Length];
    private static readonly Region.RegionEvaluatorDelegate[] destroyedDelegateArray = new Region.RegionEvaluatorDelegate[(int)WorldMapTileType.Length];
    private static readonly Region.RegionEvaluatorDelegate[] inaccessibleButScoutedDelegateArray = new Region.RegionEvaluatorDelegate[(int)WorldMapTileType.Length];

    /// <summary>
    /// Builds the seven filters for each tower-like tile type that the advice cases query.
    /// WorldMapTileTypeData.Lookup must already be populated, because each helper reads the tile
    /// type's building type from it.
    /// </summary>
    private static void InitializeHelperDelegates()
    {
        if (HaveDelegatesBeenInitialized)
            return;
        HaveDelegatesBeenInitialized = true;

        HelperHelper_CosntructDelegatesForFindingRegions(WorldMapTileType.LevelUpTower);
        HelperHelper_CosntructDelegatesForFindingRegions(WorldMapTileType.AncientDesertAmplifierTower);
        HelperHelper_CosntructDelegatesForFindingRegions(WorldMapTileType.ColdDispersalTransmissionTower);
        HelperHelper_CosntructDelegatesForFindingRegions(WorldMapTileType.HeatDispersalTransmissionTower);
        HelperHelper_CosntructDelegatesForFindingRegions(WorldMapTileType.IvoryTower);
        HelperHelper_CosntructDelegatesForFindingRegions(WorldMapTileType.RoboticResearchFacility);
    }

    /// <summary>
    /// Fills the seven arrays for one tile type by handing their slots to
    /// Helper_ConstructDelegatesForFindingRelevantStatusesOfBuildingType as out parameters.
    /// </summary>
    private static void HelperHelper_CosntructDelegatesForFindingRegions(WorldMapTileType TileType)
    {
        WorldMapTileTypeData Type = WorldMapTileTypeData.Lookup[(int)TileType];
        GeneralBuildingType targetBuildingType = Type.BuildingType;

        // Each of the seven delegates is stored under the tile type, so a later lookup
        // must pass the same numeric index to reach the delegate built here.
        Helper_ConstructDelegatesForFindingRelevantStatusesOfBuildingType(TileType, out purifiedDelegateArray[(int)TileType],
                                                                          out accessibleDelegateArray[(int)TileType],
                                                                          out scoutedDelegateArray[(int)TileType],
                                                                          out unscoutedDelegateArray[(int)TileType],
                                                                          out nonPurifiedButScoutedDelegateArray[(int)TileType],
                                                                          out destroyedDelegateArray[(int)TileType],
                                                                          out inaccessibleButScoutedDelegateArray[(int)TileType]);
    }

    /// <summary>
    /// Creates seven predicates. Six of them first narrow to regions whose building type matches
    /// the tile type's building type, then test a status. The closures capture targetBuildingType
    /// and targetTileType as values, so later edits to the tile type table do not reach them.
    /// Because the match is on building type rather than tile type, any tile sharing that building
    /// type also passes.
    /// </summary>
    private static void Helper_ConstructDelegatesForFindingRelevantStatusesOfBuildingType(WorldMapTileType targetTileType,
                                                                                          out Region.RegionEvaluatorDelegate purifiedDelegate,
                                                                                          out Region.RegionEvaluatorDelegate accessibleDelegate,
                                                                                          out Region.RegionEvaluatorDelegate scoutedDelegate,
                                                                                          out Region.RegionEvaluatorDelegate unscoutedDelegate,
                                                                                          out Region.RegionEvaluatorDelegate nonPurifiedButScoutedDelegate,
                                                                                          out Region.RegionEvaluatorDelegate destroyedDelegate,
                                                                                          out Region.RegionEvaluatorDelegate inaccessibleButScoutedDelegate)
    {
        WorldMapTileTypeData WMTypeData = WorldMapTileTypeData.Lookup[(int)targetTileType];
        GeneralBuildingType targetBuildingType = WMTypeData.BuildingType;
        // Matches an uncorrupted region that GetCanBeEnteredBy(null) allows; scouting is not
        // required here.
        purifiedDelegate = delegate (Region RegionToEvaluate)
        {
            if (RegionToEvaluate.TypeData.BuildingType != targetBuildingType)
                return false;
            if (RegionToEvaluate.IsCorrupted)
                return false;
            if (!RegionToEvaluate.GetCanBeEnteredBy(null))
                return false;
            return true;
        };
        // Matches a scouted region that GetCanBeEnteredBy(null) allows. Corruption is not checked,
        // so a corrupted but enterable building still counts.
        accessibleDelegate = delegate (Region RegionToEvaluate)
        {
            if (RegionToEvaluate.TypeData.BuildingType != targetBuildingType)
                return false;
            if (!RegionToEvaluate.IsScouted)
                return false;
            if (!RegionToEvaluate.GetCanBeEnteredBy(null))
                return false;
            return true;
        };
        // Matches on scouting alone, regardless of corruption or whether the region can be
        // entered.
        scoutedDelegate = delegate (Region RegionToEvaluate)
        {
            if (RegionToEvaluate.TypeData.BuildingType != targetBuildingType)
                return false;
			if (!RegionToEvaluate.IsScouted)
                return false;
            return true;
        };
        // The complement of the scouted filter within the same building type.
        unscoutedDelegate = delegate (Region RegionToEvaluate)
        {
            if (RegionToEvaluate.TypeData.BuildingType != targetBuildingType)
                return false;
            if (RegionToEvaluate.IsScouted)
                return false;
            return true;
        };
        // Matches scouted regions that are still corrupted.
        nonPurifiedButScoutedDelegate = delegate (Region RegionToEvaluate)
        {
            if (RegionToEvaluate.TypeData.BuildingType != targetBuildingType)
                return false;
            if (!RegionToEvaluate.IsScouted)
                return false;
            if (!RegionToEvaluate.IsCorrupted)
                return false;
            return true;
        };
        // Unlike the others, this filter does not require the target building type. It matches a
        // scouted Rubble or RubbleImpasse region whose tile data lists the target tile type in
        // CanBeTransformedInto.
        destroyedDelegate = delegate (Region RegionToEvaluate)
        {
            if (!RegionToEvaluate.TypeData.CanBeTransformedInto.Contains(targetTileType))
                return false;

            if (RegionToEvaluate.TypeData.BuildingType != GeneralBuildingType.Rubble && RegionToEvaluate.TypeData.BuildingType != GeneralBuildingType.RubbleImpasse)
                return false; //therefore, it must become one of the target building types only if it is a rubble type

            if (!RegionToEvaluate.IsScouted) //only scouted destroyed towers
                return false;
            return true;
        };
        // Matches scouted regions of the building type that GetCanBeEnteredBy(null) rejects; it is
        // the counterpart to accessibleDelegate.
        inaccessibleButScoutedDelegate = delegate (Region RegionToEvaluate)
        {
            if (RegionToEvaluate.TypeData.BuildingType != targetBuildingType)
                return false;
            if (!RegionToEvaluate.IsScouted)
                return false;
            if (RegionToEvaluate.GetCanBeEnteredBy(null))
                return false;
            return true;
        };
    }

    /// <summary>
    /// Evaluates this advice against the current world and, if it applies, adds a named entry to
    /// Section. Each case sets ShouldBeShown and may set firstInt and secondInt, which fill {0} and
    /// {1} in the localized texts. Cases with no body, such as the rebuild advice, never show.
    /// </summary>
    public void CheckForAddingToOverview(ReferenceMenu.ReferenceSectionData Section)
    {
        // The turn gate comes first, so early-turn calls skip both delegate construction and every
        // world query.
        if (World.Instance.GameTurn < DoNotShowBeforeTurnNumber)
            return;

        // Filters are built on the first call that passes the turn gate. This must happen before
        // the switch, which indexes the arrays directly.
        if (!HaveDelegatesBeenInitialized)
            InitializeHelperDelegates();

        bool ShouldBeShown = false;
        int firstInt = 0;
        bool canReportFirstInt = false;
        int secondInt = 0;
        bool canReportSecondInt = false;

        switch (this.Type)
        {
            // Shown while no region is overlorded, Demonaica is alive and a positive countdown
            // remains until emergence.
            case StrategicOverviewAdviceType.WhatToDoUntilOverlordEmerges:
                if (World.Instance.GetCurrentOverlordedRegion() == null && !World.Instance.HasDemonaicaBeenKilled && World.Instance.GetNumberOfTurnsUntilOverlordEmerges() > 0)
                    ShouldBeShown = true;
                break;
            // Same test without the countdown, so it also applies once the countdown has reached
            // zero but no overlorded region exists yet.
            case StrategicOverviewAdviceType.FleeTheOverlord:
                if (World.Instance.GetCurrentOverlordedRegion() == null && !World.Instance.HasDemonaicaBeenKilled)
                    ShouldBeShown = true;
                break;
            // Only after emergence. N is the overlord's moves per turn, and the search from its
            // region is bounded at N + 1; the advice appears when a region with NPC allies on a
            // mission lies within N. Example: N = 3 searches up to 4, so a distance of 2 shows the
            // advice and a distance of 4 does not.
            case StrategicOverviewAdviceType.FleeTheOverlord2:
                Region RegionWithOverlord = World.Instance.GetCurrentOverlordedRegion();
                if (RegionWithOverlord != null)
                {
                    //Overlord has emerged! Let's get some distance, shall we?
                    int distanceToMoveToGetTwoMovesAway = Ability.GetNumberOfOverlordMovesPerTurn();
                    int distanceToNearestNPCMissionAllyFoFleeingTo = RegionWithOverlord.GetDistanceToRegionThatMeets(delegate (Region RegionToEvaluate)
                    {
                        return World.Instance.GetAreThereAnyNPCAlliesOnMissionAt(RegionToEvaluate.WorldMapCoordinateX, RegionToEvaluate.WorldMapCoordinateY);
                    }, distanceToMoveToGetTwoMovesAway + 1);
                    if (distanceToNearestNPCMissionAllyFoFleeingTo <= distanceToMoveToGetTwoMovesAway)
                    {
                        ShouldBeShown = true;
                    }
                }
                break;
            // Shown whenever a region is overlorded, the reverse of the FleeTheOverlord test.
            case StrategicOverviewAdviceType.BewareDemonaica:
                if (World.Instance.GetCurrentOverlordedRegion() != null)
                    ShouldBeShown = true;
                break;

            // Any of three triggers suffices: monsters already on the map, exactly turn 4, or an
            // uncorrupted Deep Gate anywhere. The || stops at the first true operand, so the
            // region scan runs only when the first two fail.
            case StrategicOverviewAdviceType.WorldMapMonsters:
                if (World.Instance.AllWorldMapMonsters.Count > 0 ||
                    World.Instance.GameTurn == 4 ||
                    World.Instance.GetFirstRegionThatMeets(delegate (Region RegionToEvaluate)
                    {
                        if (RegionToEvaluate.TypeData.TileType != WorldMapTileType.TheDeepGate)
                            return false;
                        if (RegionToEvaluate.IsCorrupted)
                            return false;
                        return true;
                    }) != null
                   )
                    ShouldBeShown = true;
                break;
            // Same Deep Gate filter as WorldMapMonsters; scouting is not required for the active
            // case.
            case StrategicOverviewAdviceType.ActiveDeepGate:
                if (null != World.Instance.GetFirstRegionThatMeets(delegate (Region RegionToEvaluate)
                {
                    if (RegionToEvaluate.TypeData.TileType != WorldMapTileType.TheDeepGate)
                        return false;
                    if (RegionToEvaluate.IsCorrupted)
                        return false;
                    return true;
                }))
                    ShouldBeShown = true;
                break;
            // Unlike the active case, a corrupted gate must also be scouted, so an unseen
            // corrupted gate gives no advice.
            case StrategicOverviewAdviceType.InactiveDeepGate:
                if (null != World.Instance.GetFirstRegionThatMeets(delegate (Region RegionToEvaluate)
                {
                    if (RegionToEvaluate.TypeData.TileType != WorldMapTileType.TheDeepGate)
                        return false;
                    if (!RegionToEvaluate.IsCorrupted)
                        return false;
                    if (!RegionToEvaluate.IsScouted)
                        return false;
                    return true;
                }))
                    ShouldBeShown = true;
                break;
            // Depends on the turn-events record from the most recently processed turn.
            case StrategicOverviewAdviceType.FindFoodNow:
                if (World.Instance.MostRecentTurnEventsRecord.WasMoraleDeductedDueToFoodShortage)
                    ShouldBeShown = true;
                break;
            // Outside turn 1 this and FindFoodNow never both show. FindFood needs consumption
            // above production with no morale loss yet, and FindFoodNow takes over once the
            // shortage has cost morale.
            case StrategicOverviewAdviceType.FindFood:
                if (World.Instance.GameTurn == 1 ||
                    (World.Instance.MostRecentTurnEventsRecord.ConsumedMoreFoodThanProduced &&
                     !World.Instance.MostRecentTurnEventsRecord.WasMoraleDeductedDueToFoodShortage))
                    ShouldBeShown = true;
                break;
            // Shown from turn 3 on, because the check is strictly greater than 2.
            case StrategicOverviewAdviceType.FindCover:
                if (World.Instance.GameTurn > 2)
                    ShouldBeShown = true;
                break;
            // The threshold is strictly below 50, so morale of exactly 50 hides it.
            case StrategicOverviewAdviceType.RaiseMorale:
                if (World.Instance.CurrentMorale < 50)
                    ShouldBeShown = true;
                break;
            // Shown only on turn 1.
            case StrategicOverviewAdviceType.PurifyLand:
                if (World.Instance.GameTurn == 1)
                    ShouldBeShown = true;
                break;
            // Shown only while no level-up tower has been scouted but at least one unscouted one
            // exists. The advice disappears once any tower is scouted, and never shows on a map
            // that has none.
            case StrategicOverviewAdviceType.FindTheLevelUpTowers:
                Region scoutedLevelUpTower = World.Instance.GetFirstRegionThatMeets(scoutedDelegateArray[(int)WorldMapTileType.LevelUpTower]);
                if (scoutedLevelUpTower == null)
                {
                    Region unscoutedLevelUpTower = World.Instance.GetFirstRegionThatMeets(unscoutedDelegateArray[(int)WorldMapTileType.LevelUpTower]);
                    if (unscoutedLevelUpTower != null)
                        ShouldBeShown = true;
                }
                break;
            // Accessible means scouted and enterable, so once no accessible tower exists, any
            // scouted tower found here is one that cannot be entered. Its coordinates fill {0} and
            // {1}.
            case StrategicOverviewAdviceType.ClearPathToLevelUpTower:
                Region accessibleLevelUpTower = World.Instance.GetFirstRegionThatMeets(accessibleDelegateArray[(int)WorldMapTileType.LevelUpTower]);
                if (accessibleLevelUpTower == null)
                {
                    Region scoutedInaccessibleLevelUpTower = World.Instance.GetFirstRegionThatMeets(scoutedDelegateArray[(int)WorldMapTileType.LevelUpTower]);
                    if (scoutedInaccessibleLevelUpTower != null)
                    {
                        ShouldBeShown = true;
                        canReportFirstInt = true;
                        firstInt = scoutedInaccessibleLevelUpTower.WorldMapCoordinateX;
                        canReportSecondInt = true;
                        secondInt = scoutedInaccessibleLevelUpTower.WorldMapCoordinateY;
                    }
                }
                break;
            // Reports the first accessible tower's coordinates. This case and
            // ClearPathToLevelUpTower never both show, as one needs an accessible tower and the
            // other needs none.
            case StrategicOverviewAdviceType.AttackLevelUpTower:
                Region accessible2 = World.Instance.GetFirstRegionThatMeets(accessibleDelegateArray[(int)WorldMapTileType.LevelUpTower]);
                if (accessible2 != null)
                {
                    ShouldBeShown = true;
                    canReportFirstInt = true;
                    firstInt = accessible2.WorldMapCoordinateX;
                    canReportSecondInt = true;
                    secondInt = accessible2.WorldMapCoordinateY;
                }
                break;
            // Counts regions with two scans. The percentage is computed only when something is
            // unscouted, so the denominator is never zero. Example: 30 scouted and 70 unscouted
            // give 3000 / 100 = 30; 1 of 3 scouted gives 33.33, which rounds to 33.
            case StrategicOverviewAdviceType.Explore:
                int totalUnscoutedPossibleRegions = World.Instance.GetCountOfRegionsThatMeet(delegate (Region RegionToEvaluate)
                {
                    if (RegionToEvaluate.IsScouted)
                        return false;
                    return true;
                });

                if (totalUnscoutedPossibleRegions > 0)//showing specific explore data, if needed
                {
                    int totalScoutedRegions = World.Instance.GetCountOfRegionsThatMeet(delegate (Region RegionToEvaluate)
                    {
                        return RegionToEvaluate.IsScouted;
                    });
                    int percentage = UnityEngine.Mathf.RoundToInt((((float)totalScoutedRegions * 100f) / (totalScoutedRegions + totalUnscoutedPossibleRegions)));
                    ShouldBeShown = true;
                    canReportFirstInt = true;
                    firstInt = percentage;
                }
                break;
            // Shown while the stockpile is under 500 scrap, from turn 11 on.
            case StrategicOverviewAdviceType.FindScrap:
                if (World.Instance.StockpiledScrap < 500)
                    ShouldBeShown = true;
                break;
            // Empty cases: these types pass the turn gate but never set ShouldBeShown.
            case StrategicOverviewAdviceType.PurifyAmplificationTower:
                break;
            case StrategicOverviewAdviceType.RebuildAmplificationTower:
                break;
            // Shown only when there is no corrupted scouted ivory tower and no scouted rubble that
            // could become one, yet an unscouted ivory tower remains. A scouted ivory tower that
            // is no longer corrupted does not block the advice, since neither filter matches it.
            case StrategicOverviewAdviceType.FindTheIvoryTowers:
                Region scoutedCorruptedIvoryTower = World.Instance.GetFirstRegionThatMeets(nonPurifiedButScoutedDelegateArray[(int)WorldMapTileType.IvoryTower]);
                Region destroyedIvoryTower = World.Instance.GetFirstRegionThatMeets(destroyedDelegateArray[(int)WorldMapTileType.IvoryTower]);
                if (scoutedCorruptedIvoryTower == null && destroyedIvoryTower == null)
                {
                    Region unscoutedIvoryTower = World.Instance.GetFirstRegionThatMeets(unscoutedDelegateArray[(int)WorldMapTileType.IvoryTower]);
                    if (unscoutedIvoryTower != null)
                        ShouldBeShown = true;
                }
                break;
            // Uses the non-purified filter, so the reported coordinates belong to a scouted ivory
            // tower that is still corrupted.
            case StrategicOverviewAdviceType.PurifyIvoryTower:
                Region purifiedIvoryTower = World.Instance.GetFirstRegionThatMeets(nonPurifiedButScoutedDelegateArray[(int)WorldMapTileType.IvoryTower]);
                if (purifiedIvoryTower != null)
                {
                    ShouldBeShown = true;
                    canReportFirstInt = true;
                    firstInt = purifiedIvoryTower.WorldMapCoordinateX;
                    canReportSecondInt = true;
                    secondInt = purifiedIvoryTower.WorldMapCoordinateY;
                }
                break;
            case StrategicOverviewAdviceType.RebuildIvoryTower:
                break;
            // Unlike the ivory case, there is no unscouted check. The advice shows whenever no
            // tower of this building type is scouted and no scouted rubble can become one, even on
            // a map that has none.
            case StrategicOverviewAdviceType.FindTheColdDispersalTower:
                Region scoutedCDTower = World.Instance.GetFirstRegionThatMeets(scoutedDelegateArray[(int)WorldMapTileType.ColdDispersalTransmissionTower]);
                Region destroyedCDTower = World.Instance.GetFirstRegionThatMeets(destroyedDelegateArray[(int)WorldMapTileType.ColdDispersalTransmissionTower]);
                if (scoutedCDTower == null && destroyedCDTower == null)
                    ShouldBeShown = true;
                break;
            // Reports the position of a scouted cold dispersal tower that is still corrupted.
            case StrategicOverviewAdviceType.PurifyColdDispersalTower:
                Region purifiedCDTower = World.Instance.GetFirstRegionThatMeets(nonPurifiedButScoutedDelegateArray[(int)WorldMapTileType.ColdDispersalTransmissionTower]);
                if (purifiedCDTower != null)
                {
                    ShouldBeShown = true;
                    canReportFirstInt = true;
                    firstInt = purifiedCDTower.WorldMapCoordinateX;
                    canReportSecondInt = true;
                    secondInt = purifiedCDTower.WorldMapCoordinateY;
                }
                break;
            case StrategicOverviewAdviceType.RebuildColdDispersalTower:
                break;
            // Same rule as the cold dispersal case, applied to heat dispersal towers.
            case StrategicOverviewAdviceType.FindTheHeatDispersalTower:
                Region scoutedHDTower = World.Instance.GetFirstRegionThatMeets(scoutedDelegateArray[(int)WorldMapTileType.HeatDispersalTransmissionTower]);
                Region destroyedHDTower = World.Instance.GetFirstRegionThatMeets(destroyedDelegateArray[(int)WorldMapTileType.HeatDispersalTransmissionTower]);
                if (scoutedHDTower == null && destroyedHDTower == null)
                    ShouldBeShown = true;
                break;
            case StrategicOverviewAdviceType.PurifyHeatDispersalTower:
                Region purifiedHDTower = World.Instance.GetFirstRegionThatMeets(nonPurifiedButScoutedDelegateArray[(int)WorldMapTileType.HeatDispersalTransmissionTower]);
                if (purifiedHDTower != null)
                {
                    ShouldBeShown = true;
                    canReportFirstInt = true;
                    firstInt = purifiedHDTower.WorldMapCoordinateX;
                    canReportSecondInt = true;
                    secondInt = purifiedHDTower.WorldMapCoordinateY;
                }
                break;
            case StrategicOverviewAdviceType.RebuildHeatDispersalTower:
                break;
            // Mirrors the level-up tower search: shown while no facility is scouted and at least
            // one unscouted facility exists.
            case StrategicOverviewAdviceType.FindTheRoboticResearchFacilities:
                Region scoutedRRF = World.Instance.GetFirstRegionThatMeets(scoutedDelegateArray[(int)WorldMapTileType.RoboticResearchFacility]);
                if (scoutedRRF == null)
                {
                    Region unscoutedRRF = World.Instance.GetFirstRegionThatMeets(unscoutedDelegateArray[(int)WorldMapTileType.RoboticResearchFacility]);
                    if (unscoutedRRF != null)
                        ShouldBeShown = true;
                }
                break;
            // The fallback uses the inaccessible-but-scouted filter directly and reports a
            // facility that is scouted but cannot be entered.
            case StrategicOverviewAdviceType.ClearPathToRoboticResearchFacility:
                Region accessibleRRF = World.Instance.GetFirstRegionThatMeets(accessibleDelegateArray[(int)WorldMapTileType.RoboticResearchFacility]);
                if (accessibleRRF == null)
                {
                    Region scoutedRRFThatIsNotAccessible = World.Instance.GetFirstRegionThatMeets(inaccessibleButScoutedDelegateArray[(int)WorldMapTileType.RoboticResearchFacility]);
                    if (scoutedRRFThatIsNotAccessible != null)
                    {
                        ShouldBeShown = true;
                        canReportFirstInt = true;
                        firstInt = scoutedRRFThatIsNotAccessible.WorldMapCoordinateX;
                        canReportSecondInt = true;
                        secondInt = scoutedRRFThatIsNotAccessible.WorldMapCoordinateY;
                    }
                }
                break;
            // Never shows together with ClearPathToRoboticResearchFacility; it reports coordinates
            // when any facility is scouted and enterable.
            case StrategicOverviewAdviceType.HackRoboticResearchFacility:
                Region accessibleRRF2 = World.Instance.GetFirstRegionThatMeets(accessibleDelegateArray[(int)WorldMapTileType.RoboticResearchFacility]);
                if (accessibleRRF2 != null)
                {
                    ShouldBeShown = true;
                    canReportFirstInt = true;
                    firstInt = accessibleRRF2.WorldMapCoordinateX;
                    canReportSecondInt = true;
                    secondInt = accessibleRRF2.WorldMapCoordinateY;
                }
                break;
            // Shown below world level 16 when the level exceeds three times the highest mage class
            // tier. Example: tier 2 gives a limit of 6, so level 7 shows the advice and level 6
            // does not.
            case StrategicOverviewAdviceType.AdvanceFurtherIntoTheOverlordLair:
                if (World.Instance.WorldLevel < 16 && World.Instance.WorldLevel > World.Instance.HighestAvailableMageClassTier * 3)
                    ShouldBeShown = true;
                break;
            // Needs world level 16 or more, tier 5 or more, and the crystal still intact.
            case StrategicOverviewAdviceType.SmashTheOblivionCrystal:
                if (World.Instance.WorldLevel >= 16
                 && World.Instance.HighestAvailableMageClassTier >= 5
                 && !World.Instance.HasOblivionCrystalBeenSmashed)
                    ShouldBeShown = true;
                break;
            // Reaching level 16 or smashing the crystal unlocks this, and it stays until Demonaica
            // is killed. At level 16 or above with a tier below 5, only this advice applies, not
            // SmashTheOblivionCrystal.
            case StrategicOverviewAdviceType.KillTheOverlord:
                if ((World.Instance.WorldLevel >= 16 || World.Instance.HasOblivionCrystalBeenSmashed)
                 && !World.Instance.HasDemonaicaBeenKilled)
                    ShouldBeShown = true;
                break;
        }


        if (ShouldBeShown)
        {
            // Anonymous object holding copies of the two ints and this record. Both click handlers
            // capture it, so each popup formats its text with the values found during this call.
            var adviceInfoClosure = new
            {
                firstInt = firstInt,
                secondInt = secondInt,
                self = this
            };

            // A confirm handler exists only when expanded text was loaded. It shows the brief and
            // expanded texts joined, both formatted with the same two values.
            ZenmevelButtonClickDelegate popupConfirmDelegate = null;
            if (ExpandedDescription.Length > 0)
                popupConfirmDelegate = delegate ()
                                       {
                                           Popup.Instance.SuppressAutoCloseFromClick = true;
                                           Popup.Instance.Show(adviceInfoClosure.self.Name,
                                                               string.Format(adviceInfoClosure.self.BriefDescription, adviceInfoClosure.firstInt, adviceInfoClosure.secondInt) +
                                                               string.Format(adviceInfoClosure.self.ExpandedDescription, adviceInfoClosure.firstInt, adviceInfoClosure.secondInt),
                                                               false, OptOutType.None, null, null, true);
                                       };

            // buttonText and popupConfirmDelegate are either both null or both set, and they are
            // passed to Show together. The label text comes from the StrategicOverview_MoreDetails
            // key.
            string buttonText = null;
            if (popupConfirmDelegate != null)
                buttonText = Language.Current.GetValue("StrategicOverview_MoreDetails");

            // The entry is labelled with Name. On click it shows the brief text alone and passes
            // along the confirm handler and its label, so the expanded text is reached from that
            // popup.
            Section.Add(this.Name, delegate ()
                                   {
                                       Popup.Instance.Show(adviceInfoClosure.self.Name,
                                                           string.Format(adviceInfoClosure.self.BriefDescription, adviceInfoClosure.firstInt, adviceInfoClosure.secondInt),
                                                           false, OptOutType.None, popupConfirmDelegate, buttonText, true);
                                   });
        }
    }
}
