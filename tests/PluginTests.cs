using System.Collections.Generic;
using Sound;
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
}
