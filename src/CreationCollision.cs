/// <summary>
/// Whether creating an entity tests its spot for collisions first.
/// </summary>
public enum CreationCollision {
    DoNormalCollision,
    SkipBecauseAlreadyTested,
}
