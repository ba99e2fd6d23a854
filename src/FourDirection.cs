/// <summary>
/// Clockwise from North; adding one modulo Length turns right, e.g. West (3) + 1 wraps to North
/// (0).
/// </summary>
public enum FourDirection {
    North = 0, // Positive Y
    East = 1, // Positive X
    South = 2, // Negative Y
    West = 3, // Negative X

    /// <summary>
    /// Count sentinel equal to 4; not a direction.
    /// </summary>
    Length,
}
