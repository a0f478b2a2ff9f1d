/*
 * Slows Time.timeScale to targetTimeScale when the core phase starts and eases it back across the
 * fade. Button blocking uses the OnHitStop timing meanwhile and returns to HandlerOn when the
 * effect turns down.
 */
using Tiger.InGame.UI;
using UnityEngine;

namespace Tiger.InGame.Directions.Effects
{
	public class TimeScaleEffect : DirectionEffect
	{
		private float cachedTimeScale = 1f;

		//編集者向け設定項目......

		/// <summary> 実行時のタイムスケール </summary>
		[Tooltip( "実行時のタイムスケール" )]
		[Range(0f, 3f)]
		public float targetTimeScale = 0.1f;


		#region overrideメソッド

		protected override void OnStart() { }

		protected override void TurnDown()
		{
			// Runs at startup too, and restores the field's initial 1 until a TurnUp has cached a
			// real value.
			Time.timeScale = cachedTimeScale;

			var buttonBlockProvider = ButtonBlockProvider.Instance;
			if ( null != buttonBlockProvider )
			{
				buttonBlockProvider.ChangeTyming( ButtonBlockTyming.HandlerOn );
			}
		}

		protected override void TurnUp ()
		{
			if ( 0f > targetTimeScale )
			{
			}

			cachedTimeScale = Time.timeScale;
			Time.timeScale = targetTimeScale;

			var buttonBlockProvider = ButtonBlockProvider.Instance;
			if ( null != buttonBlockProvider )
			{
				buttonBlockProvider.ChangeTyming( ButtonBlockTyming.OnHitStop );
			}
		}

		protected override void OnUpdate ( float progress )
		{
			// For example, target 0.1, cached 1 and progress 0.5 give 0.55.
			Time.timeScale = targetTimeScale + ( cachedTimeScale - targetTimeScale ) * progress;
		}

		#endregion
	}
}
