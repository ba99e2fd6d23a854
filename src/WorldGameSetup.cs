/// <summary>
/// How a world was set up, as the update check reports it: casual or not, and the highest tenth
/// of the game visited.
/// </summary>
public class WorldGameSetup
{
   public bool IsCasual = false;
   public int HighestTenthVisited = 0;
}
