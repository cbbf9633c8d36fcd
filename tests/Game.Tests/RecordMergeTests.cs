/*
 * Checks the merge rules of saved records. Statistics keep the larger value per field. Hint lists
 * match entries by NameID and add copies of new ones. Item and shop states merge only with a
 * record of the same NameID. The assembly attribute turns off parallel test runs, since the tests
 * swap the process-wide console writer and reset shared engine state.
 */
using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RecordMergeTests
{
	[Fact]
	public void RecordsMergeByTakingTheLargerValueAndMatchingNameID()
	{
		var mine = new ELVONEXGameplayStatistics { Wins = 3, Loses = 5, SeizedTiles = 1 };
		// Merging null reports false and leaves the record unchanged.
		Assert.False(mine.Merge(null));
		// Per field the larger value wins: Wins 3 vs 7 gives 7, Loses 5 vs 2 keeps 5, SeizedTiles
		// 1 vs 4 gives 4.
		Assert.True(mine.Merge(new ELVONEXGameplayStatistics { Wins = 7, Loses = 2, SeizedTiles = 4 }));
		Assert.Equal(7, mine.Wins);
		Assert.Equal(5, mine.Loses);
		Assert.Equal(4, mine.SeizedTiles);

		var almanach = new ELVONEXAlmanachState();
		almanach.DiscoveredHints.Add(new ELVONEXAlmanachHintState { NameID = "a", IsFresh = true });
		var other = new ELVONEXAlmanachHintState { NameID = "b", IsFresh = true };
		Assert.True(almanach.Merge(new List<ELVONEXAlmanachHintState> { new ELVONEXAlmanachHintState { NameID = "a", IsFresh = false }, other }));
		Assert.Equal(2, almanach.DiscoveredHints.Count);
		// The existing hint "a" takes the incoming IsFresh false. The new hint "b" is added as a
		// copy, not as the same object.
		Assert.False(almanach.DiscoveredHints[0].IsFresh);
		Assert.NotSame(other, almanach.DiscoveredHints[1]);

		var owned = new ELVONEXMyItemState { NameID = "tent", Quantity = 2, TotallySpendBeer = 9 };
		// A different NameID merges nothing and returns false.
		Assert.False(owned.Merge(new ELVONEXMyItemState { NameID = "booze", Quantity = 8 }));
		// Quantity takes the larger 5, while TotallySpendBeer keeps its own larger 9.
		Assert.True(owned.Merge(new ELVONEXMyItemState { NameID = "tent", Quantity = 5, TotallySpendBeer = 1 }));
		Assert.Equal(5, owned.Quantity);
		Assert.Equal(9, owned.TotallySpendBeer);

		var stock = new ELVONEXShopItemState { NameID = "tent", AvailableQuantity = 4 };
		// AvailableQuantity 4 vs 1 keeps 4, and IsFreshDelivery becomes true from the incoming
		// record.
		Assert.True(stock.Merge(new ELVONEXShopItemState { NameID = "tent", AvailableQuantity = 1, IsFreshDelivery = true }));
		Assert.Equal(4, stock.AvailableQuantity);
		Assert.True(stock.IsFreshDelivery);
	}
}
