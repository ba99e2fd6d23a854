/// <summary>
/// Input device kinds held in a short, not an int; None=0 is the default.
/// </summary>
public enum InputSource : short {
  None=0,
  Mouse=1,
  Keyboard=2,
  Gamepad=3
}
