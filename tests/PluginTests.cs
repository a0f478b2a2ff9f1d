using GameServer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CinemaDirector;
using Sound;
using Tiger.OutGame;
using UnityEngine;
using Xunit;

// Sound, cutscenes, billing and the SDK start, through the game's own classes over the plug-in stand-ins.
public class PluginTests : GameTest
{
	static CriAtomSource NewSource()
	{
		var source = new GameObject("source").AddComponent<CriAtomSource>();
		source.volume = 1f;
		return source;
	}

	[Fact]
	public void VolumeFaderReachesTargetAndCallsBackOnce()
	{
		var source = NewSource();
		var fader = new VolumeFader();
		var stopped = new List<CriAtomSource>();
		fader.Play(source, 0f, 2f, s => stopped.Add(s));

		fader.Update(0.5f);
		Assert.Equal(0.75f, source.volume, 3);
		Assert.True(fader.IsPlaying);

		fader.Update(1.5f);
		Assert.Equal(0f, source.volume, 3);
		Assert.False(fader.IsPlaying);
		Assert.Equal(new[] { source }, stopped);

		fader.Update(0.5f);
		Assert.Single(stopped);
	}

	[Fact]
	public void VolumeFaderStopWithoutFinishKeepsReachedVolume()
	{
		var source = NewSource();
		var fader = new VolumeFader();
		fader.Play(source, 0f, 2f);
		fader.Update(1f);
		fader.Stop(false);
		Assert.Equal(0.5f, source.volume, 3);

		// No time jumps straight to the target.
		fader.Play(source, 0.2f, 0f);
		Assert.Equal(0.2f, source.volume, 3);
		Assert.False(fader.IsPlaying);
	}

	// A cutscene control as a scene holds it: the Cutscene is wired before the object wakes.
	static CutsceneControl NewCutscene(float duration, List<string> events)
	{
		var go = new GameObject("cutscene");
		go.SetActive(false);
		var cutscene = go.AddComponent<Cutscene>();
		cutscene.Duration = duration;
		var control = go.AddComponent<CutsceneControl>();
		control.cutscene = cutscene;
		control.onStarted.AddListener(() => events.Add("started"));
		control.onPaused.AddListener(() => events.Add("paused"));
		control.onFinished.AddListener(() => events.Add("finished"));
		go.SetActive(true);
		return control;
	}

	[Fact]
	public void CutsceneRunsToItsFinishedEvent()
	{
		var events = new List<string>();
		var control = NewCutscene(1f, events);
		control.Play();
		Assert.Equal(new[] { "started" }, events);

		Assert.True(EngineLoop.RunUntil(() => events.Contains("finished"), 120));
		Assert.Equal(new[] { "started", "finished" }, events);
		Assert.Equal(1f, control.cutscene.RunningTime, 3);
		Assert.InRange(Time.time, 1f, 1.1f);
	}

	[Fact]
	public void CutscenePauseTogglesAndSkipFinishesAtOnce()
	{
		var events = new List<string>();
		var control = NewCutscene(10f, events);
		control.Play();
		EngineLoop.RunFrames(30);

		control.Pause();
		Assert.True(control.IsPaused);
		float at = control.cutscene.RunningTime;
		EngineLoop.RunFrames(30);
		Assert.Equal(at, control.cutscene.RunningTime);

		// Pause again resumes without a second start.
		control.Pause();
		Assert.False(control.IsPaused);
		EngineLoop.RunFrames(30);
		Assert.True(control.cutscene.RunningTime > at);

		control.Skip();
		Assert.Equal(new[] { "started", "paused", "finished" }, events);
		Assert.Equal(10f, control.cutscene.RunningTime, 3);
	}

	[Fact]
	public void CutsceneWaitForRunningTimeEndsAtThatTime()
	{
		var events = new List<string>();
		var control = NewCutscene(5f, events);
		var wait = control.WaitForRunningTime(2f);
		control.Play();
		control.cutscene.SetRunningTime(1.5f);
		int frames = 0;
		while (wait.MoveNext())
		{
			EngineLoop.RunFrame();
			frames++;
		}
		Assert.InRange(control.cutscene.RunningTime, 2f, 2.05f);
		Assert.InRange(frames, 29, 31);

		// Handlers leave with the object's disable: a stop and a replay raise nothing on it.
		control.gameObject.SetActive(false);
		control.cutscene.Stop();
		control.cutscene.Play();
		Assert.Equal(new[] { "started" }, events);
	}

	// The store as the start builds it: with no public key in the project, Initialize stops before
	// billing is set up, so a purchase ends at once and nothing is bought or sent.
	[Fact]
	public void StorePurchaseWithoutTheKeyBuysNothing()
	{
		EngineLoop.Boot(typeof(GameControl).Assembly);
		EngineLoop.RunFrames(5);
		var store = Tiger.Common.StoreManager.Instance;
		var answers = new List<string>();

		store.StartCoroutine(store.Initialize(new[] { "gem_100" }, () => answers.Add("ready"), answers.Add));
		EngineLoop.RunFrames(5);
		store.StartCoroutine(store.Purchase("gem_100", nwo => answers.Add("bought"), answers.Add));
		EngineLoop.RunFrames(5);

		Assert.Empty(answers);
		Assert.Null(store.GetUntreatedReceiptId());
	}

	// The master SoundGroup table over cue sheets written in the data folder (rooted ACB paths), then
	// the SoundManager as the game's scene holds it.
	void StartSound(params (uint group, string sheet, string cues)[] groups)
	{
		new GameObject("DB").AddComponent<DBaccessor.DB>();
		Assert.True(EngineLoop.RunUntil(() => DBaccessor.DB.IsReady, 60));
		var rows = groups.Select(g => (Action<Tables.Row>)(r =>
		{
			string acb = Path.Combine(DataPath, g.sheet + ".acb");
			if (g.cues != null) File.WriteAllText(acb, g.cues);
			r.U32(g.group).Str(g.sheet).Str(null).Str(acb).Str(null).U8(0);
		})).ToArray();
		Assert.Equal(0, DBaccessor.DB.Instance.SoundGroup.attach(Tables.Table("SoundGroup", 24, rows)));
		new GameObject("Sound").AddComponent<SoundManager>();
	}

	[Fact]
	public void SoundManagerPlaysAndStopsAVoiceCue()
	{
		StartSound((10001, "VoicePlay", "1 hello 2.5\n"));

		SoundManager.PlayVoice(10001, "hello");
		Assert.True(EngineLoop.RunUntil(SoundManager.IsPlayVoice, 5));
		EngineLoop.RunFrames(60);
		Assert.True(SoundManager.IsPlayVoice());

		SoundManager.StopVoice();
		Assert.False(SoundManager.IsPlayVoice());
	}

	[Fact]
	public void SoundEffectEndsAtItsLengthAndIsDropped()
	{
		StartSound((2020, "SeEnd", "7 click 1.0\n8 engine 0.5\n"));

		var once = SoundManager.PlaySE(2020, 7, false);
		var looped = SoundManager.PlaySE(2020, 8, true);
		Assert.True(EngineLoop.RunUntil(() => once.status == CriAtomSource.Status.PlayEnd, 120));
		Assert.InRange(Time.time, 1f, 1.1f);
		Assert.Equal(CriAtomSource.Status.Playing, looped.status);

		// An ended effect is destroyed a second later; a loop plays on until StopSEAll.
		EngineLoop.RunFrames(70);
		Assert.True(once == null);
		Assert.Equal(CriAtomSource.Status.Playing, looped.status);
		SoundManager.StopSEAll();
		Assert.Equal(CriAtomSource.Status.Stop, looped.status);
		EngineLoop.RunFrames(70);
		Assert.True(looped == null);
	}

	[Fact]
	public void CueSheetStaysUntilItsLastLoadIsUnloaded()
	{
		StartSound((2010, "SeCount", "3 hit 1.0\n"));
		var sound = SoundManager.instance;
		sound.StartCoroutine(SoundManager.Load(2010));
		sound.StartCoroutine(SoundManager.Load(2010));
		EngineLoop.RunFrame();
		// From here a new load of the group fails.
		File.Delete(Path.Combine(DataPath, "SeCount.acb"));

		SoundManager.Unload(2010);
		var se = SoundManager.PlaySE(2010, 3, false);
		EngineLoop.RunFrame();
		Assert.Equal(CriAtomSource.Status.Playing, se.status);

		SoundManager.Unload(2010);
		se = SoundManager.PlaySE(2010, 3, false);
		EngineLoop.RunFrame();
		Assert.Equal(CriAtomSource.Status.Error, se.status);
	}

	[Fact]
	public void SoundEffectsAreNotPlayedAtZeroVolumeOrForAMissingCue()
	{
		StartSound((2030, "SeMissing", "1 only 1.0\n"));

		var missing = SoundManager.PlaySE(2030, 2, false);
		EngineLoop.RunFrame();
		Assert.Equal(CriAtomSource.Status.Error, missing.status);
		EngineLoop.RunFrames(70);
		Assert.True(missing == null);

		SoundManager.SetVolumeSE(0f);
		Assert.Null(SoundManager.PlaySE(2030, 1, false));
		Assert.Equal(0f, SoundManager.GetVolumeSE());
	}
}
