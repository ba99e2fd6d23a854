
/// <summary>
/// Holds a dungeon's generation style and interior floor count, which default to None and -1.
/// </summary>
public class DungeonGenerationData
{
  public DungeonGenerationStyle GenerationStyle = DungeonGenerationStyle.None;

  public int InteriorFloors = -1;
}
