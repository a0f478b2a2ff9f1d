using System;
using System.Collections.Generic;
using System.IO;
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

	// The SDK part of ManagerStarter.Init, in its order: none of them may throw on start.
	[Fact]
	public void SdkComponentsStartWithoutAnException()
	{
		var errors = new StringWriter();
		var console = Console.Error;
		Console.SetError(errors);
		try
		{
			new GameObject("FabricInit").AddComponent<Fabric.Internal.FabricInit>();
			new GameObject("CrashlyticsInit").AddComponent<Fabric.Internal.Crashlytics.CrashlyticsInit>();
			new GameObject("GlobalObject").AddComponent<Tiger.Common.GrowthPushComponent>();
			var cri = UnityEngine.Object.Instantiate(Resources.Load("Sound/CriWareLibraryInitializer"));
			new GameObject("Twitter Kit for Unity").AddComponent<TwitterKit.Internal.TwitterInit>();
			new GameObject("Facebook SDK Init").AddComponent<Tiger.Common.FacebookInit>();
			EngineLoop.RunFrames(3);

			Assert.NotNull(cri);
			Assert.Equal(1f, Time.timeScale);
		}
		finally
		{
			Console.SetError(console);
		}
		Assert.Equal("", errors.ToString());
	}
}
