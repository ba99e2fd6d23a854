/// <summary>
/// Three NPC classes numbered 1 to 3 after None=0, so Length is 4.
/// </summary>
public enum NPCClassType : int
{
    None = 0, Scout = 1, Skirmisher=2, Soldier=3,
    Length
}
