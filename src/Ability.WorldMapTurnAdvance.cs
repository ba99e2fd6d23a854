/*
 * Advances the strategic world-map turn in one long pass over the shared World.Instance state, in
 * a fixed order. It first reseeds the shared random generator, clears last-turn move histories,
 * takes a snapshot of living recruited survivors and sorts regions into working lists. It then
 * runs implicit survivor work, production notices, food upkeep, tile-debuff and shelter damage,
 * and soldier healing, all before the turn counter changes. After the increment it refreshes
 * dispatches and survivors, may place the overlord, ticks tile debuffs, moves world-map monsters
 * and the overlord toward player tiles and survivors, and lets the overlord, citadels and deep
 * gates cast spells. It ends by capping stockpiles, running random world events, publishing the
 * turn events record, queuing player messages and logging each event.
 */
using System.Collections.Generic;

public partial class Ability
{
/// <summary>
/// Takes the ID of the queued ability use that triggered the turn, and the Result that is passed to
/// every helper it calls. Result.IsBeingGeneratedByThisProcess decides whether the turn number is
/// generated here or read back from Result.NewGameTurn. Every random choice draws from
/// NPCStateDescriptor.workingRandom, so the order of draws is part of the outcome.
/// </summary>
private static void Helper_DoAdvanceTurnLogic(int QueuedAbilityUseMessageID, AbilityUseResult Result)
{
    // Reseeds the shared generator from the message ID, so the draws below depend only on that ID
    // and on the order in which they are made. For example, IDs 10 and 11 both give the seed (10
    // >> 1) + 1 = 6.
    NPCStateDescriptor.workingRandom.ReinitializeWithSeed((QueuedAbilityUseMessageID >> 1) + 1);
    // Events accumulate in the pending record until the end of the method. There it becomes
    // MostRecentTurnEventsRecord, and a fresh pending record replaces it.
    TurnEventsRecord eventsRecord = World.Instance.PendingTurnEventsRecord;
    // Move histories are emptied first so they hold only moves made during this turn, such as the
    // overlord emergence position added further down.
    World.Instance.OverlordMovesDuringLastTurn.Clear();
    for ( int i = 0; i < World.Instance.AllWorldMapMonsters.Count; i++ )
        World.Instance.AllWorldMapMonsters[i].MovesDuringLastTurn.Clear();
    for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
    {
        NPCStateDescriptor l = World.Instance.NPCStateDescriptors[i];
        if ( l.AllyData == null ) continue;
        l.AllyData.MovesDuringLastTurn.Clear();
    }
    // Snapshot of the allies whose SurvivorState is RecruitedSurvivor at the start of the turn.
    // Later sections remove survivors who die, so the loops that follow, and the overlord kill
    // helper that receives this list, no longer see them.
    List<NPCStateDescriptor> eligibleSurvivorsOnMissionList = new List<NPCStateDescriptor>();
    for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
    {
        NPCStateDescriptor l = World.Instance.NPCStateDescriptors[i];
        if ( l.AllyData == null ||
             l.AllyData.SurvivorState != SurvivorState.RecruitedSurvivor ) continue;

        eligibleSurvivorsOnMissionList.Add( l );
        // Cleared for every listed survivor before any damage is dealt this turn.
        l.AllyData.HasBeenDamagedThisTurn = false;
    }

    List<Region> tilesCapableOfHelpingPlayer = new List<Region>();
    List<Region> tilesAtRiskOfBeingReducedByOverlord = new List<Region>();
    List<Region> corruptedRegionList = new List<Region>();
    List<Region> overlordPresenceRegionList = new List<Region>();
    List<Region> warpTileList = new List<Region>();
    // One pass over all regions builds the working lists used later. At-risk tiles are those able
    // to help the player whose type data names a reduced tile type. Warp tiles are every region
    // whose building is a warp point; the overlord's warp jump uses them.
    for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
    {
        Region l = World.Instance.AllRegions[i];
        if ( !l.IsCorrupted )
            corruptedRegionList.Add( l );
        if ( l.HasOverlordToken )
            overlordPresenceRegionList.Add( l );
        if ( l.IsCapableOfHelpingPlayer )
        {
            tilesCapableOfHelpingPlayer.Add( l );
            if ( l.TypeData.CanBeReducedByOverlordTo != WorldMapTileType.None )
            {
                tilesAtRiskOfBeingReducedByOverlord.Add( l );
            }
            // HasEverHelpedThePlayer is set here and never cleared in this method. A tile that
            // helped once therefore stays a valid target for monsters and the overlord, which skip
            // tiles without this flag.
            if ( l.IsCurrentlyHelpingPlayer )
            {
                l.HasEverHelpedThePlayer = true;
            }
        }
        if ( l.TypeData.BuildingType == GeneralBuildingType.WarpPoint ) warpTileList.Add( l );
    }

    #region Pay Eachother After Scurrying
    // Each survivor walks the implicit mission types in priority order, and the mission enum
    // indexes DispatchMissionTypeData.Lookup directly. Once HasActedThisTurn is set, whether
    // before the loop or by an earlier mission in it, the first mission that is not a free action
    // ends that survivor's loop. Later entries, even free ones, are then not tried.
    for ( int i = 0; i < eligibleSurvivorsOnMissionList.Count; i++ )
    {
        NPCStateDescriptor l = eligibleSurvivorsOnMissionList[i];
        if ( l.AllyData.SurvivorState != SurvivorState.RecruitedSurvivor ) continue; //can only do work if not an undead thrall!

        for (int z = 0; z < DispatchMissionTypeData.ImplicitlyPerformedMissionTypesByPriority.Length; z++ )
        {
            DispatchMissionTypeData missionData = DispatchMissionTypeData.Lookup[(int)DispatchMissionTypeData.ImplicitlyPerformedMissionTypesByPriority[z]];
            if (l.AllyData.HasActedThisTurn && !missionData.GetEffectiveIsFreeAction())
            {
                break;
            }
            HelperHelper_TryToDoImplicitMission( QueuedAbilityUseMessageID, Result, l, DispatchMissionTypeData.ImplicitlyPerformedMissionTypesByPriority[z] );
        }
    }
    #endregion

    #region Check On Tiles Staffed By NPC Survivors
    // Reports survivors standing on productive tiles whose last dispatch mission does not match
    // the tile. A farm expects WorkFarm and a factory expects WorkScrapFactory. A clinic reports
    // nothing, and any other tile with food or scrap to scavenge expects ScavengeResources. Int1
    // on each event carries the amount the tile would have produced.
    for ( int i = 0; i < eligibleSurvivorsOnMissionList.Count; i++ )
    {
        NPCStateDescriptor l = eligibleSurvivorsOnMissionList[i];
        if ( l.AllyData.SurvivorState != SurvivorState.RecruitedSurvivor ) continue; //can only do work if not an undead thrall!

        // Survivors with no region at their map location are skipped here and in each later
        // per-tile section.
        Region r = l.GetWorldMapLocationRegion();
        if ( r == null ) continue;
        switch ( r.TypeData.BuildingType )
        {
            case GeneralBuildingType.Farm:
                if ( l.AllyData.LastDispatchMissionType != DispatchMissionType.WorkFarm )
                {
                    TurnEvent te = TurnEvent.Create( TurnEventType.NPCOnFarmButNotReadyToWork );
                    te.String1 = l.Entity.GetEffectiveEntityName();
                    te.TileType = r.TypeData.TileType;
                    te.TileCoordinates1 = r.GetWorldCoordinatesAsZenmevelPoint();
                    te.Int1 = r.TypeData.GetFoodToProduceWhenWorked();
                    eventsRecord.AddEvent( te );
                }
                break;
            case GeneralBuildingType.Factory:
                if ( l.AllyData.LastDispatchMissionType != DispatchMissionType.WorkScrapFactory )
                {
                    TurnEvent te = TurnEvent.Create( TurnEventType.NPCOnFactoryButNotReadyToWork );
                    te.String1 = l.Entity.GetEffectiveEntityName();
                    te.TileType = r.TypeData.TileType;
                    te.TileCoordinates1 = r.GetWorldCoordinatesAsZenmevelPoint();
                    te.Int1 = r.TypeData.GetScrapToProduceWhenWorked();
                    eventsRecord.AddEvent( te );
                }
                break;
            case GeneralBuildingType.Clinic:
                break;
            default:
                // Food and scrap are checked separately, so a tile with both scavenge amounts can
                // raise two events for the same survivor.
                if ( r.TypeData.BaseFoodScavengeAmount > 0 )
                {
                    if ( l.AllyData.LastDispatchMissionType != DispatchMissionType.ScavengeResources )
                    {
                        TurnEvent te = TurnEvent.Create( TurnEventType.NPCOnTileWithFoodScavengingButNotReadyToScavenge );
                        te.String1 = l.Entity.GetEffectiveEntityName();
                        te.TileType = r.TypeData.TileType;
                        te.TileCoordinates1 = r.GetWorldCoordinatesAsZenmevelPoint();
                        te.Int1 = r.TypeData.GetFoodToScavenge();
                        eventsRecord.AddEvent( te );
                    }
                }
                if ( r.TypeData.BaseScrapScavengeAmount > 0 )
                {
                    if ( l.AllyData.LastDispatchMissionType != DispatchMissionType.ScavengeResources )
                    {
                        TurnEvent te = TurnEvent.Create( TurnEventType.NPCOnTileWithScrapScavengingButNotReadyToScavenge );
                        te.String1 = l.Entity.GetEffectiveEntityName();
                        te.TileType = r.TypeData.TileType;
                        te.TileCoordinates1 = r.GetWorldCoordinatesAsZenmevelPoint();
                        te.Int1 = r.TypeData.GetScrapToScavenge();
                        eventsRecord.AddEvent( te );
                    }
                }
                break;
        }
    }
    #endregion

    #region Check On Food
    // Counts uncorrupted abandoned-town warehouses. Each one lowers per-survivor food consumption
    // by 1 and raises the storage cap at the end of the method by 200.
    int countOfWarehouses = World.Instance.GetCountOfRegionsThatMeet( delegate( Region RegionToEvaluate )
        {
            if ( RegionToEvaluate.TypeData.TileType != WorldMapTileType.AbandonedTownWarehouses ) return false;
            if ( RegionToEvaluate.IsCorrupted ) return false;
            return true;
        }
        );
    int amountDecreasingFoodConsumption = World.Instance.CurrentStrategicDifficulty.BaseFoodConsumptionPerSurvivor;
    amountDecreasingFoodConsumption -= countOfWarehouses;
    // Consumption never drops below 1 per survivor. For example, a base of 3 with 2 warehouses
    // gives 1, and a base of 3 with 5 warehouses would give -2, which is raised to 1.
    if ( amountDecreasingFoodConsumption < 1 ) amountDecreasingFoodConsumption = 1;
    int foodTotalEaten = 0;
    int foodLeftOut = 0;
    for ( int i = 0; i < eligibleSurvivorsOnMissionList.Count; i++ )
    {
        NPCStateDescriptor l = eligibleSurvivorsOnMissionList[i];
        if ( l.AllyData == null ) continue;
        if ( l.AllyData.SurvivorState != SurvivorState.RecruitedSurvivor ) continue; //can only do work if not an undead thrall!

        // When the stockpile cannot cover a survivor, whatever remains is eaten and the shortfall
        // costs one morale per missing food; it is also tallied as food left out. For example,
        // consumption 3 against a stockpile of 2 gives morale -1, foodLeftOut +1, foodTotalEaten
        // +2 and a stockpile of 0. Every later survivor this turn then costs the full 3 morale.
        if ( amountDecreasingFoodConsumption > World.Instance.StockpiledFood )
        {
            World.Instance.CurrentMorale -= amountDecreasingFoodConsumption - World.Instance.StockpiledFood;
            foodLeftOut += amountDecreasingFoodConsumption - World.Instance.StockpiledFood;
            foodTotalEaten += World.Instance.StockpiledFood;
            World.Instance.StockpiledFood = 0;
        }
        else
        {
            World.Instance.StockpiledFood -= amountDecreasingFoodConsumption;
            foodTotalEaten += amountDecreasingFoodConsumption;
        }
    }
    // The running totals produce at most one fed event and one shortfall event per turn, not one
    // per survivor.
    if ( foodTotalEaten > 0 )
    {
        TurnEvent teFed = TurnEvent.Create( TurnEventType.FoodEatenByNPC );
        teFed.Int1 = foodTotalEaten;
        eventsRecord.AddEvent( teFed );

    }
    if ( foodLeftOut > 0 )
    {
        TurnEvent teNotFed = TurnEvent.Create( TurnEventType.NPCDidNotHaveEnoughFood );
        teNotFed.Int1 = foodLeftOut;
        eventsRecord.AddEvent( teNotFed );
    }
    #endregion


    #region Times of Debuffs and Damage
    // Survivors on a region still under an overlord debuff take that debuff's per-turn damage;
    // debuffs that deal no damage are skipped. When a survivor dies, it is removed and i is
    // stepped back so the survivor shifted into slot i is not skipped. Morale also drops by 5,
    // which Int1 reports.
    for ( int i = 0; i < eligibleSurvivorsOnMissionList.Count; i++ )
    {
        NPCStateDescriptor l = eligibleSurvivorsOnMissionList[i];
        Region r = l.GetWorldMapLocationRegion();
        if ( r == null || r.DebuffedByOverlordSpellType == OverlordSpellType.None ) continue;
        // The spell type enum value indexes OverlordSpellTypeData.Lookup directly.
        OverlordSpellTypeData debuffTypeData = OverlordSpellTypeData.Lookup[(int)r.DebuffedByOverlordSpellType];
        int debuffDamageTotal = debuffTypeData.DebuffDamagePerTurn;
        if ( debuffDamageTotal <= 0 ) continue;
        l.TakeDamage( debuffDamageTotal, Result );
        if ( l.AllyData.SurvivorState == SurvivorState.RecruitedButDeadSurvivor )
        {
            eligibleSurvivorsOnMissionList.RemoveAt( i );
            i--;
            World.Instance.CurrentMorale -= 5;
            TurnEvent te = TurnEvent.Create( TurnEventType.NPCKilledByTileDebuff );
            te.String1 = l.Entity.GetEffectiveEntityName();
            te.DebuffType = r.DebuffedByOverlordSpellType;
            te.TileCoordinates1 = r.GetWorldCoordinatesAsZenmevelPoint();
            te.Int1 = 5;
            eventsRecord.AddEvent( te );
        }
        else
        {
            TurnEvent te = TurnEvent.Create( TurnEventType.NPCHurtByTileDebuff );
            te.String1 = l.Entity.GetEffectiveEntityName();
            te.Int1 = debuffDamageTotal;
            te.DebuffType = r.DebuffedByOverlordSpellType;
            te.TileCoordinates1 = r.GetWorldCoordinatesAsZenmevelPoint();
            eventsRecord.AddEvent( te );
        }
    }
    #endregion

    #region Shelter Rolls
    // GameTurn has not been incremented yet, so shelter damage starts only once the counter reads
    // 3 or more at this point.
    if ( World.Instance.GameTurn > 2 )
    {
        for ( int i = 0; i < eligibleSurvivorsOnMissionList.Count; i++ )
        {
            NPCStateDescriptor l = eligibleSurvivorsOnMissionList[i];
            Region r = l.GetWorldMapLocationRegion();
            if ( r == null ) continue;
            // Starts from the region's base wound chance and lowers it by 10 for each other ally
            // within Manhattan distance 2, counting at most two of them.
            int chanceToTakeShelterDamage = r.GetBasicShelterRollWoundChance();
            //find the number of friendly dispatches within 2 tiles; chance to hurt people on the tile is reduced a lot
            int countAdjacentSurvivorsPlusSelf = 0;
            // Any descriptor with AllyData counts, whatever its SurvivorState. The search stops at
            // 2 because more neighbours would not change the reduction, which is capped at 20.
            for ( int j = 0; j < World.Instance.NPCStateDescriptors.Count; j++ )
            {
                NPCStateDescriptor other = World.Instance.NPCStateDescriptors[j];
                if ( other == l ) continue;
                if ( other.AllyData == null ) continue;
                if ( Mat.ManhattanDistance( l.AllyData.WorldMapLocation, other.AllyData.WorldMapLocation ) > 2 ) continue;
                countAdjacentSurvivorsPlusSelf++;
                if ( countAdjacentSurvivorsPlusSelf >= 2 ) break;
            }
            chanceToTakeShelterDamage -= 10 * countAdjacentSurvivorsPlusSelf;

            int shelterDamageForTurn = 0;
            // Each roll below the current chance adds 1 damage and lowers the chance by 5, so
            // repeated hits grow less likely, and the loop ends at the first miss. For example, a
            // base chance of 30 with one neighbour gives 20. Rolls of 12 and then 40 yield 1
            // damage, because after the first hit the bar is 15.
            while ( NPCStateDescriptor.workingRandom.Next( 0, 100 ) < chanceToTakeShelterDamage )
            {
                shelterDamageForTurn++;
                chanceToTakeShelterDamage -= 5;
            }
            if ( shelterDamageForTurn <= 0 ) continue;

            l.TakeDamage( shelterDamageForTurn, Result );
            // Death is handled as in the debuff section: remove the survivor at i, step i back,
            // take 5 morale and report it.
            if ( l.AllyData.SurvivorState == SurvivorState.RecruitedButDeadSurvivor )
            {
                eligibleSurvivorsOnMissionList.RemoveAt( i );
                i--;
                World.Instance.CurrentMorale -= 5;
                TurnEvent te = TurnEvent.Create( TurnEventType.NPCKilledByShelterRoll );
                te.String1 = l.Entity.GetEffectiveEntityName();
                te.TileType = r.TypeData.TileType;
                te.Int1 = 5;
                te.TileCoordinates1 = r.GetWorldCoordinatesAsZenmevelPoint();
                eventsRecord.AddEvent( te );
            }
            else
            {
                TurnEvent te = TurnEvent.Create( TurnEventType.NPCHurtByShelterRoll );
                te.String1 = l.Entity.GetEffectiveEntityName();
                te.Int1 = shelterDamageForTurn;
                te.TileType = r.TypeData.TileType;
                te.TileCoordinates1 = r.GetWorldCoordinatesAsZenmevelPoint();
                eventsRecord.AddEvent( te );
            }
        }
    }
    #endregion

    #region Soldier Healing
    // Iterates every NPC descriptor rather than the snapshot list. The state check still skips
    // anyone who died earlier this turn, and each living recruited soldier heals one point.
    for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
    {
        NPCStateDescriptor l = World.Instance.NPCStateDescriptors[i];
        if ( l.AllyData == null ||
             l.AllyData.SurvivorState != SurvivorState.RecruitedSurvivor ) continue;

        if ( l.AllyData.ClassType == NPCClassType.Soldier )
        {
            l.AllyData.HealByOnePoint();
        }
    }
    #endregion

    #region Create overlord:
    // Evaluated while GameTurn still holds the old value, so it compares the next pre-overlord
    // monster arrival against the turn about to begin. It gates the emergence summon that follows
    // monster movement.
    bool doesOverlordEmergenceHappenNextTurn = World.Instance.GetTurnNextPreOverlordMonsterArrives() == World.Instance.GameTurn + 1;
    #endregion

    // The process generating Result advances the turn and records it in Result. Any other process
    // applying the same Result adopts that turn number instead, so both end on the same GameTurn.
    if ( Result.IsBeingGeneratedByThisProcess )
    {
        World.Instance.GameTurn++;
        Result.NewGameTurn = World.Instance.GameTurn;
    }
    else
    {
        World.Instance.GameTurn = Result.NewGameTurn;
    }

    // Reset on every region after the turn number changes.
    for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
        World.Instance.AllRegions[i].LastEffectiveTurnIncreaseFromNearbyEvilOutposts = -1;

    eventsRecord.Turn = World.Instance.GameTurn;
    // Dispatches regenerate by one per turn within the range 0 to 3. A negative count is first
    // raised to 0, so -2 becomes 1, and 3 becomes 4 and is then capped back to 3.
    if ( World.Instance.RemainingDispatches < 0 ) World.Instance.RemainingDispatches = 0;
    World.Instance.RemainingDispatches += 1;
    if ( World.Instance.RemainingDispatches > 3 ) World.Instance.RemainingDispatches = 3;
    //refresh survivors:
    for ( int i = 0; i < eligibleSurvivorsOnMissionList.Count; i++ )
    {
        NPCStateDescriptor l = eligibleSurvivorsOnMissionList[i];
        // Only survivors still on the list are refreshed, which leaves out those killed earlier in
        // this method.
        l.AllyData.HasActedThisTurn = false;
        l.AllyData.IsAllowedToUndoMove = false;
    }
    // Cleared before any movement, so the flag, which is set below on each tile a monster or the
    // overlord steps onto, reflects this turn only.
    for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
        World.Instance.AllRegions[i].WasHitByOverlordThisTurn = false;

    // Once GetNumberOfTurnsUntilOverlordEmerges reaches 0 or less, at least one overlord token
    // must exist. Before that, an announcement event carries the turns remaining in Int1 and the
    // difficulty's emergence turn in Int2.
    int minimumNumberOfLairs = 0;
    if ( World.Instance.GetNumberOfTurnsUntilOverlordEmerges() <= 0 )
        minimumNumberOfLairs = 1;
    else
    {
        TurnEvent teEmergingInTurns = TurnEvent.Create( TurnEventType.OverlordEmergingInXTurnsAnnoucement );
        teEmergingInTurns.Int1 = World.Instance.GetNumberOfTurnsUntilOverlordEmerges();
        teEmergingInTurns.Int2 = World.Instance.CurrentStrategicDifficulty.TurnOverlordEmerges;
        eventsRecord.AddEvent( teEmergingInTurns );
    }

    // overlordPresenceRegionList was built at the start of the turn. If it is short of the
    // required lairs, the token is placed on the region at world-map coordinates (0, 0). This
    // costs 20 morale, calls the helper that has the overlord kill survivors on that tile, and
    // records the position as an overlord move. The token check keeps an existing token from being
    // placed again.
    if ( overlordPresenceRegionList.Count < minimumNumberOfLairs )
    {
        Region addedRegion = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates( 0, 0 );
        if ( !addedRegion.HasOverlordToken )
        {
            addedRegion.HasOverlordToken = true;
            World.Instance.CurrentMorale -= 20;
            overlordPresenceRegionList.Add( addedRegion );
            TurnEvent te = TurnEvent.Create( TurnEventType.OverlordEmergedFromLair );
            te.Int1 = 20;
            eventsRecord.AddEvent( te );
            Helper_HaveOverlordKillAllSurvivorsOnTile( Result, eligibleSurvivorsOnMissionList, addedRegion );
            World.Instance.OverlordMovesDuringLastTurn.Add( addedRegion.GetWorldCoordinatesAsZenmevelPoint() );
        }
    }

    #region Have tiles heal from debuff
    // Tiles holding allies on a mission are collected before anything moves. Monsters and the
    // overlord use this list as targets, and they remove a tile from it when its survivors die.
    List<Region> regionsWithNPCsOnTile = new List<Region>();
    for ( int i = 0; i < World.Instance.AllRegions.Count; i++)
	{
        Region l = World.Instance.AllRegions[i];
        if ( World.Instance.GetAreThereAnyNPCAlliesOnMissionAt( l.WorldMapCoordinateX, l.WorldMapCoordinateY ) )
            regionsWithNPCsOnTile.Add( l );
	}
    // Each debuffed region loses one remaining turn and is cleared at 0 or below. A region with 1
    // turn left is cleared now; one with 2 keeps its debuff with 1 left.
    for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
    {
        Region r = World.Instance.AllRegions[i];
        if ( r.DebuffedByOverlordSpellType == OverlordSpellType.None ) continue;
        r.RemainingDebuffTurns--;
        if ( r.RemainingDebuffTurns <= 0 )
            r.DebuffedByOverlordSpellType = OverlordSpellType.None;
    }
    #endregion

    List<Region> regionsToEvaluatePathing = new List<Region>();
    // The predicate is built once and reused for every monster.
    Region.RegionEvaluatorDelegate pathingDelegate = null;
    for ( int i = 0; i < World.Instance.AllWorldMapMonsters.Count; i++ )
    {
        var _context = new { monster = World.Instance.AllWorldMapMonsters[i] };
        
        int movementRate = _context.monster.TypeData.MovementRate;
        if ( pathingDelegate == null )
            pathingDelegate = delegate( Region RegionToEvaluate )
            {
                if ( !RegionToEvaluate.DoesContainAllyOrShrine() ) return false;
                return true;
            };
        // If any region holds an ally or a shrine, every world-map monster moves one step fewer
        // this turn. A rate of 2 becomes 1, and a rate of 1 becomes 0, so that monster does not
        // move.
        if ( World.Instance.GetFirstRegionThatMeets( pathingDelegate ) != null )
            movementRate--;
        Region startingMonsterTile = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates( _context.monster.WorldMapLocation );

        // Each iteration is one step: choose a target, then move to the adjacent region that the
        // recomputed WorkingInt2 ranks nearest to that target.
        for ( int moveIndex = 0; moveIndex < movementRate; moveIndex++ )
        {
            // Stops early when neither developed tiles nor survivor tiles remain to attack.
            if ( tilesAtRiskOfBeingReducedByOverlord.Count <= 0 && regionsWithNPCsOnTile.Count <= 0 ) break;
            regionsToEvaluatePathing.Clear();

            bool doIHaveANearbyWarpMonster = false;
            bool doIHaveANearbyBelltower = false;
            regionsToEvaluatePathing.Clear();
            // Fills WorkingInt2 on regions, measured from the monster's current tile; the
            // candidate filters and the sort below read those values.
            Region.SetWorkingDistance2ForAllToTarget_DoesActualPathfinding( startingMonsterTile, 1, true, false, false );
            for ( int j = 0; j < tilesAtRiskOfBeingReducedByOverlord.Count; j++ )
            {
                Region testing = tilesAtRiskOfBeingReducedByOverlord[j];
                if ( regionsToEvaluatePathing.Contains( testing ) ) continue;
                if ( !testing.HasEverHelpedThePlayer ) continue; //monsters are smart; they only bother to attack tiles that the player actually already developed
                if ( testing.GetWorldMapMonsterHereOrNull() != null ) continue; //monsters don't attack eachother
                if ( testing.HasOverlordToken ) continue; //no overlords beating up on themselves
                doIHaveANearbyWarpMonster = true; //quite possible for this to be true but for us to still have an empty list for regionsToEvaluatePathing
                regionsToEvaluatePathing.Add( testing );

                // An at-risk swamp belltower with an NPC on it replaces every other candidate and
                // ends the search, so it becomes the only target.
                if ( testing.TypeData.TileType == WorldMapTileType.SwampBelltower && testing.GetNPCHereOrNull() != null )
                {
                    doIHaveANearbyBelltower = true;
                    regionsToEvaluatePathing.Clear();
                    regionsToEvaluatePathing.Add( testing );
                    break;
                }
            }
            if ( !doIHaveANearbyBelltower )
            {
                for ( int j = 0; j < regionsWithNPCsOnTile.Count; j++ )
                {
                    Region testing = regionsWithNPCsOnTile[j];
                    if ( regionsToEvaluatePathing.Contains( testing ) ) continue;
                    // When at least one at-risk tile was accepted, NPC tiles farther away than the
                    // remaining steps are dropped. For example, movementRate 3 at moveIndex 1
                    // leaves 2 steps, so an NPC tile with WorkingInt2 3 is skipped.
                    if ( doIHaveANearbyWarpMonster && testing.WorkingInt2 > movementRate - moveIndex ) continue; //if we have a target that we can punch to kill, then NPCs will not be in the path
                    if ( testing.GetWorldMapMonsterHereOrNull() != null ) continue; //monsters don't attack eachother
                    if ( testing.HasOverlordToken ) continue; //no overlords beating up on themselves
                    regionsToEvaluatePathing.Add( testing );
                }
            }

            if ( regionsToEvaluatePathing.Count <= 0 )
                break;

            // Candidates are sorted by WorkingInt2, and one is drawn at random among those tied
            // for the lowest value. For example, costs 2, 2, 5 give topIndexRandomRange 1, so
            // index 0 or 1 is picked.
            regionsToEvaluatePathing.Sort( delegate( Region Left, Region Right ) { return Left.WorkingInt2.CompareTo( Right.WorkingInt2 ); } );
            int topCost = regionsToEvaluatePathing[0].WorkingInt2;
            int topIndexRandomRange = 0;
            for ( int j = 0; j < regionsToEvaluatePathing.Count; j++ )
            {
                if ( regionsToEvaluatePathing[j].WorkingInt2 > topCost ) break;
                topIndexRandomRange = j;
            }
            Region randomlyDecidedRegion = regionsToEvaluatePathing[NPCStateDescriptor.workingRandom.NextWithInclusiveUpperBound( 0, topIndexRandomRange )];
            // Recomputing from the chosen target makes WorkingInt2 measure toward that target, so
            // the neighbour with the lowest value is the step taken below.
            Region.SetWorkingDistance2ForAllToTarget_DoesActualPathfinding( randomlyDecidedRegion, 1, true, false, false );

            regionsToEvaluatePathing.Clear();
            startingMonsterTile.CalculateAdjacentRegions();
            // Of the four pseudo-indexed neighbours, the tile itself, tiles with a monster and
            // tiles with an overlord token are excluded. If none remain, the monster stays put for
            // this step.
            for ( int j = 0; j < 4; j++ )
            {
                Region testing = startingMonsterTile.GetAdjacentRegionByPsuedoIndex( j );
                if ( testing == null ) continue;
                if ( testing == startingMonsterTile ) continue;
                if ( testing.GetWorldMapMonsterHereOrNull() != null ) continue; //monsters don't attack eachother
                if ( testing.HasOverlordToken ) continue; //no overlords beating up on themselves
                regionsToEvaluatePathing.Add( testing );
            }
            if ( regionsToEvaluatePathing.Count > 0 )
            { //if we found somewhere to go, head towards where we would be randomly assigned to go, but do only the first step in the list
                regionsToEvaluatePathing.Sort( delegate( Region Left, Region Right ) { return Left.WorkingInt2.CompareTo( Right.WorkingInt2 ); } );
                Region destination = regionsToEvaluatePathing[0];
                if ( destination != null )
                {
                    // The monster's location and the working tile advance together, so the next
                    // step's pathfinding starts from the new tile.
                    _context.monster.WorldMapLocation = destination.GetWorldCoordinatesAsZenmevelPoint();
                    startingMonsterTile = destination;
                    NPCStateDescriptor npc = startingMonsterTile.GetNPCHereOrNull();
                    if ( npc != null )
                    {
                        // Entering a survivor's tile starts combat at once.
                        DoCombatBetweenNPCAndWorldMapMonster( startingMonsterTile, npc, _context.monster, Result );
                        // If combat removed the monster from the world list, i is stepped back so
                        // the outer loop does not skip the monster shifted into its slot.
                        // moveIndex is also pushed to the last step so no further steps run.
                        if ( !World.Instance.AllWorldMapMonsters.Contains( _context.monster ) )
                        {
                            i--;
                            moveIndex = movementRate - 1;
                        }
                        // A survivor killed in combat leaves both the NPC target list and the
                        // survivor list.
                        if ( npc.AllyData.SurvivorState == SurvivorState.RecruitedButDeadSurvivor )
                        {
                            if ( regionsWithNPCsOnTile.Contains( startingMonsterTile ) ) regionsWithNPCsOnTile.Remove( startingMonsterTile );
                            eligibleSurvivorsOnMissionList.Remove( npc );
                        }
                    }
                    // A monster with power left that reaches a developed at-risk tile reduces it
                    // to its CanBeReducedByOverlordTo type and records the event. The tile also
                    // leaves the at-risk list, so it is not targeted again this turn. Unless the
                    // monster's type can destroy several tiles per turn, this ends its movement.
                    if ( _context.monster.CurrentPower > 0 &&
                        tilesAtRiskOfBeingReducedByOverlord.Contains( startingMonsterTile ) &&
                        startingMonsterTile.HasEverHelpedThePlayer )
                    {
                        tilesAtRiskOfBeingReducedByOverlord.Remove( startingMonsterTile );
                        if ( startingMonsterTile.TypeData.CanBeReducedByOverlordTo != WorldMapTileType.None )
                        {
                            TurnEvent te;
                            if ( startingMonsterTile.TypeData.MoraleLossWhenDestroyedByOverlord > 0 )
                            {
                                te = TurnEvent.Create( TurnEventType.TileDestroyedByMonsterWithMoraleLoss );
                                te.Int1 = startingMonsterTile.TypeData.MoraleLossWhenDestroyedByOverlord;
                            }
                            else
                            {
                                te = TurnEvent.Create( TurnEventType.TileDestroyedByMonster );
                            }
                            te.MonsterType = _context.monster.TypeData.Type;
                            te.TileType = startingMonsterTile.TypeData.TileType;
                            te.TileCoordinates1 = startingMonsterTile.GetWorldCoordinatesAsZenmevelPoint();
                            eventsRecord.AddEvent( te );
                            // Morale falls by the tile's MoraleLossWhenDestroyedByOverlord, which
                            // Int1 reports only when positive. This runs before the tile switches
                            // type, so it uses the old type's data.
                            World.Instance.CurrentMorale -= startingMonsterTile.TypeData.MoraleLossWhenDestroyedByOverlord;
                            startingMonsterTile.SwitchWorldTileTypeTo( startingMonsterTile.TypeData.CanBeReducedByOverlordTo );
                            if ( !_context.monster.TypeData.CanDestroyMultipleTilesPerTurn ) moveIndex = movementRate - 1;
                        }
                    }
                    startingMonsterTile.WasHitByOverlordThisTurn = true;
                }
            }

            regionsToEvaluatePathing.Clear();
        }
    }

    // annnnnnnnnnnnnnnd now we get to overlord stuffs
    if ( overlordPresenceRegionList.Count <= 0 && doesOverlordEmergenceHappenNextTurn )
    {
        // Runs only when no overlord token exists, even after the (0, 0) placement above, and
        // emergence was due next turn. The summon depends on the new GameTurn: turns up to 4 give
        // SummonWallCroc, 5 and 6 give SummonIceBat, 7 and 8 give SummonArchaeopteryx, and later
        // turns give SummonDeinonychus. The spell is cast at the lair region.
        OverlordSpellType summonSpellType;
        if ( World.Instance.GameTurn <= 4 )
            summonSpellType = OverlordSpellType.SummonWallCroc;
        else if ( World.Instance.GameTurn <= 6 )
            summonSpellType = OverlordSpellType.SummonIceBat;
        else if ( World.Instance.GameTurn <= 8 )
            summonSpellType = OverlordSpellType.SummonArchaeopteryx;
        else
            summonSpellType = OverlordSpellType.SummonDeinonychus;
        OverlordSpellTypeData spellTypeData = OverlordSpellTypeData.Lookup[(int)summonSpellType];
        Region targetLair = World.Instance.GetOverlordLairRegionOrNull();
        spellTypeData.Execute( targetLair, Result, QueuedAbilityUseMessageID, true );
    }

    List<OverlordSpellTypeData> validOptions;
    // The overlord acts only when a token exists and HasDemonaicaBeenKilled is false. While
    // NumberOfTurnsOverlordIsLockedDown is positive, it counts down by one and the overlord
    // neither moves nor casts its own, lair or citadel spells that turn. The deep gates below
    // still act.
    if ( overlordPresenceRegionList.Count > 0 &&
         !World.Instance.HasDemonaicaBeenKilled )
    {
        if ( World.Instance.NumberOfTurnsOverlordIsLockedDown > 0 )
        {
            World.Instance.NumberOfTurnsOverlordIsLockedDown--;
        }
        else
        {

            // All overlord tokens share one move count. On each step, every token in turn chooses
            // a target and moves at most one tile.
            int movementRate = GetNumberOfOverlordMovesPerTurn();

            for ( int moveIndex = 0; moveIndex < movementRate; moveIndex++ ) //overlord can take multiple pathing moves per turn:
            {
                if ( tilesAtRiskOfBeingReducedByOverlord.Count <= 0 && regionsWithNPCsOnTile.Count <= 0 ) break;

                bool doIHaveANearbyWarpMonster = false;
                bool doIHaveANearbyBelltower = false;
                for ( int i = 0; i < overlordPresenceRegionList.Count; i++)
                {
                    Region startingMonsterTile = overlordPresenceRegionList[i];

                    regionsToEvaluatePathing.Clear();
                    // Passes the overlord's move count and different flags than the monster
                    // pathfinding does; WorkingInt2 is read the same way afterwards.
                    Region.SetWorkingDistance2ForAllToTarget_DoesActualPathfinding( startingMonsterTile, movementRate, true, true, false );
                    for ( int j = 0; j < tilesAtRiskOfBeingReducedByOverlord.Count; j++ )
                    {
                        Region testing = tilesAtRiskOfBeingReducedByOverlord[j];
                        if ( regionsToEvaluatePathing.Contains( testing ) ) continue;
                        if ( !testing.HasEverHelpedThePlayer ) continue; //monsters are smart; they only bother to attack tiles that the player actually already developed
                        if ( testing.GetWorldMapMonsterHereOrNull() != null ) continue; //monsters don't attack eachother
                        if ( testing.HasOverlordToken ) continue; //no overlords beating up on themselves
                        doIHaveANearbyWarpMonster = true; //quite possible for this to be true but for us to still have an empty list for regionsToEvaluatePathing
                        regionsToEvaluatePathing.Add( testing );

                        if ( testing.TypeData.TileType == WorldMapTileType.SwampBelltower && testing.GetNPCHereOrNull() != null )
                        {
                            doIHaveANearbyBelltower = true;
                            regionsToEvaluatePathing.Clear();
                            regionsToEvaluatePathing.Add( testing );
                            break;
                        }
                    }
                    if ( !doIHaveANearbyBelltower )
                    {
                        for ( int j = 0; j < regionsWithNPCsOnTile.Count; j++ )
                        {
                            Region testing = regionsWithNPCsOnTile[j];
                            if ( regionsToEvaluatePathing.Contains( testing ) ) continue;
                            if ( doIHaveANearbyWarpMonster && testing.WorkingInt2 > movementRate - moveIndex ) continue; //if we have a target that we can punch to kill, then NPCs will not be in the path
                            if ( testing.GetWorldMapMonsterHereOrNull() != null ) continue; //monsters don't attack eachother
                            if ( testing.HasOverlordToken ) continue; //no overlords beating up on themselves
                            regionsToEvaluatePathing.Add( testing );
                        }
                    }

                    // With no candidate, this token stays put and the next token is considered.
                    if ( regionsToEvaluatePathing.Count <= 0 )
                        continue;

                    // Same tie-breaking draw among the lowest-cost candidates as for monsters.
                    regionsToEvaluatePathing.Sort( delegate( Region Left, Region Right ) { return Left.WorkingInt2.CompareTo( Right.WorkingInt2 ); } );
                    int topCost = regionsToEvaluatePathing[0].WorkingInt2;
                    int topIndexRandomRange = 0;
                    for ( int j = 0; j < regionsToEvaluatePathing.Count; j++ )
                    {
                        if ( regionsToEvaluatePathing[j].WorkingInt2 > topCost ) break;
                        topIndexRandomRange = j;
                    }
                    Region randomlyDecidedRegion = regionsToEvaluatePathing[NPCStateDescriptor.workingRandom.NextWithInclusiveUpperBound( 0, topIndexRandomRange )];
                    Region.SetWorkingDistance2ForAllToTarget_DoesActualPathfinding( randomlyDecidedRegion, movementRate, true, true, false );

                    regionsToEvaluatePathing.Clear();
                    startingMonsterTile.CalculateAdjacentRegions();
                    for ( int j = 0; j < 4; j++ )
                    {
                        Region testing = startingMonsterTile.GetAdjacentRegionByPsuedoIndex( j );
                        if ( testing == null ) continue;
                        // The overlord's own tile stays a candidate only when it is a warp point.
                        // Unlike a monster, the overlord may step onto a tile that already holds
                        // an overlord token.
                        if ( testing == startingMonsterTile && testing.TypeData.BuildingType != GeneralBuildingType.WarpPoint ) continue;
                        if ( testing.GetWorldMapMonsterHereOrNull() != null ) continue; //monsters don't attack eachother
                        regionsToEvaluatePathing.Add( testing );
                    }
                    if ( regionsToEvaluatePathing.Count > 0 )
                    { //if we found somewhere to go, head towards where we would be randomly assigned to go, but do only the first step in the list
                        regionsToEvaluatePathing.Sort( delegate( Region Left, Region Right ) { return Left.WorkingInt2.CompareTo( Right.WorkingInt2 ); } );
                        Region destination = regionsToEvaluatePathing[0];
                        // When the overlord stands on a warp point whose WorkingInt2 is no higher
                        // than the best neighbour's, it jumps to the warp tile with the lowest
                        // WorkingInt2 and uses up its last move. warpTileList is re-sorted on each
                        // use because every pathfinding call changes WorkingInt2.
                        if ( startingMonsterTile.TypeData.BuildingType == GeneralBuildingType.WarpPoint &&
                            startingMonsterTile.WorkingInt2 <= destination.WorkingInt2 &&
                            warpTileList.Count > 0 )
                        {
                            warpTileList.Sort( delegate( Region Left, Region Right ) { return Left.WorkingInt2.CompareTo( Right.WorkingInt2 ); } );
                            destination = warpTileList[0];
                            moveIndex = movementRate - 1;
                        }
                        if ( destination != null )
                        {
                            // The token moves by clearing the old tile, updating the list entry
                            // and setting the new tile, so HasOverlordToken and
                            // overlordPresenceRegionList stay in step.
                            startingMonsterTile.HasOverlordToken = false;
                            startingMonsterTile = overlordPresenceRegionList[i] = destination;
                            startingMonsterTile.HasOverlordToken = true;
                            // Unlike a monster, the overlord destroys a developed at-risk tile
                            // without a power check and keeps moving afterwards.
                            if ( tilesAtRiskOfBeingReducedByOverlord.Contains( startingMonsterTile ) &&
                                startingMonsterTile.HasEverHelpedThePlayer )
                            {
                                tilesAtRiskOfBeingReducedByOverlord.Remove( startingMonsterTile );
                                if ( startingMonsterTile.TypeData.CanBeReducedByOverlordTo != WorldMapTileType.None )
                                {
                                    TurnEvent te;
                                    if ( startingMonsterTile.TypeData.MoraleLossWhenDestroyedByOverlord > 0 )
                                    {
                                        te = TurnEvent.Create( TurnEventType.TileDestroyedByOverlordWithMoraleLoss );
                                        te.Int1 = startingMonsterTile.TypeData.MoraleLossWhenDestroyedByOverlord;
                                    }
                                    else
                                    {
                                        te = TurnEvent.Create( TurnEventType.TileDestroyedByOverlord );
                                    }
                                    te.TileType = startingMonsterTile.TypeData.TileType;
                                    te.TileCoordinates1 = startingMonsterTile.GetWorldCoordinatesAsZenmevelPoint();
                                    eventsRecord.AddEvent( te );
                                    World.Instance.CurrentMorale -= startingMonsterTile.TypeData.MoraleLossWhenDestroyedByOverlord;
                                    startingMonsterTile.SwitchWorldTileTypeTo( startingMonsterTile.TypeData.CanBeReducedByOverlordTo );
                                }
                            }
                            //check for monsters walking over the tile
                            if ( regionsWithNPCsOnTile.Contains( startingMonsterTile ) )
                            {
                                // Walking onto a tile with survivors calls the kill helper with
                                // the survivor list and drops the tile from the NPC targets.
                                regionsWithNPCsOnTile.Remove( startingMonsterTile );
                                Helper_HaveOverlordKillAllSurvivorsOnTile( Result, eligibleSurvivorsOnMissionList, startingMonsterTile );
                            }
                            startingMonsterTile.WasHitByOverlordThisTurn = true;
                        }
                    }

                    regionsToEvaluatePathing.Clear();
                } //end looking at where each indiv monster can go
            } //end each monster's movement rate

            //let's do some other things too
            World.Instance.TurnsSinceLastOverlordSpell++;
            // TurnsSinceLastOverlordSpell rises on each turn the overlord is not locked down. Once
            // it reaches the difficulty's interval, one spell eligible at the first token's region
            // is cast at random. The counter resets only if a spell was cast, so with no eligible
            // spell the overlord tries again next turn.
            if ( World.Instance.TurnsSinceLastOverlordSpell >= World.Instance.CurrentStrategicDifficulty.OverlordSpellIntervalInTurns )
            {
                validOptions = new List<OverlordSpellTypeData>();
                // Lookup entries 1 to 10 are checked. A GetIsEligibleToExecute result of Unknown
                // counts as eligible, and any other result rejects the spell.
                for ( int i = 1; i < 11; i++ ) //start at 1 because 0 is set to "none"
                {
                    OverlordSpellTypeData o = OverlordSpellTypeData.Lookup[i];
                    Region r = overlordPresenceRegionList[0];
                    if ( r == null ) continue;
                    if ( o.GetIsEligibleToExecute( r, true, false, Result ) != AbilityUseResultType.Unknown ) continue;
                    validOptions.Add( o );
                }
                if ( validOptions.Count > 0 )
                {
                    OverlordSpellTypeData selectedSpell = validOptions[NPCStateDescriptor.workingRandom.Next( 0, validOptions.Count )];
                    Region randomLairRegion = overlordPresenceRegionList[0];
                    selectedSpell.Execute( randomLairRegion, Result, QueuedAbilityUseMessageID, false );
                    World.Instance.TurnsSinceLastOverlordSpell = 0;
                }
            }

            // When the next post-lair spawn, counted from the previous turn number, is 1 turn
            // away, one free-castable summon spell eligible at the lair is cast at random.
            if ( World.Instance.GetNumberOfTurnsFromXForNextPostOverlordLairSpawn( World.Instance.GameTurn - 1 ) == 1 )
            {
                validOptions = new List<OverlordSpellTypeData>();
                validOptions.Clear();
                for ( int i = 1; i < 11; i++ ) //start at 1 because 0 is set to "none"
                {
                    OverlordSpellTypeData o = OverlordSpellTypeData.Lookup[i];
                    if ( !o.IsEligibleForFreeCasting ) continue;
                    if ( o.RelatedMonsterType == WorldMapMonsterType.None ) continue;  //summons only
                    if ( o.GetIsEligibleToExecute( World.Instance.GetOverlordLairRegionOrNull(), true, false, Result ) != AbilityUseResultType.Unknown ) continue;
                    validOptions.Add( o );
                }
                if ( validOptions.Count > 0 )
                {
                    OverlordSpellTypeData selectedSpell = validOptions[NPCStateDescriptor.workingRandom.Next( 0, validOptions.Count )];
                    selectedSpell.Execute( World.Instance.GetOverlordLairRegionOrNull(), Result, QueuedAbilityUseMessageID, false );
                }
            }

            List<Region> citadels = new List<Region>();
            // Each stratospheric citadel within activation range that carries no debuff receives
            // one random free-castable region debuff eligible for that tile.
            World.Instance.FillListWithRegionsThatMeet( delegate( Region RegionToEvaluate )
            {
            if ( RegionToEvaluate.TypeData.TileType != WorldMapTileType.StratosphericCitadel ) return false;
            if ( !RegionToEvaluate.GetIsWithinDeepGateOrStratosphericCitadelActivationRange() ) return false;
            return true;
            }, citadels );
            validOptions = new List<OverlordSpellTypeData>();
            for ( int i = 0; i < citadels.Count; i++ )
            {
                Region citadelTile = citadels[i];
                if ( citadelTile.DebuffedByOverlordSpellType != OverlordSpellType.None ) continue;
                validOptions.Clear();
                for ( int j = 1; j < 11; j++ ) //start at 1 because 0 is set to "none"
                {
                    OverlordSpellTypeData o = OverlordSpellTypeData.Lookup[j];
                    if ( !o.IsEligibleForFreeCasting ) continue;
                    if ( !o.IsRegionDebuff ) continue;
                    if ( o.GetIsEligibleToExecute( citadelTile, true, false, Result ) != AbilityUseResultType.Unknown ) continue;
                    validOptions.Add( o );
                }
                if ( validOptions.Count > 0 )
                {
                    OverlordSpellTypeData selectedSpell = validOptions[NPCStateDescriptor.workingRandom.Next( 0, validOptions.Count )];
                    selectedSpell.Execute( citadelTile, Result, QueuedAbilityUseMessageID, false );
                }
            }
        }
    }
    // Caps deep-gate summons for this turn. The counter is checked only after a cast, so with a
    // cap of 1 the first gate that casts ends the loop.
    int numberOfAllowedFreeCastsForTurn = World.Instance.CurrentStrategicDifficulty.MaxFreeSummonsPerTurn;
    #region Do Deepgate stuff
    List<Region> deepgates = new List<Region>();
    World.Instance.FillListWithRegionsThatMeet( delegate( Region RegionToEvaluate )
    {
        if ( RegionToEvaluate.TypeData.TileType != WorldMapTileType.TheDeepGate ) return false;
        if ( !RegionToEvaluate.GetIsWithinDeepGateOrStratosphericCitadelActivationRange() ) return false;
        return true;
    }, deepgates );
    // The gate order is shuffled with the shared generator, which decides which gates get the
    // limited casts. Each shuffle consumes draws that the later random choices depend on.
    Configuration.Randomize<Region>( deepgates, NPCStateDescriptor.workingRandom );
    Configuration.Randomize<Region>( deepgates, NPCStateDescriptor.workingRandom );
    Configuration.Randomize<Region>( deepgates, NPCStateDescriptor.workingRandom );

    validOptions = new List<OverlordSpellTypeData>();
    // Each gate in activation range draws one free-castable summon eligible at that gate. A gate
    // with no eligible summon does not use up the cap.
    for ( int i = 0; i < deepgates.Count; i++ )
    {
        Region deepgateTile = deepgates[i];
        validOptions.Clear();
        for ( int j = 1; j < 11; j++ ) //start at 1 because 0 is set to "none"
        {
            OverlordSpellTypeData o = OverlordSpellTypeData.Lookup[j];
            if ( !o.IsEligibleForFreeCasting ) continue;
            if ( o.RelatedMonsterType == WorldMapMonsterType.None ) continue;  //summons only
            if ( o.GetIsEligibleToExecute( deepgateTile, true, false, Result ) != AbilityUseResultType.Unknown ) continue;
            validOptions.Add( o );
        }
        if ( validOptions.Count > 0 )
        {
            OverlordSpellTypeData selectedSpell = validOptions[NPCStateDescriptor.workingRandom.Next( 0, validOptions.Count )];
            selectedSpell.Execute( deepgateTile, Result, QueuedAbilityUseMessageID, false );
            numberOfAllowedFreeCastsForTurn--;
            if ( numberOfAllowedFreeCastsForTurn <= 0 ) break;
        }
    }
    #endregion
    #region Grass City Halls
    // Only the first grassland city hall with an NPC on it charges. Its level rises by one per
    // turn, and on reaching 3 a survivor is recruited there and the level returns to 0. For
    // example, levels 0, 1 and 2 over three turns are followed by 3, which recruits and resets.
    Region grasslandCityHall = World.Instance.GetFirstRegionThatMeets( delegate( Region RegionToEvaluate )
    {
        if ( RegionToEvaluate.TypeData.TileType != WorldMapTileType.GrasslandCityHall ) return false;
        if ( RegionToEvaluate.GetNPCHereOrNull() == null ) return false;
        return true;
    });
    if ( grasslandCityHall != null )
    {
        grasslandCityHall.CityHallChargeLevel++;
        if ( grasslandCityHall.CityHallChargeLevel >= 3 )
        {
            DispatchMissionTypeData.Helper_DoActualRecruitSurvivor(grasslandCityHall, Result, null, false );
            grasslandCityHall.CityHallChargeLevel = 0;
        }
    }
    #endregion

    // One cap covers both the food and the scrap stockpile: 999 plus 200 per uncorrupted
    // warehouse, so 2 warehouses allow 1399. Any excess is discarded and reported, and negative
    // stockpiles are raised to 0.
    int maxFoodAllowed = 999 + 200 * countOfWarehouses;
    if ( World.Instance.StockpiledFood > maxFoodAllowed )
    {
        TurnEvent teGranary = TurnEvent.Create( TurnEventType.FoodCouldNotKeepDueToLackOfStorage );
        teGranary.Int1 = World.Instance.StockpiledFood - maxFoodAllowed;
        eventsRecord.AddEvent( teGranary );
        World.Instance.StockpiledFood = maxFoodAllowed;
    }
    if ( World.Instance.StockpiledFood < 0 ) World.Instance.StockpiledFood = 0;

    if ( World.Instance.StockpiledScrap > maxFoodAllowed )
    {
        TurnEvent teGranary = TurnEvent.Create( TurnEventType.ScrapCouldNotKeepDueToLackOfStorage );
        teGranary.Int1 = World.Instance.StockpiledScrap - maxFoodAllowed;
        eventsRecord.AddEvent( teGranary );
        World.Instance.StockpiledScrap = maxFoodAllowed;
    }
    if ( World.Instance.StockpiledScrap < 0 ) World.Instance.StockpiledScrap = 0;

    // Each random world event may happen once per world, at the end of a turn whose food balance
    // and stockpiles meet its conditions.
    string randomEventMessage;
    // Event types run in enum order from FreeFood up to Length, each seeing this turn's
    // TotalDeltaFood before the record is published.
    for ( RandomWorldEventType type = RandomWorldEventType.FreeFood; type < RandomWorldEventType.Length; type++ )
        RandomWorldEventTypeData.Lookup[(int)type].Execute( eventsRecord.TotalDeltaFood, Result, QueuedAbilityUseMessageID, out randomEventMessage );

    // The finished record becomes the most recent one, and a new empty pending record starts the
    // next turn. The local reference still points to the finished record for the log below.
    World.Instance.MostRecentTurnEventsRecord = eventsRecord;
    World.Instance.PendingTurnEventsRecord = TurnEventsRecord.Create();
    // Outside a multiplayer server, the turn summary is shown only when the local player's
    // controlled entity is past the intermediate account state and is in no chunk. In that case
    // the turn is also remembered as the last one seen on the world map.
    if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
    {
        if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TypeData.BaseTypeIgnoringElite != GameEntityType.PlayerJustCreatedAccountIntermediateState &&
             Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == null )
        {
            TurnEventsDisplay.Instance.Show( true );
            Game.Instance.LocalPlayerAccount.LastGameTurnWasOnWorldMap = World.Instance.GameTurn;
        }
    }

    // Only the generating process queues tutorial interjections. The turn before overlord
    // emergence overrides the turn-number schedule, and any other turn without a case queues
    // nothing.
    if ( Result.IsBeingGeneratedByThisProcess )
    {
        TextInterjectionType desiredInterjection = TextInterjectionType.None;
        if ( World.Instance.GetNumberOfTurnsUntilOverlordEmerges() == 1 )
            desiredInterjection = TextInterjectionType.TurnJustStarted_TurnBeforeOverlordEmerges_GetAway;
        else
        {
            switch ( World.Instance.GameTurn )
            {
                default: break;
                case 2: desiredInterjection = TextInterjectionType.TurnJustStarted_Turn2_RebuildFarm; break;
                case 3: desiredInterjection = TextInterjectionType.NewStrategicOverviewStuff_Turn3_GeneralHelp; break;
                case 4: desiredInterjection = TextInterjectionType.NewStrategicOverviewStuff_Turn4_WorldMapMonsters; break;
                case 5: desiredInterjection = TextInterjectionType.NewStrategicOverviewStuff_Turn5_MonsterStrengthsFromPurifying; break;
                case 8: desiredInterjection = TextInterjectionType.NewStrategicOverviewStuff_Turn8_LevelUpTowers; break;
                case 11: desiredInterjection = TextInterjectionType.NewStrategicOverviewStuff_Turn11_FindScrap; break;
                case 14: desiredInterjection = TextInterjectionType.NewStrategicOverviewStuff_Turn14_AmpTowers; break;
                case 20: desiredInterjection = TextInterjectionType.NewStrategicOverviewStuff_Turn20_ColdTowers; break;
                case 23: desiredInterjection = TextInterjectionType.NewStrategicOverviewStuff_Turn23_LevelUpTowers; break;
                case 26: desiredInterjection = TextInterjectionType.NewStrategicOverviewStuff_Turn26_SkelebotResearchFacilities; break;
            }
        }
        if ( desiredInterjection != TextInterjectionType.None ) QueueTextInterjectionForAllPlayers( desiredInterjection, "" );
    }

    // Every event of the finished turn is written to the world event log, followed by a line with
    // the new turn number.
    for ( int i = 0; i < eventsRecord.Events.Count; i++ )
        Configuration.WriteToWorldEventLog( eventsRecord.Events[i].GetTextualDescription() );
    Configuration.WriteToWorldEventLog( "Turn " + World.Instance.GameTurn );
}
}
