/*
 * Checks two shared helpers: shuffling into a new list keeps every item, and a token split on a
 * character drops empty parts only when RemoveEmptyEntries is passed.
 */
using DraneRex.Shared.Helpers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraneRex.Tests
{
	public class HelperTests
	{
		[Fact]
		public void ShuffleKeepsEveryItem()
		{
			var items = Enumerable.Range(0, 50).ToList();

			var shuffled = TableHelper.ShuffleListIntoNewList(items);

			Assert.Equal(items, shuffled.OrderBy(i => i));
		}

		[Fact]
		public void SplitDropsEmptyPartsOnlyWhenAsked()
		{
			var phrase = "am#is##are#".AsMemory();

			Assert.Equal(new[] { "am", "is", "are" }, phrase.TokenSplit('#', StringSplitOptions.RemoveEmptyEntries).Select(m => m.ToString()));
			// Without the option, the empty part between "##" and the one after the last "#" stay,
			// so "am#is##are#" gives five parts.
			Assert.Equal(5, phrase.TokenSplit('#', StringSplitOptions.None).Length);
		}
	}
}
