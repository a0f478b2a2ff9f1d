using UnityEngine;
using UnityEngine.Events;

namespace Tiger.InGame.Directions.Effects
{
	/// <summary>
	/// A sheet's settings for one direction effect; DirectionTool copies them onto the shared
	/// effect. The defaults are the effects' own.
	/// </summary>
	[System.Serializable]
	public class EffectParameter
	{
		public float fadingSecond = 0.5f;
		public float delaySecond = 0f;
		public float coreSecond = 0.1f;
		public UnityEvent onFinish = new UnityEvent();
	}

	[System.Serializable]
	public class FlashParameter : EffectParameter
	{
	}

	[System.Serializable]
	public class TimeScaleParameter : EffectParameter
	{
		public float targetTimeScale = 0.1f;
	}

	[System.Serializable]
	public class SoundParameter : EffectParameter
	{
		public float targetBgmVolume = 0f;
		public bool isPlayHitStopSE = true;
	}

	[System.Serializable]
	public class GrayScaleParameter : EffectParameter
	{
		public float targetRate = 1.0f;
	}

	[System.Serializable]
	public class DamageScoreParameter : EffectParameter
	{
		public bool useDefault;
		public DamageScore.Level playOnLevel = DamageScore.Level.None;
		public Vector3 position = Vector3.zero;
	}
}
