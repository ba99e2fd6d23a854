using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Puts a stamp defined earlier in the context (define_stamp, or the map that interior generation
/// builds) onto the chunk: every cell's variable gives its tile the layers, behavior and entities
/// it stands for.
/// </summary>
public class ChunkScriptStep_PlaceStamp : ChunkScriptStep
{
    public string StampName = null;
    /// <summary>
    /// Otherwise the stamp goes at a random spot where it fits inside the context's area.
    /// </summary>
    public bool StartsAtChunk00 = false;
    /// <summary>
    /// The chunk is resized to the stamp before anything is placed.
    /// </summary>
    public bool SizesChunkToSelf = false;

    public ChunkScriptStep_PlaceStamp()
    {
    }

    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node )
    {
        XmlAttribute attribute = Node.Attributes["stamp_name"];
        if ( attribute != null )
            this.StampName = attribute.Value;

        attribute = Node.Attributes["starts_at_chunk_00"];
        if ( attribute != null )
            this.StartsAtChunk00 = Convert.ToBoolean( attribute.Value );

        attribute = Node.Attributes["sizes_chunk_to_self"];
        if ( attribute != null )
            this.SizesChunkToSelf = Convert.ToBoolean( attribute.Value );
    }

    /// <summary>
    /// Shared scratch lists, so Execute must not run concurrently.
    /// </summary>
    private static List<ChunkScriptStampCell> workingArea = new List<ChunkScriptStampCell>();
    private static List<TileLayerType> workingLayerTypes = new List<TileLayerType>();

    protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
    {
        ChunkScriptStamp stamp = Context.GetRandomStampWithName( this.StampName, Random );
        if ( stamp == null || stamp.Cells == null )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "Unknown stamp name '" + this.StampName + "'", Verbosity.Displayed );
            return;
        }

        int heightInCells = stamp.Cells.Count;
        int widthInCells = 0;
        for ( int y = 0; y < heightInCells; y++ )
        {
            if ( stamp.Cells[y].Count > widthInCells )
                widthInCells = stamp.Cells[y].Count;
        }
        if ( widthInCells <= 0 || heightInCells <= 0 )
            return;

        if ( this.SizesChunkToSelf && ( Chunk.CurrentWidthInTiles != widthInCells || Chunk.CurrentHeightInTiles != heightInCells ) )
        {
            Chunk.InitializeTilesAndSize( widthInCells, heightInCells );
            Context.LeftmostColumn = 0;
            Context.TopmostRow = 0;
            Context.RightmostColumn = widthInCells - 1;
            Context.BottommostRow = heightInCells - 1;
        }

        int startColumn = 0;
        int startRow = 0;
        if ( !this.StartsAtChunk00 )
        {
            startColumn = Context.LeftmostColumn;
            startRow = Context.TopmostRow;
            // Where the stamp is larger than the area it starts at the area's top left corner.
            int spareColumns = Context.RightmostColumn - Context.LeftmostColumn + 1 - widthInCells;
            if ( spareColumns > 0 )
                startColumn += Random.Next( 0, spareColumns + 1 );
            int spareRows = Context.BottommostRow - Context.TopmostRow + 1 - heightInCells;
            if ( spareRows > 0 )
                startRow += Random.Next( 0, spareRows + 1 );
        }

        for ( int y = 0; y < heightInCells; y++ )
        {
            for ( int x = 0; x < stamp.Cells[y].Count; x++ )
                stamp.Cells[y][x].HaveLayersBeenPlaced = false;
        }

        for ( int y = 0; y < heightInCells; y++ )
        {
            List<ChunkScriptStampCell> row = stamp.Cells[y];
            for ( int x = 0; x < row.Count; x++ )
            {
                ChunkScriptStampCell cell = row[x];
                if ( cell.HaveLayersBeenPlaced || cell.Variable == null )
                    continue;

                workingArea.Clear();
                if ( cell.Variable.FillContiguousAreaWithSameVariable )
                    FillWorkingAreaWithContiguousCells( stamp, cell );
                else
                    workingArea.Add( cell );

                // Drawn once for the whole area, so touching cells of a filling variable match.
                DrawLayerTypes( Context, cell.Variable, Random );

                for ( int i = 0; i < workingArea.Count; i++ )
                {
                    ChunkScriptStampCell areaCell = workingArea[i];
                    areaCell.HaveLayersBeenPlaced = true;
                    int column = startColumn + areaCell.X;
                    int tileRow = startRow + areaCell.Y;
                    // Cells that fall off the chunk are dropped.
                    if ( column < 0 || tileRow < 0 || column >= Chunk.CurrentWidthInTiles || tileRow >= Chunk.CurrentHeightInTiles )
                        continue;
                    PlaceVariableOnTile( Chunk, Context, areaCell.Variable, Chunk.Tiles[tileRow][column], Random );
                }
            }
        }
        workingArea.Clear();
        workingLayerTypes.Clear();
    }

    /// <summary>
    /// Fills workingLayerTypes with one type from each layer group, or nothing when the variable's
    /// chance of placing layers fails.
    /// </summary>
    private static void DrawLayerTypes( ChunkScriptContext Context, ChunkScriptVariable Variable, MersenneTwister Random )
    {
        workingLayerTypes.Clear();
        if ( Variable.LayerPossibilities == null || Variable.LayerPossibilities.Count == 0 )
            return;
        // Same rule as ScriptChance: 100 or more never draws a number.
        if ( Variable.ChanceOutOf100OfPlacingLayers < 100 && Random.Next( 0, 100 ) >= Variable.ChanceOutOf100OfPlacingLayers )
            return;
        for ( int i = 0; i < Variable.LayerPossibilities.Count; i++ )
        {
            List<ChunkScriptLayerPossibility> group = Variable.LayerPossibilities[i];
            if ( group == null || group.Count == 0 )
                continue;
            TileLayerType type = group[Random.Next( 0, group.Count )].DrawTypeOutOfBag( Context, Random, Variable.AppendToEndOfLayerSelection );
            if ( type != TileLayerType.None )
                workingLayerTypes.Add( type );
        }
    }

    /// <summary>
    /// The behavior goes on before the layers, so a layer's own behavior only applies where the
    /// variable leaves the tile Normal.
    /// </summary>
    private static void PlaceVariableOnTile( Chunk Chunk, ChunkScriptContext Context, ChunkScriptVariable Variable, Tile Tile, MersenneTwister Random )
    {
        if ( Tile.BehaviorType == TileBehaviorType.DoNotAlterTilesFurther )
            return;
        if ( Variable.BehaviorType != TileBehaviorType.Normal )
            Tile.BehaviorType = Variable.BehaviorType;

        for ( int i = 0; i < workingLayerTypes.Count; i++ )
            Tile.SetLayerTileType( workingLayerTypes[i] );

        if ( Variable.EntityPossibilities == null || Variable.EntityPossibilities.Count == 0 )
            return;
        int index = Random.Next( 0, Variable.EntityPossibilities.Count + Variable.ExtraRandomRange );
        if ( index >= Variable.EntityPossibilities.Count )
            return;
        GameEntityType type = Variable.EntityPossibilities[index].DrawTypeOutOfBag( Context, Random );
        if ( type == GameEntityType.None )
            return;
        GameEntityTypeData data = GameEntityTypeData.Lookup[(int)type];
        data = GameEntityTypeData.Lookup[(int)data.GetEffectiveEntityTypeToSeed( Chunk )];
        if ( data.FinalType == GameEntityType.None )
            return;
        if ( data.IsSeededFromTopOfCell )
        {
            ZenmevelPoint point = Tile.CalculateEntityUpperCentralSeedSpot();
            point.Y += data.BaseCollisionWithActorHeight;
            Chunk.ResultGenerationOnly_AddNewEntity( data.FinalType, point, 1f, Random, CreationCollision.SkipBecauseAlreadyTested );
        }
        else
            Chunk.ResultGenerationOnly_AddNewEntity( data.FinalType, Tile.CalculateEntityLowerCentralSeedSpot( data.OffsetAboveTileLevelWhenSeeding ), 1f, Random, CreationCollision.SkipBecauseAlreadyTested );
    }

    /// <summary>
    /// Collects into workingArea every not yet placed cell joined to StartingCell, side by side or
    /// one above the other, through cells of the same variable.
    /// </summary>
    private static void FillWorkingAreaWithContiguousCells( ChunkScriptStamp Stamp, ChunkScriptStampCell StartingCell )
    {
        StartingCell.HaveLayersBeenPlaced = true;
        workingArea.Add( StartingCell );
        for ( int i = 0; i < workingArea.Count; i++ )
        {
            ChunkScriptStampCell cell = workingArea[i];
            AddToWorkingAreaIfMatches( Stamp, cell.X - 1, cell.Y, StartingCell.Variable );
            AddToWorkingAreaIfMatches( Stamp, cell.X + 1, cell.Y, StartingCell.Variable );
            AddToWorkingAreaIfMatches( Stamp, cell.X, cell.Y - 1, StartingCell.Variable );
            AddToWorkingAreaIfMatches( Stamp, cell.X, cell.Y + 1, StartingCell.Variable );
        }
    }

    private static void AddToWorkingAreaIfMatches( ChunkScriptStamp Stamp, int X, int Y, ChunkScriptVariable Variable )
    {
        if ( Y < 0 || Y >= Stamp.Cells.Count || X < 0 || X >= Stamp.Cells[Y].Count )
            return;
        ChunkScriptStampCell cell = Stamp.Cells[Y][X];
        if ( cell.HaveLayersBeenPlaced || cell.Variable != Variable )
            return;
        cell.HaveLayersBeenPlaced = true;
        workingArea.Add( cell );
    }
}
