/// <summary>
/// Collision sizes Minor to Giant as 1 through 4; None=0 is unset.
/// </summary>
public enum MonsterCollisionScale : int {
  None=0,
  Minor=1, Normal=2, Large=3, Giant=4
}
