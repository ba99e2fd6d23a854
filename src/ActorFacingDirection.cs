/// <summary>
/// Which way an actor faces; Length means no facing.
/// </summary>
public enum ActorFacingDirection {
    West = 0,
    East = 1,
    Length,
}
