/// <summary>
/// Slot kinds for a key binding: two keyboard keys, two modifiers, mouse, or joystick/axis.
/// </summary>
public enum KeyBindMappingType : int {
  None=0,
  Keyboard1=1,
  Keyboard2=2,
  KeyboardModifier1=3,
  KeyboardModifier2=4,
  Mouse=5,
  JoystickOrAxis=6
}
