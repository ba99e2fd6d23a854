
/// <summary>
/// Holds the interior setup for one enterable building type and builds the first steps of a chunk
/// script for one interior chunk. SetInteriorFloorplanScript calls the constructor with the type's
/// FinalType. The constructor stores the dungeon settings that CreateInteriorDungeon later checks
/// and seeds, and it fills InteriorStyleTypes, a table indexed by InteriorFloorplanType, with a
/// default style plus per-type overrides. AddInteriorFloorplanScript does not read that table. It
/// takes a style from ChunkMetadata.CalculateInteriorGenerationStyle, turns the node's parent,
/// extra-exit and child door directions into side or top/bottom exits, and inserts three steps at
/// the front of the script.
/// </summary>
public class InteriorGenerationData {
    public GameEntityType EntityType;
    /// <summary>
    /// Indexed by (int)InteriorFloorplanType. Every slot holds a style after construction, because
    /// the loop writes InteriorShortSmall into all of them before any override.
    /// </summary>
    public InteriorGenerationStyle[] InteriorStyleTypes = null;
    /// <summary>
    /// CreateInteriorDungeon returns null when this is null, so no interior dungeon gets built from
    /// a null value here.
    /// </summary>
    public DungeonGenerationData DungeonGeneration = null;
    public TileLayerType InteriorBackgroundType = TileLayerType.None;

        /// <summary>
        /// The assignments below run in order and later writes win, so any floorplan slot not named
        /// afterward keeps InteriorShortSmall. Each override indexes by an enum cast, which throws
        /// IndexOutOfRangeException if that enum value reaches the array size.
        /// </summary>
        public InteriorGenerationData( GameEntityType EntityType, DungeonGenerationData DungeonGenData, TileLayerType InteriorBackgroundType )
        {
            this.DungeonGeneration = DungeonGenData;
            this.InteriorBackgroundType = InteriorBackgroundType;
            this.EntityType = EntityType;

            InteriorStyleTypes = new InteriorGenerationStyle[62]; //this is actually interiorfloorplantypes.length
            for ( int i = 0; i < InteriorStyleTypes.Length; i++ )
                InteriorStyleTypes[i] = InteriorGenerationStyle.InteriorShortSmall;
            //now the exceptions
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorTesting] = InteriorGenerationStyle.InteriorTesting;
            // Most overrides below map a floorplan to the style with the same name.
            InteriorStyleTypes[(int)InteriorFloorplanType.ExteriorTesting] = InteriorGenerationStyle.ExteriorTesting;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordKeepGameStart] = InteriorGenerationStyle.InteriorEvilOverlordKeepGameStart;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordKeepInsurrectionRoom] = InteriorGenerationStyle.InteriorEvilOverlordKeepInsurrectionRoom;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordKeepFirstCratesRoom] = InteriorGenerationStyle.InteriorEvilOverlordKeepFirstCratesRoom;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordKeepAtrium] = InteriorGenerationStyle.InteriorEvilOverlordKeepAtrium;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordKeepArmory] = InteriorGenerationStyle.InteriorEvilOverlordKeepArmory;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorHorizontalCrazyDangerousTiny] = InteriorGenerationStyle.InteriorHorizontalCrazyDangerousTiny;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorShortNormal] = InteriorGenerationStyle.InteriorShortNormal;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorHorizontalCrazyDangerous] = InteriorGenerationStyle.InteriorHorizontalCrazyDangerous;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorWaterTrapsSmall] = InteriorGenerationStyle.InteriorWaterTrapsSmall;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorWaterTrapsMedium] = InteriorGenerationStyle.InteriorWaterTrapsMedium;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorWaterTrapsLarge] = InteriorGenerationStyle.InteriorWaterTrapsLarge;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorTotemBarricade1] = InteriorGenerationStyle.InteriorTotemBarricade1;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorTotemBarricade2] = InteriorGenerationStyle.InteriorTotemBarricade2;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorTotemBarricade3] = InteriorGenerationStyle.InteriorTotemBarricade3;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorTotemBarricade4] = InteriorGenerationStyle.InteriorTotemBarricade4;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordKeepHorizontal1] = InteriorGenerationStyle.InteriorEvilOverlordKeepHorizontal1;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordKeepHorizontal2] = InteriorGenerationStyle.InteriorEvilOverlordKeepHorizontal2;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordKeepHorizontal3] = InteriorGenerationStyle.ExteriorEvilOverlordKeepHorizontal3;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordKeepHorizontal4] = InteriorGenerationStyle.InteriorEvilOverlordKeepHorizontal4;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordKeepHorizontal5] = InteriorGenerationStyle.InteriorEvilOverlordKeepHorizontal5;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorHorizontalSwitchRoomRequiresTripleJumpA] = InteriorGenerationStyle.InteriorHorizontalSwitchRoomRequiresTripleJumpA;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorHorizontalSwitchRoomRequiresTripleJumpB] = InteriorGenerationStyle.InteriorHorizontalSwitchRoomRequiresTripleJumpB;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorHorizontalSwitchRoomRequiresTripleJumpC] = InteriorGenerationStyle.InteriorHorizontalSwitchRoomRequiresTripleJumpC;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordFinalFight1] = InteriorGenerationStyle.InteriorEvilOverlordFinalFight1;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordFinalFight2] = InteriorGenerationStyle.InteriorEvilOverlordFinalFight2;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordFinalFight3] = InteriorGenerationStyle.InteriorEvilOverlordFinalFight3;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorEvilOverlordKeepOblivionCrystalRoom] = InteriorGenerationStyle.InteriorEvilOverlordKeepOblivionCrystalRoom;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorBasicVertical] = InteriorGenerationStyle.InteriorBasicVertical;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorFreefall] = InteriorGenerationStyle.InteriorFreefall;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorFreefallOpenAir] = InteriorGenerationStyle.InteriorFreefallOpenAir;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorFirstOpenAirFreefall] = InteriorGenerationStyle.InteriorFirstOpenAirFreefall;

            // These reward floorplans, both the numbered ones and the house variants, all collapse
            // to the single InteriorMajorReward style. In this block, only
            // InteriorTreasureChestRoom keeps its own style.
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorReward] = InteriorGenerationStyle.InteriorMajorReward;  //also house 2
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorReward2] = InteriorGenerationStyle.InteriorMajorReward;  //also house 2
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorRewardHouse3] = InteriorGenerationStyle.InteriorMajorReward;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorRewardHouse4] = InteriorGenerationStyle.InteriorMajorReward;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorRewardHouse5] = InteriorGenerationStyle.InteriorMajorReward;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorRewardHouse6] = InteriorGenerationStyle.InteriorMajorReward;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorReward3] = InteriorGenerationStyle.InteriorMajorReward;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorReward4] = InteriorGenerationStyle.InteriorMajorReward;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorReward5] = InteriorGenerationStyle.InteriorMajorReward;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorReward6] = InteriorGenerationStyle.InteriorMajorReward;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorTreasureChestRoom] = InteriorGenerationStyle.InteriorTreasureChestRoom;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorReward7] = InteriorGenerationStyle.InteriorMajorReward;

            //special case
            switch ( this.EntityType ) {
                // Only an EvilOutpost keeps the many-treasures style for this floorplan, and every
                // other entity type gets plain InteriorBasicVertical. The type passed to the
                // constructor therefore changes what this floorplan generates.
                default:
                        InteriorStyleTypes[(int)InteriorFloorplanType.InteriorBasicVerticalWithManyTreasures] = InteriorGenerationStyle.InteriorBasicVertical;
                        break;
                case GameEntityType.EvilOutpost:
                        InteriorStyleTypes[(int)InteriorFloorplanType.InteriorBasicVerticalWithManyTreasures] = InteriorGenerationStyle.InteriorBasicVerticalWithManyTreasures;
                        break;
            }

            switch ( this.EntityType ) {
                default:
                        // Tall reward floorplans give InteriorMajorReward by default, and a
                        // Pyramid upgrades both of them to InteriorTripleMajorReward.
                        InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorRewardTall] = InteriorGenerationStyle.InteriorMajorReward;
                        InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorRewardTall2] = InteriorGenerationStyle.InteriorMajorReward;
                        break;
                case GameEntityType.Pyramid:
                        InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorRewardTall] = InteriorGenerationStyle.InteriorTripleMajorReward;
                        InteriorStyleTypes[(int)InteriorFloorplanType.InteriorMajorRewardTall2] = InteriorGenerationStyle.InteriorTripleMajorReward;
                        break;
            }

            // Both boss room floorplans share one style, the same way the reward floorplans above
            // do.
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorBossRoom] = InteriorGenerationStyle.InteriorBossRoom;
            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorBossRoom2] = InteriorGenerationStyle.InteriorBossRoom;

            InteriorStyleTypes[(int)InteriorFloorplanType.InteriorUnexpectedMeetingWithNPC] = InteriorGenerationStyle.InteriorUnexpectedMeetingWithNPC;

            InteriorStyleTypes[(int)InteriorFloorplanType.UndergroundNomadBurrowHorizontal] = InteriorGenerationStyle.UndergroundNomadBurrowHorizontal;

            switch ( this.EntityType ) {
                default:
                    // Courtyards are flat by default, and a SkelebotResearchFacility swaps in the
                    // watery courtyard style.
                    InteriorStyleTypes[(int)InteriorFloorplanType.ExteriorFlatCourtyard] = InteriorGenerationStyle.ExteriorFlatCourtyard;
                    break;
                case GameEntityType.SkelebotResearchFacility:
                    InteriorStyleTypes[(int)InteriorFloorplanType.ExteriorFlatCourtyard] = InteriorGenerationStyle.ExteriorWateryCourtyard;
                    break;
            }

        }

        /// <summary>
        /// Sets up one interior chunk's script in four stages: it resets the size, picks a style,
        /// works out where the exits go, and then puts three steps at the front of Script.Steps,
        /// ahead of whatever the script already held. It reads the node's own ParentDirection and
        /// HasExtraExit plus each child's ParentDirection, and it uses FourDirection.Length as the
        /// "no direction" value throughout.
        /// </summary>
        public void AddInteriorFloorplanScript( DungeonNode DungeonNode, Region Region, ChunkMetadata Metadata, ChunkPopulationScript Script ) {
            // Rows and Columns become -1 before anything else, so even the early return on a None
            // style leaves them reset.
            Script.Rows = -1;
            Script.Columns = -1;
            InteriorGenerationStyle InteriorStyle = ChunkMetadata.CalculateInteriorGenerationStyle( DungeonNode, Region );
            // With no style there is nothing to generate, so the method logs and returns without
            // adding any step.
            if ( InteriorStyle == InteriorGenerationStyle.None ) {
                ZenmevelDebugging.ZenmevelDebugLog( "Null map style!", Verbosity.Displayed );
                return;
            }

            bool doingBackAgain = false; // this lets us handle loop-backs
            // This flag decides the whole exit layout: horizontal styles get left and right exits,
            // and all other styles get top and bottom exits.
            bool isHorizontalMapTileType = ChunkScriptStep_InteriorGeneration.GetIsHorizontal(InteriorStyle);

            bool isVentMap = false;
            bool isVentCapMap = false;
            // InteriorHorizontalWithVentIntake always sets the vent flag, and
            // InteriorHorizontalTall sets it only inside a RoboticResearchFacility region. Outflow
            // nodes and the mainframe set the vent cap flag instead, and other node types leave
            // both flags false.
            switch (DungeonNode.NodeType) {
                case DungeonNodeType.InteriorHorizontalWithVentIntake:
                    isVentMap = true;
                    break;
                case DungeonNodeType.InteriorHorizontalTall:
                    if (Region.TypeData.TileType == WorldMapTileType.RoboticResearchFacility) { 
                        isVentMap = true;
                    }
                    break;
                case DungeonNodeType.InteriorVerticalWithVentOutflow:
                case DungeonNodeType.InteriorSkelebotMainframe:
                    isVentCapMap = true;
                    break;
            }

            // Length marks a slot with no door direction. The raw side values are filled only when
            // a north or south door has to be routed through a side.
            FourDirection bottomDirRaw = FourDirection.Length;
            FourDirection topDirRaw = FourDirection.Length;
            FourDirection leftSideDirRaw = FourDirection.Length;
            FourDirection rightSideDirRaw = FourDirection.Length;
            bool hasLeftSideExit = false;
            bool hasRightSideExit = false;


            if ( isHorizontalMapTileType == true ) //place exits on the left and right sides of the map..
            {
                // These flags track pending north and south doors: a horizontal map has no top or
                // bottom exit, so each pending door must be assigned to a side slot further down.
                bool unfulfilledN = false;
                bool unfulfilledS = false;

                // The node's own parent and extra exit are read directly, so West means a left
                // exit and East means a right exit.
                switch ( DungeonNode.ParentDirection ) { // handle our parent node door..
                    case FourDirection.West:
                        hasLeftSideExit = true;
                        break;
                    case FourDirection.East:
                        hasRightSideExit = true;
                        break;
                    case FourDirection.North:
                        unfulfilledN = true;
                        break;
                    case FourDirection.South:
                        unfulfilledS = true;
                        break;
                }
                switch ( DungeonNode.HasExtraExit ) { // handle extra exits..
                    case FourDirection.West:
                        hasLeftSideExit = true;
                        break;
                    case FourDirection.East:
                        hasRightSideExit = true;
                        break;
                    case FourDirection.North:
                        unfulfilledN = true;
                        break;
                    case FourDirection.South:
                        unfulfilledS = true;
                        break;
                }

                for ( int i = 0; i < DungeonNode.SubChunks.Count; ++i ) { // handle door nodes..
                    DungeonNode subDN = DungeonNode.SubChunks[i];

                    // A child's ParentDirection is read mirrored: East marks a left exit, West a
                    // right exit, South a pending north and North a pending south. Several
                    // children in the same direction just set the same flag again.
                    switch ( subDN.ParentDirection ) {
                        case FourDirection.East:
                            hasLeftSideExit = true;
                            break;
                        case FourDirection.West:
                            hasRightSideExit = true;
                            break;
                        case FourDirection.South:
                            unfulfilledN = true;
                            break;
                        case FourDirection.North:
                            unfulfilledS = true;
                            break;
                    }
                }
                bool leftSide = hasLeftSideExit; // If we got an exit on our left side, use it.
                bool rightSide = hasRightSideExit; // Ditto for the right side..
                // Each side without a real exit takes one pending door, north before south, and
                // clears that flag so the other side cannot take the same door. For example, with
                // no side exits and both doors pending, left gets North and right gets South.
                if ( !leftSide ) { // no left side exit yet (need 'left' variable for this).
                    if ( unfulfilledN ) { // If somebody unfulfilled north is true,
                        leftSideDirRaw = FourDirection.North; // Then we're going to do north for left side,
                        unfulfilledN = false; // And cross the pending N out so we don't do that for both sides.
                    } // Or, if north is false,
                    else if ( unfulfilledS ) { // And south is true,
                        leftSideDirRaw = FourDirection.South; // Then do south for left side,
                        unfulfilledS = false; // And cross out the unfulfilled S so we don't double do that.
                    }
                } // Same for right side, as we also need care for _that_ in this matter.
                if ( !rightSide ) {
                    if ( unfulfilledN ) {
                        rightSideDirRaw = FourDirection.North;
                        unfulfilledN = false;
                    } else if ( unfulfilledS ) {
                        rightSideDirRaw = FourDirection.South;
                        unfulfilledS = false;
                    }
                }
                // Since the above routines can eliminate some pending unfulfilled N's and S's, we check back on the if-statement
                // we have above, this time to see if there are any N's or S's left for us to dictate to our exit spots.
                if ( unfulfilledN ) {
                    // Leftover doors go to any side whose raw slot is still Length, even a side
                    // that also has a real exit. For example, with a left exit and both doors
                    // pending, the right side took North above, so here South lands in the left
                    // raw slot. With at most two pending flags and two raw slots, no flag stays
                    // set after this block.
                    if ( leftSideDirRaw == FourDirection.Length ) { // Dictate the North if the left side is up for the taking.
                        leftSideDirRaw = FourDirection.North;
                        unfulfilledN = false;
                    } 
                    else if ( rightSideDirRaw == FourDirection.Length ) { // If not, then try with the right side.
                        rightSideDirRaw = FourDirection.North;
                        unfulfilledN = false;
                    }
                }
                if ( unfulfilledS ) {
                    if ( leftSideDirRaw == FourDirection.Length ) {
                        leftSideDirRaw = FourDirection.South; // Same for the South, left side first, right side next.
                        unfulfilledS = false;
                    } else if ( rightSideDirRaw == FourDirection.Length ) {
                        rightSideDirRaw = FourDirection.South;
                        unfulfilledS = false;
                    }
                }
            }

            else { // Not a horizontal map type, but a portait one (vertical, aka top-bottom spawns for non-speelunker types)
                // Vertical maps use the parent direction plus one other direction: cur is the
                // parent, and nxt starts as the opposite of the extra exit, if there is one.
                FourDirection cur = FourDirection.Length;
                FourDirection nxt = FourDirection.Length;

                cur = DungeonNode.ParentDirection;
                if ( DungeonNode.HasExtraExit != FourDirection.Length )
                    nxt = Mat.Opposite( DungeonNode.HasExtraExit );

                for ( int i = 0; i < DungeonNode.SubChunks.Count; ++i ) { // handle door nodes..
                    DungeonNode subDN = DungeonNode.SubChunks[i];
                    // Each child overwrites nxt, so with several children only the last one
                    // counts, and any child replaces the extra exit set above.
                    nxt = Mat.Opposite( subDN.ParentDirection ); //presume the last one is the only one..
                }

                // Two traced cases: a parent of South with no other door gives top South and
                // bottom Length. A parent of North with one child whose ParentDirection is North
                // gives nxt South; the test then fails, so top becomes South and bottom becomes
                // North.
                if ( DungeonNode.ParentDirection == FourDirection.South || nxt == FourDirection.North ) {
                    topDirRaw = cur;
                    bottomDirRaw = nxt;
                } else {
                    topDirRaw = nxt;
                    bottomDirRaw = cur;
                }
            }
            ChunkScriptStep_InteriorGeneration ID = new ChunkScriptStep_InteriorGeneration();
            ID.GenerationStyle = ChunkMetadata.CalculateInteriorGenerationStyle( DungeonNode, Region );
            // The side, top and bottom values and the vent flags go to the generator. The unlock
            // state of DoubleJump, Miniature and TripleJump is read from World once, when this
            // script is built, and is passed in as plain values.
            ID.SetVariablesFromInterior( -1, -1, leftSideDirRaw, rightSideDirRaw, bottomDirRaw, topDirRaw, hasLeftSideExit, hasRightSideExit,
                isVentMap, isVentCapMap, doingBackAgain, World.Instance.GetIsFeatUnlocked( FeatType.DoubleJump ), World.Instance.GetIsFeatUnlocked( FeatType.Miniature ), World.Instance.GetIsFeatUnlocked( FeatType.TripleJump ), Game.Instance.DebugOutputOn );
            // Inserting at 0, 1 and 2 keeps the order generation, stamp, special objects, all
            // ahead of any steps already in the script; changing one index would reorder them.
            Script.Steps.Insert( 0, ID );


            // Stamps InteriorMap starting at chunk 0,0 and lets it size the chunk, and it sits
            // second in the step order.
            ChunkScriptStep_PlaceStamp PlaceStamp = new ChunkScriptStep_PlaceStamp();
            PlaceStamp.StampName = "InteriorMap";
            PlaceStamp.StartsAtChunk00 = true;
            PlaceStamp.SizesChunkToSelf = true;
            Script.Steps.Insert( 1, PlaceStamp );

            // Special objects come third in the step order, after the generation and stamp steps.
            Script.Steps.Insert( 2, new ChunkScriptStep_InsertAnySpecialObjects() );
        }
}
