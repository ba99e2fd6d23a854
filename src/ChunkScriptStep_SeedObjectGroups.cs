/*
 * Places several clusters of entities in a chunk from one entity_types list read out of the
 * script's XML. ReadFromNode only stores the attributes, and the first Execute turns the
 * entity_types text into possibilities that later runs reuse. Each group draws its size, then
 * draws and places its objects one at a time. The first object placed becomes the focal point, and
 * each later object in the group is searched for near it. The chunk's working lists are cleared
 * after each group, and every group starts again with a zero focal point.
 */
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Seeds clusters of objects: for each group the first object goes anywhere it fits, and the rest
/// of the group goes on the seed spots within max_column_offset and max_row_offset tiles of it.
/// </summary>
public class ChunkScriptStep_SeedObjectGroups : ChunkScriptStep
{
    private string entityTypesToParse = "";
    private List<ChunkScriptEntityPossibility> EntityPossibilities = null;
    public int MinimumNumberOfGroups = 1;
    public int MaximumNumberOfGroups = 1;
    public int MinimumObjectsPerGroup = 1;
    public int MaximumObjectsPerGroup = 1;
    public int MaxColumnOffset = 4;
    public int MaxRowOffset = 2;
    public int NumberOfTriesIfCollides = 20;

    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node )
    {
        // Parsed on the first Execute, once the world whose unlocks count is loaded.
        EntityPossibilities = new List<ChunkScriptEntityPossibility>();
        // entity_types is required: when it is absent the indexer returns null and reading Value
        // throws. The other attributes are optional and keep the defaults above, and a non-numeric
        // value makes Convert.ToInt32 throw.
        entityTypesToParse = Node.Attributes["entity_types"].Value;

        XmlAttribute attribute = Node.Attributes["min_groups"];
        if ( attribute != null )
            MinimumNumberOfGroups = Convert.ToInt32( attribute.Value );
        attribute = Node.Attributes["max_groups"];
        if ( attribute != null )
            MaximumNumberOfGroups = Convert.ToInt32( attribute.Value );
        attribute = Node.Attributes["min_objects_per_group"];
        if ( attribute != null )
            MinimumObjectsPerGroup = Convert.ToInt32( attribute.Value );
        attribute = Node.Attributes["max_objects_per_group"];
        if ( attribute != null )
            MaximumObjectsPerGroup = Convert.ToInt32( attribute.Value );
        attribute = Node.Attributes["max_column_offset"];
        if ( attribute != null )
            MaxColumnOffset = Convert.ToInt32( attribute.Value );
        attribute = Node.Attributes["max_row_offset"];
        if ( attribute != null )
            MaxRowOffset = Convert.ToInt32( attribute.Value );
        attribute = Node.Attributes["number_tries_if_collides"];
        if ( attribute != null )
            NumberOfTriesIfCollides = Convert.ToInt32( attribute.Value );
    }

    protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
    {
        // If parsing gives no possibilities, this Execute returns, and the next Execute parses the
        // same text again.
        if ( EntityPossibilities.Count == 0 )
            ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( entityTypesToParse, EntityPossibilities );
        if ( EntityPossibilities.Count == 0 )
            return;

        // Upper bounds are inclusive.
        int numberOfGroups = MinimumNumberOfGroups;
        // When the maximum is not above the minimum, the minimum is used as it is, so a max_groups
        // below min_groups still gives min_groups groups.
        if ( MaximumNumberOfGroups > MinimumNumberOfGroups )
            numberOfGroups = Random.Next( MinimumNumberOfGroups, MaximumNumberOfGroups + 1 );

        for ( int group = 0; group < numberOfGroups; group++ )
        {
            int numberOfObjects = MinimumObjectsPerGroup;
            if ( MaximumObjectsPerGroup > MinimumObjectsPerGroup )
                numberOfObjects = Random.Next( MinimumObjectsPerGroup, MaximumObjectsPerGroup + 1 );

            ZenmevelPoint focalPoint = ZenmevelPoint.ZeroZeroPoint;
            for ( int i = 0; i < numberOfObjects; i++ )
            {
                // One possibility is picked evenly and then asked for a type. A None draw skips
                // this slot, so a group can end up with fewer objects than were drawn for it.
                GameEntityType toCreate = EntityPossibilities[Random.Next( 0, EntityPossibilities.Count )].DrawTypeOutOfBag( Context, Random );
                if ( toCreate == GameEntityType.None )
                    continue;
                GameEntityTypeData typeData = GameEntityTypeData.Lookup[(int)toCreate];
                // The drawn type is swapped for the type this chunk should seed instead, and that
                // type's FinalType is what gets placed.
                typeData = GameEntityTypeData.Lookup[(int)typeData.GetEffectiveEntityTypeToSeed( Chunk )];
                toCreate = typeData.FinalType;
                if ( toCreate == GameEntityType.None )
                    continue;

                ZenmevelPoint position;
                // The focal point starts at zero and only a placed object sets it, so this branch
                // runs only after an object of this group has been placed.
                if ( focalPoint.X > 0 )
                {
                    // Types that may go anywhere have no seed spots to limit them to.
                    if ( typeData.CollisionProfile.SeedingType != EntitySeedingType.AbsolutelyAnywhere )
                        Chunk.FillBoundedSeedReadyTilesNearFocalPoint( focalPoint, typeData.CollisionProfile.SeedingType, MaxColumnOffset, MaxRowOffset );
                    position = Chunk.GetRandomLocationForNewEntityOfType( toCreate, FindLocationType.NonBossORNPC, focalPoint, CollisionFlags.None,
                        PlayerCollisionType.None, NumberOfTriesIfCollides, true, SortMethod.Random, Override.None, true, Random );
                }
                else
                    position = Chunk.GetRandomLocationForNewEntityOfType( toCreate, FindLocationType.NonBossORNPC, CollisionFlags.None,
                        PlayerCollisionType.None, NumberOfTriesIfCollides, true, SortMethod.Random, Override.None, true, Random );

                // An X of zero or below is the failure value of the location search.
                if ( position.X <= 0 )
                    continue;
                // The location search has already tested collision, so adding the entity skips
                // that test.
                Chunk.ResultGenerationOnly_AddNewEntity( toCreate, position, 1f, Random, CreationCollision.SkipBecauseAlreadyTested, -1 );
                // If the first object found no room, the next one that is placed becomes the focal
                // point.
                if ( focalPoint.X <= 0 )
                    focalPoint = position;
            }
            Chunk.ClearAllWorkingLists();
        }
    }
}
