using brivovio;
using Tiger.InGame;
using Tiger.InGame.Additional;
using UniRx;
using UnityEngine;
using Xunit;

public class InGameTests : GameTest
{
	static RandomValueGenerator AddGenerator(string name)
	{
		return new GameObject(name).AddComponent<RandomValueGenerator>();
	}

	static int[] Rolls(RandomValueGenerator rng)
	{
		var rolls = new int[12];
		for (int i = 0; i < rolls.Length; i += 3)
		{
			rolls[i] = rng.Range(1, 6);
			rolls[i + 1] = rng.GetRandomValueForPercent();
			rolls[i + 2] = rng.IsWin(5000) ? 1 : 0;
		}
		return rolls;
	}

	[Fact]
	public void SeededGeneratorRepeatsItsSequence()
	{
		var rng = AddGenerator("Random");
		EngineLoop.RunFrame();
		Assert.Same(rng, RandomValueGenerator.Instance);

		RandomValueGenerator.Instance.Initialize(19901230);
		int[] first = Rolls(RandomValueGenerator.Instance);
		RandomValueGenerator.Instance.Initialize(19901230);
		Assert.Equal(first, Rolls(RandomValueGenerator.Instance));

		RandomValueGenerator.Instance.Initialize(7);
		Assert.NotEqual(first, Rolls(RandomValueGenerator.Instance));
	}

	[Fact]
	public void GeneratorBoundsAndUnseededAnswers()
	{
		var rng = AddGenerator("Random");
		Assert.Equal(-1, rng.Range(1, 6));
		Assert.False(rng.IsWin(RandomValueGenerator.ProbabilityMax));
		Assert.Equal(0, rng.GetRandomValueForPercent());

		rng.Initialize(12345);
		bool sawMax = false, sawMin = false;
		for (int i = 0; i < 400; i++)
		{
			int r = rng.Range(1, 3);
			Assert.InRange(r, 1, 3);
			sawMax |= r == 3;
			sawMin |= r == 1;
			Assert.InRange(rng.GetRandomValueForPercent(), 0, 99);
			Assert.True(rng.IsWin(RandomValueGenerator.ProbabilityMax));
			Assert.False(rng.IsWin(0));
			Assert.False(rng.IsWin(-5));
			TBFixedDecimal f = rng.Range(-TBFixedDecimal.One, TBFixedDecimal.One);
			Assert.True(f >= -TBFixedDecimal.One && f <= TBFixedDecimal.One);
		}
		Assert.True(sawMax && sawMin);
	}

	[Fact]
	public void SecondGeneratorLeavesTheFirstInPlace()
	{
		var first = AddGenerator("Random");
		var second = AddGenerator("Random2");
		EngineLoop.RunFrame();
		Assert.Same(first, RandomValueGenerator.Instance);
		Assert.True(second == null);
		Assert.NotNull(second.gameObject);
	}

	[Fact]
	public void ActionGaugeFillsOverItsCoolTimeUnlessLocked()
	{
		var gauge = new ActionGauge();
		gauge.Initialize(new TBFixedDecimal(4));
		Assert.Equal(4, gauge.GetTimeLeft());

		gauge.ClockForward(new TBFixedDecimal(1.5f));
		Assert.Equal(new TBFixedDecimal(0.375f).GetFloat(), gauge.Normalized.GetFloat(), 3);
		Assert.Equal(3, gauge.GetTimeLeft());

		gauge.Lock();
		gauge.ClockForward(new TBFixedDecimal(10));
		gauge.Charge(TBFixedDecimal.One);
		Assert.False(gauge.IsFull);

		gauge.Unlock();
		gauge.Charge(new TBFixedDecimal(0.5f));
		Assert.False(gauge.IsFull);
		gauge.ClockForward(new TBFixedDecimal(0.5f));
		Assert.True(gauge.IsFull);
		Assert.Equal(0, gauge.GetTimeLeft());

		gauge.Lose();
		Assert.Equal(TBFixedDecimal.Zero.Get(), gauge.Amount.Get());
		gauge.Reset();
		Assert.Equal(4, gauge.GetTimeLeft());
		gauge.ClockForward(new TBFixedDecimal(4));
		Assert.True(gauge.IsFull);
	}

	[Fact]
	public void RoundLimitCountsDownAndFlagsTheLastRound()
	{
		var limit = new RoundLimitation();
		uint left = 99;
		limit.Initialize(3);
		limit.LeftRoundPublisher.Subscribe(v => left = v);
		Assert.Equal(3u, left);
		Assert.False(limit.MightIncrement());

		limit.RequestIncrement();
		limit.RequestIncrement();
		Assert.True(limit.MightIncrement());
		Assert.Equal(1u, limit.CurrentRound);
		Assert.Equal(2u, left);
		Assert.False(limit.IsFinalRound);

		limit.RequestIncrement();
		limit.MightIncrement();
		Assert.True(limit.IsFinalRound);
		Assert.True(limit.WithinLimit);
		Assert.False(limit.IsExceedLimit);
		limit.RequestIncrement();
		Assert.True(limit.IsExceedLimit);

		limit.Initialize(0);
		Assert.True(limit.IsUnlimited);
		Assert.False(limit.IsFinalRound);
	}

	[Fact]
	public void RivalOfEachTeam()
	{
		Assert.Equal(TeamID.Rival, TeamID.Own.GetRivalID());
		Assert.Equal(TeamID.Own, TeamID.Rival.GetRivalID());
		Assert.Equal(TeamID.Nil, TeamID.Nil.GetRivalID());
		Assert.Equal(2, TeamIDExtensions.TeamNum);
	}
}
