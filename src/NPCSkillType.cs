/// <summary>
/// Five NPC skills numbered 1 to 5 after None=0, so Length is 6.
/// </summary>
public enum NPCSkillType : int
{
    None = 0, 
    Combat = 1,
    Scavenging = 2,
    Construction = 3,
    Recruitment = 4,
    Worker = 5,
    Length
}
