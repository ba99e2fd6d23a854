using System.Collections.Generic;

/// <summary>
/// One attack of an environmental threat: the effects shown when it triggers, the shots that
/// follow after a delay, and how long until the threat may trigger again.
/// </summary>
public class EnvironmentalThreatAttackProfile
{
    public float NumberOfSecondsBetweenTriggerAndSpawn;
    public float NumberOfSecondsBetweenTriggerAndReloaded;
    public bool SpawnsShotsNearPlayerXCoordinates;
    public readonly List<NonSimEffectSpawningProfile> OnTriggerNonSimEffectProfiles = new List<NonSimEffectSpawningProfile>();
    public readonly List<EnvironmentalThreatAttackProfileEntry> Entries = new List<EnvironmentalThreatAttackProfileEntry>();
}
