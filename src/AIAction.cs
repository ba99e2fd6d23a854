/// <summary>
/// Five choices of AI action; Pursue is the enum's default value.
/// </summary>
public enum AIAction
{
    Pursue,
    FireRangedAndPursue,
    FireRangedAndStand,
    FireRangedAndFlee,
    Flee,
}
