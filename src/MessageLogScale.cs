/// <summary>
/// Message log sizes from Off=0 to Full=2; Off is the default.
/// </summary>
public enum MessageLogScale : int {
  Off=0, Normal=1, Full=2
}
