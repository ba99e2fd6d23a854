/// <summary>
/// Selects a fade style, either None or one at the Top.
/// </summary>
public enum FadeType {
    None,
    Top,
}
