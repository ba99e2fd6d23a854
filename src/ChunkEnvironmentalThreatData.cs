/// <summary>
/// The state one chunk keeps for a macrogame environmental threat in reach: the reload timer and,
/// once an attack profile has been triggered, the countdown until that profile spawns.
/// </summary>
public class ChunkEnvironmentalThreatData
{
    public MacrogameEnvironmentalThreat Threat;
    public EnvironmentalThreatAttackProfile TriggeredProfile = null;
    public float RemainingReloadSeconds = 0f;
    public float RemainingSecondsUntilProfileSpawns = 0f;

    private ChunkEnvironmentalThreatData()
    {
    }

    public static ChunkEnvironmentalThreatData Create( MacrogameEnvironmentalThreat Threat )
    {
        return new ChunkEnvironmentalThreatData()
        {
            Threat = Threat
        };
    }

    /// <summary>
    /// Only threats drawn in the chunk backdrop have images to load.
    /// </summary>
    public void PreloadAllImages()
    {
        if ( !Threat.TypeData.ShouldBeDrawnInChunkBackdrop || Threat.TypeData.Animator == null )
            return;
        Threat.TypeData.Animator.PreloadAllImages();
    }
}
