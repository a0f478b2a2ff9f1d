/*
 * Base for timed battle effects. Three reactive timers run in sequence, delay then core then fade,
 * and a per-frame update counts the active one down by the game-speed-scaled delta. When a timer
 * reaches 0, its subscription fires the phase-end handler, which starts the next timer. Subclasses
 * hook OnStart (once), TurnDown (at startup and after fade), TurnUp (when the delay ends) and
 * OnUpdate(progress) (during fade). For example, delay 0, core 0.1 and fade 0.5 turn the effect on
 * at once, hold it 0.1 s, then fade it over 0.5 s.
 */
using UniRx;
using UnityEngine;

namespace Tiger.InGame.Directions.Effects
{
	/// <summary>
	/// 戦闘シーンにおける時間で進行する演出の抽象クラス
	/// </summary>
	public abstract class DirectionEffect : MonoBehaviour
	{
		private const float EndSecond = 0f;
		/// <summary>
		/// -1 marks an idle timer; the end filter ignores it, and it counts as not running.
		/// </summary>
		private const float InvalidSecond = -1f;

		/// <summary> 動作開始の時間 </summary>
		private FloatReactiveProperty delayTimer = new FloatReactiveProperty( InvalidSecond );
		/// <summary> メイン動作の時間 </summary>
		private FloatReactiveProperty coreTimer = new FloatReactiveProperty( InvalidSecond );
		/// <summary> 後片付けの時間 </summary>
		private FloatReactiveProperty fadeTimer = new FloatReactiveProperty( InvalidSecond );
		/// <summary> 一時停止フラグ </summary>
		private bool isPause;

		//編集者向け設定項目........

		/// <summary> 実行前の状態に戻るまでのフェード時間[s] </summary>
		[Tooltip( "実行前の状態に戻るまでのフェード時間[s]." )]
		[Range(0, 30)]
		public float fadingSecond = 0.5f;
		/// <summary> 実行前の待機時間[s] </summary>
		[Tooltip( "実行前の待機時間[s].Playが実行されてから指定時間遅れて演出が発生します." )]
		[Range(0, 30)]
		public float delaySecond = 0f;
		/// <summary> メインの処理を行う時間[s] </summary>
		[Tooltip( "メインの処理を行う時間[s]" )]
		[Range(0, 30)]
		public float coreSecond = 0.1f;
		/// <summary> 演出の終了時に機能する処理 </summary>
		public UnityEngine.Events.UnityEvent onFinish;


		#region プロパティ

		/// <summary> カウントダウン中かどうか? (trueなら待機中) </summary>
		public bool IsCountdown
		{
			get { return 0f < delayTimer.Value || 0f < coreTimer.Value || 0f < fadeTimer.Value; }
		}

		/// <summary> 一時停止中かどうか? </summary>
		public bool IsPause
		{
			get { return isPause; }
		}

		/// <summary> 演出中かどうか? (trueなら演出時間をカウントダウン中) </summary>
		public bool IsPlaying
		{
			get { return false == IsPause && IsCountdown; }
		}

		#endregion


		void Start()
		{
			OnStart();
			// Subscriptions are created before TurnDown, so the effect starts in its off state
			// with timers idle.
			StartUpEvent();
			TurnDown();
		}

		/// <summary> 演出開始 </summary>
		public void Play()
		{
			// Ignored when both coreSecond and fadingSecond are 0. A delaySecond of 0 moves the
			// timer from -1 to 0, which fires OnDelayEnd at once.
			if ( false == IsValidationParameter() ) return;

			delayTimer.Value = delaySecond;
		}

		/// <summary>
		/// 一時停止
		/// </summary>
		/// <param name="isPause">true:停止する false:停止を解除する</param>
		public void Pause(bool isPause)
		{
			this.isPause = isPause;
		}

		/// <summary>
		/// タイマーを指定タイミングまで一気に進める
		/// <para>強制終了させます</para>
		/// </summary>
		public void ForceFinish()
		{
			Pause( false );
			// Each positive timer is set to 0, which fires its end handler, and that handler
			// starts the next timer. Because the calls run delay, core, fade, one call runs the
			// whole chain to TurnDown.
			MightForceTimeUp( delayTimer );
			MightForceTimeUp( coreTimer );
			MightForceTimeUp( fadeTimer );
		}


		private void StartUpEvent()
		{
			// Runs only while not paused and some timer is positive.
			Observable.EveryGameObjectUpdate()
				.Where( _ => true == IsPlaying )
				.Subscribe( _ => OnUpdate() )
				.AddTo( this );
			
			CreateTimerStream( delayTimer, OnDelayEnd );
			CreateTimerStream( coreTimer, OnCoreEnd );
			CreateTimerStream( fadeTimer, OnFadeEnd );
		}

		private void OnUpdate()
		{
		    if ( IsPause ) return;

		    float elapsed = GameSpeed.Instance.GetLocalScaledDeltaTime();
			// Only one timer advances per frame, and time left over when a phase ends is not
			// carried into the next one.
			if ( 0f < delayTimer.Value )
			{
				ClockForward( delayTimer, elapsed );
				return;
			}
			
			if ( 0f < coreTimer.Value )
			{
				ClockForward( coreTimer, elapsed );
				return;
			}

			ClockForward( fadeTimer, elapsed);
			if ( 0f < fadeTimer.Value )
			{
				// Progress rises from 0 to 1 as fade runs down: with fadingSecond 0.5 and 0.2 left
				// it is 0.6. When the timer hits 0, OnFadeEnd resets it to -1 first, so no call is
				// made with progress 1.
				OnUpdate( 1f - ( fadeTimer.Value / fadingSecond ) );
			}
		}


		#region 経過時間フェーズイベント

		private void OnDelayEnd()
		{
			Pause( false );
			TurnUp();

			//終了
			delayTimer.Value = InvalidSecond;
			// A coreSecond of 0 sets the timer straight to 0 and fires OnCoreEnd immediately; the
			// same holds for fadingSecond in OnCoreEnd.
			coreTimer.Value = coreSecond;
		}

		private void OnCoreEnd()
		{
			//終了
			coreTimer.Value = InvalidSecond;
			fadeTimer.Value = fadingSecond;
		}

		private void OnFadeEnd()
		{
			if ( null != onFinish ) onFinish.Invoke();
			
			TurnDown();

			//終了
			fadeTimer.Value = InvalidSecond;
		}

		#endregion

		/// <summary>必要なパラメータが揃っているかチェックします </summary>
		private bool IsValidationParameter()
		{
			if ( 0f < coreSecond || 0f < fadingSecond ) return true;

			return false;
		}

		/// <summary>
		/// タイマー終了ストリームの生成
		/// </summary>
		/// <param name="reactiveProperty">タイマー</param>
		/// <param name="action">経過フェーズに行いたい処理</param>
		/// <returns></returns>
		private System.IDisposable CreateTimerStream( FloatReactiveProperty reactiveProperty, System.Action action )
		{
			// Skip(1) drops the current value replayed on subscribe. The filter accepts only
			// values in (-1, 0], so the reset to InvalidSecond never retriggers a handler.
			return reactiveProperty.Skip( 1 )
			        .Where( x => ( 0f >= x ) && ( -1f < x ) )	//カウントダウン終了チェッカー生成
			        .Subscribe( _ =>
			        {
				        action.Invoke();
			        } )
			        .AddTo( this );
		}

		/// <summary>強制的に終了扱いにする</summary>
		/// <param name="reactiveProperty">対象のタイマー</param>
		private void MightForceTimeUp ( FloatReactiveProperty reactiveProperty )
		{
			if ( 0f < reactiveProperty.Value )
				reactiveProperty.Value = EndSecond;
		}

		/// <summary>指定したタイマーを進行させます.</summary>
		/// <param name="reactiveProperty">進行させたいタイマー</param>
		/// <param name="elapsedSecond">指定タイマの進行させたい経過時間[s].負の値を指定した場合は逆走する.</param>
		private void ClockForward ( FloatReactiveProperty reactiveProperty, float elapsedSecond )
		{
			// The clamp makes the timer land exactly on 0, which the end filter needs.
			reactiveProperty.Value = Mathf.Max( 0, reactiveProperty.Value - elapsedSecond );
		}

		#region コアのイベントで実行させる子要素
		/// <summary> 演出の始まりに呼び出させるメソッド </summary>
		protected abstract void OnStart();
		/// <summary> 演出を始める前の状態にします </summary>
		protected abstract void TurnDown();
		/// <summary> 演出を始める時の状態にします </summary>
		protected abstract void TurnUp();
		/// <summary> 更新 </summary>
		/// <param name="progress">演出の進行度(0~1)</param>
		protected abstract void OnUpdate( float progress );
		#endregion
	}
}
