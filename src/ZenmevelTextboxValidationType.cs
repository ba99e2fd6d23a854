/// <summary>
/// Kinds of input check for a textbox; NONE, zero, is the default.
/// </summary>
public enum ZenmevelTextboxValidationType
{
    NONE = 0,
    INTEGER = 1,
    SERIALIZATION_SAFE_TEXT = 2,
}
