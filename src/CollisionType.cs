/// <summary>
/// Which collision box and rules a collision check uses.
/// </summary>
public enum CollisionType {
    WithActor,
    WithWorldRigid,
    WithWorldFlexible,
    WithWorldNoOverlap,
    SkipCollision,
    SlowingWhenInContactWithType,
    Explosion,
}
