/// <summary>
/// Input contexts 0 through 4; UtilityAnytime=0 is the default, and Length is 5.
/// </summary>
public enum InputContext : int {
  UtilityAnytime=0,
  InGame=1,
  InGameEvenWhileOnKeyboardNavigableMenu=2,
  OnKeyboardNavigableMenu=3,
  InGameOrOnMultiplayerServer=4,
  Length
}
