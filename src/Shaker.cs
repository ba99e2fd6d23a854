/// <summary>
/// Screen-shake state for a cutscene background (Cutscene.CurrentBackgroundShaker); none is set while no scene
/// asks for a shake.
/// </summary>
public class Shaker
{
}
