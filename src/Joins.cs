/// <summary>
/// Join modes where None is 2, not 0, so an unset Joins reads as Fill.
/// </summary>
public enum Joins : int {
  Fill=0,
  Weld=1,
  None=2
}
