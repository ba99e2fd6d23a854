/*
 * Prepares one chunk for interior or outdoor map generation and then runs the fill. It creates a
 * stamp and picks the water-or-lava tileset from the region type, with some dungeon node types
 * overriding that choice. It then writes tilesets into the context by name and builds tile
 * variables with SetNonContextVariable, keeping each one in a field of this step. One of two
 * palettes is used: the interior wall-and-floor palette, or the outdoor ground palette, which also
 * picks cavern holes. Ground, angled, building, prop and enemy variables are then built for both
 * palettes. Last, it seeds and calls FillMap, which runs after all of these fields are assigned,
 * and times that call.
 */
using System;
using System.Collections.Generic;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    /// <summary>
    /// The work happens in a fixed order: tilesets go into Context first, and variables that name
    /// them by their "Tileset_" strings follow. FillMap is called only at the end. The two early
    /// returns leave the stamp created but the map unfilled.
    /// </summary>
    protected override void Execute(Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random)
    {
        // The stamp name follows IsInterior alone, even for node types that later switch to the
        // outdoor palette.
        this.stamp = Context.CreateNewStamp((!this.IsInterior) ? "OutdoorMap" : "InteriorMap");
        // The stamp starts with an empty cell grid on every call, so rows are built fresh for this
        // chunk.
        this.stamp.Cells = new List<List<ChunkScriptStampCell>>();
        this.CheckForInvalidSlices = false;
        // NotYetDefined carries a list with a single empty tileset name. This is unlike
        // EntitySeedAny below, which passes an empty array.
        this.NotYetDefined = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            ""
        });
        // This variable and the next two are built before the palette split, so both interior and
        // outdoor chunks get them.
        this.EntitySeedAny = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySeedSurfaceAny, new string[0]);
        this.EntityAndGroundBGSeedAny = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySeedSurfaceOrUndergroundAny, new string[]
        {
            "Tileset_GroundBackground"
        });
        // The world-map entrance copies its background from a neighbouring side rather than naming
        // a tileset of its own.
        this.OutdoorWorldMapEntrance = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.OutdoorWorldMapEntrance, new string[]
        {
            "CopyBGFromFirstNonEmptySideThatIsNotUnderCenterWalls"
        });
        // The water-or-lava tileset is picked by region type first. The node-type switch below can
        // overwrite it, because both use SetTilesetEvenIfAlreadySet and the later call wins.
        switch (Chunk.Region.TypeData.RegionTypeData.Type)
        {
            case RegionType.AncientRare:
                // AncientRare turns to lava once the world level reaches 8. For example, level 7
                // gets flowing water and level 8 gets flowing lava.
                if (World.Instance.WorldLevel >= 8)
                {
                    Context.SetTilesetEvenIfAlreadySet(TilesetType.WaterOrLava.ToString(), string.Empty, TileLayerType.LavaFlowing.ToString());
                }
                else
                {
                    Context.SetTilesetEvenIfAlreadySet(TilesetType.WaterOrLava.ToString(), string.Empty, TileLayerType.WaterFlowing.ToString());
                }
                break;
            // LavaFlats and OverlordKeep share the lava case. The Overlord Keep rooms listed in
            // the next switch still end up with water.
            case RegionType.LavaFlats:
            case RegionType.OverlordKeep:
                Context.SetTilesetEvenIfAlreadySet(TilesetType.WaterOrLava.ToString(), string.Empty, TileLayerType.LavaFlowing.ToString());
                break;
            // TheDeep is the only region type given black water.
            case RegionType.TheDeep:
                Context.SetTilesetEvenIfAlreadySet(TilesetType.WaterOrLava.ToString(), string.Empty, TileLayerType.WaterBlack.ToString());
                break;
            // Every region type not listed above gets flowing water.
            default:
                Context.SetTilesetEvenIfAlreadySet(TilesetType.WaterOrLava.ToString(), string.Empty, TileLayerType.WaterFlowing.ToString());
                break;
        }
        // usesInteriorPalette selects the interior palette below. getsCavernHoles sends an outdoor
        // chunk through the cavern-hole branch even when it is not underground.
        bool usesInteriorPalette = true;
        bool getsCavernHoles = false;
        // This switch runs after the region choice, so its tileset call replaces that choice. Node
        // types not listed keep usesInteriorPalette true and getsCavernHoles false.
        switch (Chunk.Metadata.DungeonNode.NodeType)
        {
        // These five Overlord Keep rooms put flowing water back in place of the lava that their
        // region set just above.
        case DungeonNodeType.OverlordKeepHorizontal1:
        case DungeonNodeType.OverlordKeepHorizontal2:
        case DungeonNodeType.OverlordKeepSwitchRoom1:
        case DungeonNodeType.OverlordKeepSwitchRoom2:
        case DungeonNodeType.OverlordKeepSwitchRoom3:
            Context.SetTilesetEvenIfAlreadySet(TilesetType.WaterOrLava.ToString(), string.Empty, TileLayerType.WaterFlowing.ToString());
            break;
        // Nomad burrows clear usesInteriorPalette, so they take the outdoor palette even when
        // IsInterior is true.
        case DungeonNodeType.UndergroundNomadBurrow:
            usesInteriorPalette = false;
            break;
        // Exterior courtyards also take the outdoor palette, and getsCavernHoles gives them cavern
        // holes for doors and stairs.
        case DungeonNodeType.ExteriorCourtyard:
            usesInteriorPalette = false;
            getsCavernHoles = true;
            break;
        }
        // Both flags must hold. For example, a nomad burrow with IsInterior true still falls to
        // the outdoor branch.
        if (this.IsInterior && usesInteriorPalette)
        {
            // The effective interior data comes from the dungeon node together with its region.
            // Its background type drives the wall tileset.
            InteriorGenerationData effectiveInteriorGenerationData = Chunk.Metadata.DungeonNode.GetEffectiveInteriorGenerationData(Chunk.Region);
            // With no background type, the method logs and returns here. No interior variables are
            // built and FillMap never runs for this chunk.
            if (effectiveInteriorGenerationData.InteriorBackgroundType == TileLayerType.None)
            {
                ZenmevelDebugging.ZenmevelDebugLog("No InteriorBackgroundType set for " + effectiveInteriorGenerationData.EntityType, Verbosity.Displayed);
                return;
            }
            // The wall tileset comes from the node's interior data. The floors, stairs and ladder
            // below come from the region type data instead.
            Context.SetTilesetEvenIfAlreadySet(TilesetType.BGWall.ToString(), string.Empty, effectiveInteriorGenerationData.InteriorBackgroundType.ToString());
            Context.SetTilesetEvenIfAlreadySet(TilesetType.FloorPlain.ToString(), string.Empty, TileLayerType.FloorBlack.ToString());
            Context.SetTilesetEvenIfAlreadySet(TilesetType.FloorWithDoodads.ToString(), string.Empty, Chunk.Region.TypeData.RegionTypeData.ShadowFloorEdgeType.ToString());
            // ShadowFloorStairsList is passed as it stands, with no ToString call, unlike the
            // other region values.
            Context.SetTilesetEvenIfAlreadySet(TilesetType.FloorAngledWithStairs.ToString(), string.Empty, Chunk.Region.TypeData.RegionTypeData.ShadowFloorStairsList);
            Context.SetTilesetEvenIfAlreadySet(TilesetType.InteriorSwitch.ToString(), "Switch", string.Empty);
            // The ladder and glass use the OnlyIfNotAlreadySet call, while the ones above use
            // EvenIfAlreadySet, so any value already in the context for these names is kept.
            Context.SetTilesetOnlyIfNotAlreadySet("InteriorLadder", string.Empty, Chunk.Region.TypeData.RegionTypeData.TopSolidPlatformType.ToString());
            Context.SetTilesetOnlyIfNotAlreadySet(TilesetType.Glass.ToString(), string.Empty, TileLayerType.GlassTransparent.ToString());
            // Variables name context tilesets with a "Tileset_" prefix. For example, the BGWall
            // tileset set above is named "Tileset_BGWall" here.
            this.BackgroundWall = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall"
            });
            // The floor variables use the overload with two leading strings, both empty here.
            this.Floor = SetNonContextVariable(Chunk, string.Empty, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_FloorPlain"
            });
            this.FloorDestructible = SetNonContextVariable(Chunk, string.Empty, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_FloorWithDoodads"
            });
            // FloorDestructible, FloorWithHealth and FloorWithDoodads are built from the same
            // tileset list and differ only in which field holds them.
            this.FloorWithHealth = SetNonContextVariable(Chunk, string.Empty, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_FloorWithDoodads"
            });
            this.FloorWithDoodads = SetNonContextVariable(Chunk, string.Empty, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_FloorWithDoodads"
            });
            // Stairs take their tile from the stairs tileset and copy their background from a
            // neighbouring side that is not under the centre walls.
            this.FloorAngledWithStairs = SetNonContextVariable(Chunk, string.Empty, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_FloorAngledWithStairs",
                "CopyBGFromFirstNonEmptySideThatIsNotUnderCenterWalls"
            });
            this.Blocks = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_Floor"
            });
            this.GlassTransparent = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "GlassTransparent"
            });
            // Crates use the Crate behaviour on the wall background. CrateInWater adds the
            // water-or-lava layer on top of that background.
            this.Crates = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Crate, new string[]
            {
                "Tileset_BGWall"
            });
            this.CrateInWater = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Crate, new string[]
            {
                "Tileset_BGWall",
                "Tileset_WaterOrLava"
            });
            // Doors, staircases, secret passages and the hanging lamp use the overload that takes
            // an entity type from the region data, all over the wall background.
            this.DoorLeft = SetNonContextVariable(Chunk, Chunk.Region.TypeData.RegionTypeData.DoorLeftType, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall"
            });
            this.DoorRight = SetNonContextVariable(Chunk, Chunk.Region.TypeData.RegionTypeData.DoorRightType, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall"
            });
            this.StaircaseUp = SetNonContextVariable(Chunk, Chunk.Region.TypeData.RegionTypeData.StaircaseUpType, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall"
            });
            this.StaircaseDown = SetNonContextVariable(Chunk, Chunk.Region.TypeData.RegionTypeData.StaircaseDownType, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall"
            });
            this.SecretPassageEntrance = SetNonContextVariable(Chunk, Chunk.Region.TypeData.RegionTypeData.SecretPassageEntranceType, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall"
            });
            this.SecretPassageExit = SetNonContextVariable(Chunk, Chunk.Region.TypeData.RegionTypeData.SecretPassageExitType, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall"
            });
            // The interior seed variable uses the underground seed behaviour. The shared
            // EntitySeedAny above uses the surface behaviour.
            this.InteriorEntitySeedAny = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySeedUndergroundAny, new string[]
            {
                "Tileset_BGWall"
            });
            this.InteriorHangingLamp = SetNonContextVariable(Chunk, Chunk.Region.TypeData.RegionTypeData.InteriorHangingLamp, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall"
            });
            // Spike traps are the one interior entity with a fixed entity type,
            // GameEntityType.Spikes, not one read from the region data.
            this.InteriorSpikeTrap = SetNonContextVariable(Chunk, GameEntityType.Spikes, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall"
            });
            // The switch names the InteriorSwitch tileset, which was set above with the value
            // "Switch" in its second argument and an empty third.
            this.InteriorSwitch = SetNonContextVariable(Chunk, "Tileset_InteriorSwitch", TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall"
            });
            this.InteriorNPC = SetNonContextVariable(Chunk, "InvisibleNPCSeedSpot", TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall"
            });
            // There are two ladder variables: one draws the wall behind the ladder, and the one
            // after it has no background layer.
            this.InteriorLadder = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall",
                "Tileset_InteriorLadder"
            });
            this.InteriorLadderWithNoBackground = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_InteriorLadder"
            });
            // Tileset lists stack layers in order. This one puts wall, then water-or-lava, then
            // the ladder platform.
            this.WaterOrLavaTopSolidPlatform = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall",
                "Tileset_WaterOrLava",
                "Tileset_InteriorLadder"
            });
            this.WaterOrLava = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall",
                "Tileset_WaterOrLava"
            });
            // The inaccessible water adds a glass layer over the wall and the water-or-lava.
            this.WaterOrLavaInaccessible = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_BGWall",
                "Tileset_WaterOrLava",
                "GlassTransparent"
            });
        }
        else
        {
            // The outdoor Blocks list ends with an empty tileset name after the ground background.
            this.Blocks = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_GroundBackground",
                string.Empty
            });
            this.BackgroundWall = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_GroundBackground"
            });
            this.Floor = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_Ground"
            });
            // NPC and switch variables exist in both palettes. Outdoors they sit on the ground
            // background instead of the wall.
            this.InteriorNPC = SetNonContextVariable(Chunk, "InvisibleNPCSeedSpot", TileBehaviorType.Normal, new string[]
            {
                "Tileset_GroundBackground"
            });
            this.InteriorSwitch = SetNonContextVariable(Chunk, "Tileset_InteriorSwitch", TileBehaviorType.Normal, new string[]
            {
                "Tileset_GroundBackground"
            });
            // Underground chunks and exterior courtyards get cavern holes for doors and stairs.
            // Other outdoor chunks fall to the else below and only get plain stairs.
            if (this.IsUnderground || getsCavernHoles)
            {
                // These defaults are side holes. They stay as they are unless the chunk is
                // vertical or has an escape exit on that side.
                GameEntityType doorLeftType = GameEntityType.CavernHoleSideLeft;
                GameEntityType doorRightType = GameEntityType.CavernHoleSideRight;
                // Vertical chunks always swap both doors to the down-facing holes. Only the
                // escape-to-map variant depends on the extra exit.
                if (this.IsGoingToBeVertical)
                {
                    // A side gets the escape-to-map hole only if the node's extra exit points that
                    // way and the region's building type is Cavern. For example, a vertical cavern
                    // with its extra exit to the West gets CavernHoleDownLeftEscapeToMap on the
                    // left and CavernHoleDownRight on the right.
                    if (Chunk.Metadata.DungeonNode.HasExtraExit == FourDirection.West && Chunk.Region.TypeData.BuildingType == GeneralBuildingType.Cavern)
                    {
                        doorLeftType = GameEntityType.CavernHoleDownLeftEscapeToMap;
                    }
                    else
                    {
                        doorLeftType = GameEntityType.CavernHoleDownLeft;
                    }
                    if (Chunk.Metadata.DungeonNode.HasExtraExit == FourDirection.East && Chunk.Region.TypeData.BuildingType == GeneralBuildingType.Cavern)
                    {
                        doorRightType = GameEntityType.CavernHoleDownRightEscapeToMap;
                    }
                    else
                    {
                        doorRightType = GameEntityType.CavernHoleDownRight;
                    }
                }
                else
                {
                    // Horizontal chunks keep the side holes and only upgrade a side to
                    // escape-to-map under the same West/East and Cavern test.
                    if (Chunk.Metadata.DungeonNode.HasExtraExit == FourDirection.West && Chunk.Region.TypeData.BuildingType == GeneralBuildingType.Cavern)
                    {
                        doorLeftType = GameEntityType.CavernHoleSideLeftEscapeToMap;
                    }
                    if (Chunk.Metadata.DungeonNode.HasExtraExit == FourDirection.East && Chunk.Region.TypeData.BuildingType == GeneralBuildingType.Cavern)
                    {
                        doorRightType = GameEntityType.CavernHoleSideRightEscapeToMap;
                    }
                }
                // The up and down holes start as plain holes and are upgraded below one at a time.
                GameEntityType staircaseUpType = GameEntityType.CavernHoleUp;
                GameEntityType staircaseDownType = GameEntityType.CavernHoleDown;
                // The up hole becomes an escape only when HasExtraExit is anything but
                // FourDirection.Length, the parent is not to the North, and the building type is
                // Cavern. The extra exit's direction is not compared here, so an exit to the East
                // with a parent to the West turns both up and down holes into escapes.
                if (Chunk.Metadata.DungeonNode.HasExtraExit != FourDirection.Length && Chunk.Metadata.DungeonNode.ParentDirection != FourDirection.North && Chunk.Region.TypeData.BuildingType == GeneralBuildingType.Cavern)
                {
                    staircaseUpType = GameEntityType.CavernHoleUpEscapeToMap;
                }
                // This is the same test for the down hole, with South in place of North.
                if (Chunk.Metadata.DungeonNode.HasExtraExit != FourDirection.Length && Chunk.Metadata.DungeonNode.ParentDirection != FourDirection.South && Chunk.Region.TypeData.BuildingType == GeneralBuildingType.Cavern)
                {
                    staircaseDownType = GameEntityType.CavernHoleDownEscapeToMap;
                }
                // All four cavern hole variables sit on the ground background.
                this.DoorLeft = SetNonContextVariable(Chunk, doorLeftType, string.Empty, TileBehaviorType.Normal, new string[]
                {
                    "Tileset_GroundBackground"
                });
                this.DoorRight = SetNonContextVariable(Chunk, doorRightType, string.Empty, TileBehaviorType.Normal, new string[]
                {
                    "Tileset_GroundBackground"
                });
                this.StaircaseUp = SetNonContextVariable(Chunk, staircaseUpType, string.Empty, TileBehaviorType.Normal, new string[]
                {
                    "Tileset_GroundBackground"
                });
                this.StaircaseDown = SetNonContextVariable(Chunk, staircaseDownType, string.Empty, TileBehaviorType.Normal, new string[]
                {
                    "Tileset_GroundBackground"
                });
            }
            else
            {
                // Outside the cavern case, only StaircaseDown is assigned in this branch.
                // DoorLeft, DoorRight and StaircaseUp are not set here.
                this.StaircaseDown = SetNonContextVariable(Chunk, GameEntityType.Stairs, string.Empty, TileBehaviorType.Normal, new string[]
                {
                    "Tileset_GroundBackground"
                });
            }
            // Outdoor water has no wall layer, unlike its interior counterpart, which stacks water
            // over BGWall.
            this.WaterOrLava = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_WaterOrLava"
            });
            this.WaterOrLavaTopSolidPlatform = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
            {
                "Tileset_WaterOrLava",
                "Tileset_GroundTopSolidPlatform"
            });
            // Outdoor crates copy their background from a neighbouring side instead of naming a
            // tileset.
            this.Crates = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Crate, new string[]
            {
                "CopyBGFromFirstNonEmptySide"
            });
            this.CrateInWater = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Crate, new string[]
            {
                "Tileset_WaterOrLava"
            });
        }
        // The ground tilesets are set for every chunk after the palette split, interior ones
        // included. This is what makes the shared variables below resolve their
        // "Tileset_Ground..." names.
        Context.SetTilesetEvenIfAlreadySet(TilesetType.Ground.ToString(), string.Empty, Chunk.Region.TypeData.RegionTypeData.GroundType.ToString());
        Context.SetTilesetEvenIfAlreadySet(TilesetType.GroundAngled.ToString(), string.Empty, Chunk.Region.TypeData.RegionTypeData.GroundTypeAngled.ToString());
        Context.SetTilesetEvenIfAlreadySet(TilesetType.GroundBackground.ToString(), string.Empty, Chunk.Region.TypeData.RegionTypeData.BackgroundType.ToString());
        Context.SetTilesetEvenIfAlreadySet(TilesetType.GroundBackgroundAngled.ToString(), string.Empty, Chunk.Region.TypeData.RegionTypeData.BackgroundTypeAngled.ToString());
        // The top-solid platform comes from the same region field as the interior ladder. Because
        // it is set only if not already set, an earlier value is kept.
        Context.SetTilesetOnlyIfNotAlreadySet("GroundTopSolidPlatform", string.Empty, Chunk.Region.TypeData.RegionTypeData.TopSolidPlatformType.ToString());
        this.Ground = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "Tileset_Ground"
        });
        // The top and bottom angled variants use identical tileset lists; only the field differs.
        // Each has a plain form, a form over water-or-lava, and a form over ground background.
        this.AngledTopGround = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "Tileset_GroundAngled",
            "CopyBGFromFirstNonEmptySideThatIsNotUnderCenterWalls"
        });
        this.AngledTopGroundAndWater = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "Tileset_GroundAngled",
            "Tileset_WaterOrLava"
        });
        this.AngledTopGroundAndBackground = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "Tileset_GroundAngled",
            "Tileset_GroundBackground"
        });
        this.AngledBottomGround = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "Tileset_GroundAngled",
            "CopyBGFromFirstNonEmptySideThatIsNotUnderCenterWalls"
        });
        this.AngledBottomGroundAndWater = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "Tileset_GroundAngled",
            "Tileset_WaterOrLava"
        });
        this.AngledBottomGroundAndBackground = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "Tileset_GroundAngled",
            "Tileset_GroundBackground"
        });
        this.AngledTopBackground = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "Tileset_GroundBackgroundAngled"
        });
        this.AngledBottomBackground = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "Tileset_GroundBackgroundAngled"
        });
        this.GroundBackground = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "Tileset_GroundBackground"
        });
        this.UndergroundTopSolidPlatform = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "Tileset_GroundBackground",
            "Tileset_GroundTopSolidPlatform"
        });
        // The three building sizes differ only in their behaviour type. All of them copy their
        // background from a neighbouring side.
        this.Building512 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Building512, new string[]
        {
            "CopyBGFromFirstNonEmptySide"
        });
        this.Building1024 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Building1024, new string[]
        {
            "CopyBGFromFirstNonEmptySide"
        });
        this.Building2048 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Building2048, new string[]
        {
            "CopyBGFromFirstNonEmptySide"
        });
        // The secret building exit takes its entity type from the region data.
        this.BuildingSecretExit = SetNonContextVariable(Chunk, Chunk.Region.TypeData.RegionTypeData.BuildingExteriorSecretExitType, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "CopyBGFromFirstNonEmptySide"
        });
        // ErrorOffSideOfChunk is built like any other copy-background tile and has no special
        // behaviour.
        this.ErrorOffSideOfChunk = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            "CopyBGFromFirstNonEmptySide"
        });
        // propTileset serves props, traps and bosses. enemyTileset serves enemy placements, and the
        // two split only for underground chunks.
        string propTileset = "CopyBGFromFirstNonEmptySide";
        // As an example, an underground chunk places walking enemies on
        // "Tileset_GroundBackground", while props there still copy from a neighbouring side.
        string enemyTileset = "CopyBGFromFirstNonEmptySide";
        if (this.IsUnderground)
        {
            enemyTileset = "Tileset_GroundBackground";
        }
        // The ten goodie slots, Special1 through Special9 and then Special0, differ only by
        // behaviour type, and all use propTileset.
        this.Special1 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySpecialGoodie1, new string[]
        {
            propTileset
        });
        this.Special2 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySpecialGoodie2, new string[]
        {
            propTileset
        });
        this.Special3 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySpecialGoodie3, new string[]
        {
            propTileset
        });
        this.Special4 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySpecialGoodie4, new string[]
        {
            propTileset
        });
        this.Special5 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySpecialGoodie5, new string[]
        {
            propTileset
        });
        this.Special6 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySpecialGoodie6, new string[]
        {
            propTileset
        });
        this.Special7 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySpecialGoodie7, new string[]
        {
            propTileset
        });
        this.Special8 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySpecialGoodie8, new string[]
        {
            propTileset
        });
        this.Special9 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySpecialGoodie9, new string[]
        {
            propTileset
        });
        this.Special0 = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntitySpecialGoodie0, new string[]
        {
            propTileset
        });
        // The grave and warning-sign variables are props too and use propTileset.
        this.GraveDoubleJump = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.GraveDoubleJump, new string[]
        {
            propTileset
        });
        this.GraveTripleJump = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.GraveTripleJump, new string[]
        {
            propTileset
        });
        this.GraveWaterDash = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.GraveWaterDash, new string[]
        {
            propTileset
        });
        this.GraveMinature = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.GraveMinature, new string[]
        {
            propTileset
        });
        this.ChasmWarningSign = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.ChasmWarningSign, new string[]
        {
            propTileset
        });
        // The two slice connector hints carry only an empty tileset name and normal behaviour, so
        // they differ only by field.
        this.SliceConnectorHintNormal = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            string.Empty
        });
        this.SliceConnectorHintMirrored = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.Normal, new string[]
        {
            string.Empty
        });
        // Flying, walking, clinging, stationary, leaping and crawling enemies all use
        // enemyTileset. Only the swimming pair below is fixed.
        this.EnemyFlyingSmall = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EnemyFlyingSmall, new string[]
        {
            enemyTileset
        });
        this.EnemyFlyingLarge = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EnemyFlyingLarge, new string[]
        {
            enemyTileset
        });
        this.EnemyWalkingSmall = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EnemyWalkingSmall, new string[]
        {
            enemyTileset
        });
        this.EnemyWalkingLarge = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EnemyWalkingLarge, new string[]
        {
            enemyTileset
        });
        // Swimming enemies always sit on the water-or-lava tileset, whatever enemyTileset holds.
        this.EnemySwimmingSmall = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EnemySwimmingSmall, new string[]
        {
            "Tileset_WaterOrLava"
        });
        this.EnemySwimmingLarge = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EnemySwimmingLarge, new string[]
        {
            "Tileset_WaterOrLava"
        });
        this.EnemyCeilingClinger = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EnemyCeilingClinger, new string[]
        {
            enemyTileset
        });
        this.EnemyStationaryFloor = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EnemyStationaryFloor, new string[]
        {
            enemyTileset
        });
        this.EnemyStationaryFlying = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EnemyStationaryFlying, new string[]
        {
            enemyTileset
        });
        this.EnemyLeapingCrazy = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EnemyLeapingCrazy, new string[]
        {
            enemyTileset
        });
        this.EnemyWallFloorCeilCrawler = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EnemyWallFloorCeilCrawler, new string[]
        {
            enemyTileset
        });
        // Medium-rare treasure, the windstorm generator and the resistance hiding spot are all
        // placed on propTileset.
        this.TreasureMediumRare = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.TreasureMediumRare, new string[]
        {
            propTileset
        });
        this.WindstormGenerator = SetNonContextVariable(Chunk, GameEntityType.WindstormGenerator, string.Empty, TileBehaviorType.Normal, new string[]
        {
            propTileset
        });
        this.ResistanceHidingSpot = SetNonContextVariable(Chunk, GameEntityType.EnemyResistanceHideSpotGeneratorOneTime, string.Empty, TileBehaviorType.Normal, new string[]
        {
            propTileset
        });
        this.SpikeTrap = SetNonContextVariable(Chunk, "SpikeTrap", TileBehaviorType.Normal, new string[]
        {
            propTileset
        });
        // Dangerfall uses the wall tileset for interior steps and the ground background otherwise.
        // This goes by IsInterior, not by usesInteriorPalette chosen above.
        this.Dangerfall = SetNonContextVariable(Chunk, string.Empty, TileBehaviorType.EntityDangerfall, new string[]
        {
            (!this.IsInterior) ? "Tileset_GroundBackground" : "Tileset_BGWall"
        });
        // This list names Normal three times, Slow twice and Fast once, so a uniform pick over its
        // entries would favour Normal. The horizontal trap repeats the same pattern.
        this.BladeTrapVertical = SetNonContextVariable(Chunk, "BladeTrapVerticalNormal,BladeTrapVerticalNormal,BladeTrapVerticalNormal,BladeTrapVerticalSlow,BladeTrapVerticalSlow,BladeTrapVerticalFast", TileBehaviorType.Normal, new string[]
        {
            propTileset
        });
        this.BladeTrapHorizontal = SetNonContextVariable(Chunk, "BladeTrapHorizontalNormal,BladeTrapHorizontalNormal,BladeTrapHorizontalNormal,BladeTrapHorizontalSlow,BladeTrapHorizontalSlow,BladeTrapHorizontalFast", TileBehaviorType.Normal, new string[]
        {
            propTileset
        });
        // Exterior chunks get only stationary mines. Other chunks list MineStationary twice and
        // MineMoving once.
        if (this.IsExterior)
        {
            this.FloatingMines = SetNonContextVariable(Chunk, "MineStationary", TileBehaviorType.Normal, new string[]
            {
                propTileset
            });
        }
        else
        {
            this.FloatingMines = SetNonContextVariable(Chunk, "MineStationary,MineStationary,MineMoving", TileBehaviorType.Normal, new string[]
            {
                propTileset
            });
        }
        // Timing starts here, after all variables are built, so the measured time covers the null
        // check, seeding and FillMap.
        long fillStartMilliseconds = MapGenerator.timer.ElapsedMilliseconds;
        // A chunk with no metadata logs and returns before FillMap, so no cells are filled.
        if (Chunk.Metadata == null)
        {
            ZenmevelDebugging.ZenmevelDebugLog("Null metadata on new chunk for interior generation!", Verbosity.Displayed);
            return;
        }
        // The seed is the dungeon's map seed plus the chunk ID, so the same dungeon and chunk
        // always get the same seed. For example, 1000 plus 7 gives 1007.
        int seed = Chunk.Metadata.DungeonNode.Dungeon.MapRandomSeed + Chunk.Metadata.DungeonNode.ChunkID;
        if (Game.Instance.DebugOutputOn)
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("FillMap: " + this.GenerationStyle + "," + seed, Verbosity.Silent);
        }
        // Output rendering follows the debug flag, so the fill renders only while debug output is
        // on.
        this.RendersOutput = Game.Instance.DebugOutputOn;
        // FillMap runs with the variables and tilesets prepared above and the chunk-specific seed.
        this.FillMap(this.GenerationStyle, seed);
        if (Game.Instance.DebugOutputOn)
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("Finished FillMap", Verbosity.Silent);
        }
        long fillEndMilliseconds = MapGenerator.timer.ElapsedMilliseconds;
        // Multiplayer servers skip the timing log.
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
        {
            long fillMilliseconds = fillEndMilliseconds - fillStartMilliseconds;
            // Only fills over 100 ms are logged. For example, a start of 2000 and an end of 2150
            // gives 150 and is logged, while exactly 100 is not.
            if (fillMilliseconds > 100L)
            {
                ZenmevelDebugging.ZenmevelDebugLog("InteriorGeneration Elapsed MS: " + fillMilliseconds, DebugLogDestination.ChunkGenTimes, Verbosity.Silent);
            }
        }
    }
}
