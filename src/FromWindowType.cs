/// <summary>
/// Names three source-window kinds: Normal, ReferenceInfo and DeveloperHijinx.
/// </summary>
public enum FromWindowType {
    Normal,
    ReferenceInfo,
    DeveloperHijinx,
}
