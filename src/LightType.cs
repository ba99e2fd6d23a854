/// <summary>
/// Light variants 0 through 4; an unset LightType reads as Normal=0.
/// </summary>
public enum LightType : int {
  Normal=0,
  Dim=1,
  Squared=2,
  VeryDim=3,
  DimSquared=4
}
