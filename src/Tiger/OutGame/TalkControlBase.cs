/*
 * Runs a scripted talk scene as a per-frame state machine. Start loads the episode's table,
 * message group and sounds and fades the scene in. Each line then cycles through LineSet,
 * WindowOpen, TextDisplay, Showing and Close until the next line id is 0, and End fades out.
 * Update calls the current state's update method, and GoToState runs a state's setup once when
 * that state is entered. Taps set a touch flag that lets most states advance early, while auto
 * mode and each line's wait mode decide when Showing advances on its own. All line data comes from
 * virtual getters keyed by talkId, which derived classes override.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

using DBaccessor;

namespace Tiger.OutGame
{
	public class TalkControlBase : MonoBehaviour
	{
		/// <summary>
		/// Talk flow states. Update checks them in this order with separate ifs, so a forward
		/// transition made during one state's update also runs the next state's update in the same
		/// frame.
		/// </summary>
		protected enum TalkState
		{
			Non = 0,
			Start,
			LineSet,
			WindowOpen,
			TextDisplay,
			Showing,
			Close,
			End,
		}

		/// <summary>
		/// How a line's window animates: Open plays the open animation, Close plays the close
		/// animation after the previous line, and Reopen plays both.
		/// </summary>
		protected enum WindowState
		{
			Non = 0,
			Open = 100,
			Close,
			Reopen,
		}
		
		/// <summary>
		/// Decides when Showing advances without a tap. Default waits for auto mode and its timer,
		/// Auto waits only for fade and shake to finish, and Skip never waits.
		/// </summary>
		protected enum WaitMode
		{
			Default = 0,
			Auto = 200,
			Skip = 201,
		}

		[SerializeField]
		[Header("Speed")]
		protected float autoWaitTime = 1.5f;


		/// <summary>
		/// Static, so it is shared by every instance and keeps its value across objects. Zero means
		/// no episode: Start then leaves for the next scene, and OnDestroy resets it to zero.
		/// </summary>
		protected static uint episodeId;

		[Header("Talk Control")]
		public Button skipButton;
		public Button autoOnButton;
		public GameObject autoOnObj;
		public Button autoOffButton;
		public GameObject autoOffObj;
		public Button backLogButton;
		public Button backLogCloseButton;

		[Header("Title")]
		public Text epNumText;
		public Text epTitleText;

		[SerializeField]
		[Header("Text Dailog")]
		protected TalkLog talkLog;

		[SerializeField]
		[Header("Skip Confirm")]
		private DialogControl confirmDialog;

		[SerializeField]
		[Header("Fade")]
		private TalkFade fade;
		
		[Header("Overall Fade")]
		public TalkFade overallFade;
		public float overallFadeTime;

		[SerializeField]
		[Header("BG")]
		private TalkBGControl bgControl;

		protected ShakeObject shake;
		protected TalkSound sound;

		/// <summary>
		/// Id of the current talk line, passed to every virtual getter. Zero ends the chain.
		/// </summary>
		protected uint talkId;
		protected TalkState talkState;
		/// <summary>
		/// Name id of the last block written to the back log. A line whose name matches it
		/// continues that block instead of starting a new one.
		/// </summary>
		protected uint selectNameId;
		/// <summary>
		/// False when the current line repeats the previous text id. TextDisplayUpdate then moves
		/// on without waiting for the text display.
		/// </summary>
		protected bool textChanged;
		protected uint textId;
		protected WindowState windowState;
		protected WaitMode waitMode;
		protected bool autoMode;
		/// <summary>
		/// Seconds counted in FixedUpdate since TextDisplay or Showing was entered. It is reset by
		/// the auto and skip buttons.
		/// </summary>
		protected float timeCount;
		/// <summary>
		/// True only for the frame in which a tap was released away from the control buttons.
		/// </summary>
		protected bool touch;
		/// <summary>
		/// Armed when a single finger goes down. It is cleared by multi-touch and by button
		/// handlers, so a press that hit a button does not also count as a tap.
		/// </summary>
		private bool touchEnabled;
		private int prevTouchCount;
		private Vector2 prevTouchPos;
		
		/// <summary>
		/// Non-null while StartSetupCoroutine runs. The coroutine clears it itself at the end, and
		/// StartUpdate waits for that.
		/// </summary>
		protected Coroutine startSetupCor;
		/// <summary>
		/// Non-null while EndCoroutine runs. EndUpdate waits until the coroutine clears it.
		/// </summary>
		protected Coroutine endCor;
		// テキストシート
		private MESSAGEGROUP.Defs talkTextGroup;
		

		/// <summary>
		/// Back handler registered with HeaderControl. It opens the same skip confirmation as the
		/// skip button.
		/// </summary>
		private void OnBack()
		{
			OnSkipButtaon();
		}

		/// <summary>
		/// Covers the screen with the black overall fade, wires the buttons and the skip dialog,
		/// and starts loading. The black is later faded to clear in StartSetupCoroutine.
		/// </summary>
		void Start()
		{
			if( overallFade != null )
			{
				overallFade.SetColor( Color.black );
				overallFade.gameObject.SetActive( true );
			}

			if( episodeId == 0 )
			{
				GoToNextScene();
				return;
			}

			if( autoOnButton != null && autoOffButton != null )
			{
				autoOnButton.onClick.AddListener( SwitchAutoMode );
				autoOffButton.onClick.AddListener( SwitchAutoMode );
			}

			if( skipButton != null )
			{
				skipButton.onClick.AddListener( OnSkipButtaon );
			}

			if( backLogButton != null )
			{
				backLogButton.onClick.AddListener( SwitchLogMode );
			}
			if( backLogCloseButton != null )
			{
				backLogCloseButton.onClick.AddListener( SwitchLogMode );
			}

			if( epNumText != null )
			{
				epNumText.text = null;
			}
			if( epTitleText != null )
			{
				epTitleText.text = null;
			}

			if( confirmDialog != null )
			{
				// Yes jumps straight to End. Any other result registers OnBack with HeaderControl
				// again, so back once more opens the confirmation.
				confirmDialog.onClose.AddListener( ( DialogControl dialog ) => 
							{
								if( dialog != null && dialog.result == DialogControl.DialogResult.Yes )
								{
									GoToState( TalkState.End );
								}
								else
								{
							        HeaderControl.PushState( OnBack );
								}
							} );
			}

			if( fade != null )
			{
				fade.gameObject.SetActive( false );
			}

			shake = gameObject.GetComponent<ShakeObject>();
			sound = gameObject.GetComponent<TalkSound>();

			StartCoroutine( SetupCoroutine() );

	        HeaderControl.PushState( OnBack );
		}

		/// <summary>
		/// Unloads the message group loaded in SetupCoroutine and clears the static episode id so
		/// the next scene starts without one.
		/// </summary>
		protected virtual void OnDestroy()
		{
			if ( this.talkTextGroup != 0 )
				Message.MessageManager.Instance.UnloadGroup(talkTextGroup);
			episodeId = 0;
			
	        HeaderControl.RemoveState( OnBack );
		}
	
		/// <summary>
		/// Waits for scene loading and player data, then leaves for the next scene if the episode
		/// has no TalkInfo record. Otherwise it attaches the optional table, loads the text message
		/// group and takes the first line id. After the subclass hook SetupEndCoroutine finishes,
		/// it calls OnSetup, which enters Start.
		/// </summary>
		protected IEnumerator SetupCoroutine()
		{
			while( GameControl.IsLoading() )
			{
				yield return null;
			}
		  	HeaderControl.SetEnable( false, false, false, HeaderControl.StaminaType.Stamina );

		  	yield return PlayerStatus.current.LoadData();

			if( !DB.Instance.TalkInfo.HasUIDRecord( episodeId ) )
			{
				GoToNextScene();
				yield break;
			}
			
			uint tableId = DB.Instance.TalkInfo.get_table( episodeId );
			if ( tableId != 0 )
			{
				yield return StartCoroutine( AttacthTableCoroutine( tableId ) );
			}
				
			talkTextGroup = ( MESSAGEGROUP.Defs )DB.Instance.TalkInfo.get_text( episodeId );
			if ( talkTextGroup != 0 )
				yield return Message.MessageManager.Instance.LoadGroup( talkTextGroup );
			
			talkId = DB.Instance.TalkInfo.get_startUid( episodeId );
			
			yield return StartCoroutine( SetupEndCoroutine() );

			OnSetup();
		}

		/// <summary>
		/// Loads the table asset, decrypts its bytes and inflates them as a raw deflate stream in
		/// 1024-byte chunks, then hands the result to AttacthTable. If the bundle request or the
		/// asset is missing, nothing is attached and setup continues.
		/// </summary>
		private IEnumerator AttacthTableCoroutine( uint tableResId )
		{
			var ab = AssetBundles.AssetBundleManager.LoadAssetAsync(tableResId, typeof(TextAsset)) ;
			if (ab != null)
			{
				yield return new WaitUntil(ab.IsDone);
				var textTable = ab.GetAsset<TextAsset>() ;
				if( textTable == null )
				{
					var assetName = DB.Instance.ResourceFiles.get_fileName( tableResId );
				}
				else
				{
					var encdata = textTable.bytes;
					var bytes = AssetBundles.AssetBundleManager.Decrypt.Transform(textTable.bytes, brivovio.TBCryptoAES.Mode.Decrypt);
					
					var ms = new System.IO.MemoryStream(bytes);
					System.IO.MemoryStream outStream = new System.IO.MemoryStream();
					byte[] tempBytes = new byte[1024];
					int len = 0;
					using( var dstream = new Ionic.Zlib.DeflateStream(ms, Ionic.Zlib.CompressionMode.Decompress))
					{
						while (true)
						{
							len = dstream.Read(tempBytes, 0, tempBytes.Length);
							if (len == 0)
								break;

							outStream.Write(tempBytes, 0, len);
						}
						dstream.Close();
					}
					encdata = outStream.ToArray();
					outStream.Close();
					
					AttacthTable( encdata );
				}
			}
			else
			{
				var assetName = DB.Instance.ResourceFiles.get_assetBundleName( tableResId );
			}
		}

		/// <summary>
		/// Hook for derived classes to parse the inflated table bytes. The base version ignores
		/// them.
		/// </summary>
		protected virtual void AttacthTable( byte[] data ){}
		protected virtual IEnumerator SetupEndCoroutine()
		{
			yield break;
		}

		/// <summary>
		/// textChanged starts true so the first line waits for its text. An Open window state makes
		/// the first line create a back log block.
		/// </summary>
		protected virtual void OnSetup()
		{
			textChanged = true;
			windowState = WindowState.Open;

			if( epNumText != null )
			{
				epNumText.text = GetEpisodeNumber();
			}
			if( epTitleText != null )
			{
				epTitleText.text = GetEpisodeTitle();
			}
			Sound.SoundManager.StopBGM();
			GoToState( TalkState.Start );
		}
		
		/// <summary>
		/// TouchUpdate runs first so that the touch flag is current for every state check in the
		/// same frame.
		/// </summary>
		protected virtual void Update()
		{
			TouchUpdate();
			
			if( talkState == TalkState.Start )
			{
				StartUpdate();
			}
			if( talkState == TalkState.LineSet )
			{
				LineSetUpdate();
			}
			if( talkState == TalkState.WindowOpen )
			{
				WindowOpenUpdate();
			}
			if( talkState == TalkState.TextDisplay )
			{
				TextDisplayUpdate();
			}
			if( talkState == TalkState.Showing )
			{
				ShowingUpdate();
			}
			if( talkState == TalkState.Close )
			{
				CloseUpdate();
			}
			if( talkState == TalkState.End )
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Stops the line timer while the back log or the skip dialog is open, so auto advance does
		/// not run on behind them.
		/// </summary>
		protected virtual void FixedUpdate()
		{
			if
			(
				( talkLog != null && talkLog.IsActiveBackLog() ) ||
				( confirmDialog != null && confirmDialog.gameObject.activeSelf )
			)
			{
				return;
			}
			timeCount += Time.deltaTime;
		}

		/// <summary>
		/// Entering the current state again does nothing, so each setup method runs once per entry.
		/// Setups may call GoToState themselves, as CloseSetup does when it moves on to End.
		/// </summary>
		protected void GoToState( TalkState state )
		{
			if( talkState == state )
			{
				return;
			}
			talkState = state;

			if( talkState == TalkState.Start )
			{
				StartSetup();
			}
			else if( talkState == TalkState.LineSet )
			{
				LineSetSetup();
			}
			else if( talkState == TalkState.WindowOpen )
			{
				WindowOpenSetup();
			}
			else if( talkState == TalkState.TextDisplay )
			{
				TextDisplaySetup();
			}
			else if( talkState == TalkState.Showing )
			{
				ShowingSetup();
			}
			else if( talkState == TalkState.Close )
			{
				CloseSetup();
			}
			else if( talkState == TalkState.End )
			{
				EndSetup();
			}
		}

		// 自動送りの切り替え
		private void SwitchAutoMode()
		{
			if( talkState == TalkState.Non ||
				talkState == TalkState.Start ||
				talkState == TalkState.End )
			{
				return;
			}
			autoMode = !autoMode;
			// Keeps the release of this button press from also advancing the text.
			touchEnabled = false;

			// 即切り替え
			if( talkState == TalkState.Showing )
			{
				timeCount = 0;
			}
			if( autoOnObj != null )
			{
				autoOnObj.SetActive( autoMode );
			}
			if( autoOffObj != null )
			{
				autoOffObj.SetActive( !autoMode );
			}
		}

		// 送り
		private void PageSkip()
		{
			if( talkState == TalkState.Non ||
				talkState == TalkState.Start ||
				talkState == TalkState.End )
			{
				return;
			}

			if( talkState == TalkState.TextDisplay )
			{
				GoToState( TalkState.Showing );
			}
			else if( talkState == TalkState.Showing )
			{
				GoToState( TalkState.Close );
			}
		}
		
		/// <summary>
		/// Opens the skip confirmation if it is not already shown, and restarts the Showing timer
		/// so auto advance does not fire right after the dialog.
		/// </summary>
		private void OnSkipButtaon()
		{
			if( talkState == TalkState.Non ||
				talkState == TalkState.Start ||
				talkState == TalkState.End )
			{
				return;
			}

			if( confirmDialog != null && !confirmDialog.isActiveAndEnabled )
			{
				confirmDialog.Show();
			}

			if( talkState == TalkState.Showing )
			{
				timeCount = 0;
			}
			touchEnabled = false;
		}

		/// <summary>
		/// A tap counts only when exactly one finger went down and that same finger lifted, with no
		/// second touch in between. The last single-touch position is kept because the touch
		/// position is gone on the frame of release.
		/// </summary>
		private void TouchUpdate()
		{
			touch = false;
			int touchCount = brivovio.TBinput.GetTouchCount();
			if( touchCount == 1 && prevTouchCount == 0 )
			{
				touchEnabled = true;
			}
			
			if( touchCount == 0 && prevTouchCount == 1 && touchEnabled )
			{
				touch = !IsTouchOnButton();
				if( touch )
				{
					OnTouch();
				}
			}
			
			if( touchCount != 1 )
			{
				touchEnabled = false;
			}
			else
			{
				brivovio.TBinput.GetTouchPosition( 0, ref prevTouchPos );
			}
			prevTouchCount = touchCount;
		}

		protected virtual void OnTouch(){}

		/// <summary>
		/// Raycasts the UI at the release position. It reports true when a hit object is one of the
		/// control buttons or one of their parents, or whenever the skip dialog is active, so those
		/// taps are not counted.
		/// </summary>
		private bool IsTouchOnButton()
		{
			if( EventSystem.current == null )
			{
				return false;
			}

			PointerEventData pointer = new PointerEventData( EventSystem.current );
			pointer.position = prevTouchPos;

			List<RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll( pointer, results );
			
			for( int i=0; i<results.Count; i++ )
			{
				Transform target = ( results[i].gameObject ) ? results[i].gameObject.transform : null;
				if
				(
					( target != null && skipButton && skipButton.transform.IsChildOf( target ) ) ||
					( autoOnButton && autoOnButton.transform.IsChildOf( target ) ) ||
					( autoOffButton && autoOffButton.transform.IsChildOf( target ) ) ||
					( backLogButton && backLogButton.transform.IsChildOf( target ) ) ||
					( backLogCloseButton && backLogCloseButton.transform.IsChildOf( target ) ) ||
					( confirmDialog && confirmDialog.isActiveAndEnabled )
				)
				{
					return true;
				}
			}
			return false;
		}

		private void SwitchLogMode()
		{
			if( talkState == TalkState.Non ||
				talkState == TalkState.Start ||
				talkState == TalkState.End )
			{
				return;
			}

			if( talkLog != null )
			{
				touchEnabled = false;
				StartCoroutine( SwitchLogOpen() );
			}
		}

		/// <summary>
		/// If the back log is toggled during Close, it waits until the window close animation has
		/// finished and the state has left Close.
		/// </summary>
		private IEnumerator SwitchLogOpen()
		{
			if( talkLog == null )
			{
				yield break;
			}

			while( talkState == TalkState.Close )
			{
				// 終了アニメーション待ち
				yield return null;
			}

			// バックログ開閉
			talkLog.SwitchBackLogOpen();
		}

		/// <summary>
		/// Starts loading the background and yields each frame until bgControl reports that it is
		/// set up.
		/// </summary>
		private IEnumerator SetStartBG( uint bgId )
		{
			if( bgControl != null )
			{
				bgControl.Setup( bgId );
				while( !bgControl.IsSetup() )
				{
					yield return null;
				}
			}
		}

		protected virtual void GoToNextScene()
		{
			GameControl.GotoScene( "Home" );
		}

		/// <summary>
		/// Reads the first line's window state, then starts the loading coroutine. A fade time of 0
		/// sets the fade image to the line's colour at once.
		/// </summary>
		protected virtual void StartSetup()
		{
			windowState = GetWindowControl( talkId );
			startSetupCor = StartCoroutine( StartSetupCoroutine() );

			if( fade != null )
			{
				fade.PlayFade( 0, GetFadeColor( talkId ) );
			}
		}

		protected virtual void StartUpdate()
		{
			if( !IsSetupEnd() )
			{
				return;
			}
			GoToState( TalkState.LineSet );
		}

		protected virtual bool IsSetupEnd()
		{
			return ( startSetupCor == null );
		}

		/// <summary>
		/// Loads sounds for the whole chain before the first line, so that playback during lines
		/// does not wait on loading. It then reveals the scene by fading the overall fade from
		/// black to clear.
		/// </summary>
		protected virtual IEnumerator StartSetupCoroutine()
		{
			// 音の読み込み
			yield return StartCoroutine( LoadSound() );
			// 開始前背景指定
			yield return StartCoroutine( SetStartBG( GetBGId( talkId ) ) );
			if( overallFade != null )
			{
				overallFade.PlayFade( overallFadeTime, Color.clear );
				while( overallFade.IsPlaying() )
				{
					yield return null;
				}
			}

			Sound.SoundManager.PlaySE( SOUNDSE.Defs.SE_1015 );
			startSetupCor = null;
		}

		/// <summary>
		/// Writes the name and text into the back log, reads the wait mode and switches the
		/// background. LineSetUpdate then waits until the background is set up.
		/// </summary>
		protected virtual void LineSetSetup()
		{
			// 名前
			SetDisplayName();
			// テキスト
			SetDisplayText();
			// 表示待ちモード
			waitMode = GetWaitMode( talkId );

			if( bgControl != null )
			{
				bgControl.SetBg(GetBGId( talkId ));
			}
		}

		protected virtual void LineSetUpdate()
		{
			if( bgControl != null && !bgControl.IsSetup() )
			{
				return;
			}
			GoToState( TalkState.WindowOpen );
		}
		
		private void SetDisplayName()
		{
			if( talkLog == null )
			{
				return;
			}

			uint nameId = GatDisplayNameId( talkId );
			if( IsCreateBackLogBlock( nameId ) )
			{
				talkLog.SetName( Message.MessageManager.Instance.GetMessage( nameId ) );
			}
			selectNameId = nameId;
		}

		/// <summary>
		/// A new name block starts when the line has a non-zero name that differs from the previous
		/// one, or when the window opens or reopens. A name of 0 under an already open window
		/// continues the last block.
		/// </summary>
		private bool IsCreateBackLogBlock( uint nameId )
		{
			return (nameId != 0 && selectNameId != nameId) ||
				(windowState == WindowState.Open || windowState == WindowState.Reopen);
		}

		/// <summary>
		/// A line with the same text id as the previous one adds no text. textChanged then becomes
		/// false, and the text display state does not wait.
		/// </summary>
		private void SetDisplayText()
		{
			if( talkLog == null )
			{
				return;
			}

			uint textBuff = GetTalkTextId( talkId );
			textChanged = ( textBuff != textId );
			if( !textChanged )
			{
				return;
			}
			textId = textBuff;
			talkLog.SetText( GetText( textId ) );
		}

		/// <summary>
		/// An explicit name id wins. Otherwise a character id is looked up in CharacterInfo, then
		/// in TalkDef if that gives 0. A line with neither a name id nor a character id gets 0.
		/// </summary>
		private uint GatDisplayNameId( uint id )
		{
			uint nameId = GetNameId( id );
			uint charaId = GetCharaId( id );

			if( charaId != 0 && nameId == 0 )
			{
				if( DB.Instance.CharacterInfo.HasUIDRecord( charaId ) )
				{
					nameId = DB.Instance.CharacterInfo.get_name( charaId );
				}
				if( nameId == 0 )
				{
					nameId = DB.Instance.TalkDef.get_name( charaId );
				}
			}
			return nameId;
		}

		/// <summary>
		/// Plays the open animation for Open and Reopen, restarts shake, updates BGM and SE, and
		/// starts this line's fade. The default fade time of -1 only finishes any running fade.
		/// </summary>
		protected virtual void WindowOpenSetup()
		{
			// ウィンドウ
			if( talkLog != null )
			{
				if( windowState == WindowState.Open || windowState == WindowState.Reopen)
				{
					talkLog.PlayWindowOpen();
				}
			}
			// 揺れ
			ShakeUpdate();
			// 音
			UpdateBGM();
			UpdateSE();

			if( fade != null )
			{
				fade.PlayFade( GetFadeTime( talkId ), GetFadeColor( talkId ) );
			}
		}
		
		/// <summary>
		/// Waits for the open animation unless the player tapped or the line is in Skip mode. On an
		/// early exit the animation is seeked to its end.
		/// </summary>
		protected virtual void WindowOpenUpdate()
		{
			if( talkLog != null )
			{
				// スキップ
				if( ( !touch && !talkLog.IsEndWindowAnime() ) && waitMode != WaitMode.Skip )
				{
					return;
				}
				if( windowState == WindowState.Open || windowState == WindowState.Reopen )
				{
					talkLog.SeekWindowAnime( TalkLog.WindowAnime.Open, 1 );
				}
			}
			GoToState( TalkState.TextDisplay );
		}
		
		protected virtual void TextDisplaySetup()
		{
			timeCount = 0;
			if( talkLog != null )
			{
				talkLog.PlayDisplay( GetBatchDisplay( talkId ) );
			}
		}

		/// <summary>
		/// Stays while the text is still being shown, unless the player tapped, the text is
		/// unchanged, the window is closing, or the line is in Skip mode. Clearing touch keeps this
		/// same tap from also ending Showing, which runs in the same frame.
		/// </summary>
		protected virtual void TextDisplayUpdate()
		{
			if( talkLog != null )
			{
				// スキップ
				if
				(
					!touch && textChanged &&
					windowState != WindowState.Close &&
					waitMode != WaitMode.Skip && talkLog.IsBeingDisplayed()
				)
				{
					return;
				}
			}
			touch = false;
			GoToState( TalkState.Showing );
		}
		
		/// <summary>
		/// If the text was still being displayed, a tap or skip cut it short, so the SE plays and
		/// the rest of the text is shown at once. The timer restarts for the auto wait.
		/// </summary>
		protected virtual void ShowingSetup()
		{
			timeCount = 0;

			if( talkLog != null )
			{
				if( talkLog.IsBeingDisplayed() )
				{
					Sound.SoundManager.PlaySE( SOUNDSE.Defs.SE_1014 );
				}
				talkLog.EndDisplay();
			}
		}

		protected virtual void ShowingUpdate()
		{
			if( !touch && IsWaitShowing() )
			{
				return;
			}
			touch = false;
			GoToState( TalkState.Close );
		}

		/// <summary>
		/// A wait mode outside the three values always waits, so only a tap can advance such a
		/// line.
		/// </summary>
		private bool IsWaitShowing()
		{
			switch( waitMode )
			{
			case WaitMode.Default:
				return IsWaitDefault();
			case WaitMode.Auto:
				return IsWaitAuto();
			case WaitMode.Skip:
				return IsWaitSkip();
			}
			return true;
		}

		/// <summary>
		/// Waits unless auto mode is on, timeCount has reached autoWaitTime and no fade or shake is
		/// running. For example, with auto on and autoWaitTime 1.5, the line holds at 1.0 s and
		/// advances at 1.6 s once the fade has ended.
		/// </summary>
		protected virtual bool IsWaitDefault()
		{
			return ( !autoMode || autoWaitTime > timeCount || IsWaitAuto() );
		}

		protected virtual bool IsWaitAuto()
		{
			return ( IsFadeWait() || IsShakeWait() );
		}

		protected virtual bool IsWaitSkip()
		{
			return false;
		}

		private bool IsFadeWait()
		{
			return ( fade != null && fade.IsPlaying() );
		}

		private bool IsShakeWait()
		{
			// A looping shake blocks until it has finished one cycle. A one-shot shake blocks
			// while it swings.
			return ( shake != null &&  ( shake.loop ? !shake.onceEnd : shake.swing ) );
		}
		
		/// <summary>
		/// Moves talkId to the next line before anything else, so window state and every later
		/// getter read the next line. A next id of 0 ends the talk.
		/// </summary>
		protected virtual void CloseSetup()
		{
			talkId = GetNextTalkId( talkId );
			if( talkId == 0 )
			{
				GoToState( TalkState.End );
				return;
			}

			TextWindowDataUpdeta();
		}

		/// <summary>
		/// Waits for the close animation unless the line is in Skip mode, then goes back to LineSet
		/// for the next line.
		/// </summary>
		protected virtual void CloseUpdate()
		{
			if( talkLog != null )
			{
				if( !talkLog.IsEndWindowAnime() && waitMode != WaitMode.Skip )
				{
					return;
				}
			}
			GoToState( TalkState.LineSet );
		}

		/// <summary>
		/// Reads the next line's window state. Close and Reopen play the close animation here;
		/// Reopen then opens again in WindowOpenSetup.
		/// </summary>
		private void TextWindowDataUpdeta()
		{
			windowState = GetWindowControl( talkId );
			if( talkLog != null )
			{
				if( windowState == WindowState.Close || windowState == WindowState.Reopen )
				{
					talkLog.PlayWindowClose();
				}
			}
		}

		protected virtual void EndSetup()
		{
			endCor = StartCoroutine( EndCoroutine() );
			Sound.SoundManager.PlaySE( SOUNDSE.Defs.SE_1016 );
		}

		/// <summary>
		/// IsAllEnd is true while the end coroutine runs. Once the coroutine has cleared endCor,
		/// OnAllEnd runs once and the state goes back to Non, which no update handles.
		/// </summary>
		protected virtual void EndUpdate()
		{
			if( IsAllEnd() )
			{
				return;
			}

			OnAllEnd();
			GoToState( TalkState.Non );
		}

		protected virtual bool IsAllEnd()
		{
			return ( endCor != null );
		}

		protected virtual void OnAllEnd() {}

		/// <summary>
		/// Fades the screen to black, then waits one more frame before clearing endCor.
		/// </summary>
		protected virtual IEnumerator EndCoroutine()
		{
			if( overallFade != null )
			{
				overallFade.PlayFade( overallFadeTime, Color.black );
				while( overallFade.IsPlaying() )
				{
					yield return null;
				}
			}
			
			yield return null;
			endCor = null;
		}

		/// <summary>
		/// Stops any running shake on every line. A negative shake id leaves the screen still.
		/// </summary>
		private void ShakeUpdate()
		{
			if( shake == null)
			{
				return;
			}
			shake.Stop();

			int shakeId = GetShakeId( talkId );
			if( shakeId >= 0 )
			{
				shake.PlayShake( shakeId, GetShakeWait( talkId ) );
			}
		}
		
		/// <summary>
		/// Walks the line chain from the current talkId through GetNextTalkId until 0 and sets up
		/// the sound group for every BGM and SE id used. Zero SE ids are skipped here, but UpdateSE
		/// treats the first zero as the end of the list.
		/// </summary>
		protected virtual IEnumerator LoadSound()
		{
			if( talkId == 0 || sound == null )
			{
				yield break;
			}
			
			uint idBuff = talkId;
			while( idBuff != 0 )
			{
				// BGM
				uint bgmId = GetBGMId( idBuff );
				if( bgmId != 0 )
				{
					yield return StartCoroutine( sound.SetupGroup( DB.Instance.SoundBGM.get_group( bgmId ) ) );
				}
				// SE
				for( int i=0; i<GetSEIdNum(); ++i )
				{
					uint seId = GetSEId( idBuff, i );
					if( seId != 0 )
					{
						yield return StartCoroutine( sound.SetupGroup( DB.Instance.SoundSE.get_group( seId ) ) );
					}
				}
				idBuff = GetNextTalkId( idBuff );
			}
		}

		/// <summary>
		/// Adds the value only if the list is non-null and does not already contain it, so the list
		/// holds each value once.
		/// </summary>
		protected void AddList<T>( List<T> targetList, T value )
		{
			if( targetList != null && !targetList.Contains( value ) )
			{
				targetList.Add( value );
			}
		}
		
		private void UpdateBGM()
		{
			if( sound != null )
			{
				sound.PlayBGM
				(
					GetBGMId( talkId ),
					GetBGMWait( talkId )
				);
			}
		}

		/// <summary>
		/// Stops the current SEs, then the continued SEs listed for the line, then plays the line's
		/// SEs with their waits and continue flags. Both lists end at the first id of 0.
		/// </summary>
		private void UpdateSE()
		{
			if( sound == null )
			{
				return;
			}
			sound.StopSE();
			// SStop
			for( int i=0; i<GetStopSEIdNum(); ++i )
			{
				uint id = GetStopSEContinue( talkId, i );
				if( id == 0 )
				{
					break;
				}
				sound.StopContinueSE( id );
			}
			// SE
			for( int i=0; i<GetSEIdNum(); ++i )
			{
				uint id = GetSEId( talkId, i );
				if( id == 0 )
				{
					break;
				}
				sound.PlaySE( id, GetSEWait( talkId, i ), GetSEContinue( talkId, i ) );
			}
		}

		// 子クラス用
		protected virtual uint GetNextTalkId( uint id )
		{
			return 0;
		}

		protected virtual uint GetCharaId( uint id )
		{
			return 0;
		}

		protected virtual uint GetNameId( uint id )
		{
			return 0;
		}

		protected virtual uint GetTalkTextId( uint id )
		{
			return 0;
		}

		protected virtual string GetText( uint messageId )
		{
			return string.Empty;
		}

		protected virtual bool GetBatchDisplay( uint id )
		{
			return false;
		}
		
		/// <summary>
		/// The base value Non plays neither open nor close animations.
		/// </summary>
		protected virtual WindowState GetWindowControl( uint id )
		{
			return WindowState.Non;
		}

		protected virtual WaitMode GetWaitMode( uint id )
		{
			return WaitMode.Default;
		}

		/// <summary>
		/// A negative time makes TalkFade.PlayFade only finish the running fade without starting a
		/// new one.
		/// </summary>
		protected virtual float GetFadeTime( uint id )
		{
			return -1;
		}

		protected virtual Color GetFadeColor( uint id )
		{
			return Color.clear;
		}

		/// <summary>
		/// A negative id means the line has no shake.
		/// </summary>
		protected virtual int GetShakeId( uint id )
		{
			return -1;
		}

		protected virtual float GetShakeWait( uint id )
		{
			return 0;
		}

		protected virtual uint GetBGMId( uint id )
		{
			return 0;
		}

		protected virtual float GetBGMWait( uint id )
		{
			return 0;
		}
		
		protected virtual uint GetSEIdNum()
		{
			return 0;
		}

		protected virtual uint GetSEId( uint id, int index )
		{
			return 0;
		}

		protected virtual float GetSEWait( uint id, int index )
		{
			return 0;
		}

		protected virtual bool GetSEContinue( uint id, int index )
		{
			return false;
		}
		
		protected virtual uint GetStopSEIdNum()
		{
			return 0;
		}

		protected virtual uint GetStopSEContinue( uint id, int index )
		{
			return 0;
		}

		protected virtual uint GetBGId( uint id )
		{
			return 0;
		}
		
		/// <summary>
		/// Returns null when the episode has no number message, which clears the text field.
		/// </summary>
		private string GetEpisodeNumber()
		{
			uint epNumId = ( episodeId != 0 ) ? DB.Instance.TalkInfo.get_EpNumber( episodeId ) : 0;
			return ( epNumId != 0 ) ? Message.MessageManager.Instance.GetMessage( epNumId ) : null;
		}

		private string GetEpisodeTitle()
		{
			uint epTitleId = ( episodeId != 0 ) ? DB.Instance.TalkInfo.get_EpTitle( episodeId ) : 0;
			return ( epTitleId != 0 ) ? Message.MessageManager.Instance.GetMessage( epTitleId ) : null;
		}
	}

}	// namespace Tiger.OutGame
