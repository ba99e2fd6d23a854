/// <summary>
/// Two line modes, Continuous and Discrete; Continuous=0 is the default value.
/// </summary>
public enum LineType : int {
  Continuous=0,
  Discrete=1
}
