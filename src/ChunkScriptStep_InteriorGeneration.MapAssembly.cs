/*
 * Builds one map for the given generation style by chaining prepared slice files into a strip and
 * stamping their tiles into this step's grid. It resets the step's style flags, fills weighted
 * draw bags with slice names for the edges and the middles, and then runs either a left-to-right
 * or a top-to-bottom loop. That loop picks slices in a fixed order, lines up their connectors and
 * sums their size. Only once every slice is measured is the map sized, initialized and written
 * tile by tile, after which the connector markers are cleared. The map and the flags set here then
 * pass to the exterior or interior cleanup, the old-data cleanup and FinishEverything, in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    /// <summary>
    /// InteriorStyle picks the bags, sizes and flags, and RandomSeed seeds both generators. Nothing
    /// is returned: the result is left in the step's map, its size fields and its status. Every
    /// path ends in FinishEverything, either after a full build and cleanup or at once when the
    /// style defined no middle slices.
    /// </summary>
    public void FillMap(InteriorGenerationStyle InteriorStyle, int RandomSeed)
    {
        // Cleared at the start and only set again after a successful build, so a style with no
        // middle slices finishes with an empty status.
        SetStatus("");


        #region Initial setup
        // The style is matched by its enum name, by prefix and without regard to case. Only the
        // first word counts, so ExteriorGrasslandCavern is treated as exterior and not as
        // underground.
        string interiorStyleString = InteriorStyle.ToString();
        this.IsExterior = interiorStyleString.StartsWith("Exterior", StringComparison.InvariantCultureIgnoreCase);
        this.IsUnderground = interiorStyleString.StartsWith("Underground", StringComparison.InvariantCultureIgnoreCase);
        // Interior is the fallback. Any style whose name starts with neither prefix, such as
        // InteriorShortSmall or OverlordKeep-style names, is treated as interior, so exactly one
        // of the three flags ends up true.
        this.IsInterior = false;
        if (!this.IsExterior && !this.IsUnderground)
            this.IsInterior = true;


        // These flags live on the step, not in locals, so each call resets them to false before
        // the style switch turns some of them on. Without this reset, a style from an earlier call
        // could leave water or monsters marked for stripping.
        this.ShouldStripOutAllWater = false;
        this.ShouldStripOutEveryOtherMonster = false;
        this.ShouldStripOutAllMonsters = false;
        this.ShouldConvertAllInteriorBackgroundWallsToSkyAboveAndBelowDoorsInVerticalChunk = false;
        this.ShouldUseInteriorLaddersCleanupStyle = false;
        
        // Both generators get the same seed, so one seed always rebuilds the same map. This one
        // drives slice picks, the secret and special rolls and the building-size coin flip.
        MersenneTwister randomResistanceDoor = new MersenneTwister(RandomSeed);
        // This one is passed to every slice load, and it alone decides the final mirror flip and
        // feeds the cleanup passes.
        MersenneTwister random = new MersenneTwister(RandomSeed);

        // Percent chance that a pending secret passage or special slice goes in at a middle step.
        // Each plain middle slice raises it by chanceIncreasePerChance: 1, then 6, 11, 16, and so
        // on. A roll of 0–99 must fall below it.
        Int32 chanceOfPassageIfDesired = 1;//once per, we will increase this by 5
        // Step added to the chance after each plain middle slice. With 5, after 20 plain slices
        // the chance reaches 101, above any roll from 0 to 99, so from then on both rolls pass
        // whenever their bag still has an entry.
        Int32 chanceIncreasePerChance = 5;

        // The bags are used in a fixed order: at first, then br, then dt, then middles from cs
        // (with jz for bosses). After the target size is reached come hx, specials, eu, fv, and
        // finally iy. gw is only used in vertical builds, between middles.
        ZenmevelRandomDrawBag<String> at = ZenmevelRandomDrawBag<String>.Create();//toppers
        ZenmevelRandomDrawBag<String> br = ZenmevelRandomDrawBag<String>.Create();//left staircases
        ZenmevelRandomDrawBag<String> cs = ZenmevelRandomDrawBag<String>.Create();//mids
        ZenmevelRandomDrawBag<String> dt = ZenmevelRandomDrawBag<String>.Create();//prereq for right
        ZenmevelRandomDrawBag<String> eu = ZenmevelRandomDrawBag<String>.Create();//extra on right after prereq
        ZenmevelRandomDrawBag<String> fv = ZenmevelRandomDrawBag<String>.Create();//right staircase
        ZenmevelRandomDrawBag<String> gw = ZenmevelRandomDrawBag<String>.Create();//vertical repeats between mids
        ZenmevelRandomDrawBag<String> hx = ZenmevelRandomDrawBag<String>.Create();//sp
        ZenmevelRandomDrawBag<String> iy = ZenmevelRandomDrawBag<String>.Create();//right ends
        ZenmevelRandomDrawBag<String> specials = ZenmevelRandomDrawBag<String>.Create();//one-off specials
        ZenmevelRandomDrawBag<String> jz = ZenmevelRandomDrawBag<String>.Create();//boss stuff


        // Set only by the exterior edge block. When it is null, the fv slice takes a staircase or
        // door variable instead. When it is set, it takes priority over that choice in both loops.
        ChunkScriptVariable doorVarOnLeft = null;
        // When set, this is given to the very first slice placed as its special, ahead of
        // DoorLeft. Horizontal and vertical exteriors outside the exception list set it to the
        // hiding spot.
        ChunkScriptVariable doorVarOnRight = null;

        // Zero means no style set a size. That is logged after the style switch, and the loop then
        // adds no middle slices.
        Int32 targetSize = 0;

        // Decides which of the two assembly loops below runs: slices joined left to right, or top
        // to bottom.
        Boolean isHorizontal = GetIsHorizontal(InteriorStyle);

        // When false, exterior builds skip the windstorm slice and its variable, so fv holds only
        // what the style switch adds, such as a building slice.
        Boolean checkSecretPassage = true;
        // When false, none of the three edge blocks run, so at, br, fv, iy and hx stay empty
        // unless the style switch fills them. The loop then skips every edge step and builds from
        // middle slices alone.
        Boolean checkResistHidingPlace = true;
        // Marks the two courtyard styles. Their ends use the cave entrance slices, and their first
        // and last slices get DoorLeft and DoorRight the way interiors and underground builds do.
        Boolean isOpenLeft = false;

        // A boss slice from jz is placed once majorCounter reaches majorGap. The counter grows by
        // one per plain middle slice while minimumKeepMajors is above zero, and is reset to 0
        // after each boss.
        Int32 majorCounter = 0;
        // Number of boss slices still required. It stays 0 for every style except the two boss
        // rooms, and 0 keeps the boss branch in the horizontal loop from ever running.
        Int32 minimumKeepMajors = 0;
        // Plain middle slices needed between bosses. Both boss styles overwrite this and the
        // counter.
        Int32 majorGap = 3;

        // Extra width kept after the last boss before the map may close. It only matters for
        // styles that add bosses.
        Int32 bossWidth = 10;//assumption


        // Vertical exterior builds are always entered from the bottom. This also makes the
        // exterior vertical branch below add the bottom door slice to fv.
        if (this.IsExterior && !isHorizontal)
            this.DoorDirectionAtBottom = FourDirection.South;//always start at the bottom

        // Style exceptions. Open-left courtyards get cave-style ends. Some exteriors get no
        // windstorm generator slice. The listed fixed rooms skip every edge bag and are built from
        // their cs slice alone.
        switch (InteriorStyle)
        {
            // The courtyards still run the normal exterior edge block, but only through its
            // open-left branch, which sets its own default size of 75.
            case InteriorGenerationStyle.ExteriorFlatCourtyard:
            case InteriorGenerationStyle.ExteriorWateryCourtyard:
                isOpenLeft = true;
                break;
            case InteriorGenerationStyle.ExteriorGrasslandFarmland:
            case InteriorGenerationStyle.ExteriorGrasslandChateauOrCityHall:
            case InteriorGenerationStyle.ExteriorIceAgeEvilOutpost:
            case InteriorGenerationStyle.ExteriorLavaFlatsEvilOutpost:
            case InteriorGenerationStyle.ExteriorDesertPyramid:
            case InteriorGenerationStyle.ExteriorDesertEvilOutpost:
            case InteriorGenerationStyle.ExteriorTheDeepEvilOutpost:
            case InteriorGenerationStyle.ExteriorEvilOverlordsKeep:
            case InteriorGenerationStyle.ExteriorLevelUpTower:
            case InteriorGenerationStyle.ExteriorSkelebotResearchFacility:
            case InteriorGenerationStyle.ExteriorDesertBuildingsWithSalvageYard:
                // These styles still get the exterior edges and the hiding spot. Only the
                // windstorm slice is dropped, so in a horizontal build their fv holds just the
                // building slice that each of them adds in the style switch.
                checkSecretPassage = false;
                break;
            // Fixed rooms, each with a target of 1. With every edge bag empty, a horizontal build
            // skips the first, left and dt steps and places one cs slice of nonzero width. At the
            // end it finds hx, specials, eu, fv and iy all empty, so iy's empty check breaks out
            // and the map is that single slice.
            case InteriorGenerationStyle.ExteriorTesting:
            case InteriorGenerationStyle.InteriorEvilOverlordKeepGameStart:
            case InteriorGenerationStyle.InteriorEvilOverlordKeepInsurrectionRoom:
            case InteriorGenerationStyle.InteriorEvilOverlordKeepFirstCratesRoom:
            case InteriorGenerationStyle.InteriorEvilOverlordKeepAtrium:
            case InteriorGenerationStyle.InteriorEvilOverlordKeepArmory:
            case InteriorGenerationStyle.InteriorTotemBarricade1:
            case InteriorGenerationStyle.InteriorTotemBarricade2:
            case InteriorGenerationStyle.InteriorTotemBarricade3:
            case InteriorGenerationStyle.InteriorTotemBarricade4:
            case InteriorGenerationStyle.ExteriorEvilOverlordKeepHorizontal3:
            case InteriorGenerationStyle.InteriorEvilOverlordKeepOblivionCrystalRoom:
            case InteriorGenerationStyle.InteriorEvilOverlordFinalFight1:
            case InteriorGenerationStyle.InteriorEvilOverlordFinalFight2:
            case InteriorGenerationStyle.InteriorEvilOverlordFinalFight3:
                checkResistHidingPlace = false;
                break;
        }

        #region IsExterior
        // Edge slices are chosen before the style switch because some styles then overwrite
        // targetSize set here, for example 200 replaced by 380.
        if (IsExterior && checkResistHidingPlace)
        {
            //Exterior
            if (isHorizontal)
            {
                if (isOpenLeft)
                {
                    // The courtyard cases in the style switch set no size of their own, so this 75
                    // is the width they are built to.
                    targetSize = 75;//by default
                    // A left entrance is used when there is a door or a staircase on that side.
                    // FourDirection.Length means "no staircase".
                    if (this.HasDoorOnLeft || this.StaircaseOnLeft != FourDirection.Length)
                        at.AddItem("ExteriorCaveLeftEntrance", 1);
                    else
                        at.AddItem("ExteriorBlankLeftCaveWall", 1);
                    // The right end uses the same slice names as the left. It is loaded later with
                    // its own flags (see the final slice in the loop).
                    if (this.HasDoorOnRight || this.StaircaseOnRight != FourDirection.Length)
                        iy.AddItem("ExteriorCaveLeftEntrance", 1);
                    else
                        iy.AddItem("ExteriorBlankLeftCaveWall", 1);
                }
                else
                {
                    // Horizontal exteriors outside the courtyard branch start with the hiding-spot
                    // edge and end with a plain edge, so the hiding spot is in the first slice
                    // placed.
                    at.AddItem("ExteriorEdgeWithResistanceHidingSpot", 1);
                    iy.AddItem("ExteriorEdge", 1);
                    // ResistanceHidingSpot goes to the first slice as its special, and
                    // WindstormGenerator goes to the fv slice.
                    doorVarOnRight = this.ResistanceHidingSpot;
                    // Styles in the windstorm exception list skip this, which leaves fv to the
                    // style switch and doorVarOnLeft null, so their fv slice gets a staircase
                    // variable instead.
                    if (checkSecretPassage)
                    {
                        fv.AddItem("ExteriorHorizontalWindstormGenerator", 1);
                        doorVarOnLeft = this.WindstormGenerator;
                    }

                    // Styles that set no size in the switch keep this 200. The outposts, the
                    // pyramid, the level-up tower and the research facility lower it, and the
                    // highlands, the three larger town styles and the citadel raise it.
                    targetSize = 200;//by default
                }
            }
            else
            {
                // Every vertical exterior that reaches this branch gets the same topper, door
                // center and bottoms, whatever its style. This is because the bottom door was
                // forced to South before the style exceptions.
                at.AddItem("CavernExteriorVerticalToppers", 1);
                doorVarOnRight = this.ResistanceHidingSpot;
                // Always true for vertical exteriors, because of the assignment just above the
                // style exceptions.
                if (this.DoorDirectionAtBottom != FourDirection.Length)
                    fv.AddItem("CavernVerticalDoorsCenter", 1);
                iy.AddItem("CavernVerticalBottoms", 1);
                // Vertical sizes are counted in rows, so this 100 is a height. The exterior cavern
                // cases in the switch set no size, so in a vertical build they keep it.
                targetSize = 100;//by default
            }
        }
        #endregion IsExterior
        #region IsInterior
        // Interior edges have no hiding spot and no windstorm, so doorVarOnLeft and doorVarOnRight
        // stay null. The first and last slices then get DoorLeft and DoorRight in both loops.
        if (IsInterior && checkResistHidingPlace)
        {
            //Interior
            if (isHorizontal)
            {
                // A side with a door and a side with a wall use different slices. The right end
                // reuses the left-door slice name, which is loaded later with the end slice's own
                // flags.
                if (HasDoorOnLeft)
                    at.AddItem("InteriorLeftDoor", 1);
                else
                    at.AddItem("InteriorWall", 1);
                if (HasDoorOnRight)
                    iy.AddItem("InteriorLeftDoor", 1);
                else
                    iy.AddItem("InteriorWall", 1);

                // Stair slices only go into br/fv when that side has a staircase. Otherwise the
                // loop skips that step with no slice.
                if (StaircaseOnLeft != FourDirection.Length)
                    br.AddItem("InteriorStaircaseUpOrDown", 1);
                if (StaircaseOnRight != FourDirection.Length)
                    fv.AddItem("InteriorStaircaseUpOrDown", 1);

                // A single passage slice covers either an entrance or an exit. Which variable it
                // gets is decided when it is placed.
                if (HasSecretPassageEntrance || HasSecretPassageExit)
                    hx.AddItem("InteriorSecretPassage", 1);
            }
            else
            {
                // Vertical interiors always start with the ceiling and end with the bottoms. br
                // and fv carry the door center only at an end whose door direction is set.
                at.AddItem("InteriorVerticalCeiling", 1);
                iy.AddItem("InteriorVerticalBottoms", 1);

                // FourDirection.Length again stands for no door at that end, so br stays empty and
                // the loop skips that step.
                if (DoorDirectionAtTop != FourDirection.Length)
                    br.AddItem("InteriorVerticalDoorsCenter", 1);
                if (DoorDirectionAtBottom != FourDirection.Length)
                    fv.AddItem("InteriorVerticalDoorsCenter", 1);

                // The vertical passage uses its own slice name and, like the horizontal one, is
                // placed at most once, by a roll or at the latest after the target is reached.
                if (HasSecretPassageEntrance || HasSecretPassageExit)
                    hx.AddItem("InteriorVerticalSecretPassage", 1);
            }
        }
        #endregion IsInterior
        #region IsUnderground
        // Underground edges add nothing to hx, and no underground style in the switch does either,
        // so underground maps get no passage slice.
        if (IsUnderground && checkResistHidingPlace)
        {
            //Cavern
            if (isHorizontal)
            {
                // Underground horizontal ends follow the interior layout: a door slice on a side
                // with a door, and an end cap otherwise.
                if (this.HasDoorOnLeft)
                    at.AddItem("CavernLeftDoor", 1);
                else
                    at.AddItem("CavernHorizontalLeftEndcaps", 1);
                if (this.HasDoorOnRight)
                    iy.AddItem("CavernLeftDoor", 1);
                else
                    iy.AddItem("CavernHorizontalLeftEndcaps", 1);

                if (StaircaseOnLeft != FourDirection.Length)
                    br.AddItem("CavernStaircaseUpOrDown", 1);
                if (StaircaseOnRight != FourDirection.Length)
                    fv.AddItem("CavernStaircaseUpOrDown", 1);
            }
            else
            {
                // With no hiding spot and IsInterior false, the vertical loop gives this top slice
                // no special. The horizontal loop does give underground first slices DoorLeft.
                at.AddItem("CavernVerticalTops", 1);
                iy.AddItem("CavernVerticalBottoms", 1);


                // Same door-center rule as vertical interiors, with the cavern version of the
                // slice.
                if (DoorDirectionAtTop != FourDirection.Length)
                    br.AddItem("CavernVerticalDoorsCenter", 1);
                if (DoorDirectionAtBottom != FourDirection.Length)
                    fv.AddItem("CavernVerticalDoorsCenter", 1);
            }
        }
        #endregion IsUnderground

        #region create draw bags for slices
        // Weights are relative within a bag. With 20, 10, 10, 2, 2, 1 the first entry comes up
        // about 20 times in 45.
        switch (InteriorStyle)
        {
            #region IceAgePlains
            case InteriorGenerationStyle.ExteriorIceAgePlains:
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 20);
                cs.AddItem("ExteriorVeryHillyWithOverhangsAndSmallBurrows", 10);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 10);
                cs.AddItem("ExteriorVeryFlat", 2);
                cs.AddItem("ExteriorEnormousCliffToRight", 2);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 1);
                // Styles that set this flag have their water removed later. The same goes for the
                // monster flags set below.
                ShouldStripOutAllWater = true;
                break;
            #endregion IceAgePlains
            #region IceAgeForest
            // Middle weights total 50. The hilly slice holds 20 of them, 2 in 5, while the cavern
            // and the cliff hold 2 each, 1 in 25.
            case InteriorGenerationStyle.ExteriorIceAgeForest:
                cs.AddItem("ExteriorVeryHillyWithOverhangsAndSmallBurrows", 20);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 15);
                cs.AddItem("ExteriorRollingHillsWithPonds", 10);
                cs.AddItem("ExteriorBigCavern", 2);
                cs.AddItem("ExteriorEnormousCliffToRight", 2);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 1);
                ShouldStripOutAllWater = true;
                // A dt slice is always placed right after the left-side slots, before any middle
                // slice, so the gating slice sits near the start.
                dt.AddItem("ExteriorHorizontalMustHaveDoubleJump", 1);
                break;
            #endregion IceAgeForest
            #region ThawingPlains
            // Same six weights as the ice age plains, 45 in all, but water is kept because this
            // case leaves the strip flag false.
            case InteriorGenerationStyle.ExteriorThawingPlains:
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 20);
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 10);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 10);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 2);
                cs.AddItem("ExteriorEnormousCliffToRight", 2);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 1);
                break;
            #endregion ThawingPlains
            #region ThawingForest
            // Totals 50 like the ice age forest and has the same double-jump gate in dt, but water
            // is kept.
            case InteriorGenerationStyle.ExteriorThawingForest:
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 20);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 15);
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 10);
                cs.AddItem("ExteriorBigCavern", 2);
                cs.AddItem("ExteriorEnormousCliffToRight", 2);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 1);
                dt.AddItem("ExteriorHorizontalMustHaveDoubleJump", 1);
                break;
            #endregion ThawingForest
            #region DeciduousForest
            // Weights total 42. The jungle gyms take 20, just under half, and the two rarest
            // slices hold 1 each.
            case InteriorGenerationStyle.ExteriorDeciduousForest:
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 20);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 10);
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 10);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 1);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 1);
                break;
            #endregion DeciduousForest
            #region EvergreenForest
            // Weights total 50. Posts take 2 in 5, and flying and traps take 1 in 10 each.
            case InteriorGenerationStyle.ExteriorEvergreenForest:
                cs.AddItem("ExteriorCrazyPosts", 20);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 10);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 10);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 5);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                break;
            #endregion EvergreenForest
            #region SwampWater
            // Weights total 45, with knee-height water at 20, about 4 in 9.
            case InteriorGenerationStyle.ExteriorSwamp:
                cs.AddItem("ExteriorKneeHeightWaterHorizontal", 20);
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 10);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 10);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                break;
            #endregion SwampWater
            #region FutureJunkyard
            // Weights total 50, and this style sets the water strip flag like the plains, desert
            // and junkyard styles.
            case InteriorGenerationStyle.ExteriorFutureJunkyard:
                cs.AddItem("ExteriorVeryHillyWithOverhangsAndSmallBurrows", 20);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 15);
                cs.AddItem("ExteriorKneeHeightWaterHorizontal", 10);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                ShouldStripOutAllWater = true;
                break;
            #endregion FutureJunkyard
            #region LavaFllats
            // Weights total 50, split 20 and 20 between the low platforms and the tiny water
            // bridges, with 5 each for the other two.
            case InteriorGenerationStyle.ExteriorLavaFlats:
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 20);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 20);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 5);
                break;
            #endregion LavaFlats
            #region Grasslands
            // Weights total 60, and the ponds slice takes a third of them.
            case InteriorGenerationStyle.ExteriorGrasslands:
                cs.AddItem("ExteriorRollingHillsWithPonds", 20);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 15);
                cs.AddItem("ExteriorTinyBridgeDenseMonsterHill", 10);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 5);
                cs.AddItem("ExteriorCrazyPosts", 5);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                break;
            #endregion Grasslands
            #region Groves
            // Weights total 47 across five slices. No size is set here, so the exterior default
            // from the edge block stands.
            case InteriorGenerationStyle.ExteriorGrasslandGroves:
                cs.AddItem("ExteriorRollingHillsWithPonds", 20);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 15);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 5);
                cs.AddItem("ExteriorKneeHeightWaterHorizontal", 2);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                break;
            #endregion Groves
            #region Abandoned
            // Weights total 47. Traps are the single most likely slice at 10, and the very flat
            // slice the least at 2.
            case InteriorGenerationStyle.ExteriorAbandonedTown:
                cs.AddItem("ExteriorFlatWithBackgroundUpheavalsAndPlatforms", 5);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 5);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 5);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 5);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 5);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 10);
                cs.AddItem("ExteriorBigCavern", 5);
                cs.AddItem("ExteriorVeryFlat", 2);
                break;
            #endregion Abandoned
            #region Desert
            // Weights total 30, with the very flat slice taking a third. Water is stripped.
            case InteriorGenerationStyle.ExteriorDesert:
                cs.AddItem("ExteriorVeryFlat", 10);
                cs.AddItem("ExteriorFlatWithBackgroundUpheavalsAndPlatforms", 5);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 5);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 5);
                ShouldStripOutAllWater = true;
                break;
            #endregion Desert
            #region CraggyHighlands
            // Middle weights total 40. The 1024 blockage is the only special, so it goes in either
            // at a middle step when its roll succeeds or by force once the target is reached.
            case InteriorGenerationStyle.ExteriorCraggyHighlands:
                cs.AddItem("ExteriorVeryHillyWithOverhangsAndSmallBurrows", 20);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 10);
                cs.AddItem("ExteriorTinyBridgeDenseMonsterHill", 5);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 2);
                cs.AddItem("ExteriorEnormousCliffToRight", 2);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 1);
                specials.AddItem("ExteriorBuildingCliffOrChasmBlockage1024", 1);
                // The cliff is also a cs option here. As a dt slice it is guaranteed once, near
                // the start.
                dt.AddItem("ExteriorEnormousCliffToRight", 1);//this one make forced passages harder, so we're nice
                // Overrides the 200 set for non-open exteriors above.
                targetSize = 380;
                break;
            #endregion CraggyHighlands
            #region Courtyard (new on 11.20)
            // The same five slices and weights as the plain desert, 30 in all, but with water kept
            // and the cave-style ends chosen by the open-left branch.
            case InteriorGenerationStyle.ExteriorFlatCourtyard:
                cs.AddItem("ExteriorVeryFlat", 10);
                cs.AddItem("ExteriorFlatWithBackgroundUpheavalsAndPlatforms", 5);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 5);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 5);
                break;
            #endregion Courtyard
            #region WateryCourtyard
            // Weights total 40, all of them water slices, and water is kept.
            case InteriorGenerationStyle.ExteriorWateryCourtyard:
                cs.AddItem("ExteriorKneeHeightWaterHorizontal", 20);
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 10);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 10);
                break;
            #endregion WateryCourtyard
            #region TheDeepTown
            // Weights total 19. Each of the four blockage slices has weight 1, so together they
            // make up 4 in 19.
            case InteriorGenerationStyle.ExteriorTheDeepTown:
                cs.AddItem("ExteriorTinyBridgeDenseMonsterHill", 10);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 5);
                cs.AddItem("ExteriorBuildingWaterBlockage512", 1);
                cs.AddItem("ExteriorBuildingWaterBlockage1024", 1);
                cs.AddItem("ExteriorBuildingCliffOrChasmBlockage512", 1);
                cs.AddItem("ExteriorBuildingCliffOrChasmBlockage1024", 1);
                break;
            #endregion TheDeepTown
            #region ExteriorTheDeepEvilOutpost
            // Middles total 15. The 50 here replaces the exterior default of 200, and the building
            // goes in fv with no windstorm, because this style is in the exception list.
            case InteriorGenerationStyle.ExteriorTheDeepEvilOutpost:
                cs.AddItem("ExteriorTinyBridgeDenseMonsterHill", 10);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 5);
                fv.AddItem("ExteriorBuilding1024", 1);
                targetSize = 50;
                break;
            #endregion ExteriorTheDeepEvilOutpost
            #region ExteriorGrasslandShacks
            // Weights total 60. The 512 building takes 10 of them, one in six.
            case InteriorGenerationStyle.ExteriorGrasslandShacks:
                cs.AddItem("ExteriorBuilding512", 10);
                cs.AddItem("ExteriorRollingHillsWithPonds", 10);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 15);
                cs.AddItem("ExteriorTinyBridgeDenseMonsterHill", 10);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 5);
                cs.AddItem("ExteriorCrazyPosts", 5);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                break;
            #endregion ExteriorGrasslandShacks
            #region ExteriorGrasslandFarmland
            // Middles total 20 with no size of its own, so it keeps the exterior default. The
            // building is the fv slice, placed after the target and before the end edge.
            case InteriorGenerationStyle.ExteriorGrasslandFarmland:
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 15);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 5);
                fv.AddItem("ExteriorBuilding1024", 1);
                break;
            #endregion ExteriorGrasslandFarmland
            #region ExteriorGrasslandHomes
            // Weights total 64. Each building size holds 2, so a building makes up about one
            // middle in 16.
            case InteriorGenerationStyle.ExteriorGrasslandHomes:
                cs.AddItem("ExteriorRollingHillsWithPonds", 20);
                cs.AddItem("ExteriorBuilding512", 2);
                cs.AddItem("ExteriorBuilding1024", 2);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 15);
                cs.AddItem("ExteriorTinyBridgeDenseMonsterHill", 10);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 5);
                cs.AddItem("ExteriorCrazyPosts", 5);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                break;
            #endregion ExteriorGrasslandHomes
            #region ExteriorGrasslandChateauOrCityHall
            // Same middles as the groves, 47 in all, with a building added as the fv slice.
            case InteriorGenerationStyle.ExteriorGrasslandChateauOrCityHall:
                cs.AddItem("ExteriorRollingHillsWithPonds", 20);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 15);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 5);
                cs.AddItem("ExteriorKneeHeightWaterHorizontal", 2);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                fv.AddItem("ExteriorBuilding1024", 1);
                break;
            #endregion ExteriorGrasslandChateauOrCityHall
            #region ExteriorIceAgeBuildings
            // Weights total 55. The two buildings together hold 10, about 2 in 11.
            case InteriorGenerationStyle.ExteriorIceAgeBuildings:
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 20);
                cs.AddItem("ExteriorVeryHillyWithOverhangsAndSmallBurrows", 10);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 10);
                cs.AddItem("ExteriorBuilding512", 5);
                cs.AddItem("ExteriorBuilding1024", 5);
                cs.AddItem("ExteriorVeryFlat", 2);
                cs.AddItem("ExteriorEnormousCliffToRight", 2);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 1);
                ShouldStripOutAllWater = true;
                break;
            #endregion ExteriorIceAgeBuildings
            #region ExteriorIceAgeOutpost
            // Same middles as the ice age plains, 45 in all, with a building in fv and a short
            // size of 50.
            case InteriorGenerationStyle.ExteriorIceAgeEvilOutpost:
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 20);
                cs.AddItem("ExteriorVeryHillyWithOverhangsAndSmallBurrows", 10);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 10);
                cs.AddItem("ExteriorVeryFlat", 2);
                cs.AddItem("ExteriorEnormousCliffToRight", 2);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 1);
                fv.AddItem("ExteriorBuilding1024", 1);
                targetSize = 50;
                ShouldStripOutAllWater = true;
                break;
            #endregion ExteriorIceAgeOutpost
            #region ExteriorThawingTowers
            // Weights total 80, and the 512 blockage leads at 30, 3 in 8.
            case InteriorGenerationStyle.ExteriorThawingTowers:
                cs.AddItem("ExteriorBuildingCliffOrChasmBlockage512", 30);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 20);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 15);
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 10);
                cs.AddItem("ExteriorBigCavern", 2);
                cs.AddItem("ExteriorEnormousCliffToRight", 2);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 1);
                break;
            #endregion ExteriorThawingTowers
            #region ExteriorFutureJunkyardShacks
            // Weights total 70, and the 512 building takes 30, 3 in 7.
            case InteriorGenerationStyle.ExteriorFutureJunkyardShacks:
                cs.AddItem("ExteriorBuilding512", 30);
                cs.AddItem("ExteriorVeryHillyWithOverhangsAndSmallBurrows", 20);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 15);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                ShouldStripOutAllWater = true;
                break;
            #endregion ExteriorFutureJunkyardShacks
            #region ExteriorFutureJunkyardSkelebotTowers
            // Weights total 75, and the bridges take 30, 2 in 5.
            case InteriorGenerationStyle.ExteriorFutureJunkyardSkelebotTowers:
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 30);
                cs.AddItem("ExteriorBuildingCliffOrChasmBlockage512", 20);
                cs.AddItem("ExteriorVeryHillyWithOverhangsAndSmallBurrows", 20);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                ShouldStripOutAllWater = true;
                break;
            #endregion ExteriorFutureJunkyardSkelebotTowers
            #region ExteriorSkelebotResearchFacility
            // Same middles as the junkyard, 50 in all, with a size of 40 ahead of the building in
            // fv.
            case InteriorGenerationStyle.ExteriorSkelebotResearchFacility:
                cs.AddItem("ExteriorVeryHillyWithOverhangsAndSmallBurrows", 20);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 15);
                cs.AddItem("ExteriorKneeHeightWaterHorizontal", 10);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                fv.AddItem("ExteriorBuilding1024", 1);
                ShouldStripOutAllWater = true;
                targetSize = 40;
                break;
            #endregion ExteriorSkelebotResearchFacility
            #region ExteriorAbandonedTownWarehouses
            // The abandoned town mix of 47 plus 9 for the building, 56 in all. The 380 size
            // replaces the exterior default.
            case InteriorGenerationStyle.ExteriorAbandonedTownWarehouses:
                cs.AddItem("ExteriorFlatWithBackgroundUpheavalsAndPlatforms", 5);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 5);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 5);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 5);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 5);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 10);
                cs.AddItem("ExteriorBigCavern", 5);
                cs.AddItem("ExteriorVeryFlat", 2);
                cs.AddItem("ExteriorBuilding1024", 9);
                targetSize = 380;
                break;
            #endregion ExteriorAbandonedTownWarehouses
            #region ExteriorAbandonedTownHomes
            // Same as the warehouses except that the building weight is 6, for 53 in all.
            case InteriorGenerationStyle.ExteriorAbandonedTownHomes:
                cs.AddItem("ExteriorFlatWithBackgroundUpheavalsAndPlatforms", 5);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 5);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 5);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 5);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 5);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 10);
                cs.AddItem("ExteriorBigCavern", 5);
                cs.AddItem("ExteriorVeryFlat", 2);
                cs.AddItem("ExteriorBuilding1024", 6);
                targetSize = 380;
                break;
            #endregion ExteriorAbandonedTownHomes
            #region ExteriorAbandonedTownCityBlock
            // Weights total 77. Traps take 20 and the building 15.
            case InteriorGenerationStyle.ExteriorAbandonedTownCityBlock:
                cs.AddItem("ExteriorFlatWithBackgroundUpheavalsAndPlatforms", 10);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 10);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 10);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 20);
                cs.AddItem("ExteriorBigCavern", 10);
                cs.AddItem("ExteriorVeryFlat", 2);
                cs.AddItem("ExteriorBuilding1024", 15);
                targetSize = 380;
                break;
            #endregion ExteriorAbandonedTownCityBlock
            #region ExteriorEvilOverlordsKeep
            // Middles total 20. After the target, the cliff in eu is placed before the 2048
            // building in fv, because eu comes first in the end phase. The exterior default size
            // stands.
            case InteriorGenerationStyle.ExteriorEvilOverlordsKeep:
                cs.AddItem("ExteriorTinyBridgeDenseMonsterHill", 10);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 5);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                eu.AddItem("ExteriorEnormousCliffToRight", 1);
                fv.AddItem("ExteriorBuilding2048", 1);
                break;
            #endregion ExteriorEvilOverlordsKeep
            #region ExteriorLevelUpTower
            // Middles total 18, with a size of 130 and a building in fv.
            case InteriorGenerationStyle.ExteriorLevelUpTower:
                cs.AddItem("ExteriorTinyBridgeDenseMonsterHill", 10);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 3);
                fv.AddItem("ExteriorBuilding1024", 1);
                targetSize = 130;
                break;
            #endregion ExteriorLevelUpTower
            #region ExteriorLavaFlatsShacks
            // Weights total 80, and the 512 water blockage takes 30, 3 in 8.
            case InteriorGenerationStyle.ExteriorLavaFlatsTowers:
                cs.AddItem("ExteriorBuildingWaterBlockage512", 30);
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 20);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 20);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 5);
                break;
            #endregion ExteriorLavaFlatsShacks
            #region LavaFlatsOutpost
            // Same middles as the lava flats, 50 in all, with a size of 50 and a building in fv.
            case InteriorGenerationStyle.ExteriorLavaFlatsEvilOutpost:
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 20);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 20);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 5);
                targetSize = 50;
                fv.AddItem("ExteriorBuilding1024", 1);
                break;
            #endregion LavaFlatsOutpost
            #region ExteriorDesertBuildings
            // The building has weight 10 against 30 for the rest, so about one middle in four is a
            // building. All of them are of the one size that the coin flip chose for the whole
            // map.
            case InteriorGenerationStyle.ExteriorDesertBuildings:
                cs.AddItem("ExteriorVeryFlat", 10);
                cs.AddItem("ExteriorFlatWithBackgroundUpheavalsAndPlatforms", 5);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 5);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 5);
                // This coin flip uses the slice generator, so it shifts every later draw from that
                // seed.
                if (randomResistanceDoor.NextBool())
                    cs.AddItem("ExteriorBuilding512", 10);
                else
                    cs.AddItem("ExteriorBuilding1024", 10);
                ShouldStripOutAllWater = true;
                break;
            #endregion ExteriorDesertBuildings
            #region ExteriorDesertBuildingsWithSalvageYard
            // Middles total 40 with the 1024 building at 10, and a 512 building also goes in fv.
            case InteriorGenerationStyle.ExteriorDesertBuildingsWithSalvageYard:
                cs.AddItem("ExteriorVeryFlat", 10);
                cs.AddItem("ExteriorFlatWithBackgroundUpheavalsAndPlatforms", 5);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 5);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 5);
                cs.AddItem("ExteriorBuilding1024", 10);
                fv.AddItem("ExteriorBuilding512", 1);
                ShouldStripOutAllWater = true;
                break;
            #endregion ExteriorDesertBuildingsWithSalvageYard
            #region ExteriorDesertEvilOutpost
            // The desert middles, 30 in all, with a size of 50 and a building in fv.
            case InteriorGenerationStyle.ExteriorDesertEvilOutpost:
                cs.AddItem("ExteriorVeryFlat", 10);
                cs.AddItem("ExteriorFlatWithBackgroundUpheavalsAndPlatforms", 5);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 5);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 5);
                targetSize = 50;
                fv.AddItem("ExteriorBuilding1024", 1);
                ShouldStripOutAllWater = true;
                break;
            #endregion ExteriorDesertEvilOutpost
            #region ExteriorDesertPyramid
            // The desert middles, 30 in all, with a size of 100 and the 2048 building in fv.
            case InteriorGenerationStyle.ExteriorDesertPyramid:
                cs.AddItem("ExteriorVeryFlat", 10);
                cs.AddItem("ExteriorFlatWithBackgroundUpheavalsAndPlatforms", 5);
                cs.AddItem("ExteriorFlatWithOccasionalCrazyOutcropsAndLotsOfSmallWaterPockets", 5);
                cs.AddItem("ExteriorFlatWithOccasionalRollingHillsOrCrazyOutcrops", 5);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 5);
                targetSize = 100;
                fv.AddItem("ExteriorBuilding2048", 1);
                ShouldStripOutAllWater = true;
                break;
            #endregion ExteriorDesertPyramid
            #region ExteriorDeciduousForestTown
            // The deciduous forest mix of 42 plus 10 for a building, 52 in all.
            case InteriorGenerationStyle.ExteriorDeciduousForestTown:
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 20);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 10);
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 10);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 1);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 1);
                cs.AddItem("ExteriorBuilding1024", 10);
                break;
            #endregion ExteriorDeciduousForestTown
            #region ExteriorEvergreenForestTown
            // The evergreen mix of 50 plus 10 for a 512 building, 60 in all.
            case InteriorGenerationStyle.ExteriorEvergreenForestTown:
                cs.AddItem("ExteriorCrazyPosts", 20);
                cs.AddItem("ExteriorTinyBridgesWithNoMonstersHorizontal", 10);
                cs.AddItem("ExteriorFlatJungleGymsHorizontal", 10);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 5);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                cs.AddItem("ExteriorBuilding512", 10);
                break;
            #endregion ExteriorEvergreenForestTown
            #region ExteriorSwampTown
            // Weights total 55, with a water-dash gate as the dt slice near the start.
            case InteriorGenerationStyle.ExteriorSwampHovels:
                cs.AddItem("ExteriorKneeHeightWaterHorizontal", 20);
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 10);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 10);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 5);
                cs.AddItem("ExteriorBuilding1024", 10);
                dt.AddItem("ExteriorHorizontalMustHaveWaterDash", 1);
                break;
            #endregion ExteriorSwampTown
            #region ExteriorSwampTown2
            // Weights total 65, and the building takes 20, close to a third.
            case InteriorGenerationStyle.ExteriorSwampPagodas:
                cs.AddItem("ExteriorKneeHeightWaterHorizontal", 20);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 10);
                cs.AddItem("ExteriorTrapsOrDangerfalls", 10);
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 5);
                cs.AddItem("ExteriorBuilding1024", 20);
                dt.AddItem("ExteriorHorizontalMustHaveWaterDash", 1);
                break;
            #endregion ExteriorSwampTown2
            #region ExteriorOceanShallowsHulks
            // Weights total 47. The water blockage holds only 2 of them.
            case InteriorGenerationStyle.ExteriorOceanShallowsShips:
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 20);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 15);
                cs.AddItem("ExteriorRollingHillsWithPonds", 5);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 5);
                cs.AddItem("ExteriorBuildingWaterBlockage1024", 2);
                dt.AddItem("ExteriorHorizontalMustHaveWaterDash", 1);
                break;
            #endregion ExteriorOceanShallowsHulks
            #region ExteriorOceanShallows
            // The ships mix without the blockage, 45 in all, and with no dt gate.
            case InteriorGenerationStyle.ExteriorOceanShallows:
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 20);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 15);
                cs.AddItem("ExteriorRollingHillsWithPonds", 5);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 5);
                break;
            #endregion ExteriorOceanShallows
            #region ExteriorOceanShallowsBuildings
            // Weights total 50, and the water blockage takes 10, one in five.
            case InteriorGenerationStyle.ExteriorOceanShallowsBuildings:
                cs.AddItem("ExteriorTonsOfLowWaterOrLavaWithPlatforms", 20);
                cs.AddItem("ExteriorTinyWaterBridgesHorizontal", 15);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 5);
                cs.AddItem("ExteriorBuildingWaterBlockage1024", 10);
                break;
            #endregion ExteriorOceanShallowsBuildings
            #region ExteriorStratosphericCitadel
            // Same middles as the craggy highlands, 40 in all, with a triple-jump gate in dt and
            // 1000, the largest fixed size among the exterior styles.
            case InteriorGenerationStyle.ExteriorStratosphericCitadel:
                cs.AddItem("ExteriorVeryHillyWithOverhangsAndSmallBurrows", 20);
                cs.AddItem("ExteriorTinyBridgesWithSharpRiseHorizontal", 10);
                cs.AddItem("ExteriorTinyBridgeDenseMonsterHill", 5);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 2);
                cs.AddItem("ExteriorEnormousCliffToRight", 2);
                cs.AddItem("ExteriorVeryOpenWithStationaryFlying", 1);
                dt.AddItem("ExteriorHorizontalMustHaveTripleJump", 1);
                targetSize = 1000;
                break;
            #endregion ExteriorStratosphericCitadel

            // Middles total 7, with traps as likely as the midsections at 3 each. No size is set,
            // so the size from the exterior edge block stands.
            case InteriorGenerationStyle.ExteriorFutureJunkyardCavern:
            case InteriorGenerationStyle.ExteriorLavaFlatsCavern:
            case InteriorGenerationStyle.ExteriorCraggyHighlandsCavern:
            case InteriorGenerationStyle.ExteriorTheDeepCavern:
                cs.AddItem("CavernVerticalMidsections", 3);
                cs.AddItem("CavernVerticalBridges", 1);
                cs.AddItem("CavernVerticalTrapsOrDangerfalls", 3);
                break;

            // Middles total 16, with traps rare at 1, and again no size of their own.
            case InteriorGenerationStyle.ExteriorGrasslandCavern:
            case InteriorGenerationStyle.ExteriorIceAgeCavern:
            case InteriorGenerationStyle.ExteriorThawingCavern:
            case InteriorGenerationStyle.ExteriorDesertCavern:
            case InteriorGenerationStyle.ExteriorDeciduousForestCavern:
            case InteriorGenerationStyle.ExteriorEvergreenForestCavern:
            case InteriorGenerationStyle.ExteriorSwampCavern:
                cs.AddItem("CavernVerticalMidsections", 10);
                cs.AddItem("CavernVerticalBridges", 5);
                cs.AddItem("CavernVerticalTrapsOrDangerfalls", 1);
                break;
            #region UndergroundCavernBasicHorizontal
            // Weights total 35 for a 100-column horizontal cavern, with the midsections at 20.
            case InteriorGenerationStyle.UndergroundCavernBasicHorizontal:
                targetSize = 100;
                cs.AddItem("CavernHorizontalMidsections", 20);
                cs.AddItem("CavernHorizontalTinyBridgesWithNoMonsters", 10);
                cs.AddItem("CavernHorizontalWithHiddenMediumRarityTreasure", 3);
                cs.AddItem("CavernHorizontalTrapsOrDangerfalls", 1);
                cs.AddItem("CavernHorizontalJogToNorthSouth", 1);
                break;
            #endregion UndergroundCavernBasicHorizontal
                #region UndergroundNomadBurrowHorizontal
            case InteriorGenerationStyle.UndergroundNomadBurrowHorizontal:
                // With a size of 1 the first middle slice already reaches the target, and the
                // burrow then goes in as the forced special.
                targetSize = 1;
                cs.AddItem("CavernHorizontalTinyBridgesWithNoMonsters", 1);
                specials.AddItem("CavernNomadBurrowActual", 1);
                ShouldStripOutAllMonsters = true;
                ShouldStripOutAllWater = true;
                break;
            #endregion UndergroundCavernBasicHorizontal
            #region UndergroundCavernBasicVertical
            // Weights total 26 for a 100-row vertical cavern, with the midsections at 20.
            case InteriorGenerationStyle.UndergroundCavernBasicVertical:
                targetSize = 100;
                cs.AddItem("CavernVerticalMidsections", 20);
                cs.AddItem("CavernVerticalBridges", 5);
                cs.AddItem("CavernVerticalTrapsOrDangerfalls", 1);
                break;
            #endregion UndergroundCavernBasicVertical
            #region UndergroundCavernMajorReward
            // Ten columns of bridges, then the major reward as the special, placed either by a
            // middle roll or by force after the target.
            case InteriorGenerationStyle.UndergroundCavernMajorReward:
                targetSize = 10;
                cs.AddItem("CavernHorizontalTinyBridgesWithNoMonsters", 10);
                specials.AddItem("CavernHorizontalMajorRewards", 1);
                break;
            #endregion UndergroundCavernMajorReward
            #region UndergroundCavernBossRoom
            // Middles total 11. Worked example at the lowest difficulty: the first middle is plain
            // and the second a boss, then come two plain slices and the second boss, which uses up
            // the required majors and sets the closing size.
            case InteriorGenerationStyle.UndergroundCavernBossRoom:
                // A cap, not a goal. When the last required boss is placed, targetSize drops to
                // the current width plus bossWidth plus that boss's width. For example, width 40
                // and a 30-wide boss give 80.
                targetSize = 100000;//not a command, just a max!
                cs.AddItem("CavernHorizontalMidsections", 5);
                cs.AddItem("CavernHorizontalTrapsOrDangerfalls", 5);
                cs.AddItem("CavernHorizontalTrapsOrDangerfalls", 1);
                // More bosses at higher difficulty: 2 at the lowest level, 5 at the highest, and 3
                // for any level not listed.
                switch (World.Instance.CurrentCombatDifficulty)
                {
                    case CombatDifficultyLevel.d1_Featherweight: minimumKeepMajors = 2; break;
                    case CombatDifficultyLevel.d2_Apprentice:
                    case CombatDifficultyLevel.d3_Adept:
                    case CombatDifficultyLevel.d4_Skilled: minimumKeepMajors = 3; break;
                    case CombatDifficultyLevel.d5_Hero:
                    case CombatDifficultyLevel.d6_MasterHero: minimumKeepMajors = 4; break;
                    case CombatDifficultyLevel.d7_TheChosenOne: minimumKeepMajors = 5; break;
                    default: minimumKeepMajors = 3; break;
                }

                // Counter 1 with gap 2 means the first boss comes after one plain slice. After
                // that there are two plain slices between bosses.
                majorGap = 2;
                majorCounter = 1;
                bossWidth = 10;
                jz.AddItem("CavernHorizontalBossRoom", 1);
                break;
            #endregion UndergroundCavernBossRoom
            #region InteriorShortSmall
            // Weights total 91, and the simple thin slice takes 80 of them, so most middles are
            // that slice.
            case InteriorGenerationStyle.InteriorShortSmall:
                //Interior and Low and Open
                targetSize = 25;
                cs.AddItem("InteriorSimpleShortThinHorizontal", 80);
                cs.AddItem("InteriorCrazyShortHorizontal", 5);
                cs.AddItem("InteriorHorizontalWithHiddenMediumRarityTreasure", 3);
                cs.AddItem("InteriorTrapsOrDangerfallsHorizontal", 2);
                cs.AddItem("InteriorCeilingClingerHorizontal", 1);
                break;
            #endregion InteriorShortSmall
            #region InteriorShortNormal
            // Weights total 71, with the simple slice at 60, about 6 in 7.
            case InteriorGenerationStyle.InteriorShortNormal:
                //Interior and Short
                targetSize = 50;
                cs.AddItem("InteriorSimpleShortThinHorizontal", 60);
                cs.AddItem("InteriorCrazyShortHorizontal", 5);
                cs.AddItem("InteriorHorizontalWithHiddenMediumRarityTreasure", 3);
                cs.AddItem("InteriorTrapsOrDangerfallsHorizontal", 2);
                cs.AddItem("InteriorCeilingClingerHorizontal", 1);
                break;
            #endregion InteriorShortNormal
            #region InteriorTallBasic
            // Weights total 92, with the simple tall slice at 80.
            case InteriorGenerationStyle.InteriorTallBasic:
                //Interior and Tall
                targetSize = 50;
                cs.AddItem("InteriorSimpleTallThinHorizontal", 80);
                cs.AddItem("InteriorCrazyTallHorizontal", 5);
                cs.AddItem("InteriorHorizontalWithHiddenMediumRarityTreasure", 3);
                cs.AddItem("InteriorTrapsOrDangerfallsHorizontal", 2);
                cs.AddItem("InteriorCeilingClingerHorizontal", 1);
                cs.AddItem("InteriorVeryOpenWithStationaryFlyingHorizontal", 1);
                break;
            #endregion InteriorTallBasic
            #region InteriorHorizontalCrazyDangerous
            // Base middles total 94, with the crazy tall slice at 80. The trap bridge is the only
            // special, so its weight of 30 has nothing to weigh against.
            case InteriorGenerationStyle.InteriorHorizontalCrazyDangerous:
            case InteriorGenerationStyle.InteriorHorizontalCrazyDangerousTiny:
            case InteriorGenerationStyle.InteriorHorizontalCrazyDangerousHuge:
                //Interior
                targetSize = 100;
                cs.AddItem("InteriorCrazyTallHorizontal", 80);
                specials.AddItem("InteriorTinyBridgeWithTraps", 30);
                cs.AddItem("InteriorJogToNorthSouthHorizontal", 5);
                cs.AddItem("InteriorCeilingClingerHorizontal", 5);
                cs.AddItem("InteriorHorizontalWithHiddenMediumRarityTreasure", 3);
                cs.AddItem("InteriorVeryOpenWithStationaryFlyingHorizontal", 1);
                // Sub-variants share the base bags. Tiny only shrinks the size. Huge adds more
                // middle options, a watery hx slice and a size of 800.
                switch (InteriorStyle)
                {
                    case InteriorGenerationStyle.InteriorHorizontalCrazyDangerousTiny:
                        targetSize = 30;
                        break;
                    // Huge adds 105 more weight, 199 in all, so the crazy tall slice drops from 80
                    // in 94 to 80 in 199.
                    case InteriorGenerationStyle.InteriorHorizontalCrazyDangerousHuge:
                        cs.AddItem("InteriorCrazyShortHorizontal", 40);
                        cs.AddItem("InteriorCeilingClingerHorizontal", 5);
                        cs.AddItem("InteriorJogToNorthSouthHorizontal", 30);
                        cs.AddItem("InteriorVeryOpenWithStationaryFlyingHorizontal", 15);
                        cs.AddItem("InteriorTrapsOrDangerfallsHorizontal", 15);
                        hx.AddItem("InteriorHorizontalWatery", 1);
                        targetSize = 800;
                        break;
                }
                break;
            #endregion InteriorHorizontalCrazyDangerous
            #region InteriorWaterTrapsSmall
            // All three sizes share one middle slice and differ only in size. The inner default
            // gives Small its 40.
            case InteriorGenerationStyle.InteriorWaterTrapsSmall:
            case InteriorGenerationStyle.InteriorWaterTrapsMedium:
            case InteriorGenerationStyle.InteriorWaterTrapsLarge:
                //Interior
                switch (InteriorStyle)
                {
                    case InteriorGenerationStyle.InteriorWaterTrapsMedium: targetSize = 80; break;
                    case InteriorGenerationStyle.InteriorWaterTrapsLarge: targetSize = 120; break;
                    default: targetSize = 40; break;
                }
                cs.AddItem("InteriorWaterTrapsHorizontal", 80);
                break;
            #endregion InteriorCrazyTall
            #region InteriorBossRoom
            // Middles total 20. Worked example at the lowest difficulty: one plain slice, then a
            // boss, then three plain slices and the second boss, which sets the closing size.
            case InteriorGenerationStyle.InteriorBossRoom:
                //Interior
                targetSize = 100000;//not a command, just a max!
                cs.AddItem("InteriorCrazyTallHorizontal", 5);
                cs.AddItem("InteriorSimpleTallThinHorizontal", 5);
                cs.AddItem("InteriorSimpleShortThinHorizontal", 5);
                cs.AddItem("InteriorJogToNorthSouthHorizontal", 1);
                cs.AddItem("InteriorCeilingClingerHorizontal", 1);
                cs.AddItem("InteriorHorizontalWithHiddenMediumRarityTreasure", 1);
                cs.AddItem("InteriorVeryOpenWithStationaryFlyingHorizontal", 1);
                cs.AddItem("InteriorTrapsOrDangerfallsHorizontal", 1);
                switch (World.Instance.CurrentCombatDifficulty)
                {
                    case CombatDifficultyLevel.d1_Featherweight: minimumKeepMajors = 2; break;
                    case CombatDifficultyLevel.d2_Apprentice:
                    case CombatDifficultyLevel.d3_Adept:
                    case CombatDifficultyLevel.d4_Skilled: minimumKeepMajors = 3; break;
                    case CombatDifficultyLevel.d5_Hero:
                    case CombatDifficultyLevel.d6_MasterHero: minimumKeepMajors = 4; break;
                    case CombatDifficultyLevel.d7_TheChosenOne: minimumKeepMajors = 5; break;
                    default: minimumKeepMajors = 3; break;
                }

                majorGap = 3;
                // Counter 2 with gap 3 also puts the first boss after one plain slice. After that
                // there are three plain slices between bosses.
                majorCounter = 2;
                bossWidth = 10;
                jz.AddItem("InteriorHorizontalBossRoom", 1);
                break;
            #endregion InteriorBossRoom


            #region InteriorFinalFight1
            // A fixed room: size 1 and a single cs slice, with no edges, because the exception
            // list turned the edge blocks off.
            case InteriorGenerationStyle.InteriorEvilOverlordFinalFight1:
                targetSize = 1;
                cs.AddItem("OverlordFinalFight1", 1);
                break;
            #endregion InteriorFinalFight1
            #region InteriorFinalFight2
            case InteriorGenerationStyle.InteriorEvilOverlordFinalFight2:
                targetSize = 1;
                cs.AddItem("OverlordFinalFight2", 1);
                break;
            #endregion InteriorFinalFight2
            #region InteriorFinalFight3
            case InteriorGenerationStyle.InteriorEvilOverlordFinalFight3:
                targetSize = 1;
                cs.AddItem("OverlordFinalFight3", 1);
                break;
            #endregion InteriorFinalFight3
            #region InteriorHorizontalIceAgeSafeArea
            // With one middle slice its weight does not matter. There are 30 columns of bridge,
            // the meeting spot is the special, and all monsters are marked for stripping.
            case InteriorGenerationStyle.InteriorUnexpectedMeetingWithNPC:
                //Interior
                targetSize = 30;
                cs.AddItem("InteriorHorizontalBridgeNoMonstersOrTraps", 80);
                specials.AddItem("InteriorHorizontalNPCMeetingSpot", 1);
                ShouldStripOutAllMonsters = true;
                break;
            #endregion InteriorHorizontalIceAgeSafeArea
            #region InteriorMajorReward
            // Ten columns of reward slices, with a trap bridge as the special.
            case InteriorGenerationStyle.InteriorMajorReward:
                //Interior
                targetSize = 10;
                cs.AddItem("InteriorHorizontalMajorRewards", 80);
                specials.AddItem("InteriorTinyBridgeWithTraps", 1);
                break;
            #endregion InteriorMajorReward
            #region InteriorTreasureChestRoom
            // A treasure room of 15 columns from a single middle slice, with no special.
            case InteriorGenerationStyle.InteriorTreasureChestRoom:
                //Interior
                targetSize = 15;
                cs.AddItem("InteriorHorizontalWithVisibleMediumRarityTreasure", 1);
                break;
            #endregion InteriorTreasureChestRoom
            #region InteriorMajorRewardTriple
            // Like the single reward room, but drawn from the triple-reward slice, still with the
            // trap bridge as the special.
            case InteriorGenerationStyle.InteriorTripleMajorReward:
                //Interior
                targetSize = 10;
                cs.AddItem("InteriorHorizontalMajorRewardsX3", 80);
                specials.AddItem("InteriorTinyBridgeWithTraps", 1);
                break;
            #endregion InteriorMajorRewardTriple
            #region InteriorTesting
            // Ten columns of test slices. Unlike the exterior test, this style is not in the
            // exception list, so it keeps the interior edge slices.
            case InteriorGenerationStyle.InteriorTesting:
                //Interior
                targetSize = 10;
                cs.AddItem("InteriorTest", 1);
                break;
            #endregion InteriorTesting
            #region ExteriorTesting
            case InteriorGenerationStyle.ExteriorTesting:
                targetSize = 1;
                cs.AddItem("InteriorTest2", 1);
                break;
            #endregion ExteriorTesting
            #region InteriorBasicVertical
            // Weights total 21, with the midsections at 20 of them.
            case InteriorGenerationStyle.InteriorBasicVertical:
                //Interior
                targetSize = 100;
                cs.AddItem("InteriorVerticalMidsections", 20);
                cs.AddItem("InteriorVerticalTrapsOrDangerfalls", 1);
                // Picks the ladder connector cleanup instead of the normal vertical one after
                // assembly.
                ShouldUseInteriorLaddersCleanupStyle = true;
                break;
            // Weights total 51, with the extra coin slices leading at 30.
            case InteriorGenerationStyle.InteriorBasicVerticalWithManyTreasures:
                //Interior
                targetSize = 100;
                cs.AddItem("InteriorVerticalExtraMercCoin", 30);
                cs.AddItem("InteriorVerticalCrazyMonsters", 20);
                cs.AddItem("InteriorVerticalTrapsOrDangerfalls", 1);
                ShouldUseInteriorLaddersCleanupStyle = true;
                break;
            #endregion InteriorBasicVertical
            #region InteriorFreefall
            // The only middle slice is the freefall shaft, up to a height of 100 rows.
            case InteriorGenerationStyle.InteriorFreefall:
                //Interior
                targetSize = 100;
                cs.AddItem("InteriorVerticalFreefallShaft", 20);
                break;
            #endregion InteriorFreefall
            #region InteriorFreefallOpenAir
            case InteriorGenerationStyle.InteriorFreefallOpenAir:
                //Interior
                targetSize = 100;
                cs.AddItem("InteriorVerticalFreefallShaft", 20);
                // Read by later steps. Only this open-air style and the first open-air freefall
                // set it.
                ShouldConvertAllInteriorBackgroundWallsToSkyAboveAndBelowDoorsInVerticalChunk = true;
                break;
            #endregion InteriorFreefallOpenAir
            #region InteriorFreefallOpenAir
            // Same shaft and sky conversion as the open-air freefall, with monsters and water
            // marked for stripping as well.
            case InteriorGenerationStyle.InteriorFirstOpenAirFreefall:
                //Interior
                targetSize = 100;
                cs.AddItem("InteriorVerticalFreefallShaft", 20);
                ShouldConvertAllInteriorBackgroundWallsToSkyAboveAndBelowDoorsInVerticalChunk = true;
                ShouldStripOutAllMonsters = true;
                ShouldStripOutAllWater = true;
                break;
            #endregion InteriorFreefallOpenAir
            #region InteriorEvilOverlordKeepGameStart
            // A fixed room built from one full-room slice, with edges turned off by the exception
            // list.
            case InteriorGenerationStyle.InteriorEvilOverlordKeepGameStart:
                targetSize = 1;
                cs.AddItem("OverlordKeepGameStartFullRoom", 1);
                break;
            #endregion InteriorEvilOverlordKeepGameStart
            #region InteriorEvilOverlordKeepInsurrectionRoom
            case InteriorGenerationStyle.InteriorEvilOverlordKeepInsurrectionRoom:
                targetSize = 1;
                cs.AddItem("OverlordKeepInsurrectionRoom", 1);
                break;
            #endregion InteriorEvilOverlordKeepInsurrectionRoom
            #region InteriorEvilOverlordKeepFirstCratesRoom
            case InteriorGenerationStyle.InteriorEvilOverlordKeepFirstCratesRoom:
                targetSize = 1;
                cs.AddItem("OverlordKeepFirstCratesRoom", 1);
                break;
            #endregion InteriorEvilOverlordKeepFirstCratesRoom
            #region InteriorEvilOverlordKeepAtrium
            case InteriorGenerationStyle.InteriorEvilOverlordKeepAtrium:
                targetSize = 1;
                cs.AddItem("OverlordKeepAtrium", 1);
                break;
            #endregion InteriorEvilOverlordKeepAtrium
            #region InteriorEvilOverlordKeepArmory
            case InteriorGenerationStyle.InteriorEvilOverlordKeepArmory:
                targetSize = 1;
                cs.AddItem("OverlordKeepArmory", 1);
                break;
            #endregion InteriorEvilOverlordKeepArmoryt
            #region InteriorTotemBarricade1
            case InteriorGenerationStyle.InteriorTotemBarricade1:
                targetSize = 1;
                cs.AddItem("OverlordKeepTotemBarricade1", 1);
                break;
            #endregion InteriorTotemBarricade1
            #region InteriorTotemBarricade2
            case InteriorGenerationStyle.InteriorTotemBarricade2:
                targetSize = 1;
                cs.AddItem("OverlordKeepTotemBarricade2", 1);
                break;
            #endregion InteriorTotemBarricade2
            #region InteriorTotemBarricade3
            case InteriorGenerationStyle.InteriorTotemBarricade3:
                targetSize = 1;
                cs.AddItem("OverlordKeepTotemBarricade3", 1);
                break;
            #endregion InteriorTotemBarricade3
            #region InteriorTotemBarricade4
            case InteriorGenerationStyle.InteriorTotemBarricade4:
                targetSize = 1;
                cs.AddItem("OverlordKeepTotemBarricade4", 1);
                break;
            #endregion InteriorTotemBarricade4
            #region InteriorEvilOverlordKeepOblivionCrystalRoom
            case InteriorGenerationStyle.InteriorEvilOverlordKeepOblivionCrystalRoom:
                targetSize = 1;
                cs.AddItem("OverlordKeepOblivionCrystalRoom", 1);
                break;
            #endregion InteriorEvilOverlordKeepOblivionCrystalRoom
            #region InteriorEvilOverlordKeepHorizontal1
            // Ten columns of plain bridge, with the keep piece as the special, placed by a middle
            // roll or by force after the target.
            case InteriorGenerationStyle.InteriorEvilOverlordKeepHorizontal1:
                //Interior
                targetSize = 10;
                cs.AddItem("InteriorHorizontalBridgeNoMonstersOrTraps", 80);
                specials.AddItem("OverlordKeepHorizontal1", 1);
                break;
            #endregion InteriorEvilOverlordKeepHorizontal1
            #region InteriorEvilOverlordKeepHorizontal2
            case InteriorGenerationStyle.InteriorEvilOverlordKeepHorizontal2:
                //Interior
                targetSize = 10;
                cs.AddItem("InteriorHorizontalBridgeNoMonstersOrTraps", 80);
                specials.AddItem("OverlordKeepHorizontal2", 1);
                break;
            #endregion InteriorEvilOverlordKeepHorizontal2
            #region ExteriorEvilOverlordKeepHorizontal3
            // An exterior fixed room whose edge slices are turned off by the exception list.
            case InteriorGenerationStyle.ExteriorEvilOverlordKeepHorizontal3:
                //Exterior
                targetSize = 1;
                cs.AddItem("OverlordKeepHorizontal3Exterior", 1);
                break;
            #endregion ExteriorEvilOverlordKeepHorizontal3
            #region InteriorEvilOverlordKeepHorizontal4
            case InteriorGenerationStyle.InteriorEvilOverlordKeepHorizontal4:
                //Interior
                targetSize = 10;
                cs.AddItem("InteriorHorizontalBridgeNoMonstersOrTraps", 80);
                specials.AddItem("OverlordKeepHorizontal4", 1);
                break;
            #endregion InteriorEvilOverlordKeepHorizontal4
            #region InteriorEvilOverlordKeepHorizontal5
            case InteriorGenerationStyle.InteriorEvilOverlordKeepHorizontal5:
                //Interior
                targetSize = 10;
                cs.AddItem("InteriorHorizontalBridgeNoMonstersOrTraps", 80);
                specials.AddItem("OverlordKeepHorizontal5", 1);
                break;
            #endregion InteriorEvilOverlordKeepHorizontal5
            #region ExteriorHorizontalSwitchRoomRequiresTripleJumpA
            // The switch room is the only cs entry, and the size of 70 makes the loop keep calling
            // for cs slices until their widths reach 70.
            case InteriorGenerationStyle.InteriorHorizontalSwitchRoomRequiresTripleJumpA:
                targetSize = 70;
                cs.AddItem("InteriorHorizontalSwitchRoomRequiresTripleJumpA", 1);
                // The blockade is a dt slice, so it sits near the start, ahead of the switch room
                // slices drawn from cs.
                dt.AddItem("InteriorHorizontalSwitchBlockadeA", 1);
                break;
            #endregion ExteriorHorizontalSwitchRoomRequiresTripleJumpA
            #region ExteriorHorizontalSwitchRoomRequiresTripleJumpB
            // Same layout as variant A, with its own switch room and blockade slices.
            case InteriorGenerationStyle.InteriorHorizontalSwitchRoomRequiresTripleJumpB:
                targetSize = 70;
                cs.AddItem("InteriorHorizontalSwitchRoomRequiresTripleJumpB", 1);
                dt.AddItem("InteriorHorizontalSwitchBlockadeB", 1);
                break;
            #endregion ExteriorHorizontalSwitchRoomRequiresTripleJumpB
            #region ExteriorHorizontalSwitchRoomRequiresTripleJumpC
            // Same layout as variant A, with its own switch room and blockade slices.
            case InteriorGenerationStyle.InteriorHorizontalSwitchRoomRequiresTripleJumpC:
                targetSize = 70;
                cs.AddItem("InteriorHorizontalSwitchRoomRequiresTripleJumpC", 1);
                dt.AddItem("InteriorHorizontalSwitchBlockadeC", 1);
                break;
            #endregion ExteriorHorizontalSwitchRoomRequiresTripleJumpC
            #region CHECK TO ENSURE ALL STYLES WERE DONE
            // Unlisted styles add nothing to cs. With an empty cs the method logs, finishes and
            // returns without building.
            default:
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("No map logic defined for InteriorGenerationStyle " + InteriorStyle + "!", Verbosity.Displayed);
                break;
            #endregion CHECK TO ENSURE ALL STYLES WERE DONE
        }

        // Sizes set by the edge block also count here, so only styles given no size by either
        // place are reported.
        if ( targetSize == 0 )
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "No target size defined for " + InteriorStyle + "!", Verbosity.Displayed );

        #endregion create draw bags for slices
        #endregion Initial setup

        #region Main loop


        //have all the files to work on
        //have the target area
        if (cs.GetHasItems())
        {
            // Slices in placement order. They are measured first, then stamped into the map once
            // its size is known.
            List<SliceData> os = new List<SliceData>();
            // Holds the last slice actually placed, whose connector sets the next slice's offset.
            // It is null only before the first placed slice, which keeps the offset it was loaded
            // with.
            SliceData previousDatum = null;
            // Reassigned on every pass that reaches the placement block, since every branch either
            // loads a slice or leaves the pass early. A slice is therefore never placed twice by
            // accident.
            SliceData data = null;

            #region isHorizontal
            if (isHorizontal)
            {
                // Running width in columns. It is compared to targetSize and becomes CurrentWidth
                // once the loop ends.
                Int32 i = 0;
                // Only counts passes that reach the end of the loop body. Skipped steps use
                // continue and do not count, but each skip sets its flag first, so it cannot
                // repeat.
                Int32 safetyCounter = 0;
                // Both start at 0, the first slice's frame. A slice placed lower can only raise
                // maxY, and one placed higher can only lower minY.
                Int32 minY = 0;
                Int32 maxY = 0;
                // One flag per slot in the fixed order. Each is set before its bag is checked, so
                // an empty bag skips its slot once and never stalls the loop.
                Boolean addedFirst = false;
                Boolean addedLast = false;
                Boolean addedLeft = false;
                Boolean addedRight = false;
                Boolean addedS1 = false;
                Boolean addedS2 = false;
                Boolean addedS3 = false;
                // Guards eu, which comes after the special and before fv in the end phase.
                Boolean addedExtraRight = false;
                // Keeps going after the target size until the end slice is placed, with a hard
                // limit of 1000 counted passes.
                while ((i < targetSize || !addedLast) && safetyCounter < 1000)
                {
                    // The first slot runs before the left staircase and dt, so the chosen edge
                    // slice starts at x 0.
                    if (!addedFirst)
                    {
                        addedFirst = true;
                        if (at.GetHasItems())
                        {
                            // The first slice is loaded with different trailing flags than the
                            // final one. The special goes to the hiding spot if there is one,
                            // otherwise to the left door for interior, underground and open-left
                            // builds.
                            data = this.LoadRandomSlice(at, isHorizontal, randomResistanceDoor, random, false, true);
                            if (data != null && doorVarOnRight != null)
                                data.VariableToUseForSpecial0 = doorVarOnRight;
                            else if (data != null && (this.IsInterior || this.IsUnderground || isOpenLeft))
                                data.VariableToUseForSpecial0 = this.DoorLeft;
                        }
                        else
                        {
                            // Skipped with no slice. addedFirst is already set, so the next pass
                            // moves on to the left staircase.
                            continue;
                        }
                    }
                    else if (!addedLeft)
                    {
                        addedLeft = true;
                        if (br.GetHasItems())
                        {
                            // Passes one trailing flag, false. The first slice passes false and
                            // true, and middle slices pass none.
                            data = this.LoadRandomSlice(br, isHorizontal, randomResistanceDoor, random, false);
                            if (data != null)
                            {
                                // Only north and south stairs get a variable. Other directions
                                // leave the slice's special unset.
                                switch (this.StaircaseOnLeft)
                                {
                                    case FourDirection.North: data.VariableToUseForSpecial0 = this.StaircaseUp; break;
                                    case FourDirection.South: data.VariableToUseForSpecial0 = this.StaircaseDown; break;
                                }
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (!addedS1)
                    {
                        addedS1 = true;
                        // dt holds at most one slice for any style. It is a gate placed right
                        // after the edge slots, so everything drawn later lies beyond it.
                        if (dt.GetHasItems())
                            data = this.LoadRandomSlice(dt, isHorizontal, randomResistanceDoor, random);
                        else
                        {
                            continue;
                        }
                    }
                    else if (i >= targetSize)
                    {
                        // Once the target is reached the passage is forced with no roll, so a map
                        // with anything in hx gets its passage here at the latest.
                        if (!addedS2 && hx.GetHasItems())
                        {
                            addedS2 = true;
                            data = this.LoadRandomSlice(hx, isHorizontal, randomResistanceDoor, random);
                            if (data != null)
                            {
                                // Entrance wins when both flags are set, because a single passage
                                // slice carries one variable.
                                if (this.HasSecretPassageEntrance)
                                    data.VariableToUseForSpecial0 = this.SecretPassageEntrance;
                                else if (this.HasSecretPassageExit)
                                    data.VariableToUseForSpecial0 = this.SecretPassageExit;
                            }
                        }
                        else if (!addedS3 && specials.GetHasItems())
                        {
                            // The special is likewise forced once the target is reached if no
                            // middle roll placed it earlier.
                            addedS3 = true;
                            data = this.LoadRandomSlice(specials, isHorizontal, randomResistanceDoor, random);
                        }
                        else if (!addedExtraRight)
                        {
                            // Only the overlord keep style fills eu, so for every other style this
                            // slot is skipped on a single uncounted pass.
                            addedExtraRight = true;
                            if (eu.GetHasItems())
                                data = this.LoadRandomSlice(eu, isHorizontal, randomResistanceDoor, random);
                            else
                            {
                                continue;
                            }
                        }
                        else if (!addedRight)
                        {
                            // The last slot before the end. It holds an exterior windstorm, a
                            // staircase or a style's building, whichever the setup put in fv.
                            addedRight = true;
                            if (fv.GetHasItems())
                            {
                                data = this.LoadRandomSlice(fv, isHorizontal, randomResistanceDoor, random);
                                // The windstorm generator variable, when present, takes priority
                                // over the staircase variable.
                                if (doorVarOnLeft != null)
                                    data.VariableToUseForSpecial0 = doorVarOnLeft;
                                else if (data != null)
                                {
                                    // With no windstorm, the right staircase picks its variable
                                    // the same way as the left one: North gets StaircaseUp, South
                                    // gets StaircaseDown, and other directions get nothing.
                                    switch (this.StaircaseOnRight)
                                    {
                                        case FourDirection.North: data.VariableToUseForSpecial0 = this.StaircaseUp; break;
                                        case FourDirection.South: data.VariableToUseForSpecial0 = this.StaircaseDown; break;
                                    }
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // Set before the bag check, so an empty iy bag ends the loop with no
                            // end slice.
                            addedLast = true;
                            if (iy.GetHasItems())
                            {
                                // The end slice is loaded with the trailing flags set differently
                                // from the first slice.
                                data = this.LoadRandomSlice(iy, isHorizontal, randomResistanceDoor, random, true, false, true);
                                // Here underground and courtyard ends also get DoorRight, while
                                // the vertical loop gives it only to interiors.
                                if (data != null && (this.IsInterior || this.IsUnderground || isOpenLeft))
                                    data.VariableToUseForSpecial0 = this.DoorRight;
                            }
                            else
                                break;
                        }
                    }
                    else
                    {
                        // Both random rolls use the same chance. A secret passage and a special
                        // can each be placed at most once in the middle phase.
                        if (!addedS2 && hx.GetHasItems() && chanceOfPassageIfDesired > randomResistanceDoor.Next(0, 100))
                        {
                            // A successful roll spends the step on the passage instead of a middle
                            // slice, and leaves the chance as it is.
                            addedS2 = true;
                            data = this.LoadRandomSlice(hx, isHorizontal, randomResistanceDoor, random);
                            if (data != null)
                            {
                                if (this.HasSecretPassageEntrance)
                                    data.VariableToUseForSpecial0 = this.SecretPassageEntrance;
                                else if (this.HasSecretPassageExit)
                                    data.VariableToUseForSpecial0 = this.SecretPassageExit;
                            }
                        }
                        else if (!addedS3 && specials.GetHasItems() && chanceOfPassageIfDesired > randomResistanceDoor.Next(0, 100))
                        {
                            addedS3 = true;
                            data = this.LoadRandomSlice(specials, isHorizontal, randomResistanceDoor, random);
                        }
                        else
                        {
                            // The chance only grows on steps where neither roll succeeded, so a
                            // long run of plain slices makes a late passage more likely.
                            chanceOfPassageIfDesired += chanceIncreasePerChance;
                            // The rolls come first, so a passage or special placed on a step
                            // pushes the boss back, and the counter does not move on such steps.
                            if (minimumKeepMajors > 0 && majorCounter >= majorGap && jz.GetHasItems() )
                            {
                                //time to put in a boss room
                                data = this.LoadRandomSlice(jz, isHorizontal, randomResistanceDoor, random);
                                // Each boss placed uses up one of the required majors and restarts
                                // the gap count.
                                minimumKeepMajors--;
                                majorCounter = 0;
                                // Worked example: with i at 40 before a 30-wide final boss,
                                // targetSize becomes 80. After the boss i is 70, so 10 more
                                // columns of plain middles follow before the end slots.
                                if (minimumKeepMajors <= 0)
                                    targetSize = i + bossWidth + data.Width;//can start trying to close it now
                            }
                            else//regular slices
                            {
                                // Once all bosses are placed the counter stops growing, so no
                                // further boss is ever chosen.
                                if (minimumKeepMajors > 0)
                                {
                                    majorCounter++;
                                }//end of spots where we can put bosses, because we still need them
                                // Plain middles are drawn from cs with no trailing flags.
                                data = this.LoadRandomSlice(cs, isHorizontal, randomResistanceDoor, random);
                            }
                        }
                    }

                    // A null slice adds nothing, yet its slot's flag stays set and the pass is
                    // still counted, so that slot gets no slice. A null middle simply repeats the
                    // middle step.
                    if (data != null)
                    {
                        // Lines up each slice's left connector row with the previous slice's right
                        // one. For example, previous offset 2 and right connector 5, with a new
                        // left connector of 3, give a new offset of 4.
                        if (previousDatum != null)
                            data.OffsetFromCenterline = previousDatum.OffsetFromCenterline + (previousDatum.ConnectorRight - data.ConnectorLeft); //so that we are y adjusted to the right
                        // minY and maxY hold the vertical extent of all slices relative to the
                        // first slice's top, which starts at 0.
                        if (data.OffsetFromCenterline < minY)
                            minY = data.OffsetFromCenterline;
                        // maxY is the lowest bottom edge reached so far, the offset plus the
                        // height.
                        if (data.OffsetFromCenterline + data.Height > maxY)
                            maxY = data.OffsetFromCenterline + data.Height;
                        // The target is only checked between slices, so the last middle can
                        // overshoot: at 190 of 200, a 25-wide slice gives 215.
                        i += data.Width;
                        // The order in os is the left-to-right stamping order used below and the
                        // order of the output list.
                        os.Add(data);
                        previousDatum = data;
                    }

                    // Counted for placed and null passes alike, but never for skipped slots, which
                    // leave the pass through continue.
                    safetyCounter++;
                }

                // Width is the sum of the slice widths. Height covers the full span between the
                // highest and lowest slice.
                this.CurrentWidth = i;
                // Worked example: one slice at offset 0 with height 20 and the next at offset
                // minus 3 with height 20 give minY minus 3 and maxY 20, so the height is 23, or 27
                // with the extra rows.
                this.CurrentHeight = (0 - minY) + maxY;

                // Four extra rows at the bottom, which the last-row fill below turns into floor or
                // ground.
                this.CurrentHeight+=4;

                // Must come after both sizes are set and before any ApplyCodeToTile call, because
                // the grid is sized from CurrentWidth and CurrentHeight.
                this.InitializeMapToCurrentSize();
                
                // Left edge of the current slice. It grows by each width, so slices join with no
                // gap and it ends equal to CurrentWidth.
                Int32 workingX = 0;
                for ( Int32 j = 0; j < os.Count; j++ )
                {
                    data = os[j];
                    String firstRow = data.Rows[0];
                    // The top row is copied straight up to row 0, filling the space above slices
                    // placed lower than the highest one. Every copied cell but the slice's own row
                    // is NotYetDefined.
                    Int32 limit = (0 - minY) + data.OffsetFromCenterline + 1;
                    // Worked example: with minY minus 3 and offset 0 the limit is 4, so rows 0 to
                    // 2 get NotYetDefined and row 3, the slice's real top, gets no override.
                    for (Int32 j2 = 0; j2 < firstRow.Length; j2++)
                    {
                        Char c = firstRow[j2];
                        for (Int32 i2 = 0; i2 < limit; i2++)
                        {
                            // Mirrored slices are written from right to left inside their own
                            // column span, so their width stays the same.
                            if (data.IsMirroredX)
                                ApplyCodeToTile(data.SliceFolder, data.SliceFilename, workingX + (data.Width - 1) - j2, i2, c, i2 != limit - 1 ? this.NotYetDefined : (ChunkScriptVariable)null, data.VariableToUseForSpecial0, data.IsMirroredX, InteriorStyle);//hack for ground
                            else
                                ApplyCodeToTile(data.SliceFolder, data.SliceFilename, workingX + j2, i2, c, i2 != limit - 1 ? this.NotYetDefined : (ChunkScriptVariable)null, data.VariableToUseForSpecial0, data.IsMirroredX, InteriorStyle);//hack for ground
                        }
                    }
                    // Inner rows are copied as they are. The first and last rows are handled by
                    // the fills around this loop.
                    for (Int32 i2 = 1; i2 < data.Rows.Length - 1; i2++)
                    {
                        // The map row for slice row i2 is (0 - minY) + offset + i2, the same shift
                        // used for the top and bottom rows.
                        String str2 = data.Rows[i2];
                        for (Int32 j2 = 0; j2 < str2.Length; j2++)
                        {
                            Char c = str2[j2];
                            // Worked example: in a 10-wide mirrored slice at workingX 30, slice
                            // column 0 lands at x 39 and column 9 at x 30.
                            if (data.IsMirroredX)
                                ApplyCodeToTile(data.SliceFolder, data.SliceFilename, workingX + (data.Width - 1) - j2, (0 - minY) + data.OffsetFromCenterline + i2, c, null, data.VariableToUseForSpecial0, data.IsMirroredX, InteriorStyle);//hack for ground
                            else
                                ApplyCodeToTile(data.SliceFolder, data.SliceFilename, workingX + j2, (0 - minY) + data.OffsetFromCenterline + i2, c, null, data.VariableToUseForSpecial0, data.IsMirroredX, InteriorStyle);//hack for ground
                        }
                    }
                    String lastRow = data.Rows[data.Rows.Length - 1];
                    // The bottom row is repeated down to the map's last row. Cells below the
                    // slice's own bottom row become Floor for interiors and Ground otherwise.
                    limit = (0 - minY) + data.OffsetFromCenterline + (data.Height - 1);
                    // Worked example: minY minus 3, offset 0 and height 20 give a limit of 22.
                    // With a map height of 27, row 22 is the slice's own bottom and rows 23 to 26
                    // become Floor or Ground.
                    for (Int32 j2 = 0; j2 < lastRow.Length; j2++)
                    {
                        Char c = lastRow[j2];
                        for (Int32 i2 = limit; i2 < this.CurrentHeight; i2++)
                        {
                            if (data.IsMirroredX)
                                ApplyCodeToTile(data.SliceFolder, data.SliceFilename, workingX + (data.Width - 1) - j2, i2, c, i2 != limit ? this.IsInterior ? this.Floor : this.Ground : (ChunkScriptVariable)null, data.VariableToUseForSpecial0, data.IsMirroredX, InteriorStyle);//hack for ground
                            else
                                ApplyCodeToTile(data.SliceFolder, data.SliceFilename, workingX + j2, i2, c, i2 != limit ? this.IsInterior ? this.Floor : this.Ground : (ChunkScriptVariable)null, data.VariableToUseForSpecial0, data.IsMirroredX, InteriorStyle);//hack for ground
                        }
                    }
                    // Advances by the full width whether or not the slice is mirrored, so
                    // mirroring never shifts the slices that follow.
                    workingX += data.Width;
                }



                // Connector markers are only used for alignment and are cleared once all slices
                // are stamped.
                this.ClearConnectorsInHorizontalFashion();

                #region render output
                // Lists the chosen slice files in order, one per line.
                if (this.RendersOutput)
                {
                    // Concatenates one filename per placed slice, in placement order, for
                    // SetOutput.
                    String outputString = "";
                    for (Int32 j = 0; j < os.Count; j++)
                        outputString += os[j].SliceFilename + Environment.NewLine;


                    this.SetOutput(outputString);
                }
                #endregion render output
            }
            #endregion isHorizontal
            #region is Vertical
            else//is vertical
            {
                //For vertical, always build left and right sides right away. Then build down.
                Boolean stopAt1 = false;
                // Running height in rows, compared to targetSize the same way the width is in the
                // horizontal loop.
                Int32 i = 0;
                Int32 safetyCounter = 0;
                // Side-to-side extent relative to the first slice's left edge, tracked the way
                // minY and maxY are in the horizontal loop.
                Int32 minX = 0;
                Int32 maxX = 0;
                // Same slot flags as the horizontal loop, with addedTop in place of addedFirst.
                Boolean addedTop = false;
                Boolean addedLast = false;
                Boolean addedLeft = false;
                Boolean addedRight = false;
                Boolean addedS1 = false;
                Boolean addedS2 = false;
                Boolean addedS3 = false;
                Boolean addedExtraRight = false;
                // Set after the left slot and after each middle, so the next pass is spent on gw
                // before anything else.
                Boolean goBack = false;
                // Same step order as the horizontal loop, but sizes are counted in rows and slices
                // are joined top to bottom.
                while ((i < targetSize || !addedLast) && safetyCounter < 1000)
                {
                    // After the left slice and each middle, one pass is spent on gw. An empty gw
                    // costs a skipped pass and nothing more.
                    if (goBack)//used for when we're done drawing toppers, and we want to draw leftsides again as a "moving isle" in the escalator design
                    {
                        // Cleared before the bag check, so an empty gw skips only one pass and the
                        // loop moves on.
                        goBack = false;
                        if (gw.GetHasItems())
                            data = this.LoadRandomSlice(gw, isHorizontal, randomResistanceDoor, random);
                        else
                        {
                            continue;
                        }
                    }
                    else if (!addedTop)
                    {
                        addedTop = true;
                        if (at.GetHasItems()) {
                            // The top slice gets the hiding-spot variable for exteriors, DoorLeft
                            // for interiors, and no special for underground builds.
                            data = this.LoadRandomSlice(at, isHorizontal, randomResistanceDoor, random, false, true);
                            if (data != null && doorVarOnRight != null)
                                data.VariableToUseForSpecial0 = doorVarOnRight;
                            else if (data != null && this.IsInterior)
                                data.VariableToUseForSpecial0 = this.DoorLeft;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (!addedLeft)
                    {
                        // Set before the br check, so the gw pass follows even when there is no
                        // top door slice.
                        goBack = true;
                        addedLeft = true;
                        if (br.GetHasItems())
                        {
                            data = this.LoadRandomSlice(br, isHorizontal, randomResistanceDoor, random, false);
                            if (data != null)
                            {
                                // For vertical rooms, north and south doors both map to the upward
                                // staircase, and east and west to the matching door.
                                switch (this.DoorDirectionAtTop)
                                {
                                    case FourDirection.North:
                                    case FourDirection.South: data.VariableToUseForSpecial0 = this.StaircaseUp; break;
                                    case FourDirection.East: data.VariableToUseForSpecial0 = this.DoorRight; break;
                                    case FourDirection.West: data.VariableToUseForSpecial0 = this.DoorLeft; break;
                                }
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (!addedS1)
                    {
                        addedS1 = true;
                        // The order is br, then a gw pass, then dt, so a dt gate comes after that
                        // first gw pass.
                        if (dt.GetHasItems())
                            data = this.LoadRandomSlice(dt, isHorizontal, randomResistanceDoor, random);
                        else
                        {
                            continue;
                        }
                    }
                    else if (i >= targetSize)
                    {
                        // Reached only after the gw pass that follows the last middle, because
                        // goBack is checked before every other step.
                        if (!addedS2 && hx.GetHasItems())
                        {
                            addedS2 = true;
                            data = this.LoadRandomSlice(hx, isHorizontal, randomResistanceDoor, random);
                            if (data != null)
                            {
                                if (this.HasSecretPassageEntrance)
                                    data.VariableToUseForSpecial0 = this.SecretPassageEntrance;
                                else if (this.HasSecretPassageExit)
                                    data.VariableToUseForSpecial0 = this.SecretPassageExit;
                            }
                        }
                        else if (!addedS3 && specials.GetHasItems())
                        {
                            addedS3 = true;
                            data = this.LoadRandomSlice(specials, isHorizontal, randomResistanceDoor, random);
                        }
                        else if (!addedExtraRight)
                        {
                            addedExtraRight = true;
                            if (eu.GetHasItems())
                                data = this.LoadRandomSlice(eu, isHorizontal, randomResistanceDoor, random);
                            else
                            {
                                continue;
                            }
                        }
                        else if (!addedRight)
                        {
                            addedRight = true;
                            if (fv.GetHasItems())
                            {
                                data = this.LoadRandomSlice(fv, isHorizontal, randomResistanceDoor, random);
                                if (doorVarOnLeft != null)
                                    data.VariableToUseForSpecial0 = doorVarOnLeft;
                                else if (data != null)
                                {
                                    // At the bottom, north and south map to the downward staircase
                                    // instead.
                                    switch (this.DoorDirectionAtBottom)
                                    {
                                        case FourDirection.North:
                                        case FourDirection.South: data.VariableToUseForSpecial0 = this.StaircaseDown; break;
                                        case FourDirection.East: data.VariableToUseForSpecial0 = this.DoorRight; break;
                                        case FourDirection.West: data.VariableToUseForSpecial0 = this.DoorLeft; break;
                                    }
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            addedLast = true;
                            if (iy.GetHasItems())
                            {
                                // The first trailing flag here is false, unlike the horizontal end
                                // slice.
                                data = this.LoadRandomSlice(iy, isHorizontal, randomResistanceDoor, random, false, false, true);
                                if (data != null && this.IsInterior)
                                    data.VariableToUseForSpecial0 = this.DoorRight;
                            }
                            else
                                break;
                        }
                    }
                    else
                    {
                        // Every middle step is followed by a gw pass.
                        goBack = true;
                        // Same two rolls as in the horizontal middles. There is no boss branch
                        // here, so the boss counters have no effect on vertical builds.
                        if (!addedS2 && hx.GetHasItems() && chanceOfPassageIfDesired > randomResistanceDoor.Next(0, 100))
                        {
                            addedS2 = true;
                            data = this.LoadRandomSlice(hx, isHorizontal, randomResistanceDoor, random);
                            if (data != null)
                            {
                                if (this.HasSecretPassageEntrance)
                                    data.VariableToUseForSpecial0 = this.SecretPassageEntrance;
                                else if (this.HasSecretPassageExit)
                                    data.VariableToUseForSpecial0 = this.SecretPassageExit;
                            }
                        }
                        else if (!addedS3 && specials.GetHasItems() && chanceOfPassageIfDesired > randomResistanceDoor.Next(0, 100))
                        {
                            addedS3 = true;
                            data = this.LoadRandomSlice(specials, isHorizontal, randomResistanceDoor, random);
                        }
                        else
                        {
                            chanceOfPassageIfDesired += chanceIncreasePerChance;
                            // The chance grows on each plain middle, as in the horizontal loop.
                            data = this.LoadRandomSlice(cs, isHorizontal, randomResistanceDoor, random);
                        }
                    }

                    if (data != null)
                    {
                        // Lines up columns so that the previous bottom connector meets the next
                        // top connector. minX and maxX track the side-to-side extent.
                        if (previousDatum != null)
                            data.OffsetFromCenterline = previousDatum.OffsetFromCenterline + (previousDatum.ConnectorBottom - data.ConnectorTop); //so that we are x adjusted to the proper point
                        if (data.OffsetFromCenterline < minX)
                            minX = data.OffsetFromCenterline;
                        // maxX is the furthest right edge reached, the offset plus the width.
                        if (data.OffsetFromCenterline + data.Width > maxX)
                            maxX = data.OffsetFromCenterline + data.Width;
                        if (stopAt1)
                            i += data.Height - 1;
                        else
                            i += data.Height;
                        // The order in os is the top-to-bottom stamping order used below.
                        os.Add(data);
                        previousDatum = data;
                    }

                    safetyCounter++;
                }
                if (stopAt1)
                    this.CurrentHeight = i + 1;
                else
                    this.CurrentHeight = i;

                this.CurrentHeight+=4;

                // Three columns of margin on each side, six in all, which the side fills below
                // turn into solid edge.
                this.CurrentWidth = (0 - minX) + maxX + 6;
                
                // Called only after both sizes are known, and before any tile is written.
                this.InitializeMapToCurrentSize();

                // Top of the current slice, which is the map row of its row 0.
                Int32 workingY = 0;
                for (Int32 j = 0; j < os.Count; j++)
                {
                    data = os[j];
                    // Each row's left edge tile is repeated across the left margin up to the
                    // slice's own left column.
                    Int32 limit = (0 - minX) + data.OffsetFromCenterline + 1 + 3;
                    // Worked example: minX minus 2 and offset 0 give a limit of 6. Columns 0 to 5
                    // take the row's first tile, and column 5 is where the slice's own column 0
                    // sits.
                    for (Int32 j2 = 0; j2 < data.Rows.Length; j2++)
                    {
                        Char c = data.Rows[j2][0];
                        for (Int32 i2 = 0; i2 < limit; i2++)
                            ApplyCodeToTile(data.SliceFolder, data.SliceFilename, i2, workingY + j2, c, j2 != limit - 1 ? this.IsInterior ? this.Floor : this.Ground : (ChunkScriptVariable)null, data.VariableToUseForSpecial0, false, InteriorStyle);
                    }
                    for (Int32 i2 = 0; i2 < data.Rows.Length; i2++)
                    {

                        // Columns 0 and width minus 1 are skipped here, because the side fills
                        // place them.
                        for (Int32 j2 = 1; j2 < data.Width - 1; j2++)
                        {
                            Char c = data.Rows[i2][j2];
                            // Inner columns are shifted right by the three-column margin.
                            ApplyCodeToTile(data.SliceFolder, data.SliceFilename, j2 + (0 - minX) + data.OffsetFromCenterline + 3, workingY + i2, c, null, data.VariableToUseForSpecial0, false, InteriorStyle);
                        }
                    }
                    // Each row's right edge tile is repeated to the right map border.
                    for (Int32 j2 = 0; j2 < data.Rows.Length; j2++)
                    {
                        // The first column this loop writes is the slice's own last column. With
                        // the same numbers and a width of 10, that is x 14, matching the inner
                        // copy's x for column 9.
                        Char c = data.Rows[j2][data.Width - 1];
                        for (Int32 i2 = limit; i2 < this.CurrentWidth; i2++)
                        {
                            ApplyCodeToTile(data.SliceFolder, data.SliceFilename, data.Width - 2 + i2, workingY + j2, c, j2 != limit ? this.IsInterior ? this.Floor : this.Ground : (ChunkScriptVariable)null, data.VariableToUseForSpecial0, false, InteriorStyle);
                        }
                    }

                    if (stopAt1)
                        workingY += data.Height - 1;
                    else
                        workingY += data.Height;
                }

                // Rows left over below the last slice, including the four extra rows, become solid
                // floor or ground.
                while (workingY < this.CurrentHeight)
                {
                    // Fills whole rows with Floor for interiors and with Ground for exterior and
                    // underground maps.
                    for (Int32 x = 0; x < this.CurrentWidth; x++)
                    {
                        if (this.IsInterior)
                            this.SetTileByIndex(x, workingY, this.Floor);
                        else
                            this.SetTileByIndex(x, workingY, this.Ground);
                    }
                    workingY++;
                }

                // The mirror flip comes before connector cleanup, so cleanup sees the final
                // layout.
                Boolean flip = random.NextBool();
                // Only the vertical path calls the whole-map flip. Horizontal builds mirror single
                // slices through IsMirroredX instead.
                if (flip)
                    FlipEntireMapOnX();

                // The ladder cleanup is chosen only by the two basic vertical interior styles,
                // since the flag is reset to false at the start. Every other vertical build takes
                // the normal pass.
                if (this.ShouldUseInteriorLaddersCleanupStyle)
                    this.ClearConnectorsInVerticalInteriorLaddersFashion();
                else
                    this.ClearConnectorsInVerticalNormalFashion();

                #region render output
                if (this.RendersOutput)
                {
                    // The same file list as the horizontal path, built in top-to-bottom order.
                    String outputString = "";
                    for (Int32 j = 0; j < os.Count; j++)
                        outputString += os[j].SliceFilename + Environment.NewLine;


                    this.SetOutput(outputString);
                }
                #endregion render output
            }
            #endregion is Vertical

            // Shown for both build directions: the slice count and the final map size.
            SetStatus( os.Count + " ordered slices / " + this.CurrentWidth + "x" + this.CurrentHeight );
        }
        else
        {
            // An empty cs means the style added no middle slices, which includes every style that
            // falls to the default case.
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("No slices to draw from!", Verbosity.Displayed);
            // Returns before the cleanups and CleanUpAllOldData, but still calls FinishEverything,
            // so the step completes with no map built and an empty status.
            this.FinishEverything();
            return;
        }

        #endregion main loop
        #region End Of Method

        //Cleanup.
if ( IsExterior || IsUnderground)
            this.ExteriorCleanup(random, InteriorStyle);
        // Interior maps get their own cleanup. Exterior and underground maps share one.
        if (this.IsInterior)
            this.InteriorCleanup(random, InteriorStyle);

        // Old data is cleared only after both cleanups, which may still read it.
        CleanUpAllOldData();


        // Runs last on a successful build, after both cleanups and the old-data removal.
        FinishEverything();

        #endregion End Of Method
    }
}
