/// <summary>
/// A script that invoke_sub_chunk_script runs inside a chunk's script: a root with one "steps"
/// child, read like an include. It is opened only when first run (OpenFileIfNotOpened).
/// </summary>
public class SubChunkScript : ChunkScriptInclude
{
    public SubChunkScript( Region Region, DungeonMetadata Dungeon, string Filename, bool OpenImmediately ) : base( Region, Dungeon, Filename, OpenImmediately )
    {
    }
}
