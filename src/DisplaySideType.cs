/// <summary>
/// Which sides of a tile layer are open edges (N, W, E, S), or which way its slope runs (*Angled).
/// </summary>
public enum DisplaySideType {
    None,
    N,
    E,
    S,
    W,
    NE,
    NW,
    NS,
    SE,
    SW,
    EW,
    NES,
    NWE,
    NWS,
    SWE,
    NWES,
    NEAngled,
    NWAngled,
    SEAngled,
    SWAngled,
}
