/*
 * Holds a named tileset's layer and entity possibility lists, which chunk script steps fill in and
 * replace.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChunkScriptTileset
{
    public string Name;
    public List<ChunkScriptLayerPossibility> LayerPossibilities = null;
    public List<ChunkScriptEntityPossibility> EntityPossibilities = null;

    private ChunkScriptTileset()
    {
    }

    /// <summary>
    /// The private constructor leaves Create as the only way to build one; both lists are stored by
    /// reference, not copied.
    /// </summary>
    public static ChunkScriptTileset Create(
        string Name
        ,List<ChunkScriptLayerPossibility> LayerPossibilities
        ,List<ChunkScriptEntityPossibility> EntityPossibilities
    ) {
        ChunkScriptTileset toReturn = new ChunkScriptTileset();
        toReturn.Name = Name;
        toReturn.LayerPossibilities = LayerPossibilities;
        toReturn.EntityPossibilities = EntityPossibilities;
        return toReturn;
    }
}
