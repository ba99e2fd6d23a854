/// <summary>
/// Two values held together in a class, so every holder of the reference sees changes made
/// through any of them (a count kept in a list can be changed in place).
/// </summary>
public class RefPair<L, R>
{
	public L LeftItem;

	public R RightItem;

	public RefPair(L LeftItem, R RightItem)
	{
		this.LeftItem = LeftItem;
		this.RightItem = RightItem;
	}

	public static RefPair<L, R> Create(L LeftItem, R RightItem)
	{
		return new RefPair<L, R>(LeftItem, RightItem);
	}
}
