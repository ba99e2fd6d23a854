/// <summary>
/// One multiple-choice setting: a label and the index of the chosen option.
/// </summary>
public class ZenmevelComplexSettingEntry
{
    public string Label = "";
    public int ChosenIndex = 0;

    public int GetChosenIndex()
    {
        return ChosenIndex;
    }
}
