/*
 * Dips the BGM volume during the effect. TurnUp caches the current volume, sets targetBgmVolume
 * and optionally plays the hit-stop sound effect; the fade moves back toward the cached volume,
 * and TurnDown restores it.
 */
using UnityEngine;

namespace Tiger.InGame.Directions.Effects
{
	public class SoundEffect : DirectionEffect
	{
		private float cachedBgmVolume = 1;

		//編集者向け設定項目......

		/// <summary> 実行時のBGM音量 </summary>
		[Tooltip( "実行時のBGM音量" )]
		[Range( 0f, 1f )]
		public float targetBgmVolume = 0f;
		/// <summary> ヒットストップ用SEを流すかどうか </summary>
		[Tooltip( "ヒットストップ用SEの再生有無" )]
		public bool isPlayHitStopSE = true;


		#region overrideメソッド

		protected override void OnStart()
		{
			// Caching here lets the TurnDown run at startup reapply the current volume rather than
			// the field's initial 1.
			cachedBgmVolume = Sound.SoundManager.GetVolumeBGM();
		}

		protected override void TurnDown()
		{
			Sound.SoundManager.SetVolumeBGM( cachedBgmVolume );
		}

		protected override void TurnUp ()
		{
			if ( 0f > targetBgmVolume )
			{
			}

			cachedBgmVolume = Sound.SoundManager.GetVolumeBGM();
			Sound.SoundManager.SetVolumeBGM( targetBgmVolume );

			if ( isPlayHitStopSE ) Sound.SoundManager.PlaySE( DBaccessor.SOUNDSE.Defs.SE_0013 );
		}

		protected override void OnUpdate ( float progress )
		{
			// For example, target 0, cached 0.8 and progress 0.5 give 0.4.
			var soundVolume = targetBgmVolume + ( cachedBgmVolume - targetBgmVolume ) * progress;
			Sound.SoundManager.SetVolumeBGM( soundVolume );
		}

		#endregion
	}
}
