/*
 * Loads an XML script file for a chunk and passes its root element to a subclass. It also provides
 * static helpers for picking script files, parsing script attributes and scanning chunk rows.
 * LoadFromFilename builds a path under Logic/ and creates the requested subclass through
 * reflection with OpenImmediately set. That constructor then runs OpenFile, which loads the XML
 * and calls ProcessLoadedXml. Steps is left for subclasses; the base class never adds to it. The
 * parse helpers turn comma-separated text into node types, entity possibilities and layer
 * possibilities.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public abstract class ChunkScript
{
    /// <summary>
    /// Called from OpenFile only after the file has loaded and has a root element; it receives the
    /// Region and Dungeon that were passed to the constructor or to OpenFileIfNotOpened.
    /// </summary>
    protected abstract void ProcessLoadedXml( Region Region, DungeonMetadata Dungeon, XmlElement Root );

    public string Filename = "";
    /// <summary>
    /// Becomes true only after XmlDocument.Load succeeds, even if the root element then proves to
    /// be missing.
    /// </summary>
    public bool WasFileOpened = false;
    public readonly List<ChunkScriptStep> Steps = new List<ChunkScriptStep>();

    /// <summary>
    /// Set before the load is tried, so a file that fails to load is not retried by
    /// OpenFileIfNotOpened.
    /// </summary>
    private bool hasBeenOpened = false;

    /// <summary>
    /// With OpenImmediately true the file is loaded here, so ProcessLoadedXml runs before the body
    /// of the derived constructor; LoadFromFilename always passes true.
    /// </summary>
    protected ChunkScript( Region Region, DungeonMetadata Dungeon, string Filename, bool OpenImmediately )
    {
        this.Filename = Filename;
        if ( OpenImmediately )
            OpenFile( Region, Dungeon );
    }

    protected ChunkScript()
    {
        Filename = "";
    }

    public static void Initialize()
    {

    }

    public static string GetRandomFilenameWithoutExtension( string ScriptGroup, string Type )
    {
        // ScriptGroup "Cave" and Type "Rooms" give CurrentDirectory + "Logic/Cave/Rooms/"; unlike
        // LoadFromFilename, empty parts are not dropped from the path.
        string path = Configuration.CurrentDirectory + "Logic/" + ScriptGroup + "/" + Type + "/";
        string[] files = null;
        try
        {
            files = System.IO.Directory.GetFiles( path, "*.xml" );
        }
        catch ( Exception e )
        {
            // A missing or unreadable directory is logged and yields null, and so does a directory
            // with no .xml files.
            ZenmevelDebugging.ZenmevelDebugLog( e );
            return null;
        }
        if ( files != null && files.Length <= 0 )
            return null;

        // PermanentRandom picks one file; the folder and extension are stripped so the name can be
        // passed back to LoadFromFilename as FileNameWithoutPathOrExtension.
        string filename = files[Configuration.PermanentRandom.Next( 0, files.Length )];

        return System.IO.Path.GetFileNameWithoutExtension( filename );
    }

    public static ChunkScript LoadFromFilename<ScriptType>( Region Region, DungeonMetadata Dungeon, string ScriptGroup, string Type, string FileNameWithoutPathOrExtension )
    {
        if ( FileNameWithoutPathOrExtension == "" || FileNameWithoutPathOrExtension == null )
            return null;

        // An empty ScriptGroup or Type is skipped, so group "Cave", type "" and name "Start" give
        // CurrentDirectory + "Logic/Cave/Start.xml".
        string filename = Configuration.CurrentDirectory + "Logic/" + ( ScriptGroup == "" ? "" : ScriptGroup + "/" ) + ( Type == "" ? "" : Type + "/" ) + FileNameWithoutPathOrExtension + ".xml";

        Type typeToCreate = typeof( ScriptType );
        ChunkScript result = null;
        try
        {
            // ScriptType needs a public constructor taking (Region, DungeonMetadata, string,
            // bool), and true makes it open the file at once. A missing constructor, a constructor
            // that throws, or a type that is not a ChunkScript all end up in the catch.
            result = (ChunkScript)Activator.CreateInstance( typeof( ScriptType ), new object[] {
                Region,
                Dungeon,
                filename,
                true
            } );
        }
        catch ( Exception e )
        {
            // The failure is only logged, and the caller gets null.
            ZenmevelDebugging.ZenmevelDebugLog( "Failed to create instance of '" + typeToCreate + "'!   " + e.ToString(), Verbosity.Displayed );
        }
        return result;
    }

    public void OpenFileIfNotOpened( Region Region, DungeonMetadata Dungeon )
    {
        if ( hasBeenOpened )
            return;
        OpenFile( Region, Dungeon );
    }

    private void OpenFile( Region Region, DungeonMetadata Dungeon )
    {
        // With no filename there is nothing to open, and hasBeenOpened stays false, so a later
        // call can still try once a Filename has been set.
        if ( Filename == "" || Filename == null )
            return;

        hasBeenOpened = true;

        string filename = Filename;
        XmlDocument doc = null;
        XmlElement root = null;
        try
        {
            doc = new XmlDocument();
            doc.Load( filename );
            root = doc.DocumentElement;
        }
        catch ( Exception e )
        {
            // Load errors go to ChunkScriptErrors.txt with the file path, and WasFileOpened stays
            // false.
            Configuration.WriteToErrorFile( "ChunkScriptErrors.txt", "Error Opening file: " + e, filename );
            return;
        }
        WasFileOpened = true;

        // Guards the root before it is handed to the subclass; the problem is logged to the same
        // error file.
        if ( root == null )
        {
            Configuration.WriteToErrorFile( "ChunkScriptErrors.txt", "Missing root xml element in file", filename );
            return;
        }

        ProcessLoadedXml( Region, Dungeon, root );
    }

    public static void ParseCommaDelimitedStringIntoDungeonNodeTypeList( string Data, List<DungeonNodeType> List )
    {
        // All whitespace is removed first, so " A , B " becomes "A,B"; empty pieces from doubled
        // or trailing commas are skipped.
        Data = System.Text.RegularExpressions.Regex.Replace( Data, @"\s", "" );
        if ( Data == "" )
            return;
        string[] split = Data.Split( ',' );
        foreach ( string piece in split )
        {
            if ( piece == "" )
                continue;
            DungeonNodeType quasiName = DungeonNodeTypeData.ParseFromString( piece );
            // Results of ParseFromString equal to DungeonNodeType.Length are not added to the
            // list.
            if ( quasiName == DungeonNodeType.Length )
                continue;
            List.Add( quasiName );
        }
    }

    public static void ParseCommaDelimitedStringIntoEntityPossibilitiesList( string Data, List<ChunkScriptEntityPossibility> List )
    {
        ParseCommaDelimitedStringIntoEntityPossibilitiesList( Data, List, false );
    }

    public static void ParseCommaDelimitedStringIntoEntityPossibilitiesList( string Data, List<ChunkScriptEntityPossibility> List, bool OverrideAllConditions )
    {
        // Whitespace and empty pieces are handled as in the node-type parser; possibilities
        // flagged IsEmpty are dropped, so locked or typeless direct entity names never reach the
        // list.
        Data = System.Text.RegularExpressions.Regex.Replace( Data, @"\s", "" );
        if ( Data == "" )
            return;
        string[] split = Data.Split( ',' );
        foreach ( string piece in split )
        {
            if ( piece == "" )
                continue;
            ChunkScriptEntityPossibility possibility = ParseStringIntoEntityPossibility( piece, OverrideAllConditions );
            if ( !possibility.IsEmpty )
                List.Add( possibility );
        }
    }
    public static ChunkScriptEntityPossibility ParseStringIntoEntityPossibility( string Data, bool OverrideAllConditions )
    {
        ChunkScriptEntityPossibility possibility;
        possibility.IsEmpty = false;
        // Prefixes match in any case, but the rest keeps its case, so "group_Trees" gives
        // GroupName "Trees"; each branch sets only one of GroupName, TilesetName or
        // DirectEntityType.
        if ( Data.StartsWith( "Group_", StringComparison.InvariantCultureIgnoreCase ) )
        {
            possibility.TilesetName = null;
            possibility.GroupName = Data.Substring( "Group_".Length );
            possibility.DirectEntityType = GameEntityType.None;
        }
        else if ( Data.StartsWith( "Tileset_", StringComparison.InvariantCultureIgnoreCase ) )
        {
            possibility.TilesetName = Data.Substring( "Tileset_".Length );
            possibility.GroupName = null;
            possibility.DirectEntityType = GameEntityType.None;
        }
        else
        {
            GameEntityTypeData TypeDataForPotential = GameEntityTypeData.Lookup[(int)GameEntityTypeData.ParseFromString( Data )];
            // A direct type comes out empty when its FinalType is None, or when it is not unlocked
            // in the current world, unless OverrideAllConditions skips that check.
            if ( (!OverrideAllConditions && !TypeDataForPotential.GetHasBeenUnlockedInCurrentWorld( false ) ) ||
                TypeDataForPotential.FinalType == GameEntityType.None )
            {
                possibility.IsEmpty = true;
                possibility.TilesetName = null;
                possibility.GroupName = null;
                possibility.DirectEntityType = GameEntityType.None;
            }
            else
            {
                possibility.TilesetName = null;
                possibility.GroupName = null;
                possibility.DirectEntityType = TypeDataForPotential.FinalType;
            }
        }
        return possibility;
    }

    public static void ParseCommaDelimitedStringIntoLayerPossibilitiesList( string Data, List<ChunkScriptLayerPossibility> List )
    {
        Data = System.Text.RegularExpressions.Regex.Replace( Data, @"\s", "" );
        if ( Data == "" )
            return;
        string[] split = Data.Split( ',' );
        // Uses the same prefix rules as entity possibilities, but every piece is added and there
        // is no unlock check.
        foreach ( string piece in split )
        {
            ChunkScriptLayerPossibility possibility;
            if ( piece.StartsWith( "Group_", StringComparison.InvariantCultureIgnoreCase ) )
            {
                possibility.TilesetName = null;
                possibility.GroupName = piece.Substring( "Group_".Length );
                possibility.LayerType = TileLayerType.None;
            }
            else
                if ( piece.StartsWith( "Tileset_", StringComparison.InvariantCultureIgnoreCase ) )
            {
                possibility.TilesetName = piece.Substring( "Tileset_".Length );
                possibility.GroupName = null;
                possibility.LayerType = TileLayerType.None;
            }
            else
            {
                possibility.TilesetName = null;
                possibility.GroupName = null;
                possibility.LayerType = TileLayerTypeData.ParseFromString( piece );
            }
            List.Add( possibility );
        }
    }

    public static List<ContinguousCells> GetListOfHorizontallyContiguousTileGroups( Chunk Chunk, params TileBehaviorType[] BehaviorTypesToMatch )
    {
        // Each row is scanned left to right, and each unbroken run of tiles whose BehaviorType is
        // in BehaviorTypesToMatch becomes one ContinguousCells. A run ends at a non-matching tile
        // or at the end of the row, so runs never span rows. For a row A A B A matching A, the
        // result gets runs of 2 tiles and 1 tile; with no behavior types given, the list is empty.
        List<ContinguousCells> result = new List<ContinguousCells>();

        for ( int Row = 0; Row < Chunk.CurrentHeightInTiles; Row++ )
        {
            ContinguousCells working = null;
            for ( int Column = 0; Column < Chunk.CurrentWidthInTiles; Column++ )
            {
                Tile tile = Chunk.Tiles[Row][Column];
                bool matches = false;
                for ( int i = 0; i < BehaviorTypesToMatch.Length; i++ )
                {
                    if ( tile.BehaviorType != BehaviorTypesToMatch[i] )
                        continue;
                    matches = true;
                    break;
                }
                if ( !matches )
                {
                    if ( working != null )
                    {
                        result.Add( working );
                        working = null;
                    }
                    continue;
                }
                if ( working == null )
                    working = new ContinguousCells();

                working.Tiles.Add( tile );
                // Entities are counted per tile, so one entity whose footprint covers three tiles
                // of the run adds 3.
                if ( tile.GameEntitiesWithCollisionFootprintOnThisTile != null )
                    working.CountOfEntitiesInTiles += tile.GameEntitiesWithCollisionFootprintOnThisTile.Count;
            }
            // Closes a run that reaches the last column.
            if ( working != null )
            {
                result.Add( working );
                working = null;
            }
        }

        return result;
    }
}

/// <summary>
/// One horizontal run of matching tiles from a single chunk row, with the summed per-tile count of
/// entity footprints.
/// </summary>
public class ContinguousCells
{
    public List<Tile> Tiles = new List<Tile>();
    public int CountOfEntitiesInTiles = 0;
}
