/// <summary>
/// Nine sync size steps, One=0 through NOver400=8, with no Length member.
/// </summary>
public enum NetworkSyncSize : int
{
    One = 0,
    OneHundred = 1,
    OneThousand = 2,
    NOver2400 = 3,
    NOver2000 = 4,
    NOver1600 = 5,
    NOver1200 = 6,
    NOver800 = 7,
    NOver400 = 8,
}
