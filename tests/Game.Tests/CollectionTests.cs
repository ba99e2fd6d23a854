/*
 * Checks ZenmevelSparseLookup: setting an existing key overwrites it in place without moving it,
 * removing a pair moves later pairs down one index, and a missing key reads as 0, the int default.
 */
using Xunit;

namespace Tests;

public class ZenmevelSparseLookupTests
{
	[Fact]
	public void OverwriteKeepsInsertionOrderAndRemovalShiftsLaterPairs()
	{
		ZenmevelSparseLookup<string, int> lookup = ZenmevelSparseLookup<string, int>.Create();
		lookup.AddPair("a", 1);
		lookup.AddPair("b", 2);
		lookup.AddPair("c", 3);
		lookup.SetItemForKey("a", 10);

		Assert.Equal(3, lookup.GetPairCount());
		Assert.Equal("a", lookup.GetPairByIndex(0).Key);
		Assert.Equal(10, lookup.GetItemForKey("a"));

		lookup.RemovePairByKey("b");
		Assert.Equal("c", lookup.GetPairByIndex(1).Key);
		Assert.False(lookup.GetHasKey("b"));
		Assert.Equal(0, lookup.GetItemForKey("b"));
	}
}
