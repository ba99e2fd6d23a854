/*
 * Holds the working state that a ChunkPopulationScript's steps read and write while populating a
 * chunk. This state is the row and column bounds plus named tilesets, single-character variables,
 * stamps, and entity and layer type groups. Each collection starts null and is created on its
 * first Create call, and lookups return null while it is still null. CreateCopy gives a child
 * context the same bounds and the same list objects, so additions made through a copy to an
 * existing list also show up in the parent. CleanupAfterAllUseIsDone releases the stamps once the
 * script is finished.
 */
using System;
using System.Collections.Generic;

public class ChunkScriptContext
{
    public ChunkPopulationScript Script;

    public int LeftmostColumn = 0, RightmostColumn = 0;
    public int TopmostRow = 0, BottommostRow = 0;

    public List<ChunkScriptTileset> Tilesets = null;

    public List<ChunkScriptVariable> Variables = null;

    //Why are the stamps here, and not in the individual steps? Because we want them to be able to span multiple steps, not just a single one!
    public List<ChunkScriptStamp> Stamps = null;

    public List<ChunkScriptEntityTypeGroup> EntityTypeGroups = null;
    public List<ChunkScriptLayerTypeGroup> LayerTypeGroups = null;

    public ZenmevelPoint IntraChunkFocalPoint = ZenmevelPoint.ZeroZeroPoint;
    public bool ShouldSetIntraChunkFocalPoint = false;

    /// <summary>
    /// Private, so instances come only from Create or CreateCopy.
    /// </summary>
    private ChunkScriptContext()
    {
    }
    public static ChunkScriptContext Create( ChunkPopulationScript Script )
    {
        return new ChunkScriptContext()
        {
            Script = Script,
        };
    }
    public ChunkScriptContext CreateCopy()
    {
        // Script, IntraChunkFocalPoint and ShouldSetIntraChunkFocalPoint are not carried over and
        // keep their defaults. A list that is still null is not shared: if the copy later creates
        // one, the parent keeps null.
        return new ChunkScriptContext()
        { //Note that as long as we're just reading within a chunk script, not multithreaded, it's perfectly fine to leech the memory of the lists themselves via pointers
            //However, this does mean that we shouldn't directly manipulate a list that comes out of one of these ChunkScriptContexts, because it could affect the parent!
            LeftmostColumn = LeftmostColumn,
            RightmostColumn = RightmostColumn,
            TopmostRow = TopmostRow,
            BottommostRow = BottommostRow,
            Variables = Variables,
            Tilesets = Tilesets,
            Stamps = Stamps,
            EntityTypeGroups = EntityTypeGroups,
            LayerTypeGroups = LayerTypeGroups,
        };
    }


    public ChunkScriptVariable GetVariableByCharacter( char Character )
    {
        if ( Variables == null )
            return null;
        // A linear scan that returns the first match; the Create methods do not check for
        // duplicates, so a second variable with the same character is never found here.
        for ( int i = 0; i < Variables.Count; i++ )
        {
            if ( Variables[i].Character == Character )
                return Variables[i];
        }
        return null;
    }
    public ChunkScriptVariable CreateNewVariable( char Character )
    {
        if ( Variables == null )
            Variables = new List<ChunkScriptVariable>();

        // New variables are appended, so any earlier variable with the same character keeps
        // shadowing this one in lookups.
        ChunkScriptVariable result = ChunkScriptVariable.Create( Character, null, null, 0, 100 );
        Variables.Add( result );
        return result;
    }

    public ChunkScriptTileset GetTilesetByName( string Name )
    {
        if ( Tilesets == null )
            return null;
        for ( int i = 0; i < Tilesets.Count; i++ )
        {
            if ( Tilesets[i].Name == Name )
                return Tilesets[i];
        }
        return null;
    }
    public ChunkScriptTileset CreateNewTileset( string Name )
    {
        if ( Tilesets == null )
            Tilesets = new List<ChunkScriptTileset>();

        ChunkScriptTileset result = ChunkScriptTileset.Create( Name, null, null );
        Tilesets.Add( result );
        return result;
    }

    /// <summary>
    /// An existing tileset is returned unchanged and both possibility strings are ignored; passing
    /// "" leaves that list as ChunkScriptTileset.Create set it.
    /// </summary>
    public ChunkScriptTileset SetTilesetOnlyIfNotAlreadySet( string Name, string EntityPossibilities, string LayerPossibilities )
    {
        ChunkScriptTileset result = GetTilesetByName( Name );
        if ( result != null )
            return result;

        result = CreateNewTileset( Name );
        if ( EntityPossibilities != "" )
        {
            result.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
            ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( EntityPossibilities, result.EntityPossibilities );
        }
        if ( LayerPossibilities != "" )
        {
            result.LayerPossibilities = new List<ChunkScriptLayerPossibility>();
            ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList( LayerPossibilities, result.LayerPossibilities );
        }
        return result;
    }
    public ChunkScriptTileset SetTilesetEvenIfAlreadySet( string Name, string EntityPossibilities, string LayerPossibilities )
    {
        // An existing tileset first gets fresh empty lists, so its old possibilities are dropped
        // even when the new string is "". The same object is kept, so anything already holding it
        // sees the change.
        ChunkScriptTileset result = GetTilesetByName( Name );
        if ( result != null )
        {
            result.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
            result.LayerPossibilities = new List<ChunkScriptLayerPossibility>();
        }
        else
            result = CreateNewTileset( Name );
        if ( EntityPossibilities != "" )
        {
            result.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
            ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( EntityPossibilities, result.EntityPossibilities );
        }
        if ( LayerPossibilities != "" )
        {
            result.LayerPossibilities = new List<ChunkScriptLayerPossibility>();
            ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList( LayerPossibilities, result.LayerPossibilities );
        }
        return result;
    }

    /// <summary>
    /// A static scratch list shared by every context; it is cleared and refilled on each call, so
    /// its contents only matter during that call.
    /// </summary>
    private static List<ChunkScriptStamp> workingStamps = new List<ChunkScriptStamp>();
    public ChunkScriptStamp GetRandomStampWithName( string StampName, MersenneTwister Random )
    {
        if ( Stamps == null )
            return null;
        workingStamps.Clear();
        for ( int i = 0; i < Stamps.Count; i++ )
        {
            if ( Stamps[i].StampName == StampName )
                workingStamps.Add( Stamps[i] );
        }
        if ( workingStamps.Count > 0 )
        {
            // With several stamps of the same name, one is drawn at random; a single match is
            // returned without drawing, so the Random sequence is not advanced.
            if ( workingStamps.Count > 1 )
                return workingStamps[Random.Next( 0, workingStamps.Count )];
            else
                return workingStamps[0];
        }
        return null;
    }
    public ChunkScriptStamp CreateNewStamp( string StampName )
    {
        if ( Stamps == null )
            Stamps = new List<ChunkScriptStamp>();

        ChunkScriptStamp result = ChunkScriptStamp.Create( StampName );
        Stamps.Add( result );
        return result;
    }

    public ChunkScriptEntityTypeGroup GetEntityTypeGroupByName( string GroupName )
    {
        if ( EntityTypeGroups == null )
            return null;
        for ( int i = 0; i < EntityTypeGroups.Count; i++ )
        {
            if ( EntityTypeGroups[i].GroupName == GroupName )
                return EntityTypeGroups[i];
        }
        return null;
    }
    public ChunkScriptEntityTypeGroup CreateEntityTypeGroup( string GroupName )
    {
        // Same lazy creation as the other lists; on a copy whose list was null, the new list
        // belongs to the copy alone.
        if ( EntityTypeGroups == null )
            EntityTypeGroups = new List<ChunkScriptEntityTypeGroup>();

        ChunkScriptEntityTypeGroup result = ChunkScriptEntityTypeGroup.Create( GroupName, null, 0 );
        EntityTypeGroups.Add( result );
        return result;
    }

    public ChunkScriptLayerTypeGroup GetLayerTypeGroupByName( string GroupName )
    {
        if ( LayerTypeGroups == null )
            return null;
        for ( int i = 0; i < LayerTypeGroups.Count; i++ )
        {
            if ( LayerTypeGroups[i].GroupName == GroupName )
                return LayerTypeGroups[i];
        }
        return null;
    }
    public ChunkScriptLayerTypeGroup CreateLayerTypeGroup( string GroupName )
    {
        if ( LayerTypeGroups == null )
            LayerTypeGroups = new List<ChunkScriptLayerTypeGroup>();

        ChunkScriptLayerTypeGroup result = ChunkScriptLayerTypeGroup.Create( GroupName, null, 0 );
        LayerTypeGroups.Add( result );
        return result;
    }

    public void CleanupAfterAllUseIsDone()
    {
        // Copies share the Stamps list, so this clears the stamps for every context holding the
        // same list, the parent included.
        if ( Stamps != null )
        {
            for ( int i = 0; i < Stamps.Count; i++ )
                Stamps[i].CleanupAfterAllUseIsDone();
            Stamps.Clear();
        }
        workingStamps.Clear();
    }
}
