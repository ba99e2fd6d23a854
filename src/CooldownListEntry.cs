/// <summary>
/// One running cooldown on an actor: how long until it clears, and the largest amount it held since
/// it last cleared (for drawing the fraction remaining).
/// </summary>
public class CooldownListEntry
{
    public CooldownType CooldownType;
    public float RemainingCooldownUntilNextClear;
    public float HighestRemainingCooldownSinceLastClear;

    private CooldownListEntry() { }
    public static CooldownListEntry Create( CooldownType CooldownType, float CooldownLength )
    {
        return new CooldownListEntry()
        {
            CooldownType = CooldownType,
            RemainingCooldownUntilNextClear = CooldownLength,
            HighestRemainingCooldownSinceLastClear = CooldownLength
        };
    }
}
