/// <summary>
/// A date on the world's calendar, counted in game turns (one turn is one day).
/// </summary>
public class NodeDate
{
    public int Turn;

    private NodeDate() { }
    public static NodeDate Create( int Turn )
    {
        return new NodeDate() { Turn = Turn };
    }

    public string GetFormattedAsString()
    {
        return "Day " + ( Turn + 1 );
    }
}
