/*
 * Models one 64x64 cell of a chunk. It holds up to three layers, each stored in the slot given by
 * its layer type's LayerFunction, plus a behavior type whose setter keeps the owning chunk's
 * entity-seed tile lists in step. The cell's data flows in several ways: SerializeTo writes the
 * non-empty layers and the behavior (and sometimes a point-of-interest value), and DeserializeFrom
 * reads them back in the same order. Collision queries test the layers against a CollisionProfile,
 * including sloped center-wall layers, while other methods derive minimap blocking, skylight and
 * lighting flags. DrillOut and PerformPostDropToDiskLogic tear layers down and null their slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// A Tile represents a singular 64x64 square on a chunk, which may have multiple layers.
/// 
/// It also represents the smallest unit of destruction possible (along with dungeon stuff)
/// </summary>
public class Tile
{
    /// <summary>
    /// Three slots indexed by casting a TileLayerFunction to int, as GetLayerOrNull and
    /// DrillOutLayer do; a null slot is an absent layer, and a slot may also hold a layer whose
    /// type is None, which most loops here treat like null.
    /// </summary>
    public TileLayer[] LayersThatCanIncludeNulls = new TileLayer[3];

    /// <summary>
    /// Backing field; GetMonsterSeedingBudget and the contiguous-run scan read it directly, so they
    /// never trigger the list maintenance done by the setter.
    /// </summary>
    private TileBehaviorType behaviorType = TileBehaviorType.Normal;
    public TileBehaviorType BehaviorType
    {
        get
        {
            return this.behaviorType;
        }
        set
        {
            // Returning early on an unchanged value keeps the chunk lists from being torn down and
            // rebuilt for nothing.
            if (this.behaviorType == value)
                return;
            // With no chunk attached only the field changes, so a tile whose chunk is null is
            // never registered in the seed lists until its type is set again while attached.
            if (this.CurrentChunk != null)
            {
                bool needsSharedSet = true;
                // First pass removes the tile from every list its old type put it in; each Remove
                // is guarded by Contains so a tile that was never registered is harmless.
                switch (this.behaviorType)
                {
                    case TileBehaviorType.EntitySeedSurfaceAny:
                        if (this.CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Remove(this);
                        if (this.CurrentChunk.entitySeedInteractiveSurfaceTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveSurfaceTiles.Remove(this);
                        if (this.CurrentChunk.entitySeedAllSurfaceTiles.Contains(this))
                            this.CurrentChunk.entitySeedAllSurfaceTiles.Remove(this);
                        break;
                    case TileBehaviorType.EntitySeedUndergroundAny:
                    case TileBehaviorType.EntitySeedUndergroundGoodies:
                        if (this.CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Remove(this);
                        if (this.CurrentChunk.entitySeedInteractiveUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveUndergroundTiles.Remove(this);
                        if (this.CurrentChunk.entitySeedAllUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedAllUndergroundTiles.Remove(this);
                        break;
                    // The combined surface-or-underground seed type and all ten special goodie
                    // types sit in both the surface and the underground lists.
                    case TileBehaviorType.EntitySeedSurfaceOrUndergroundAny:
                    case TileBehaviorType.EntitySpecialGoodie1:
                    case TileBehaviorType.EntitySpecialGoodie2:
                    case TileBehaviorType.EntitySpecialGoodie3:
                    case TileBehaviorType.EntitySpecialGoodie4:
                    case TileBehaviorType.EntitySpecialGoodie5:
                    case TileBehaviorType.EntitySpecialGoodie6:
                    case TileBehaviorType.EntitySpecialGoodie7:
                    case TileBehaviorType.EntitySpecialGoodie8:
                    case TileBehaviorType.EntitySpecialGoodie9:
                    case TileBehaviorType.EntitySpecialGoodie0:
                        if (this.CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Remove(this);
                        if (this.CurrentChunk.entitySeedInteractiveSurfaceTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveSurfaceTiles.Remove(this);
                        if (this.CurrentChunk.entitySeedAllSurfaceTiles.Contains(this))
                            this.CurrentChunk.entitySeedAllSurfaceTiles.Remove(this);
                        if (this.CurrentChunk.entitySeedInteractiveUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveUndergroundTiles.Remove(this);
                        if (this.CurrentChunk.entitySeedAllUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedAllUndergroundTiles.Remove(this);
                        break;
                    // Non-seed types are in none of these lists, so the shared
                    // all-surface-or-underground list is skipped as well.
                    default:
                        needsSharedSet = false;
                        break;
                }
                // Every seed or goodie type is also kept in the single all-surface-or-underground
                // list, handled once here rather than in each case.
                if (needsSharedSet)
                {
                    if (this.CurrentChunk.entitySeedAllSurfaceOrUndergroundTiles.Contains(this))
                        this.CurrentChunk.entitySeedAllSurfaceOrUndergroundTiles.Remove(this);
                }
            }
            // The field is written between the removal and insertion passes, so the second switch
            // below sees the new type while the first saw the old one.
            this.behaviorType = value;
            if (this.CurrentChunk != null)
            {
                bool needsSharedSet = true;
                // Second pass mirrors the first with Add, and the Contains guards keep each list
                // free of duplicate entries for this tile.
                switch (this.behaviorType)
                {
                    case TileBehaviorType.EntitySeedSurfaceAny:
                        if (!this.CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Add(this);
                        if (!this.CurrentChunk.entitySeedInteractiveSurfaceTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveSurfaceTiles.Add(this);
                        if (!this.CurrentChunk.entitySeedAllSurfaceTiles.Contains(this))
                            this.CurrentChunk.entitySeedAllSurfaceTiles.Add(this);
                        break;
                    case TileBehaviorType.EntitySeedUndergroundAny:
                    // The underground goodies type is registered exactly like the plain
                    // underground seed type.
                    case TileBehaviorType.EntitySeedUndergroundGoodies:
                        if (!this.CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Add(this);
                        if (!this.CurrentChunk.entitySeedInteractiveUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveUndergroundTiles.Add(this);
                        if (!this.CurrentChunk.entitySeedAllUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedAllUndergroundTiles.Add(this);
                        break;
                    case TileBehaviorType.EntitySeedSurfaceOrUndergroundAny:
                    case TileBehaviorType.EntitySpecialGoodie1:
                    case TileBehaviorType.EntitySpecialGoodie2:
                    case TileBehaviorType.EntitySpecialGoodie3:
                    case TileBehaviorType.EntitySpecialGoodie4:
                    case TileBehaviorType.EntitySpecialGoodie5:
                    case TileBehaviorType.EntitySpecialGoodie6:
                    case TileBehaviorType.EntitySpecialGoodie7:
                    case TileBehaviorType.EntitySpecialGoodie8:
                    case TileBehaviorType.EntitySpecialGoodie9:
                    case TileBehaviorType.EntitySpecialGoodie0:
                        if (!this.CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Add(this);
                        if (!this.CurrentChunk.entitySeedInteractiveSurfaceTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveSurfaceTiles.Add(this);
                        if (!this.CurrentChunk.entitySeedAllSurfaceTiles.Contains(this))
                            this.CurrentChunk.entitySeedAllSurfaceTiles.Add(this);
                        if (!this.CurrentChunk.entitySeedInteractiveUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedInteractiveUndergroundTiles.Add(this);
                        if (!this.CurrentChunk.entitySeedAllUndergroundTiles.Contains(this))
                            this.CurrentChunk.entitySeedAllUndergroundTiles.Add(this);
                        break;
                    default:
                        needsSharedSet = false;
                        break;
                }
                if (needsSharedSet)
                {
                    if (!this.CurrentChunk.entitySeedAllSurfaceOrUndergroundTiles.Contains(this))
                        this.CurrentChunk.entitySeedAllSurfaceOrUndergroundTiles.Add(this);
                }
            }
        }
    }

    /// <summary>
    /// Chunk-local grid position, set by the constructor; -1 only remains if a tile is built some
    /// other way.
    /// </summary>
    public int RowInChunk = -1;
    public int ColumnInChunk = -1;
    public int DistanceFromWorkingTilesNonSim = -1;
    public bool HasLoggedErrorNonSim = false;
    public bool HasSpawingBeenDisabled = false;
    /// <summary>
    /// Written and read by the serializer only when the behavior type is one of the three plain
    /// EntitySeed types.
    /// </summary>
    public TilePointOfInterestType PointOfInterestType = TilePointOfInterestType.None;

    /// <summary>
    /// Both values come from the chunk-local column and row times 64 in the constructor, so they
    /// carry no chunk offset; for column 3, row 2 they are 192 and 128.
    /// </summary>
    public int LeftInWorldCoordinates = -1;
    public int TopInWorldCoordinates = -1;
    /// <summary>
    /// Cached 64x64 rectangle used by every collision bounds test below.
    /// </summary>
    public ZenmevelRectangle BoundsInWorldCoordinates;

    public int WorkingInt = -1;

    public int Index_Top = -1;
    public int Index_TopAngled = -1;
    public int Index_Bottom = -1;
    public int Index_BottomAngled = -1;
    public int Index_Left = -1;
    public int Index_Right = -1;
    /// <summary>
    /// Checked first by the full collision test when PlayerCollisionType is None, before any bounds
    /// test.
    /// </summary>
    public TileExtendedCollisionType ExtendedCollisionType = TileExtendedCollisionType.EmptyAir;

    /// <summary>
    /// The list is created lazily on first add; no Contains check is made, so adding the same
    /// entity twice stores it twice.
    /// </summary>
    public void AddToGameEntitiesWithCollisionFootprintOnThisTile(GameEntity Entity)
    {
        if (this.GameEntitiesWithCollisionFootprintOnThisTile == null)
            this.GameEntitiesWithCollisionFootprintOnThisTile = new List<GameEntity>();
        this.GameEntitiesWithCollisionFootprintOnThisTile.Add(Entity);
    }
    /// <summary>
    /// List.Remove drops only the first matching entry, and this expects the list to exist already.
    /// </summary>
    public void RemoveFromGameEntitiesWithCollisionFootprintOnThisTile(GameEntity Entity)
    {
        this.GameEntitiesWithCollisionFootprintOnThisTile.Remove(Entity);
    }

    /// <summary>
    /// Null until the first AddTo call; readers below check for null before looping.
    /// </summary>
    public List<GameEntity> GameEntitiesWithCollisionFootprintOnThisTile = null;

    public void PerformPostDropToDiskLogic()
    {
        // The chunk reference is cleared first, so any later BehaviorType change no longer touches
        // that chunk's seed lists.
        this.CurrentChunk = null;

        if (this.GameEntitiesWithCollisionFootprintOnThisTile != null)
        {
            // Walking from the end keeps the remaining indices valid while each removal shrinks
            // the list.
            for (int i = this.GameEntitiesWithCollisionFootprintOnThisTile.Count - 1; i >= 0; i--)
                this.RemoveFromGameEntitiesWithCollisionFootprintOnThisTile(this.GameEntitiesWithCollisionFootprintOnThisTile[i]);
        }

        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            TileLayer integer = this.LayersThatCanIncludeNulls[i];
            if (integer == null)
                continue;
            // Each layer runs its own drop logic before its slot is nulled, so the tile ends with
            // all three slots empty.
            integer.PerformPostDropToDiskLogic();
            this.LayersThatCanIncludeNulls[i] = null;
        }
    }

    public DisplaySideType GetLayerDisplaySideTypeByIndex(int FunctionIndex)
    {
        TileLayer integer = this.LayersThatCanIncludeNulls[FunctionIndex];
        // An empty slot reports NWES as its side type.
        if (integer == null)
            return DisplaySideType.NWES;
        return integer.SideType;
    }

    /// <summary>
    /// Base minimap flags for the tile itself; GetCountsAsBlockedOnMinimap returns true from them
    /// before looking at any entity.
    /// </summary>
    public bool BaseCountsAsBlockedOnMinimap = false;
    public bool BaseCountsAsLightShadingOnMinimap = false;
    public Chunk CurrentChunk = null;
    /// <summary>
    /// -1 marks the run lengths as not yet computed;
    /// CalculateNumberOfContiguousTilesWithSameBehaviorType uses that as its guard.
    /// </summary>
    public int NumberOfContiguousTilesWithSameBehaviorTypeToLeft = -1;
    public int NumberOfContiguousTilesWithSameBehaviorTypeToRight = -1;

    /// <summary>
    /// Fixed per-type budget table; any type without a case, including Normal and every seed or
    /// goodie type, yields 0, and for example EnemyFlyingLarge yields 10.
    /// </summary>
    public int GetMonsterSeedingBudget()
    {
        switch (this.behaviorType)
        {
            case TileBehaviorType.EnemyFlyingSmall:      return 7;
            case TileBehaviorType.EnemyFlyingLarge:      return 10;
            case TileBehaviorType.EnemyWalkingSmall:     return 5;
            case TileBehaviorType.EnemyWalkingLarge:     return 10;
            case TileBehaviorType.EnemySwimmingSmall:    return 1;
            case TileBehaviorType.EnemySwimmingLarge:    return 2;
            case TileBehaviorType.EnemyCeilingClinger:   return 1;
            case TileBehaviorType.EnemyStationaryFloor:  return 1;
            case TileBehaviorType.EnemyStationaryFlying: return 1;
            case TileBehaviorType.EnemyLeapingCrazy:     return 7;
            case TileBehaviorType.EnemyWallFloorCeilCrawler: return 3;
        }
        return 0;
    }

    /// <summary>
    /// Two modes. The light-shading mode never reads BaseCountsAsBlockedOnMinimap; the blocked mode
    /// never reads the light-shading flags.
    /// </summary>
    public bool GetCountsAsBlockedOnMinimap(bool CheckForLightShading)
    {
        if (CheckForLightShading)
        {
            if (this.BaseCountsAsLightShadingOnMinimap)
                return true;

            if (this.GameEntitiesWithCollisionFootprintOnThisTile != null)
            {
                for (int i = 0; i < this.GameEntitiesWithCollisionFootprintOnThisTile.Count; i++)
                {
                    GameEntity entity = this.GameEntitiesWithCollisionFootprintOnThisTile[i];
                    // In light-shading mode an entity qualifies if its type shades light, or if it
                    // is indestructible and flagged to count as blocked when indestructible.
                    if (entity.TypeData.CountsAsLightShadingOnMinimap ||
                        (!entity.TypeData.CanBeDestroyed &&
                         entity.TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed))
                    {
                        // A qualifying entity still counts only if it is present, its collision
                        // rectangle overlaps this 64x64 square, and it should render; any failed
                        // test moves on to the next entity.
                        if (entity.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForMinimap))
                            continue;

                        // The light-shading mode tests overlap with the EitherPartyIsASpell
                        // collision flavor, whereas the blocked mode below uses Regular, so the
                        // two may disagree on overlap for the same entity.
                        if (!entity.TypeData.GetCollisionRectangle(entity.CurrentLocation.X, entity.CurrentLocation.Y, entity.CurrentScaleSim, entity.CurrentHeightOnlyScaleSim, CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell).IntersectsWith(ZenmevelRectangle.Create(this.LeftInWorldCoordinates, this.TopInWorldCoordinates, 64, 64)))
                            continue;
                        if (!entity.GetShouldRender())
                            continue;

                        return true;
                    }
                }
            }
        }
        else
        {
            if (this.BaseCountsAsBlockedOnMinimap)
                return true;

            if (this.GameEntitiesWithCollisionFootprintOnThisTile != null)
            {
                for (int i = 0; i < this.GameEntitiesWithCollisionFootprintOnThisTile.Count; i++)
                {
                    GameEntity entity = this.GameEntitiesWithCollisionFootprintOnThisTile[i];
                    // Only indestructible entities flagged as blocked-if-indestructible can block
                    // in this mode.
                    if (!entity.TypeData.CanBeDestroyed &&
                        entity.TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed)
                    {
                        if (entity.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForMinimap))
                            continue;

                        if (!entity.TypeData.GetCollisionRectangle(entity.CurrentLocation.X, entity.CurrentLocation.Y, entity.CurrentScaleSim, entity.CurrentHeightOnlyScaleSim, CollisionType.WithActor, CollisionFlavor.Regular).IntersectsWith(ZenmevelRectangle.Create(this.LeftInWorldCoordinates, this.TopInWorldCoordinates, 64, 64)))
                            continue;
                        if (!entity.GetShouldRender())
                            continue;

                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Counts how many tiles immediately left and right in the same chunk row share this tile's
    /// behavior type, stopping at the first different type or the chunk edge. It runs once: after
    /// the first run the left count is at least 0 and later calls return at once, even if types
    /// have changed since. Example: row types A,A,B,A,A,A with width 6 and this tile at column 4
    /// (A) gives left 1 (column 3, then B stops it) and right 1 (column 5, then the edge).
    /// </summary>
    public void CalculateNumberOfContiguousTilesWithSameBehaviorType()
    {
        if (NumberOfContiguousTilesWithSameBehaviorTypeToLeft >= 0)
            return;
        // Without a chunk both counts stay -1, so a later call with a chunk attached will still
        // compute them.
        if (this.CurrentChunk == null)
            return;
        this.NumberOfContiguousTilesWithSameBehaviorTypeToLeft = 0;
        this.NumberOfContiguousTilesWithSameBehaviorTypeToRight = 0;
        int offsetColumn = -1;
        while (true)
        {
            if ((this.ColumnInChunk + offsetColumn) < 0)
                break;
            if (this.CurrentChunk.Tiles[this.RowInChunk][this.ColumnInChunk + offsetColumn].behaviorType != this.behaviorType)
                break;
            this.NumberOfContiguousTilesWithSameBehaviorTypeToLeft++;
            offsetColumn--;
        }

        offsetColumn = 1;
        while (true)
        {
            if ((this.ColumnInChunk + offsetColumn) >= this.CurrentChunk.CurrentWidthInTiles)
                break;
            if (this.CurrentChunk.Tiles[this.RowInChunk][this.ColumnInChunk + offsetColumn].behaviorType != this.behaviorType)
                break;
            this.NumberOfContiguousTilesWithSameBehaviorTypeToRight++;
            offsetColumn++;
        }
    }

    /// <summary>
    /// X is the tile's horizontal center; Y is the tile's bottom edge raised by the offset, so row
    /// 3 with an offset of 10 gives (3+1)*64-10 = 246.
    /// </summary>
    public ZenmevelPoint CalculateEntityLowerCentralSeedSpot(int OffsetAboveTileLevelWhenSeeding)
    {
        return ZenmevelPoint.Create(this.LeftInWorldCoordinates + 32, ((this.RowInChunk + 1 ) * 64) - OffsetAboveTileLevelWhenSeeding);
    }
    /// <summary>
    /// One pixel below the top edge at the horizontal center; row 3 gives 3*64+1 = 193.
    /// </summary>
    public ZenmevelPoint CalculateEntityUpperCentralSeedSpot()
    {
        return ZenmevelPoint.Create(this.LeftInWorldCoordinates + 32, (this.RowInChunk ) * 64 + 1);
    }

    /*
     * This is usually where we set down everything in a given tile, it is what is called by the regular type serialization code.
     */
    public void SerializeTo(ZenmevelSerializationBuffer Buffer)
    {
        // The count is written before the layers so the reader knows how many records follow; it
        // must apply exactly the same skip rule as the writing loop below.
        int serializableLayers = 0;
        TileLayer integer;
        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            integer = this.LayersThatCanIncludeNulls[i];
            if (integer != null && integer.TypeForSerialization != TileLayerType.None)
                serializableLayers++;
        }

        Buffer.Add(serializableLayers);
        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            integer = this.LayersThatCanIncludeNulls[i];
            if (integer == null)
                continue;
            if (integer.TypeForSerialization == TileLayerType.None)
                continue;
            // Each layer record is preceded by a delimiter, and the layer writes its own contents.
            Buffer.AddDelimiter();
            integer.SerializeTo(Buffer);
        }

        // The getter is used here, so the value written is the current backing field.
        Buffer.AddDelimiterAnd((int)this.BehaviorType);
        // This condition must match the one in DeserializeFrom exactly, otherwise the reader would
        // read one int too many or too few; goodie types and the underground goodies type carry no
        // point-of-interest value.
        if (BehaviorType == TileBehaviorType.EntitySeedSurfaceAny ||
            BehaviorType == TileBehaviorType.EntitySeedUndergroundAny ||
            BehaviorType == TileBehaviorType.EntitySeedSurfaceOrUndergroundAny)
        {
            Buffer.AddDelimiterAnd((int)this.PointOfInterestType);
        }
    }
    /*
     * This is usually where we recreate everything in a given tile, it is what is called by the regular deserialization code.
     */
    public static Tile DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, Chunk CurrentChunk, int RowInChunk, int ColumnInChunk, int DeserializationChunkDataVersion)
    {
        // The chunk is attached in the constructor, so assigning BehaviorType below also registers
        // the tile in the chunk's seed lists.
        Tile toReturn = new Tile(CurrentChunk, RowInChunk, ColumnInChunk);
        int numberOfLayers = InputBuffer.ReadInt32();
        TileLayerTypeData tileTypeData;
        TileLayer tileLayer;
        for (int i = 0; i < numberOfLayers; i++)
        {
            // The first int of each layer record is an index into the layer type lookup table.
            tileTypeData = TileLayerTypeData.Lookup[InputBuffer.ReadInt32()];
            tileLayer = new TileLayer(toReturn, TileLayerType.None);
            // A None-type record is not stored in any slot, yet its state is still read below so
            // the buffer stays aligned for the next record.
            if (tileTypeData.Type != TileLayerType.None)
                toReturn.LayersThatCanIncludeNulls[(int)tileTypeData.LayerFunction] = tileLayer;
            tileLayer.ReadStateString(tileTypeData.Type, InputBuffer, DeserializationChunkDataVersion);
        }
        // Assigned through the setter, so the usual list maintenance runs on load.
        toReturn.BehaviorType = (TileBehaviorType)InputBuffer.ReadInt32();
        if (toReturn.BehaviorType == TileBehaviorType.EntitySeedSurfaceAny ||
            toReturn.BehaviorType == TileBehaviorType.EntitySeedUndergroundAny ||
            toReturn.BehaviorType == TileBehaviorType.EntitySeedSurfaceOrUndergroundAny)
        {
            toReturn.PointOfInterestType = (TilePointOfInterestType)InputBuffer.ReadInt32();
        }

        return toReturn;
    }

    /*
     * This is usually where we recreate everything in a given tile, it is what is called by the regular construction code.
     */
    private static MersenneTwister workingNonSerializedRandom = new MersenneTwister(0);
    public bool IsSkylight = false;
    public int LightingModelRotationDegrees = 0;
    /// <summary>
    /// Flags skylight tiles and gives each a rotation for its lighting model. It reads neighboring
    /// tiles through CurrentChunk, so it needs the chunk and its Tiles grid to be in place.
    /// </summary>
    public void RecreateNonSerializedData()
    {
        this.IsSkylight = false;
        // Only tiles whose row and column are both multiples of 5 can be skylights, such as row
        // 10, column 15.
        if (this.RowInChunk % 5 == 0 &&
            this.ColumnInChunk % 5 == 0)
        {
            // The tile qualifies if it is sky-empty itself or has a sky-empty tile within 2 steps
            // straight up, left, right or down.
            if (this.GetIsEmptyForSkyPurposes() ||
                this.GetIsNearEmptySkyForLightingPurposes(2))
                    this.IsSkylight = true;
        }
        if (this.IsSkylight)
        {
            // Seeding with row plus column means tiles whose sums match, such as (10,15) and
            // (15,10), get the same rotation; a non-skylight tile keeps whatever rotation it
            // already had.
            workingNonSerializedRandom.ReinitializeWithSeed(this.RowInChunk + this.ColumnInChunk);
            this.LightingModelRotationDegrees = workingNonSerializedRandom.Next(1, 359);
        }
    }

    public void PreloadAllImages()
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return; //no need to preload images here!
        TileLayer integer;
        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            integer = this.LayersThatCanIncludeNulls[i];
            if (integer != null)
                integer.PreloadAllImages();
        }
    }



    /// <summary>
    /// Coordinates are derived once here from the grid position; nothing below recomputes them if
    /// RowInChunk or ColumnInChunk change.
    /// </summary>
    public Tile( Chunk CurrentChunk, int RowInChunk, int ColumnInChunk)
    {
        this.CurrentChunk = CurrentChunk;
        this.RowInChunk = RowInChunk;
        this.ColumnInChunk = ColumnInChunk;
        // Shifting left by 6 multiplies by 64, so column 3 gives 192.
        this.LeftInWorldCoordinates = ColumnInChunk << 6;
        this.TopInWorldCoordinates = RowInChunk << 6;
        this.BoundsInWorldCoordinates = ZenmevelRectangle.Create(this.LeftInWorldCoordinates, this.TopInWorldCoordinates, 64, 64);
    }

    public void DrillOutAllLayers()
    {
        // A tile marked DoNotAlterTilesFurther keeps all its layers.
        if (this.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther)
            return;

        TileLayer layer;
        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            layer = this.LayersThatCanIncludeNulls[i];
            if (layer == null)
                continue;
            DrillOutLayer(layer);
        }
    }
    /// <summary>
    /// Drills slots 0 up to but not including Index, so an Index of 2 clears slots 0 and 1 and
    /// leaves slot 2.
    /// </summary>
    public void DrillOutAllLayersBelow(int Index)
    {
        if (this.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther)
            return;

        TileLayer layer;
        for (int i = 0; i < Index; i++)
        {
            layer = this.LayersThatCanIncludeNulls[i];
            if (layer == null)
                continue;
            DrillOutLayer(layer);
        }
    }
    public void DrillOutLayerAtIndex(int Index)
    {
        if (this.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther)
            return;
        // An empty slot is fine here because DrillOutLayer returns on null.
        DrillOutLayer(this.LayersThatCanIncludeNulls[Index]);
    }
    public void DrillOutLayerAtIndex(int Index, bool ForceDrillOut)
    {
        // Forcing skips the protection check both here and inside DrillOutLayer.
        if (!ForceDrillOut && this.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther)
            return;
        DrillOutLayer(this.LayersThatCanIncludeNulls[Index], ForceDrillOut);
    }
    /// <summary>
    /// Unless forced, the layer's own tile is checked again here, so direct callers also respect
    /// DoNotAlterTilesFurther. The slot that gets cleared is chosen by the layer type's
    /// LayerFunction.
    /// </summary>
    public static void DrillOutLayer(TileLayer layer, bool ForceDrillOut = false)
    {
        // A None-type placeholder layer is left in its slot untouched.
        if (layer == null ||
            layer.TypeData.Type == TileLayerType.None)
            return;
        if (!ForceDrillOut && layer.Tile.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther)
            return;
        Tile parentTile = layer.Tile;
        layer.PerformPostDropToDiskLogic();
        // The slot is chosen by the layer type's function, the same mapping DeserializeFrom and
        // SetLayerTileType use to place layers.
        parentTile.LayersThatCanIncludeNulls[(int)layer.TypeData.LayerFunction] = null;
    }

    /// <summary>
    /// No bounds or null handling: the caller gets the raw slot contents, possibly null.
    /// </summary>
    public TileLayer GetLayerOrNull(TileLayerFunction Function)
    {
        return this.LayersThatCanIncludeNulls[(int)Function];
    }
    public TileLayerTypeData GetLayerTypeData(TileLayerFunction Function)
    {
        TileLayer integer = this.LayersThatCanIncludeNulls[(int)Function];
        // An empty slot yields the lookup entry for None rather than null, so callers can read
        // type data without a null check on the layer.
        if (integer == null)
            return TileLayerTypeData.Lookup[(int)TileLayerType.None];
        return integer.TypeData;
    }
    public TileLayerTypeData GetLayerTypeData(int FunctionIndex)
    {
        TileLayer integer = this.LayersThatCanIncludeNulls[FunctionIndex];
        if (integer == null)
            return TileLayerTypeData.Lookup[(int)TileLayerType.None];
        return integer.TypeData;
    }

    /// <summary>
    /// Background comparisons have their own rule. A water-typed background matches only a matching
    /// background. Any other background matches if the tile's background is not glass or sky, or if
    /// its center-wall layer is neither glass or sky nor ground-angled skew. All other functions
    /// match via GetMatchesType on the same slot.
    /// </summary>
    public bool GetDoesTileLayerTypeMatch(TileLayerTypeData comparisonTypeData)
    {
        if (comparisonTypeData.LayerFunction == TileLayerFunction.BG)
        {
            if (comparisonTypeData.CollisionProfile.WaterType != WaterType.None)
            {
                if (this.GetLayerTypeData(comparisonTypeData.LayerFunction).GetMatchesType(comparisonTypeData))
                    return true;
            }
            else
            {
                TileLayerTypeData typeData = this.GetLayerTypeData(TileLayerFunction.BG);
                if (typeData != null && !typeData.IsGlassOrSky)
                    return true;
                typeData = this.GetLayerTypeData(TileLayerFunction.CenterWalls);
                if (typeData != null && !typeData.IsGlassOrSky && !typeData.UseGroundAngledSkew)
                    return true;
            }
            return false;
        }
        if (this.GetLayerTypeData(comparisonTypeData.LayerFunction).GetMatchesType(comparisonTypeData))
            return true;
        return false;
    }

    /// <summary>
    /// Returns true only when the slot's type actually changed. It may still change the behavior
    /// type or create a None placeholder layer before returning false because the type was already
    /// set.
    /// </summary>
    public bool SetLayerTileType(TileLayerType TileType)
    {
        TileLayerTypeData typeData = TileLayerTypeData.Lookup[(int)TileType];
        // The protection can be bypassed only by layer types flagged
        // CanOverrideDoNotAlterTilesFurther.
        if (this.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther && !typeData.CanOverrideDoNotAlterTilesFurther)
            return false;
        // Only a Normal tile adopts the layer type's behavior; this goes through the setter, so
        // the chunk's seed lists update too.
        if (this.BehaviorType == TileBehaviorType.Normal)
            this.BehaviorType = typeData.TileBehaviorTypeToSet;
        TileLayer integer = this.LayersThatCanIncludeNulls[(int)typeData.LayerFunction];
        if (integer == null)
        {
            // A placeholder of type None is created so SetTileLayerType has a layer to switch.
            integer = new TileLayer(this, TileLayerType.None);
            this.LayersThatCanIncludeNulls[(int)typeData.LayerFunction] = integer;
        }
        if (integer.TypeData.Type == TileType)
            return false;
        integer.SetTileLayerType(typeData.Type, true);
        return true;
    }
    /// <summary>
    /// Same as the overload above, but also applies mirroring after the type change and marks the
    /// flags as overridden; if the slot already holds this type, the mirroring arguments are
    /// ignored.
    /// </summary>
    public bool SetLayerTileType(TileLayerType TileType, bool MirrorOnXAxis, bool MirrorOnYAxis)
    {
        TileLayerTypeData typeData = TileLayerTypeData.Lookup[(int)TileType];
        if (this.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther && !typeData.CanOverrideDoNotAlterTilesFurther)
            return false;
        if (this.BehaviorType == TileBehaviorType.Normal)
            this.BehaviorType = typeData.TileBehaviorTypeToSet;
        TileLayer integer = this.LayersThatCanIncludeNulls[(int)typeData.LayerFunction];
        if (integer == null)
        {
            integer = new TileLayer(this, TileLayerType.None);
            this.LayersThatCanIncludeNulls[(int)typeData.LayerFunction] = integer;
        }
        if (integer.TypeData.Type == TileType)
            return false;
        integer.SetTileLayerType(typeData.Type, true);
        integer.MirrorOnXAxis = MirrorOnXAxis;
        integer.MirrorOnYAxis = MirrorOnYAxis;
        integer.HaveOverridedMirroringFlags = true;
        return true;
    }

    /*
     * A tile is "completely empty" if each of its tile-layer slots is null or holds no type
     */
    public bool GetIsCompletelyEmpty()
    {
        TileLayer integer;
        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            integer = this.LayersThatCanIncludeNulls[i];
            if (integer == null)
                continue;
            if (integer.TypeData.Type != TileLayerType.None)
                return false;
        }
        return true;
    }

    /*
     * A tile is "skyEmpty" if each of its filled tile-layer slots has a sky/glass tile
     */
    public bool GetIsEmptyForSkyPurposes()
    {
        TileLayer integer;
        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            integer = this.LayersThatCanIncludeNulls[i];
            if (integer == null)
                continue;
            if (this.LayersThatCanIncludeNulls[i].TypeData.IsGlassOrSky == false)
                return false;
        }
        return true;
    }

    /*
     * A tile is "near empty" if it has a sky-empty tile within the given distance straight above, left, right or below it
     */
    public bool GetIsNearEmptySkyForLightingPurposes(int DistanceToSearch)
    {
        int row = this.RowInChunk;
        int column = this.ColumnInChunk;
        for (int i = 1; i <= DistanceToSearch; i++)
        {
            row = this.RowInChunk - i;
            if (row < 0)
                break;
            if (this.CurrentChunk.Tiles[row][column].GetIsEmptyForSkyPurposes())
                return true;
        }
        row = this.RowInChunk;
        for (int i = 1; i <= DistanceToSearch; i++)
        {
            column = this.ColumnInChunk - i;
            if (column < 0)
                break;
            if (this.CurrentChunk.Tiles[row][column].GetIsEmptyForSkyPurposes())
                return true;
        }
        row = this.RowInChunk;
        for (int i = 1; i <= DistanceToSearch; i++)
        {
            column = this.ColumnInChunk + i;
            if (column >= this.CurrentChunk.CurrentWidthInTiles)
                break;
            if (this.CurrentChunk.Tiles[row][column].GetIsEmptyForSkyPurposes())
                return true;
        }
        column = this.ColumnInChunk;
        for (int i = 1; i <= DistanceToSearch; i++)
        {
            row = this.RowInChunk + i;
            // The downward scan is bounded by the chunk's current height, as the horizontal ones
            // are by its width.
            if (row >= this.CurrentChunk.CurrentHeightInTiles)
                break;
            if (this.CurrentChunk.Tiles[row][column].GetIsEmptyForSkyPurposes())
                return true;
        }

        return false;
    }


    /*
     * A tile can be a light-emitter if any of its tile-layer slots has an additive or affects-lighting type
     */
    public bool GetHasLightEmittingTile()
    {
        TileLayer integer;
        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            integer = this.LayersThatCanIncludeNulls[i];
            if (integer == null)
                continue;
            // Only the two lighting-affecting shader types count; the first layer using either one
            // returns true.
            switch (this.LayersThatCanIncludeNulls[i].TypeData.ShaderType)
            {
                case ShaderType.AdditiveAffectsLighting:
                case ShaderType.NormalAffectsLighting:
                    return true;
            }
        }
        return false;
    }

    /*
     * This is called before a render cycle for each tile type not pooled, to set up any weirder things they need to render.
     * 
     * Often ran on the logic thread to have faster dereferencing; thus it is advised to do setting, not calculation, work here.
     */
    public void SetCrossTileLayerNonSerializedData(Tile[][] TileArray)
    {
        TileLayer layer;
        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            layer = this.LayersThatCanIncludeNulls[i];
            if (layer == null ||
                layer.CrossTileData == null)
                continue;
            // Any of the three indices being negative means the layer has no parent reference to
            // resolve.
            if (layer.CrossTileData.ParentLayerRow >= 0 &&
                layer.CrossTileData.ParentLayerColumn >= 0 &&
                layer.CrossTileData.ParentLayerIndex >= 0)
            {
                try
                {
                    layer.CrossTileData.ParentLayer = TileArray[layer.CrossTileData.ParentLayerRow][layer.CrossTileData.ParentLayerColumn].LayersThatCanIncludeNulls[layer.CrossTileData.ParentLayerIndex];
                }
                catch (Exception e)
                {
                    int row = TileArray.Length;
                    int col = -1;
                    int index = -1;
                    if (layer.CrossTileData.ParentLayerRow >= 0 && layer.CrossTileData.ParentLayerRow < TileArray.Length)
                    {
                        col = TileArray[layer.CrossTileData.ParentLayerRow].Length;
                        if (layer.CrossTileData.ParentLayerColumn >= 0 && layer.CrossTileData.ParentLayerColumn < col)
                            index = TileArray[layer.CrossTileData.ParentLayerRow][layer.CrossTileData.ParentLayerColumn].LayersThatCanIncludeNulls.Length;
                    }
                    ZenmevelDebugging.ZenmevelDebugLog(layer.CrossTileData.ParentLayerRow + ":" + layer.CrossTileData.ParentLayerColumn + ":" + layer.CrossTileData.ParentLayerIndex + "<=" + row + ":" + col + ":" + index + '\n' + e.ToString(), Verbosity.Displayed);
                }
            }
            // Multi-tile layers record this tile's origin, which is the chunk-local pixel position
            // computed in the constructor.
            if (layer.CrossTileData.NumberOfCrossTileColumns > 0 || layer.CrossTileData.NumberOfCrossTileRows > 0)
            {
                layer.CrossTileData.CrossTileX = this.LeftInWorldCoordinates;
                layer.CrossTileData.CrossTileY = this.TopInWorldCoordinates;
            }
        }
    }

    public void RenderAllTileLayers(UnityRenderer R, int DrawCycleNonSim, int ChunkHeightInPixels, ZenmevelRectangle ViewportRectangleInWorldCoordinates)
    {
        // Marks the tile for the debug render tracking cleared by DebugClearHasHadRenderCallFlags.
        this.HasHadRenderCall = true;
        TileLayer integer;
        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            integer = this.LayersThatCanIncludeNulls[i];
            // Layers are rendered in slot order, 0 first, skipping empty slots.
            if (integer != null)
                integer.Render(R, DrawCycleNonSim, ChunkHeightInPixels, ViewportRectangleInWorldCoordinates);
        }
    }

    public string DebugText = "";
    public string GetDebugInfo()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("BehaviorType=" + this.BehaviorType).Append('\n');
        builder.Append("Col=" + this.ColumnInChunk).Append(";Row=" + this.RowInChunk);
        builder.Append("Left=" + this.LeftInWorldCoordinates).Append(";Top=" + this.TopInWorldCoordinates).Append('\n');
        TileLayer integer;
        bool appendedOnce = false;
        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            integer = this.LayersThatCanIncludeNulls[i];
            if (integer == null || integer.TypeData.Type == TileLayerType.None)
                continue;
            if (appendedOnce)
                builder.Append("\n\n");
            // The slot index is cast back to TileLayerFunction for the label, relying on the same
            // index-equals-function mapping used elsewhere.
            builder.Append("Layer").Append((TileLayerFunction)i);
            builder.Append(";Type=").Append(integer.TypeData.Type);
            builder.Append(";SideType=").Append(integer.SideType.ToString());
            builder.Append(";BaseAnimator=");
            if (integer.BaseAnimator == null)
                builder.Append("null");
            else
                builder.Append(integer.BaseAnimator.BaseImageName);

            if (integer.CrossTileData != null)
            {
                // A parent reference is shown when any of its three indices is set; otherwise the
                // multi-tile size is shown if present.
                if (integer.CrossTileData.ParentLayerRow != -1 ||
                    integer.CrossTileData.ParentLayerColumn != -1 ||
                    integer.CrossTileData.ParentLayerIndex != -1)
                {
                    builder.Append("\nParentLayerRow:").Append(integer.CrossTileData.ParentLayerRow).Append("|Col:").Append(integer.CrossTileData.ParentLayerColumn).Append("|Layer:").Append(integer.CrossTileData.ParentLayerIndex).Append("|RefHash:");
                    if (integer.CrossTileData.ParentLayer == null)
                        builder.Append("null");
                    else
                        builder.Append(integer.CrossTileData.ParentLayer.GetHashCode());
                }
                else if (integer.CrossTileData.NumberOfCrossTileColumns > 0 ||
                         integer.CrossTileData.NumberOfCrossTileRows > 0)
                {
                    builder.Append("\nNumCTColumns|Rows:").Append(integer.CrossTileData.NumberOfCrossTileColumns).Append('|').Append(integer.CrossTileData.NumberOfCrossTileRows);
                }
                else
                    builder.Append("\nCTNULL!");//this should never happen
            }

            appendedOnce = true;
        }
        return builder.ToString();
    }
    public static bool DebuggingDrawing = false;
    public bool HasHadRenderCall = false;
    public void DebugClearHasHadRenderCallFlags()
    {
        this.HasHadRenderCall = false;
    }

    /// <summary>
    /// Decides whether the tile's behavior type alone blocks an entity with this seeding profile,
    /// in two passes. Pass one: a surface seed tile blocks underground-only profiles, an
    /// underground tile blocks surface-only profiles, and non-seed tiles block anything not
    /// AbsolutelyAnywhere. Pass two blocks non-seed types again, and also the underground goodies
    /// type because it is missing from that list. For example, AnyEntityUndergroundSeedSpot on an
    /// underground goodies tile passes pass one but collides in pass two, while
    /// AnyEntitySurfaceSeedSpot on a surface seed tile returns false.
    /// </summary>
    public bool CollidesWithTileBehaviorType(CollisionProfile CollisionProfile)
    {
        switch (this.BehaviorType)
        {
            // The combined seed type and every special goodie type never block in either pass.
            case TileBehaviorType.EntitySeedSurfaceOrUndergroundAny:
            case TileBehaviorType.EntitySpecialGoodie1:
            case TileBehaviorType.EntitySpecialGoodie2:
            case TileBehaviorType.EntitySpecialGoodie3:
            case TileBehaviorType.EntitySpecialGoodie4:
            case TileBehaviorType.EntitySpecialGoodie5:
            case TileBehaviorType.EntitySpecialGoodie6:
            case TileBehaviorType.EntitySpecialGoodie7:
            case TileBehaviorType.EntitySpecialGoodie8:
            case TileBehaviorType.EntitySpecialGoodie9:
            case TileBehaviorType.EntitySpecialGoodie0:
                break;
            case TileBehaviorType.EntitySeedSurfaceAny:
                if (CollisionProfile.SeedingType == EntitySeedingType.InteractiveEntityUndergroundSeedSpotOnly ||
                    CollisionProfile.SeedingType == EntitySeedingType.AnyEntityUndergroundSeedSpot)
                    return true;
                break;
            case TileBehaviorType.EntitySeedUndergroundAny:
            case TileBehaviorType.EntitySeedUndergroundGoodies:
                if (CollisionProfile.SeedingType == EntitySeedingType.InteractiveEntitySurfaceSeedSpotOnly ||
                    CollisionProfile.SeedingType == EntitySeedingType.AnyEntitySurfaceSeedSpot)
                    return true;
                break;
            default:
                if (CollisionProfile.SeedingType != EntitySeedingType.AbsolutelyAnywhere)
                    return true;
                break;
        }

        switch (this.BehaviorType)
        {
            case TileBehaviorType.EntitySeedUndergroundAny:
            case TileBehaviorType.EntitySeedSurfaceAny:
            case TileBehaviorType.EntitySeedSurfaceOrUndergroundAny:
            case TileBehaviorType.EntitySpecialGoodie1:
            case TileBehaviorType.EntitySpecialGoodie2:
            case TileBehaviorType.EntitySpecialGoodie3:
            case TileBehaviorType.EntitySpecialGoodie4:
            case TileBehaviorType.EntitySpecialGoodie5:
            case TileBehaviorType.EntitySpecialGoodie6:
            case TileBehaviorType.EntitySpecialGoodie7:
            case TileBehaviorType.EntitySpecialGoodie8:
            case TileBehaviorType.EntitySpecialGoodie9:
            case TileBehaviorType.EntitySpecialGoodie0:
                break;
            default:
                if (CollisionProfile.SeedingType != EntitySeedingType.AbsolutelyAnywhere)
                    return true;
                break;

        }
        return false;
    }

    /// <summary>
    /// Convenience overload that discards the top-solid result.
    /// </summary>
    public bool CollidesWithLayersForEntityType(CollisionProfile CollisionProfile, bool CollideWithTileBehaviorType, int LocationX, int LocationY, int HalfWidth, int Height, GameEntity EntityThatCanBeFallingFromAbove, CollisionType CollisionType, PlayerCollisionType PlayerCollisionType)
    {
        bool irrelevant;
        return this.CollidesWithLayersForEntityType(CollisionProfile, CollideWithTileBehaviorType, LocationX, LocationY, HalfWidth, Height, EntityThatCanBeFallingFromAbove, CollisionType, PlayerCollisionType, out irrelevant);
    }
    /// <summary>
    /// The full tile test. Entity position is its feet at LocationY with a box extending Height
    /// upward and HalfWidth to each side. Steps run in order: the extended type shortcut, the
    /// bounds rejection, the slope-above-feet rejection, the behavior-type check, then the
    /// per-layer test.
    /// </summary>
    public bool CollidesWithLayersForEntityType(CollisionProfile CollisionProfile, bool CollideWithTileBehaviorType, int LocationX, int LocationY, int HalfWidth, int Height, GameEntity EntityThatCanBeFallingFromAbove, CollisionType CollisionType, PlayerCollisionType PlayerCollisionType, out bool IsTopSolidCollision)
    {
        IsTopSolidCollision = false;
        // This shortcut returns true before any bounds check, so it fires for any entity routed to
        // this tile whose profile matches the extended type.
        if (PlayerCollisionType == PlayerCollisionType.None)
        {//if this is a player just out walking, then fluid types are passable for that player, so they shouldn't collide
            TileExtendedCollisionType extendedType = this.ExtendedCollisionType;
            switch (extendedType)
            {//we want to avoid double collision on stuff like coming INTO a shape, so... we need to filter quite a bit.
                case TileExtendedCollisionType.SlopeDir:
                case TileExtendedCollisionType.SlopeInd:
                    if (CollisionProfile.ExtendedCollidesWithSlopes)
                        return true;
                    break;
                case TileExtendedCollisionType.WaterDir:
                case TileExtendedCollisionType.WaterInd:
                    if (CollisionProfile.ExtendedCollidesWithWater)
                        return true;
                    break;
                case TileExtendedCollisionType.LavaDir:
                case TileExtendedCollisionType.LavaInd:
                    if (CollisionProfile.ExtendedCollidesWithLava)
                        return true;
                    break;
                case TileExtendedCollisionType.FallInd:
                case TileExtendedCollisionType.FallDir:
                    if (CollisionProfile.ExtendedCollidesWithFalls)
                        return true;
                    break;
                case TileExtendedCollisionType.Solid:
                    if (CollisionProfile.CollidesWithFloor || CollisionProfile.CollidesWithGround)
                        return true;
                    break;
            }
        }

        // Y grows downward here, as tile tops are row*64, so this rejects boxes that lie wholly
        // below or wholly above the tile; a tile with Top 128 rejects feet at 120 regardless of
        // height.
        if (LocationY - Height > this.BoundsInWorldCoordinates.Bottom ||
            LocationY < this.BoundsInWorldCoordinates.Top)
            return false;
        int left = LocationX - HalfWidth;
        int right = LocationX + HalfWidth;
        if (left > this.BoundsInWorldCoordinates.Right || right < this.BoundsInWorldCoordinates.Left)
            return false;

        TileLayer CenterLayer = this.GetLayerOrNull(TileLayerFunction.CenterWalls);
        // If the slope surface under the entity's relevant edge lies below its feet, the entity is
        // above the slope and does not collide with this tile at all.
        if (CenterLayer != null && CenterLayer.TypeData.UsesAngledCollisions)
        {
            bool SkipNonAngledCollisions = false;
            int collisionY = this.CalculateCollisionYWithAngledCentralLayer(CollisionProfile, LocationX, LocationY, HalfWidth, CollisionType, PlayerCollisionType, out SkipNonAngledCollisions);
            if (collisionY >= 0 && collisionY > LocationY)
                return false;
        }

        // The behavior-type check applies only when the feet themselves, not just the box, are
        // inside the tile vertically, and only when there is no slope or the slope surface is
        // above the feet.
        if (CollideWithTileBehaviorType &&
            this.CollidesWithTileBehaviorType(CollisionProfile))
        {

            if (!(LocationY > this.BoundsInWorldCoordinates.Bottom ||
                LocationY < this.BoundsInWorldCoordinates.Top))
            {
                left = LocationX - HalfWidth;
                right = LocationX + HalfWidth;
                if (!(
                        (left > this.BoundsInWorldCoordinates.Right || right < this.BoundsInWorldCoordinates.Left)
                        ))
                {
                    bool SkipNonAngledCollisions = false;
                    int collisionY = this.CalculateCollisionYWithAngledCentralLayer(CollisionProfile, LocationX, LocationY, HalfWidth, CollisionType, PlayerCollisionType, out SkipNonAngledCollisions);
                    if (collisionY < 0 || collisionY < LocationY)
                    {
                        return true;
                    }
                }
            }
        }

        // Whether the entity is coming down onto this tile from above is worked out once and
        // passed to every layer test.
        bool IsThisFallingFromAbove = false;
        if (EntityThatCanBeFallingFromAbove != null)
            IsThisFallingFromAbove = EntityThatCanBeFallingFromAbove.CalculateIsThisFallingFromAboveTile(LocationX, LocationY, this.BoundsInWorldCoordinates.Top);
        bool toReturn = CollidesWithLayersForEntityTypeInner(CollisionProfile, LocationX, LocationY, HalfWidth, IsThisFallingFromAbove, CollisionType, PlayerCollisionType, out IsTopSolidCollision);
        if (toReturn)
        {
            // A top-solid hit while the entity's target movement is downward (positive Y) is let
            // through: the hit is cleared and the point it has been falling since is reset to its
            // current Y.
            if (IsTopSolidCollision && EntityThatCanBeFallingFromAbove != null && EntityThatCanBeFallingFromAbove.ActorInstanceSubData != null && EntityThatCanBeFallingFromAbove.ActorInstanceSubData.TargetMovementDeltaY > 0f)
            {
                IsTopSolidCollision = false;
                EntityThatCanBeFallingFromAbove.ActorInstanceSubData.PointHasBeenFallingSince = EntityThatCanBeFallingFromAbove.CurrentLocation.Y;
                return false;
            }

            return true;
        }


        return false;
    }

    /// <summary>
    /// Shared with the other function
    /// </summary>
    public int CalculateCollisionYWithAngledCentralLayer(CollisionProfile CollisionProfile, int LocationX, int LocationY, int HalfWidth, CollisionType CollisionType, PlayerCollisionType PlayerCollisionType, out bool SkipNonAngledCollisions)
    {
        // Returns the Y of the slope surface under the entity, or -1 when the feet are below the
        // tile, the center layer is not angled, the profile does not collide with it, or the side
        // type is neither angled variant.
        SkipNonAngledCollisions = false;
        if (LocationY > this.BoundsInWorldCoordinates.Bottom)
            return -1;
        TileLayer CenterLayer = this.GetLayerOrNull(TileLayerFunction.CenterWalls);
        if (CenterLayer != null && CenterLayer.TypeData.UsesAngledCollisions)
        {
            bool isTopSolidCollision;
            if (CollisionProfile.CollidesWithLeastSpecific(CenterLayer.TypeData.CollisionProfile, CenterLayer.SideType, TileLayerFunction.CenterWalls, false, false, CollisionType, CollisionFlags.None, PlayerCollisionType, out isTopSolidCollision))
            {
                int topY, bottomY;
                switch (CenterLayer.SideType)
                {
                    // NWAngled: height of the surface is 64 minus the gap between the entity's
                    // right edge and the tile's right edge. With a gap of 16, bottomY is 48 and
                    // the surface sits 48 pixels above Bottom. Only the upper cap of 64 is
                    // applied, for an edge past the tile side.
                    case DisplaySideType.NWAngled:
                        SkipNonAngledCollisions = true;
                        int right = LocationX + HalfWidth;
                        bottomY = 64 - (this.BoundsInWorldCoordinates.Right - right);
                        if (bottomY > 64)
                            bottomY = 64;
                        topY = this.BoundsInWorldCoordinates.Bottom - bottomY;
                        return topY;
                    // NEAngled mirrors this using the gap between the entity's left edge and the
                    // tile's left edge, so a gap of 16 again gives a surface 48 pixels above
                    // Bottom.
                    case DisplaySideType.NEAngled:
                        SkipNonAngledCollisions = true;
                        int left = LocationX - HalfWidth;
                        bottomY = 64 - (left - this.BoundsInWorldCoordinates.Left);
                        if (bottomY > 64)
                            bottomY = 64;
                        topY = this.BoundsInWorldCoordinates.Bottom - bottomY;
                        return topY;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Same slope geometry as above, but without the collision profile test or the skip flag, so
    /// any angled center layer yields a surface Y.
    /// </summary>
    public int CalculateLimitedCollisionYWithAngledCentralLayer(int LocationX, int LocationY, int HalfWidth)
    {
        if (LocationY > this.BoundsInWorldCoordinates.Bottom)
            return -1;
        TileLayer CenterLayer = this.GetLayerOrNull(TileLayerFunction.CenterWalls);
        if (CenterLayer != null && CenterLayer.TypeData.UsesAngledCollisions)
        {
            int topY, bottomY;
            switch (CenterLayer.SideType)
            {
                case DisplaySideType.NWAngled:
                    int right = LocationX + HalfWidth;
                    bottomY = 64 - (this.BoundsInWorldCoordinates.Right - right);
                    if (bottomY > 64)
                        bottomY = 64;
                    topY = this.BoundsInWorldCoordinates.Bottom - bottomY;
                    return topY;
                case DisplaySideType.NEAngled:
                    int left = LocationX - HalfWidth;
                    bottomY = 64 - (left - this.BoundsInWorldCoordinates.Left);
                    if (bottomY > 64)
                        bottomY = 64;
                    topY = this.BoundsInWorldCoordinates.Bottom - bottomY;
                    return topY;
            }
        }
        return -1;
    }

    /// <summary>
    /// Tests each slot in order and returns on the first colliding layer. IsTopSolidCollision is
    /// overwritten by every layer test, so after a false return it holds the last layer's value.
    /// </summary>
    private bool CollidesWithLayersForEntityTypeInner(CollisionProfile CollisionProfile, int LocationX, int LocationY, int HalfWidth, bool IsFallingFromAbove, CollisionType CollisionType, PlayerCollisionType PlayerCollisionType, out bool IsTopSolidCollision)
    {
        IsTopSolidCollision = false;
        bool hasHadAtLeastOneLayer = false;
        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            TileLayer layer = this.LayersThatCanIncludeNulls[i];
            if (layer == null ||
                layer.TypeData.Type == TileLayerType.None)
            {
                // Profiles flagged CollidesWithNonWaterOrLava treat an empty background slot as
                // solid.
                if (i == (int)TileLayerFunction.BG && CollisionProfile.CollidesWithNonWaterOrLava)
                {
                    return true;    //Collide with empty space
                }
                continue;
            }
            // With that flag, any background that is not water or lava collides immediately
            // without the normal profile test.
            if (CollisionProfile.CollidesWithNonWaterOrLava &&
                i == (int)TileLayerFunction.BG &&
                layer.TypeData.CollisionProfile.WaterType == WaterType.None)
                return true; //if this is set, anything other than water or lava (which don't set the BG flag) should collide
            hasHadAtLeastOneLayer = true;//we need to know if this is completely empty; if so, it can be an additional thing to collide with

            if (CollisionProfile.CollidesWithLeastSpecific(layer.TypeData.CollisionProfile, layer.SideType, layer.TypeData.LayerFunction, IsFallingFromAbove, false, CollisionType, CollisionFlags.None, PlayerCollisionType, out IsTopSolidCollision))
            {
                // Slot 2 with angled collisions collides only if the slope surface is above the
                // feet or there is no surface Y; a surface at or below the feet leaves this layer
                // ignored and the loop continues.
                if (layer.TypeData.UsesAngledCollisions && i == 2 )
                {
                    bool skipNonAngledCollisions = false;
                    int collisionY = this.CalculateCollisionYWithAngledCentralLayer(CollisionProfile, LocationX, LocationY, HalfWidth, CollisionType, PlayerCollisionType, out skipNonAngledCollisions);
                    if (collisionY >= 0 && collisionY >= LocationY)
                    {
                        //this is a special collision type that is completely special and doesn't need the other collision stuff
                    }
                    else
                    { 
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }
        // Completely empty tiles can collide for profiles flagged
        // CollidesWithCompletelyEmptyTiles, except inside the two InteriorTesting dungeon node
        // types; a layer counts only when its type is not None.
        if (CurrentChunk == null ||
            CurrentChunk.Metadata == null ||
            (CurrentChunk.Metadata.DungeonNode.NodeType != DungeonNodeType.InteriorTesting2 && CurrentChunk.Metadata.DungeonNode.NodeType != DungeonNodeType.InteriorTesting1)) //purely because a lot of otherwise-tiles are flagged as just blank stone
        {
            if (!hasHadAtLeastOneLayer &&
                CollisionProfile.CollidesWithCompletelyEmptyTiles)
                return true;
        }
        return false;
    }

    /*
     * This is for things that don't want to worry about destructability, collision-height dependence, and state; things that just need if this tile is solid to them or not
     */
    public bool GetBasicWouldEntityCollideWithLayers(CollisionProfile CollisionProfile, PlayerCollisionType PlayerCollisionType, bool IsThisFallingFromAbove)
    {
        bool isTopSolidCollision = false;
        TileLayer layer;
        for (int i = 0; i < this.LayersThatCanIncludeNulls.Length; i++)
        {
            layer = this.LayersThatCanIncludeNulls[i];
            if (layer == null ||
                layer.TypeData.Type == TileLayerType.None)
                continue;
            if (CollisionProfile.CollidesWithLeastSpecific(layer.TypeData.CollisionProfile, layer.SideType, layer.TypeData.LayerFunction, IsThisFallingFromAbove, false, CollisionType.WithActor, CollisionFlags.None, PlayerCollisionType, out isTopSolidCollision))
                return true;
        }
        return false;
    }

    /// <summary>
    /// The last pixel row inside the tile at its horizontal center; row 3 gives 192+64-1 = 255,
    /// whereas the upper seed spot for the same row is 193.
    /// </summary>
    public ZenmevelPoint CalculateBottomCenterPoint()
    {
        return ZenmevelPoint.Create(this.LeftInWorldCoordinates + 32, this.TopInWorldCoordinates + 64 - 1);
    }
}
