/// <summary>
/// Lists game mechanic kinds; only None=0 exists, so Length is 1.
/// </summary>
public enum GameMechanicType : int {
  None=0,
  Length
}
