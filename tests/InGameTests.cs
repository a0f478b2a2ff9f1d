/*
 * Exercises in-game pieces mostly as plain objects: seeded randomness, action gauges and the skill
 * slots built on them, round limits, network turn bookkeeping, an order list under a throttle,
 * cutscene playback, battle object lifetimes and game speed. NumberedOrder and KeepTwo let the
 * order list's numbering and cut-offs be observed from outside. Only the generator, cutscene and
 * battle object tests need engine frames, advanced through EngineLoop.
 */
using brivovio;
using Tiger.InGame;
using Tiger.InGame.Additional;
using Tiger.InGame.Net;
using System.Collections.Generic;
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
		// There are four rounds of three draws, always in the same order, so the same seed must
		// reproduce the whole array.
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
		// One frame is enough for the component to register itself as Instance.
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
		// Before Initialize the generator answers fixed values: -1, false even at the maximum
		// probability, and 0.
		Assert.Equal(-1, rng.Range(1, 6));
		Assert.False(rng.IsWin(RandomValueGenerator.ProbabilityMax));
		Assert.Equal(0, rng.GetRandomValueForPercent());

		rng.Initialize(12345);
		bool sawMax = false, sawMin = false;
		// Four hundred draws of Range(1, 3) must hit both 1 and 3, so the upper bound is
		// inclusive. IsWin is always true at ProbabilityMax and false at zero or below.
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
	public void ActionGaugeFillsOverItsCoolTimeUnlessLocked()
	{
		var gauge = new ActionGauge();
		gauge.Initialize(new TBFixedDecimal(4));
		Assert.Equal(4, gauge.GetTimeLeft());

		gauge.ClockForward(new TBFixedDecimal(1.5f));
		// With a cool time of 4, 1.5 seconds fills 1.5 / 4 = 0.375 of the gauge.
		Assert.Equal(new TBFixedDecimal(0.375f).GetFloat(), gauge.Normalized.GetFloat(), 3);
		// 2.5 seconds remain but 3 is reported, so the time left rounds up.
		Assert.Equal(3, gauge.GetTimeLeft());

		// While locked, neither time nor a charge fills the gauge.
		gauge.Lock();
		gauge.ClockForward(new TBFixedDecimal(10));
		gauge.Charge(TBFixedDecimal.One);
		Assert.False(gauge.IsFull);

		gauge.Unlock();
		// The assertions hold with Charge counting in fractions of the whole gauge: 0.375 + 0.5 =
		// 0.875, then 0.5 seconds of 4 adds 0.125, reaching 1.
		gauge.Charge(new TBFixedDecimal(0.5f));
		Assert.False(gauge.IsFull);
		gauge.ClockForward(new TBFixedDecimal(0.5f));
		Assert.True(gauge.IsFull);
		Assert.Equal(0, gauge.GetTimeLeft());

		gauge.Lose();
		Assert.Equal(TBFixedDecimal.Zero.Get(), gauge.Amount.Get());
		// Lose only empties the amount; Reset brings the time left back to the full cool time of
		// 4.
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
		// The subscriber receives the current left-round count, 3, at once.
		limit.LeftRoundPublisher.Subscribe(v => left = v);
		Assert.Equal(3u, left);
		Assert.False(limit.MightIncrement());

		// The round advances only when MightIncrement runs after the requests, and it returns
		// false when no request is pending.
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
		// A request alone, without MightIncrement, is enough to exceed the limit once the final
		// round is reached.
		limit.RequestIncrement();
		Assert.True(limit.IsExceedLimit);

		// A limit of 0 means unlimited, which never reports a final round.
		limit.Initialize(0);
		Assert.True(limit.IsUnlimited);
		Assert.False(limit.IsFinalRound);
	}

	[Fact]
	public void TurnAdvancesOnlyOnTheRelaysEndOfThatTurn()
	{
		var net = new BattleNetInfo();
		Assert.Equal(1, net.TurnCount);
		Assert.False(net.RcvTurnEnd);

		// A turn end counts only when its number matches TurnCount: 1 at first, then 2 after
		// AddReferenceTurn clears the flag.
		net.SetTurnEnd(1);
		Assert.True(net.RcvTurnEnd);
		net.AddReferenceTurn();
		Assert.Equal(2, net.TurnCount);
		Assert.False(net.RcvTurnEnd);

		net.SetTurnEnd(1);
		Assert.False(net.RcvTurnEnd);
		net.SetTurnEnd(2);
		Assert.True(net.RcvTurnEnd);

		net.SetReceiveContinue();
		Assert.True(net.ReceiveContinue);
		net.ResetContinueFlag();
		Assert.False(net.ReceiveContinue);

		// This puts the turn back to 1 and clears the received flag.
		net.InitializeCallbackHandler();
		Assert.Equal(1, net.TurnCount);
		Assert.False(net.RcvTurnEnd);
	}

	class NumberedOrder : IOrder<string>
	{
		public string name;
		/// <summary>
		/// The default of 99 shows whether OnUpdate ever numbered this order.
		/// </summary>
		public uint number = 99;
		public bool removed;
		public void Order() { }
		public void Lock() { }
		public void Unlock() { }
		public bool IsLocked() { return false; }
		public void OnAdd() { }
		public void OnRemove() { removed = true; }
		public void OnUpdate(uint orderNumber) { number = orderNumber; }
		public string GetValue() { return name; }
	}

	// Keeps the newest two orders.
	class KeepTwo : IOrderListThrottle<string>
	{
		/// <summary>
		/// Drops the oldest orders into the cut list until fewer than two remain, leaving room for
		/// nowOrder.
		/// </summary>
		public bool Adjust(List<IOrder<string>> list, IOrder<string> nowOrder, List<IOrder<string>> dstCutOffList)
		{
			while (list.Count >= 2)
			{
				dstCutOffList.Add(list[0]);
				list.RemoveAt(0);
			}
			return true;
		}
		public bool Overflows(List<IOrder<string>> list, IOrder<string> nowOrder) { return list.Count >= 2; }
	}

	[Fact]
	public void OrderListNumbersFromOneAndReportsCutOrders()
	{
		var list = new OrderList<string>(new KeepTwo());
		var a = new NumberedOrder { name = "a" };
		var b = new NumberedOrder { name = "b" };
		var c = new NumberedOrder { name = "c" };
		var cut = new List<IOrder<string>>();

		Assert.True(list.TryAdd(a));
		Assert.True(list.TryAdd(b));
		// Orders are numbered from 1 in the order they were added.
		Assert.Equal(1u, a.number);
		Assert.Equal(2u, b.number);
		Assert.True(list.Overflows(c));

		// Adding c overflows the list, so a is handed to the callback and b and c are renumbered 1
		// and 2.
		Assert.True(list.TryAdd(c, o => cut.Add(o)));
		Assert.Equal(new IOrder<string>[] { a }, cut);
		Assert.Equal(1u, b.number);
		Assert.Equal(2u, c.number);

		// Removing an order calls OnRemove, sets its number to 0 and renumbers the rest.
		list.Remove(b);
		Assert.True(b.removed);
		Assert.Equal(0u, b.number);
		Assert.Equal(1u, c.number);
		Assert.Equal("c", list.Dequeue());
		Assert.True(list.IsEmpty);

		// Without a throttle TryAdd refuses every order.
		Assert.False(new OrderList<string>(null).TryAdd(a));
	}

	[Fact]
	public void MarchCutscenePlaysToItsEndAndPutsTheTanksBack()
	{
		var march = new GameObject("March");
		var cutscene = march.AddComponent<CinemaDirector.Cutscene>();
		cutscene.Duration = 1f;
		// There are seven actor track groups under the cutscene, and SetActor's index 0 picks the
		// first of them.
		var groups = new CinemaDirector.ActorTrackGroup[7];
		for (int i = 0; i < groups.Length; i++)
		{
			var track = new GameObject("Track" + i);
			track.transform.SetParent(march.transform);
			groups[i] = track.AddComponent<CinemaDirector.ActorTrackGroup>();
		}
		var field = new GameObject("Field");
		var tank = new GameObject("Tank");
		tank.transform.SetParent(field.transform);
		tank.transform.localPosition = new Vector3(1f, 2f, 3f);

		bool finished = false;
		var controller = new CommonCutsceneController();
		controller.Initialize(march, () => finished = true);
		controller.SetActor(tank.transform, 0, true);
		Assert.Same(tank.transform, groups[0].Actor);

		// The tank is moved after SetActor, and Destroy puts back the parent and local position it
		// had when SetActor ran.
		tank.transform.SetParent(march.transform);
		tank.transform.localPosition = Vector3.zero;
		controller.Play();
		Assert.True(controller.IsPlaying());
		Assert.True(EngineLoop.RunUntil(() => finished, 600));
		Assert.False(controller.IsPlaying());

		controller.Destroy();
		Assert.Same(field.transform, tank.transform.parent);
		Assert.Equal(new Vector3(1f, 2f, 3f), tank.transform.localPosition);
	}

	[Fact]
	public void WaveObjectsGoAtWaveEndAndBattleObjectsAtBattleEnd()
	{
		GameObject wave = BattleObjectList.CreateEmpty(BattleObjectLife.WaveEnd);
		GameObject battle = BattleObjectList.CreateEmpty(BattleObjectLife.BattleEnd);
		GameObject handedOver = BattleObjectList.CreateEmpty(BattleObjectLife.BattleEnd);
		// Remove takes the object out of the list, so no later Destroy call reaches it.
		BattleObjectList.Remove(handedOver);

		BattleObjectList.Destroy(BattleObjectLife.WaveEnd);
		// The destroy takes effect after a frame.
		EngineLoop.RunFrame();
		Assert.True(wave == null);
		Assert.False(battle == null);

		BattleObjectList.Destroy(BattleObjectLife.All);
		EngineLoop.RunFrame();
		Assert.True(battle == null);
		Assert.False(handedOver == null);
	}

	[Fact]
	public void FastModeSpeedsTheBattleAndSuspendKeepsTheChoice()
	{
		GameSpeed speed = GameSpeed.Instance.Startup().SetDefaultTimeScale(1f).SetFastTimeScale(2f);
		Assert.False(speed.IsFast);
		Assert.Equal(1f, Time.timeScale);

		speed.SetEnableFast(true);
		Assert.True(speed.IsFast);
		Assert.Equal(2f, Time.timeScale);

		// Suspend drops the time scale to the default but keeps fast as the target, and Resume
		// applies it again.
		speed.Suspend();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(2f, speed.GetCurrentTargetTimeScale());
		speed.Resume();
		Assert.Equal(2f, Time.timeScale);

		// Cleanup also switches fast mode off.
		speed.Cleanup();
		Assert.False(speed.IsFast);
		Assert.Equal(1f, Time.timeScale);
	}

	static ActionGaugeController SkillGauge(uint actionUid, int coolSecond)
	{
		var gauge = new ActionGauge();
		gauge.Initialize(new TBFixedDecimal(coolSecond));
		return new ActionGaugeController(actionUid, gauge);
	}

	[Fact]
	public void SkillSlotsFillOnTheirOwnAndRunOnlyWhenFullAndUnlocked()
	{
		// The null controller and the one with uid 0 are skipped, leaving two slots: 501 with a
		// 2-second cool time and 502 with a 4-second cool time.
		var skills = new ActiveSkillController(SkillGauge(501, 2), null, SkillGauge(0, 1), SkillGauge(502, 4));
		Assert.Equal(2, skills.GetSlotNum);
		Assert.Equal(502u, skills.GetActionUid(1));
		Assert.Equal(1, skills.FindSlotIndex(502));
		Assert.Equal(0u, skills.GetActionUid(2));

		// Two seconds fill slot 0 (2 of 2) but not slot 1 (2 of 4).
		skills.ClockForward(new TBFixedDecimal(2));
		Assert.True(skills.IsExecutable(0));
		Assert.False(skills.IsExecutable(1));

		skills.Lock(0);
		Assert.False(skills.IsExecutable(0));
		skills.Unlock(0);
		Assert.True(skills.IsExecutable(0));

		skills.Reset(0);
		Assert.False(skills.IsFull(0));
		// This advances only slot 1, to 2 + 2 = 4 of 4, while the emptied slot 0 stays unfilled.
		skills.ClockForward(1, new TBFixedDecimal(2));
		Assert.True(skills.IsFull(1));
		Assert.False(skills.IsFull(0));
	}
}
