using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Places at most one entity per run: it picks one possibility, resolves its effective type, finds
/// a position and adds it.
/// </summary>
public class ChunkScriptStep_SeedSingleObject : ChunkScriptStep
{
    private string entityTypesToParse;
    private List<ChunkScriptEntityPossibility> EntityPossibilities = null;
    public int PercentChanceToInclude = 100; //default
    public int NumberOfTriesIfCollides = 20; //default
    public int MaxInChunk = 0; //default

    /// <summary>
    /// Only entity_types is required; the other attributes keep their field defaults when absent.
    /// </summary>
    public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, XmlNode Node)
    {
        // The list is left empty here and filled lazily on the first Execute, so parsing happens
        // once per step instance.
        EntityPossibilities = new List<ChunkScriptEntityPossibility>();
        entityTypesToParse = Node.Attributes["entity_types"].Value;
        XmlAttribute pctToInclude = Node.Attributes["percent_chance_to_include"];
        if (pctToInclude != null)
            PercentChanceToInclude = Convert.ToInt32(pctToInclude.Value);
        XmlAttribute numberTries = Node.Attributes["number_tries_if_collides"];
        if (numberTries != null)
            NumberOfTriesIfCollides = Convert.ToInt32(numberTries.Value);
        XmlAttribute maxInChunkAttr = Node.Attributes["max_in_chunk"];
        if (maxInChunkAttr != null)
            MaxInChunk = Convert.ToInt32(maxInChunkAttr.Value);
    }
    
    /// <summary>
    /// Shared across all instances and cleared before each use, so Execute must not run
    /// concurrently or reentrantly.
    /// </summary>
    private static List<GameEntityType> workingEntityTypes = new List<GameEntityType>();
    protected override void Execute(Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random)
    {
        if (EntityPossibilities != null && EntityPossibilities.Count == 0)
            ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList(entityTypesToParse, EntityPossibilities);

        if (EntityPossibilities.Count == 0)
            return;
        if (PercentChanceToInclude < 100)
        {
            // Next(0, 100) yields 0..99, so a value equal to the percent still passes; 50 lets 51
            // of 100 rolls through.
            if (Random.Next(0, 100) > PercentChanceToInclude)
                return;
        }

        if (MaxInChunk > 0)
        {
            workingEntityTypes.Clear();
            //first see if we're already at the max in this chunk, and early exit if need be
            for (int i = 0; i < EntityPossibilities.Count; i++)
            {
                // Every possibility's types are counted against the limit, not just the one later
                // drawn.
                EntityPossibilities[i].ExpandAllTypesToWorkingList(Context, workingEntityTypes);
            }
            int totalFound = 0;
            for (int i = 0; i < Chunk.GameEntities.Count; i++)
            {
                GameEntity e = Chunk.GameEntities[i];
                for (int j = 0; j < workingEntityTypes.Count; j++)
                {
                    // An entity whose type appears twice in the working list is counted twice.
                    if (e.TypeData.FinalType == workingEntityTypes[j])
                    {
                        totalFound++;
                        // Counts already present, so with MaxInChunk 3 and three matches nothing
                        // more is added.
                        if (totalFound >= MaxInChunk)
                            return;
                    }
                }
            }
        }

        GameEntityType toCreate = EntityPossibilities[Random.Next(0, EntityPossibilities.Count)].DrawTypeOutOfBag(
            Context, Random);
        GameEntityTypeData typeData = GameEntityTypeData.Lookup[(int)toCreate];

        // Types without static-object data skip the smallish-chunk check entirely.
        if (typeData.StaticObjectSubData != null &&
            !typeData.StaticObjectSubData.MayBeSeededInSmallishChunks)
        {
            if (!Chunk.GetMaySeedEntitiesThatMayNotBeSeededInSmallishChunks())
                return;
        }

        // Resolved once here so the collision profile and type used for placement match what will
        // be seeded.
        typeData = GameEntityTypeData.Lookup[(int)typeData.GetEffectiveEntityTypeToSeed(Chunk)];
        toCreate = typeData.FinalType;

        //this usage is a bit confusing; we send in the intra chunk focal point as the preferred position
        //that means it won't go there unless it's in bounds already
        //because we want it all to cluster near that point though, we will also send in a contiguous seed ready map
        ZenmevelPoint position;
        // An X of zero or below means no focal point has been set for this context.
        if (Context.IntraChunkFocalPoint.X > 0)
        {
            Chunk.FillContiguousSeedReadyTilesNearFocalPoint(Context.IntraChunkFocalPoint, typeData.CollisionProfile.SeedingType);
            position = Chunk.GetRandomLocationForNewEntityOfType(toCreate, FindLocationType.NonBossORNPC,
                Context.IntraChunkFocalPoint, CollisionFlags.None,
                PlayerCollisionType.None,
                NumberOfTriesIfCollides,
                true, SortMethod.Random, Override.None, true, Random);
        }
        else
            position = Chunk.GetRandomLocationForNewEntityOfType(toCreate, FindLocationType.NonBossORNPC,
                CollisionFlags.None,
                PlayerCollisionType.None,
                NumberOfTriesIfCollides,
                true, SortMethod.Random, Override.None, Random);

        // An X of zero or below is the failure value of the location search.
        if (position.X <= 0)
            return; //couldn't find anywhere it could go

        //there's a risk that our GetRandomLocation call did not succeed inside the focal area
        //so we need to provide the option of setting the focal point right here which this bool is for
        if (Context.ShouldSetIntraChunkFocalPoint)
        {
            Context.IntraChunkFocalPoint = position;
            Context.ShouldSetIntraChunkFocalPoint = false;
        }

        //recalc the entities based on specific position
        typeData = GameEntityTypeData.Lookup[(int)typeData.GetEffectiveEntityTypeToSeed(Chunk)];
        toCreate = typeData.FinalType;

        // Collision testing is skipped because the location search already tested this type at
        // this position.
        GameEntity created = Chunk.ResultGenerationOnly_AddNewEntity(toCreate, position, 1f, Random, CreationCollision.SkipBecauseAlreadyTested, -1);

        // Resets the seed-ready tiles filled near the focal point so the next step starts fresh.
        Chunk.ClearAllWorkingLists();
    }
}
