/// <summary>
/// Multi-stage process kinds; only GameInit=1 exists besides the None=0 default.
/// </summary>
public enum MultiStageProcessType : int
{
    None = 0,
    GameInit=1
}
