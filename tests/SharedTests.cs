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

	// Both clients of a battle seed their rolls alike and must draw the same numbers.
	[Fact]
	public void SeededRandomRepeatsItsSequence()
	{
		var a = new TBrand(20261213L);
		var b = new TBrand(20261213L);
		for (int i = 0; i < 100; i++)
		{
			Assert.Equal(a.Range(0, 10000), b.Range(0, 10000));
			Assert.Equal(a.Range(Raw(0), TBFixedDecimal.One).Get(), b.Range(Raw(0), TBFixedDecimal.One).Get());
		}
		Assert.NotEqual(new TBrand(1L).Next(), new TBrand(2L).Next());
	}

	[Fact]
	public void RandomRangesStayInsideTheirBounds()
	{
		var rand = new TBrand(7L);
		bool sawMin = false;
		for (int i = 0; i < 1000; i++)
		{
			int r = rand.Range(1, 4);
			Assert.InRange(r, 1, 3);
			sawMin |= r == 1;
			var f = rand.Range(new TBFixedDecimal(-2), new TBFixedDecimal(2));
			Assert.True(f >= new TBFixedDecimal(-2) && f < new TBFixedDecimal(2));
		}
		Assert.True(sawMin);
		// An empty range gives its lower end.
		Assert.Equal(5, rand.Range(5, 5));
	}

	// The global input reader runs every frame; with no finger down it reports nothing.
	[Fact]
	public void InputReaderRunsWithNoTouches()
	{
		var go = new GameObject("GlobalObject");
		go.AddComponent<TBinput>();
		EngineLoop.RunFrames(10);

		Vector2 pos = new Vector2(3f, 4f);
		Assert.Equal(0, TBinput.GetTouchCount());
		Assert.False(TBinput.GetTouch(0, ref pos));
		Assert.False(TBinput.GetTap(0, ref pos));
		Assert.False(TBinput.GetFlick(1, ref pos));
		Assert.False(TBinput.GetTouchLong(0, ref pos));
		Assert.Equal(new Vector2(3f, 4f), pos);
		Assert.Equal(TBinput.TouchPhase.DoNot, TBinput.GetTouchPhase(0));
		Assert.Equal(TBinput.Direction.DONOT, TBinput.GetTouchDirection(1));
	}
}
