/// <summary>
/// Actor animation stance; indexes arrays of 7 (images and animation counters per stance).
/// </summary>
public enum ActorImageStance {
    Standing = 0,
    Walk = 1,
    Run = 2,
    Jump = 3,
    Fall = 4,
    DuckHold = 5,
    Magic = 6,
}
