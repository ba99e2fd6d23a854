/// <summary>
/// How an entity leaves when it dies.
/// </summary>
public enum DeathEffect {
    DieImmediately,
    Shrink,
}
