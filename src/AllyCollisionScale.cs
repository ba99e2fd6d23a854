/// <summary>
/// Ally collision scale; above None means an ally.
/// </summary>
public enum AllyCollisionScale {
    None = 0,
}
