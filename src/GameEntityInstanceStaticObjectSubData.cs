/// <summary>
/// The per-instance state of a static object: how it is mirrored, and how far wind or explosions
/// have turned it.
/// </summary>
public class GameEntityInstanceStaticObjectSubData
{
    public readonly GameEntity Entity;
    public bool MirrorOnXAxis;
    public bool MirrorOnYAxis;
    public float WindstormRotationDegrees;
    public float ExplosionInducedExtraRotationSpeed;
    public bool SkipAllFurtherCollisionsOfThisWithOthers;

    public GameEntityInstanceStaticObjectSubData( GameEntity Entity )
    {
        this.Entity = Entity;
    }
}
