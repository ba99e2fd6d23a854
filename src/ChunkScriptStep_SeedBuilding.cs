/// <summary>
/// Seeds one building from entity_types, placed like a single object. Buildings are wide, so
/// finding room for one gets more tries by default than a single object's 20.
/// </summary>
public class ChunkScriptStep_SeedBuilding : ChunkScriptStep_SeedSingleObject
{
    public ChunkScriptStep_SeedBuilding()
    {
        this.NumberOfTriesIfCollides = 100;
    }
}
