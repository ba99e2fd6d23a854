/// <summary>
/// The player's texture compression setting, lightest first.
/// </summary>
public enum DesiredCompression
{
    LowCompressed,
    MediumCompressed,
    SemiCompressed,
    HeavilyCompressed
}
