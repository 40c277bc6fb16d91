/*
 * Checks ProductVersion ordering: parts compare left to right, and a null part counts as equal, so
 * 1.null.null equals 1.5.2.
 */
using Xunit;

namespace Tests
{
	public class ProductVersionTests
	{
		[Fact]
		public void ComparesPartByPartAndTreatsAMissingPartAsEqual()
		{
			Assert.True(new ProductVersion(1, 2, null) < new ProductVersion(1, 3, 0));
			Assert.True(new ProductVersion(2, null, null) > new ProductVersion(1, 9, 9));
			Assert.Equal(0, new ProductVersion(1, null, null).CompareTo(new ProductVersion(1, 5, 2)));
		}
	}
}
