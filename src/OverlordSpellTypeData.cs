/*
 * Holds the fixed settings for each overlord spell and carries out a cast on the world map. The
 * constructor fills in power thresholds, the monster a summon spell creates, and region-debuff
 * parameters, localized text and animator, and Initialize stores one instance per enum value in
 * Lookup. GetIsEligibleToExecute checks the target, spell power and any existing debuff, and
 * returns Unknown when nothing blocks the cast. Execute reuses that check, then either places
 * monsters around the target or chooses a centre region near allied NPCs and spreads a debuff
 * outward from it. Execute appends TurnEvents to World.Instance.PendingTurnEventsRecord, changes
 * morale and tiles, and uses the shared Region.WorkingInt/WorkingInt2 scratch fields and
 * NPCStateDescriptor.workingRandom.
 */
using System.Collections.Generic;

public class OverlordSpellTypeData
{
    public OverlordSpellType Type;
    /// <summary>
    /// Compared with World.Instance.GetCurrentOverlordSpellPower() in the eligibility check. For
    /// debuff spells it is also subtracted from that power when counting extra tiles.
    /// </summary>
    public int MinimumOverlordPower = 0;
    /// <summary>
    /// Selects the WorldMapMonsterTypeData row that a summon spell spawns; None for spells that
    /// summon nothing.
    /// </summary>
    public WorldMapMonsterType RelatedMonsterType = WorldMapMonsterType.None;

    public bool IsRegionDebuff = false;
    /// <summary>
    /// Each full multiple of this above MinimumOverlordPower adds one debuffed tile. Zero disables
    /// the bonus, which also avoids dividing by zero.
    /// </summary>
    public int OverlordPowerDivisorForAdditionalEffect = 0;
    /// <summary>
    /// Copied into each affected region's RemainingDebuffTurns when it is debuffed.
    /// </summary>
    public int DebuffBaseTurnDuration = 0;
    /// <summary>
    /// Damage dealt once, at cast time, to an NPC standing on each newly debuffed region.
    /// </summary>
    public int DebuffDamagePerTurn = 0;
    /// <summary>
    /// Defaults to 1; in the constructor only Snowstorm (2) and Glacier (9999) change it.
    /// </summary>
    public int DebuffMovementCost = 1;
    /// <summary>
    /// Defaults to 1; in the constructor only LightningStorm changes it, to 4.
    /// </summary>
    public int DebuffShelterRollDifficultyMultiplier = 1;
    /// <summary>
    /// Set in the constructor for the first three summon spells, Snowstorm and MeteorShower.
    /// </summary>
    public bool IsEligibleForFreeCasting = false;
    /// <summary>
    /// Created only when IsRegionDebuff is true and null otherwise, which is why
    /// UpdateNonSim_Instance checks for null.
    /// </summary>
    public OtherAnimator RegionDebuffAnimator = null;
    public string RegionDebuffName = "";
    public string RegionDebuffDescription = "";

    // Constructor
    public OverlordSpellTypeData( OverlordSpellType Type )
    {
        this.Type = Type;
        // The debuff cases set these two locals for the OtherAnimator.Create call after the
        // switch; other cases leave them empty or zero, and they are not used there.
        string AnimatorSubfolder = "";
        int AnimatorIndexCount = 0;

        switch ( this.Type )
        {
            case OverlordSpellType.None:
            case OverlordSpellType.Length:
                break;
            // Summon thresholds rise by 20 per tier, from 0 for WallCroc to 80 for AurochWarrior.
            case OverlordSpellType.SummonWallCroc:
                this.MinimumOverlordPower = 0;
                this.RelatedMonsterType = WorldMapMonsterType.WallCroc;
                this.IsEligibleForFreeCasting = true;
                break;
            case OverlordSpellType.SummonIceBat:
                this.MinimumOverlordPower = 20;
                this.RelatedMonsterType = WorldMapMonsterType.IceBat;
                this.IsEligibleForFreeCasting = true;
                break;
            case OverlordSpellType.SummonArchaeopteryx:
                this.MinimumOverlordPower = 40;
                this.RelatedMonsterType = WorldMapMonsterType.Archaeopteryx;
                this.IsEligibleForFreeCasting = true;
                break;
            case OverlordSpellType.SummonDeinonychus:
                this.MinimumOverlordPower = 60;
                this.RelatedMonsterType = WorldMapMonsterType.Deinonychus;
                break;
            case OverlordSpellType.SummonAurochWarrior:
                this.MinimumOverlordPower = 80;
                this.RelatedMonsterType = WorldMapMonsterType.AurochWarrior;
                break;

            // Debuff thresholds sit between the summon ones: 10, 30, 50, 70 and 90.
            case OverlordSpellType.Snowstorm:
                this.MinimumOverlordPower = 10;
                this.OverlordPowerDivisorForAdditionalEffect = 7;
                this.IsRegionDebuff = true;
                this.DebuffBaseTurnDuration = 4;
                this.DebuffDamagePerTurn = 1;
                this.DebuffMovementCost = 2;
                this.IsEligibleForFreeCasting = true;
                AnimatorSubfolder = "SnowBurst";
                AnimatorIndexCount = 41;
                break;
            case OverlordSpellType.MeteorShower:
                this.MinimumOverlordPower = 30;
                this.OverlordPowerDivisorForAdditionalEffect = 9;
                this.IsRegionDebuff = true;
                this.DebuffBaseTurnDuration = 4;
                this.DebuffDamagePerTurn = 2;
                this.IsEligibleForFreeCasting = true;
                AnimatorSubfolder = "MeteorShower";
                AnimatorIndexCount = 49;
                break;
            case OverlordSpellType.Firestorm:
                this.MinimumOverlordPower = 50;
                this.OverlordPowerDivisorForAdditionalEffect = 10;
                this.IsRegionDebuff = true;
                this.DebuffBaseTurnDuration = 4;
                this.DebuffDamagePerTurn = 1;
                AnimatorSubfolder = "FireBurst";
                AnimatorIndexCount = 49;
                break;
            case OverlordSpellType.LightningStorm:
                this.MinimumOverlordPower = 70;
                this.OverlordPowerDivisorForAdditionalEffect = 12;
                this.IsRegionDebuff = true;
                this.DebuffBaseTurnDuration = 4;
                this.DebuffDamagePerTurn = 1;
                this.DebuffShelterRollDifficultyMultiplier = 4;
                AnimatorSubfolder = "LightningBolt";
                AnimatorIndexCount = 31;
                break;
            case OverlordSpellType.Glacier:
                this.MinimumOverlordPower = 90;
                this.OverlordPowerDivisorForAdditionalEffect = 13;
                this.IsRegionDebuff = true;
                this.DebuffBaseTurnDuration = 2;
                this.DebuffDamagePerTurn = 1;
                this.DebuffMovementCost = 9999;
                AnimatorSubfolder = "IceBurst";
                AnimatorIndexCount = 53;
                break;

            default:
                // Reported only; the instance keeps its field defaults, so it acts as a spell with
                // no requirements and no debuff.
                ZenmevelDebugging.TellTheDeveloper( "OverlordSpellTypeData.ctor: no switch case defined for enum value '" + this.Type.ToString() + "'!" );
                break;
        }

        // Text keys and the animator path come from the enum name and subfolder; Snowstorm, for
        // example, reads "RegionDebuff_Name_Snowstorm" and animates
        // "Misc/OverlordSpells/SnowBurst" with 41 frames.
        if ( this.IsRegionDebuff )
        {
            this.RegionDebuffName = Language.Current.GetValue( "RegionDebuff_Name_" + this.Type );             
            this.RegionDebuffDescription = Language.Current.GetValue( "RegionDebuff_Description_" + this.Type );
            this.RegionDebuffAnimator = OtherAnimator.Create( "Misc/OverlordSpells/" + AnimatorSubfolder, AnimatorIndexCount, true, 30.0f, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, 128, SpriteDict.d1024, false );
        }
    }


    // Static functions
    #region Statics
    public static OverlordSpellTypeData[] Lookup = new OverlordSpellTypeData[ (int)OverlordSpellType.Length ];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if ( HasInitialized ) return;
        // Set before the loop, so a second call returns straight away.
        HasInitialized = true;

        OverlordSpellTypeData data;
        // Visits None up to, but not including, Length, and fills each slot at its enum's integer
        // index.
        for ( OverlordSpellType type = OverlordSpellType.None; type < OverlordSpellType.Length; type++ )
        {
            data = new OverlordSpellTypeData( type );
            Lookup[ (int)type ] = data;
        }
    }

    public static void UpdateNonSim()
    {
        // Starts at SummonWallCroc instead of None. Every visited slot must already have been
        // filled by Initialize.
        for ( OverlordSpellType i = OverlordSpellType.SummonWallCroc; i < OverlordSpellType.Length; i++ )
            Lookup[ (int)i ].UpdateNonSim_Instance();
    }
    private void UpdateNonSim_Instance()
    {
        if ( this.RegionDebuffAnimator != null ) this.RegionDebuffAnimator.UpdateNonSim();
    }
    #endregion


    /// <summary>
    /// Returns the first failure that applies, or Unknown when none do. The checks run in order:
    /// missing region, then spell power unless ignored, then an existing debuff for debuff spells.
    /// After each live check, a Result that this process is not generating and that already holds
    /// the same failure gives that failure back again.
    /// </summary>
    public AbilityUseResultType GetIsEligibleToExecute( Region TargetRegion, bool IsNotRegionSpecificCheck, bool IgnoreSpellPowerRequirements, AbilityUseResult Result )
    {
        if ( TargetRegion == null ) return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;
        else if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion ) return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;

        if ( !IgnoreSpellPowerRequirements )
        {
            // For example, Firestorm needs 50; at a current power of 45 the cast fails here.
            if ( this.MinimumOverlordPower > World.Instance.GetCurrentOverlordSpellPower() ) return AbilityUseResultType.FailedDueToInsufficientOverlordSpellPower;
            if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToInsufficientOverlordSpellPower ) return AbilityUseResultType.FailedDueToInsufficientOverlordSpellPower;
        }

        switch ( this.Type )
        {
            // Summon spells have no per-region condition beyond a non-null target.
            case OverlordSpellType.SummonWallCroc:
            case OverlordSpellType.SummonIceBat:
            case OverlordSpellType.SummonArchaeopteryx:
            case OverlordSpellType.SummonDeinonychus:
            case OverlordSpellType.SummonAurochWarrior:
                break;

            case OverlordSpellType.Snowstorm:
            case OverlordSpellType.MeteorShower:
            case OverlordSpellType.Firestorm:
            case OverlordSpellType.LightningStorm:
            case OverlordSpellType.Glacier:
                // Callers that pass IsNotRegionSpecificCheck skip the existing-debuff test, but
                // TargetRegion must still be non-null to get this far.
                if ( !IsNotRegionSpecificCheck )
                {
                    // A region can hold only one overlord debuff at a time.
                    if ( !( TargetRegion.DebuffedByOverlordSpellType == OverlordSpellType.None ) ) return AbilityUseResultType.FailedDueToRegionAlreadyHasDebuff;
                    if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToRegionAlreadyHasDebuff ) return AbilityUseResultType.FailedDueToRegionAlreadyHasDebuff;
                }
                break;
        }

        // Unknown is the pass value; Execute goes ahead only when it receives it.
        return AbilityUseResultType.Unknown;
    }

    /// <summary>
    /// Runs the eligibility check with the region-specific test always on, then performs the spell.
    /// Every effect is logged as a TurnEvent in the pending record, and any failure code is
    /// returned before the world is changed.
    /// </summary>
    public AbilityUseResultType Execute( Region TargetRegion, AbilityUseResult Result, int MessageIDForRandomSeed, bool IgnoreSpellPowerRequirements )
    {
        TurnEventsRecord turnEventsRecord = World.Instance.PendingTurnEventsRecord;

        AbilityUseResultType result = this.GetIsEligibleToExecute( TargetRegion, false, IgnoreSpellPowerRequirements, Result );
        if ( result != AbilityUseResultType.Unknown ) return result;

        // Seeds the shared generator from the message ID before the centre-region tie-break rolls
        // further down.
        NPCStateDescriptor.workingRandom.ReinitializeWithSeed( MessageIDForRandomSeed );
        switch ( Type )
        {
            case OverlordSpellType.SummonWallCroc:
            case OverlordSpellType.SummonIceBat:
            case OverlordSpellType.SummonArchaeopteryx:
            case OverlordSpellType.SummonDeinonychus:
            case OverlordSpellType.SummonAurochWarrior:
                {
                    // Needs WorldMapMonsterTypeData.Lookup to be initialized.
                    WorldMapMonsterTypeData typeData = WorldMapMonsterTypeData.Lookup[ (int)this.RelatedMonsterType ];
                    // Integer division: a power of 45 with OverlordPowerToSummonEach of 10 gives
                    // 4. At the Deep Gate or the overlord's keep this is halved to 2, and a result
                    // of 0 is raised to 1 below.
                    int numSpawned = World.Instance.GetCurrentOverlordSpellPower() / typeData.OverlordPowerToSummonEach;
                    TurnEventType eventType;
                    if ( TargetRegion.TypeData.TileType == WorldMapTileType.TheDeepGate )
                    {
                        eventType = TurnEventType.OverlordSummonedMonstersFromDeepGate;
                        numSpawned /= 2;
                    }
                    else if ( TargetRegion.TypeData.TileType == WorldMapTileType.EvilOverlordsKeep )
                    {
                        eventType = TurnEventType.OverlordSummonedMonsters;
                        numSpawned /= 2;
                    }
                    else
                    {
                        eventType = TurnEventType.OverlordSummonedMonsters;
                    }

                    if ( numSpawned < 1 ) numSpawned = 1;

                    // While the overlord has not yet emerged, the difficulty's
                    // PreOverlordMonsterSpawnSize replaces the power-based count entirely, so the
                    // halving and the minimum above no longer matter.
                    if ( World.Instance.GetNumberOfTurnsUntilOverlordEmerges() > 0 )
                        numSpawned = World.Instance.CurrentStrategicDifficulty.PreOverlordMonsterSpawnSize;

                    // One summary event records the requested count, even if fewer monsters are
                    // placed when free regions run out.
                    TurnEvent spawnEvent = TurnEvent.Create( eventType );
                    spawnEvent.MonsterType = typeData.Type;
                    spawnEvent.TileType = TargetRegion.TypeData.TileType;
                    spawnEvent.TileCoordinates1 = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
                    spawnEvent.Int1 = numSpawned;
                    turnEventsRecord.AddEvent( spawnEvent );

                    Region closestWorldRegion;
                    // Each search starts from the target region; the filter rejects regions
                    // holding a monster, an NPC or the overlord token.
                    Region regionDoingTheSpawning = TargetRegion;
                    for ( int spawnNo = 0; spawnNo < numSpawned; spawnNo++ )
                    {
                        closestWorldRegion = regionDoingTheSpawning.GetNearestRegionThatMeets( RegionToEvaluate =>
                        {
                            if ( RegionToEvaluate.GetWorldMapMonsterHereOrNull() != null ) return false;
                            else if ( RegionToEvaluate.GetNPCHereOrNull() != null ) return false;
                            else if ( RegionToEvaluate.HasOverlordToken ) return false;
                            else return true;
                        }, 5 );

                        // When no region passes the filter, the loop stops and the remaining
                        // spawns are dropped.
                        if ( closestWorldRegion == null )
                        {
                            //We've run out of spawn locations!
                            break;
                        }
                        else
                        {
                            //Let's create our monster. They affect the tile they're on immediately.
                            WorldMapMonster wmm = WorldMapMonster.CreateBrandNew( typeData, closestWorldRegion.GetWorldCoordinatesAsZenmevelPoint() );

                            // The tile is reduced only if it is uncorrupted, has helped the player
                            // at some point, and has a reduced form to become.
                            if ( !closestWorldRegion.IsCorrupted && closestWorldRegion.HasEverHelpedThePlayer && closestWorldRegion.TypeData.CanBeReducedByOverlordTo != WorldMapTileType.None )
                            {
                                TurnEvent destroyEvt;
                                // The event kind depends on whether destroying this tile costs
                                // morale; the amount is stored in Int1.
                                if ( closestWorldRegion.TypeData.MoraleLossWhenDestroyedByOverlord > 0 )
                                {
                                    destroyEvt = TurnEvent.Create( TurnEventType.TileDestroyedByMonsterWithMoraleLoss );
                                    destroyEvt.Int1 = closestWorldRegion.TypeData.MoraleLossWhenDestroyedByOverlord;
                                }
                                else
                                {
                                    destroyEvt = TurnEvent.Create( TurnEventType.TileDestroyedByMonster );
                                }
                                destroyEvt.MonsterType = wmm.TypeData.Type;
                                destroyEvt.TileType = closestWorldRegion.TypeData.TileType;
                                destroyEvt.TileCoordinates1 = closestWorldRegion.GetWorldCoordinatesAsZenmevelPoint();
                                turnEventsRecord.AddEvent( destroyEvt );

                                // Subtracts the tile's morale loss, which is nothing when that
                                // value is 0.
                                World.Instance.CurrentMorale -= closestWorldRegion.TypeData.MoraleLossWhenDestroyedByOverlord;

                                // Switched after the event is recorded, so the event keeps the
                                // tile type from before the reduction.
                                closestWorldRegion.SwitchWorldTileTypeTo( closestWorldRegion.TypeData.CanBeReducedByOverlordTo );
                            }
                        }
                    }
                }
                break;

            case OverlordSpellType.Snowstorm:
            case OverlordSpellType.MeteorShower:
            case OverlordSpellType.Firestorm:
            case OverlordSpellType.LightningStorm:
            case OverlordSpellType.Glacier:
                {
                // Base 5 tiles plus one for each full divisor step above the minimum. For
                // Snowstorm (minimum 10, divisor 7) at power 45: (45-10)/7 = 5, so 10 tiles. Power
                // below the minimum, which is only possible when requirements are ignored, gives a
                // step of zero or less and keeps 5.
                int numTilesToSpellOut = 5;
                if ( this.OverlordPowerDivisorForAdditionalEffect != 0 )
                {
                    int overlordPowerAboveMinimum = ( World.Instance.GetCurrentOverlordSpellPower() - this.MinimumOverlordPower ) / this.OverlordPowerDivisorForAdditionalEffect;
                    if ( overlordPowerAboveMinimum > 0 ) numTilesToSpellOut += overlordPowerAboveMinimum;
                }

                TurnEventType eventType;

                bool stratosphereCitadel;
                // A StratosphericCitadel target gets its own event type and skips the centre
                // search, so the debuff spreads from the target itself.
                if ( TargetRegion.TypeData.TileType == WorldMapTileType.StratosphericCitadel )
                {
                    eventType = TurnEventType.OverlordCastRegionDebuffSpellOnStratosphericCitadel;
                    stratosphereCitadel = true;
                }
                else
                {
                    eventType = TurnEventType.OverlordCastRegionDebuffSpell;
                    stratosphereCitadel = false;
                }


                //NOW! We want to determine the center of all possible affected tiles
                Region spawnRegion = TargetRegion;
                if ( !stratosphereCitadel )
                {

                    NPCStateDescriptor npc;
                    // The search radius grows with the spell's size: under 13 tiles it is 1, 13 to
                    // 24 gives 2, and 25 or more gives 3.
                    int allowedDistanceFromTargetSquareToNPC = 1;
                    if ( numTilesToSpellOut >= 25 ) allowedDistanceFromTargetSquareToNPC = 3;
                    else if ( numTilesToSpellOut >= 13 ) allowedDistanceFromTargetSquareToNPC = 2;

                    // WorkingInt is a per-region tally of how many allied NPCs can reach it, so it
                    // is cleared for every region before counting.
                    for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
                        World.Instance.AllRegions[ i ].WorkingInt = 0;

                    for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
                    {
                        npc = World.Instance.NPCStateDescriptors[ i ];
                        // Only NPCs with AllyData, that stand on a map region and whose region is
                        // not yet debuffed, add to the tally.
                        if ( npc.AllyData == null ) continue;

                        Region npcRegion = npc.GetWorldMapLocationRegion();
                        if ( npcRegion == null ) continue;

                        //Skip regions that are already debuffed.
                        if ( !( npcRegion.DebuffedByOverlordSpellType == OverlordSpellType.None ) )
                            continue;

                        //Establish the max distance they can be from the target square
                        Region.FlexibleSetDistanceByPathfinding( npcRegion,
                            RegionToEvaluate =>
                            {
                                // Manhattan distance from the NPC's region: an NPC at (4,4) and a
                                // region at (5,6) are 3 apart, which is over a radius of 2, so
                                // that region is rejected. Regions that are already debuffed are
                                // also closed to the search.
                                if ( Mat.ManhattanDistance( npcRegion.WorldMapCoordinateX, npcRegion.WorldMapCoordinateY, RegionToEvaluate.WorldMapCoordinateX, RegionToEvaluate.WorldMapCoordinateY ) > allowedDistanceFromTargetSquareToNPC ) return false;
                                else if ( !( RegionToEvaluate.DebuffedByOverlordSpellType == OverlordSpellType.None ) ) return false;
                                else return true;
                            },
                            RegionToEvaluate =>
                            {
                                // Every step costs 1, so the distance stored is a step count.
                                return 1;
                            },
                            RegionToEvaluate =>
                            {
                                // WorkingInt2 holds the pathfinding distance for this NPC and is
                                // overwritten by the next NPC's search.
                                return RegionToEvaluate.WorkingInt2;
                            },
                            ( RegionToEvaluate, NewValue ) =>
                            {
                                RegionToEvaluate.WorkingInt2 = NewValue;
                            } );

                        Region region;
                        for ( int r = 0; r < World.Instance.AllRegions.Count; r++ )
                        {
                            region = World.Instance.AllRegions[ r ];
                            // Negative or over-radius distances count as unreached; every reached
                            // region gains one in its tally.
                            if ( region.WorkingInt2 < 0 || region.WorkingInt2 > allowedDistanceFromTargetSquareToNPC )
                                continue;
                            else
                                region.WorkingInt++;
                        } // End for loop worldRegions               
                    }

                    //Let's go through them and find the highest scoring one as our 'central spawn region'
                    List<Region> sortedList = new List<Region>();
                    for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
                    {
                        Region region = World.Instance.AllRegions[ i ];
                        // Regions that no allied NPC can reach are left out as centre candidates.
                        if ( region.WorkingInt <= 0 ) continue; //no point

                        // The distance in WorkingInt2 is no longer needed, so it is reused as a
                        // random tie-break value.
                        region.WorkingInt2 = NPCStateDescriptor.workingRandom.Next( 1, 100 );
                        sortedList.Add( region );
                    }


                    if ( sortedList.Count > 0 )
                    {
                        // Sorts in descending order by NPC tally, with ties broken by the higher
                        // random value, so the region reachable by the most allies comes first.
                        // With no candidates, the centre stays on the target region.
                        sortedList.Sort( delegate ( Region Left, Region Right )
                        {
                            if ( Right.WorkingInt != Left.WorkingInt )
                                return Right.WorkingInt.CompareTo( Left.WorkingInt );
                            else
                                return Right.WorkingInt2.CompareTo( Left.WorkingInt2 );
                        } );
                        spawnRegion = sortedList[ 0 ];
                    }
                }

                // Records the chosen centre and the intended tile count before any tile is
                // changed.
                TurnEvent spell = TurnEvent.Create( eventType );
                spell.DebuffType = this.Type;
                spell.TileType = spawnRegion.TypeData.TileType;
                spell.TileCoordinates1 = spawnRegion.GetWorldCoordinatesAsZenmevelPoint();
                spell.Int1 = numTilesToSpellOut;
                turnEventsRecord.AddEvent( spell );

                Region closestWorldRegion;
                Region regionDoingTheSpawning = spawnRegion;
                // Each search starts from the centre region. Marking the found region as debuffed
                // makes the next search skip it, so the debuff spreads outward tile by tile until
                // the count is reached or no undebuffed region passes the filter.
                for ( int spawnNo = 0; spawnNo < numTilesToSpellOut; spawnNo++ )
                {
                    closestWorldRegion = regionDoingTheSpawning.GetNearestRegionThatMeets( RegionToEvaluate =>
                    {
                        if ( !( RegionToEvaluate.DebuffedByOverlordSpellType == OverlordSpellType.None ) ) return false;
                        else return true;
                    }, 5 );

                    if ( closestWorldRegion == null )
                    {
                        //We've run out of spawn locations!
                        break;
                    }
                    else
                    {
                        closestWorldRegion.DebuffedByOverlordSpellType = this.Type;
                        // The duration comes straight from the spell: for example 4 turns for
                        // Snowstorm and 2 for Glacier.
                        closestWorldRegion.RemainingDebuffTurns = this.DebuffBaseTurnDuration;

                        //Is there anyone here?
                        NPCStateDescriptor npc = closestWorldRegion.GetNPCHereOrNull();
                        if ( npc != null )
                        {
                            //Let's make them take some damage.
                            npc.TakeDamage( this.DebuffDamagePerTurn, Result );
                            // A fatal hit costs 5 morale; Int1 on the death event carries that
                            // same 5. A survivor gets a hurt event whose Int1 holds the damage
                            // dealt.
                            if ( npc.AllyData.SurvivorState == SurvivorState.RecruitedButDeadSurvivor )
                            {
                                //should never happen instantly like this
                                World.Instance.CurrentMorale -= 5;
                                TurnEvent movedTooFar = TurnEvent.Create( TurnEventType.NPCKilledByTileDebuff );
                                movedTooFar.String1 = npc.Entity.GetEffectiveEntityName();
                                movedTooFar.DebuffType = closestWorldRegion.DebuffedByOverlordSpellType;
                                movedTooFar.TileCoordinates1 = closestWorldRegion.GetWorldCoordinatesAsZenmevelPoint();
                                movedTooFar.Int1 = 5;
                                turnEventsRecord.AddEvent( movedTooFar );
                            }
                            else
                            {
                                TurnEvent movedTooFar = TurnEvent.Create( TurnEventType.NPCHurtByTileDebuff );
                                movedTooFar.String1 = npc.Entity.GetEffectiveEntityName();
                                movedTooFar.Int1 = this.DebuffDamagePerTurn;
                                movedTooFar.DebuffType = closestWorldRegion.DebuffedByOverlordSpellType;
                                movedTooFar.TileCoordinates1 = closestWorldRegion.GetWorldCoordinatesAsZenmevelPoint();
                                turnEventsRecord.AddEvent( movedTooFar );
                            }
                        }
                    }
                }
                }
                break;
        }

        // Unknown tells the caller that the spell ran.
        return AbilityUseResultType.Unknown;
    }
}
