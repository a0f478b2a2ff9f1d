using brivovio;
using UnityEngine;
using Xunit;

public class SharedTests : GameTest
{
	static TBFixedDecimal Raw(long raw) { return new TBFixedDecimal(raw, true); }

	// The rank curve the critical and block rates go through: integer Q16.16 results, the same on every client.
	[Fact]
	public void CustomPowerMapsValuesOntoBands()
	{
		// 0.5 lies in band 16 (31149..38125): 16 * 3277 + ((3277 * 1619) >> 16 << 16) / 6976
		Assert.Equal(53183L, TBCustomPower.Get(Raw(32768)).Get());
		// A value equal to a threshold stays in the band below with a fraction of 1.
		Assert.Equal(9L * 3277 + 3266, TBCustomPower.Get(Raw(6502)).Get());
		// Below threshold[0] the first band extends downwards; the product floors to -1 raw.
		Assert.Equal(-21845L, TBCustomPower.Get(Raw(-3)).Get());
	}
}
