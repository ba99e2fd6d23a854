/*
 * Defines a stamp from XML rows of characters and, when the script runs, turns it into a grid of
 * stamp cells inside the context. ReadFromNode stores the text of each stamp_row as one row and
 * tracks the widest row. Execute asks the context for a new stamp and builds one cell per grid
 * position from the context's variable for each character. For a stamp named outdoormap it first
 * registers a fixed set of tile variables through SetVariable, which never replaces a variable the
 * context already has. Each phase of Execute is timed and logged when it takes over 100 ms, except
 * on a multiplayer server.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ChunkScriptStep_DefineStamp : ChunkScriptStep {
    public string StampName = null;
    /// <summary>
    /// Raw characters per row in XML order; the row index is y and the character index is x.
    /// </summary>
    public List<List<char>> Cells = null;
    /// <summary>
    /// The width is the longest row. Shorter rows are not padded; Execute gives them empty cells
    /// past their end.
    /// </summary>
    private int WidthInCells = 0;
    private int HeightInCells = 0;

    public ChunkScriptStep_DefineStamp() {
    }
    /// <summary>
    /// The stamp_name attribute is optional, and StampName stays null without it. Every child node
    /// must be named stamp_row; any other name, including a non-element node's name, throws.
    /// </summary>
    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node ) {
        XmlAttribute stampNameAttr = Node.Attributes["stamp_name"];
        if ( stampNameAttr != null )
        {
            StampName = stampNameAttr.Value;
        }

        Cells = new List<List<char>>();

        XmlNodeList childNodes = Node.ChildNodes;
        for ( int i = 0; i < childNodes.Count; i++ ) {
            XmlNode childNode = childNodes[ i ];
            switch ( childNode.Name ) {
                case "stamp_row":
                    List<char> row = new List<char>();
                    Cells.Add( row );

                    // Every character of the inner text becomes one cell, spaces included. Rows
                    // 'ab' and 'abcd' give a width of 4 and a height of 2.
                    string theText = childNode.InnerText;
                    for ( int j = 0; j < theText.Length; j++ ) {
                        row.Add( theText[ j ] );
                    }
                    if ( row.Count > WidthInCells )
                        WidthInCells = row.Count;

                    break;
                default:
                    throw new System.Exception("Unknown child node name '" + childNode.Name + "'");
            }
        }

        HeightInCells = Cells.Count;
    }

    protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random ) {
        ChunkScriptStamp toReturn = Context.CreateNewStamp( this.StampName );
        toReturn.Cells = new List<List<ChunkScriptStampCell>>();

        long startMS;
        long endMS;
        long elapsed;
        // The name is lower-cased before the comparison, so OutdoorMap and OUTDOORMAP also match.
        if ( this.StampName.ToLower() == "outdoormap" ) {
            startMS = MapGenerator.timer.ElapsedMilliseconds;

            // Each call registers a variable only if the context has none for that character yet,
            // so a variable already in the context wins. The number before the layer name is the
            // chance out of 100 of placing layers: digits '1' to '5' use 100, and '6' to '0' fall
            // from 90 to 10.
            this.SetVariable( Chunk, Context, '@', "", 0, false, 100, "Tileset_Inaccessible" );
            this.SetVariable( Chunk, Context, '+', "", 0, false, 100, "Tileset_MustRemainClear" );
            this.SetVariable( Chunk, Context, 'e', "", 0, true, 100, "Tileset_PossibleEntrance" );
            this.SetVariable( Chunk, Context, 'L', "", 0, false, 100, "Tileset_WindstormLostAt" );

            this.SetVariable( Chunk, Context, '1', "", 0, true, 100, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '2', "", 0, true, 100, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '3', "", 0, true, 100, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '4', "", 0, true, 100, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '5', "", 0, true, 100, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '6', "", 0, true, 90, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '7', "", 0, true, 75, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '8', "", 0, true, 50, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '9', "", 0, true, 25, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '0', "", 0, true, 10, "Tileset_Obstacle" );

            endMS = MapGenerator.timer.ElapsedMilliseconds;
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer ) {
                elapsed = endMS - startMS;
                if ( elapsed > 100 )
                    ZenmevelDebugging.ZenmevelDebugLog( "define_stamp isOutdoorMap variable setting Elapsed MS: " + elapsed, DebugLogDestination.ChunkGenTimes, Verbosity.Silent );
            }
        }

        startMS = MapGenerator.timer.ElapsedMilliseconds;

        // Builds exactly HeightInCells rows of WidthInCells cells. A position gets an empty cell
        // when its row is shorter than the width, its character has no variable in the context, or
        // the chunk tile there is marked DoNotAlterTilesFurther. Chunk.Tiles is indexed [y][x] and
        // must cover the whole stamp, but || short-circuits, so it is read only where a variable
        // was found.
        for ( int y = 0; y < HeightInCells; y++ ) {
            List<ChunkScriptStampCell> row = new List<ChunkScriptStampCell>();
            toReturn.Cells.Add( row );

            for ( int x = 0; x < WidthInCells; x++ ) {
                ChunkScriptVariable cell = x < Cells[ y ].Count ? Context.GetVariableByCharacter( Cells[ y ][ x ] ) : null;
                if ( cell == null || Chunk.Tiles[ y ][ x ].BehaviorType == TileBehaviorType.DoNotAlterTilesFurther ) {
                    row.Add( ChunkScriptStampCell.CreateEmpty( x, y ) );
                } else {
                    row.Add( ChunkScriptStampCell.Create( cell, x, y ) );
                }
            }
        }

        endMS = MapGenerator.timer.ElapsedMilliseconds;
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer ) {
            elapsed = endMS - startMS;
            if ( elapsed > 100 )
                ZenmevelDebugging.ZenmevelDebugLog( "define_stamp ChunkScriptStampCell creations Elapsed MS: " + elapsed, DebugLogDestination.ChunkGenTimes, Verbosity.Silent );
        }
    }

    /// <summary>
    /// Registers a variable for Character unless one exists. Null or empty layer strings are
    /// skipped, and each other string is parsed into its own list, so the variable gets one inner
    /// list per non-empty string. The entity string is passed to the parser even when empty.
    /// </summary>
    private void SetVariable( Chunk Chunk, ChunkScriptContext Context, char Character, string EntityPossibilitiesString, int ExtraRandomRange, bool FillContiguousAreaWithSameVariable, int ChanceOutOf100OfPlacingLayers, params string[] LayerPossibilitiesStrings ) {
        if ( Context.GetVariableByCharacter( Character ) != null )
            return;

        ChunkScriptVariable cell = Context.CreateNewVariable( Character );

        List<ChunkScriptLayerPossibility> layerPossibilities;
        List<List<ChunkScriptLayerPossibility>> layerPossibilitiesList = new List<List<ChunkScriptLayerPossibility>>();
        foreach ( string layerPossibilitiesString in LayerPossibilitiesStrings ) {
            if ( layerPossibilitiesString == null || layerPossibilitiesString == "" ) continue;
            layerPossibilities = new List<ChunkScriptLayerPossibility>();
            layerPossibilitiesList.Add( layerPossibilities );
            ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList( layerPossibilitiesString, layerPossibilities );
        }

        List<ChunkScriptEntityPossibility> entityPossibilities = new List<ChunkScriptEntityPossibility>();
        ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( EntityPossibilitiesString, entityPossibilities );

        cell.LayerPossibilities = layerPossibilitiesList;
        cell.EntityPossibilities = entityPossibilities;
        cell.ExtraRandomRange = ExtraRandomRange;
        cell.FillContiguousAreaWithSameVariable = FillContiguousAreaWithSameVariable;
        cell.ChanceOutOf100OfPlacingLayers = ChanceOutOf100OfPlacingLayers;
    }
}
