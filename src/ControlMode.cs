/// <summary>
/// Control scheme (GameSettings.CurrentControlMode).
/// </summary>
public enum ControlMode {
    KeyboardMode,
    GamepadAction,
}
