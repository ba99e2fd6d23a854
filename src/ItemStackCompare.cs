/// <summary>
/// Chooses whether stackability counts when items are compared; DoesNotMatter=0 is the default.
/// </summary>
public enum ItemStackCompare : int {
  DoesNotMatter=0,
  DifferentIfCannotStack=1
}
