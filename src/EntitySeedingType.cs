/// <summary>
/// Which seed spots of a chunk an entity type may be seeded on (CollisionProfile.SeedingType);
/// Chunk.GetTilesToSeedOnForSeedingType gives the tile list for each.
/// </summary>
public enum EntitySeedingType
{
    AbsolutelyAnywhere,
    AnyEntitySurfaceOrUndergroundSeedSpot,
    AnyEntitySurfaceSeedSpot,
    AnyEntityUndergroundSeedSpot,
    InteractiveEntitySurfaceOrUndergroundSeedSpotOnly,
    InteractiveEntitySurfaceSeedSpotOnly,
    InteractiveEntityUndergroundSeedSpotOnly,
}
