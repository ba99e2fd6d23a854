/// <summary>
/// Two values held together. A struct, so a copy taken from a list must be written back after it
/// is changed.
/// </summary>
public struct Pair<L, R>
{
	public L LeftItem;

	public R RightItem;

	public static Pair<L, R> Create(L LeftItem, R RightItem)
	{
		Pair<L, R> result = default(Pair<L, R>);
		result.LeftItem = LeftItem;
		result.RightItem = RightItem;
		return result;
	}
}
