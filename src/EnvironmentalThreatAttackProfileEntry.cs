/// <summary>
/// One shot of an environmental threat's attack: the ability it fires.
/// </summary>
public class EnvironmentalThreatAttackProfileEntry
{
    public AbilityType AbilityType;
}
