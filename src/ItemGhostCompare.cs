/// <summary>
/// Chooses whether ghost status counts when items are compared; DoesNotMatter=0 is the default.
/// </summary>
public enum ItemGhostCompare : int {
  DoesNotMatter=0,
  DifferentIfEitherGhost=1
}
