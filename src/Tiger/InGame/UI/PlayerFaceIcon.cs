/*
 * Sets up a player's face icon: the bust-up portrait and the special-attack button, background,
 * word image and effect drawn over it. SetCharaImage fills the sprites from database entries;
 * SetIcon and SetDisable then choose the button's visibility and the portrait tint, mostly through
 * ExtraAttackVisible. A dead-actor flag set by SetDisable overrides every tint with
 * _charaGraphDisableColor. The damage animation's alpha and color flags are cached in Awake so
 * SetIcon can turn them off while the special button shows and restore them afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DBaccessor;

namespace Tiger.InGame.UI
{
	public class PlayerFaceIcon : FaceIconBase
	{
		/// <summary>
		/// 必殺技ボタンが有効になった際に使用されるアニメのグループ名
		/// </summary>
		public const string ExtraAttackAnimatorGroupName = "BalloonIn";

		//======================================================================
		// フィールド

		[Header( "Player" )]
		[SerializeField]
		private Image _charaGraph;
		[SerializeField]
		private Image _extraTypeWord;
		[SerializeField]
		private Image _extraBg;
		[SerializeField]
		private Button _extraBgButton;
		[SerializeField]
		private Tiger.OutGame.CompositeAnimator _extraBgEffect;
		[SerializeField]
		private Tiger.OutGame.CompositeAnimator _damageAnim;

		// 画像が死亡中等で別データに置き換わってる時の文字色.
		[SerializeField]
		private Color _charaGraphDisableColor = Color.gray;

		private bool _isActorDead;
		private bool _isEnoughExtraGauge;
		private bool _damageAnimUseAlpha;
		private bool _damageAnimUseColor;

		//======================================================================
		// ゲッタ、セッタ

		public bool IsEnoughExtraGauge { get { return _isEnoughExtraGauge; } }

		//======================================================================
		// public 関数

		/// <summary>
		/// 必殺ボタンのコールバックを設定する
		/// </summary>
		/// <param name="call"></param>
		public void SetExtraButtonCallback( UnityEngine.Events.UnityAction call )
		{
			this._extraBgButton.onClick.AddListener( call );
		}

		/// <summary>
		/// 必殺ボタンのアクティブを設定する
		/// </summary>
		/// <param name="active"></param>
		public void SetExtraButtonActive( bool active )
		{
			this._extraBgButton.gameObject.SetActive( active );
		}

		/// <summary>
		/// 必殺ボタンを取得する
		/// </summary>
		public Button GetExtraBgButton()
		{
			// Unity's overloaded null check also treats a destroyed button as null, so callers get
			// a real null rather than a destroyed object.
			return ( null != this._extraBgButton ) ? this._extraBgButton : null;
		}

		//======================================================================
		// override 関数

		private void Awake()
		{
			if(null != _damageAnim)
			{
				_damageAnimUseAlpha	= _damageAnim.useAlpha;
				_damageAnimUseColor	= _damageAnim.useColor;
			}
		}

		public override void Initialize()
		{
			base.Initialize();

			this._isActorDead = false;
		}

		//------------------------------

		public void SetCharaImage( Actor actor )
		{
			// バストアップ絵の設定.
			if( actor.CommanderCardUid != 0 )
			{
				// Reached only for a nonzero commander card uid; otherwise the portrait keeps its
				// current sprite.
				uint resourceFileUid = DB.Instance.CardInfo[actor.CommanderCardUid].BustshotGraphicId;
				var texture = BattleFixUI.Instance.fixUiResourceLoader.GetSpriteFromResourceUid( resourceFileUid );
				if( null != texture && null != _charaGraph )
				{
					_charaGraph.sprite = texture;
				}
			}

			// 必殺UI表示の設定.
			uint lethalActionUid = actor.ActionSettings.lethalActionUid;
			// A zero lethal action uid leaves the background and word sprites as they are.
			if( 0 != lethalActionUid )
			{
				var data = DB.Instance.BattleExtraAttackResource[lethalActionUid];

				// 背景画像(とエフェクト付属).
				var texture = BattleFixUI.Instance.fixUiResourceLoader.GetSpriteFromResourceUid( data.uiBgResUid );
				if( null != texture && null != _extraBg )
				{
					_extraBg.sprite = texture;
				}

				// 必殺技ネーム.
				texture = BattleFixUI.Instance.fixUiResourceLoader.GetSpriteFromResourceUid( data.uiWordResUid );
				if( null != texture && null != _extraTypeWord )
				{
					_extraTypeWord.sprite = texture;
				}
			}
		}

		/// <summary>
		/// アイコン演出のオンオフ.
		/// </summary>
		/// <param name="isPause"></param>
		public void Pause( bool isPause )
		{
			this._extraBgEffect.Pause( isPause );
		}

		/// <summary>
		/// 必殺技ボタンの情報を設定
		/// </summary>
		/// <param name="isActiveExtraAttackIcon">必殺技アイコンの表示</param>
		/// <param name="isEnableExtraUid">必殺技しかない非行の処理か</param>
		/// <param name="isGaugeFull">パワーゲージは満タンか</param>
		public void SetIcon( bool isActiveExtraAttackIcon, bool isEnableExtraUid, bool isGaugeFull = false )
		{
			if( isEnableExtraUid )
			{
				// A dead actor ignores requests to show the button, and this early return also
				// skips the damage-animation flags below; requests to hide still go through.
				if( this._isActorDead && isActiveExtraAttackIcon )
				{
					// 死亡アクターは必殺ボタン状態を見ないのでスルー.
					return;
				}
				else
				{
					ExtraAttackVisible( isActiveExtraAttackIcon, isGaugeFull );
				}
			}
			else
			{
				// 通常フェース.
				_charaGraph.color = GetFinalGraphColor( isActiveExtraAttackIcon ? Color.gray : Color.white );
			}

			// 必殺ボタン状態ならダメージエフェクトのアルファ・カラー変化を無効にしておく
			if( null != _damageAnim )
			{
				// Example: with a cached useAlpha of true, showing the special icon sets it false,
				// and a later call with the icon inactive restores true.
				_damageAnim.useAlpha	= !isActiveExtraAttackIcon && _damageAnimUseAlpha;
				_damageAnim.useColor	= !isActiveExtraAttackIcon && _damageAnimUseColor;
			}
		}

		public override void OnDamage()
		{
			base.OnDamage();
		}

		public override void OnHeal()
		{
			base.OnHeal();
		}

		public override void SetDisable( bool isDisable )
		{
			base.SetDisable( isDisable );

			// Set before ExtraAttackVisible and the color writes so GetFinalGraphColor already
			// returns the disabled color.
			this._isActorDead = isDisable;

			if( isDisable )
			{
				//必殺ボタン無効化
				ExtraAttackVisible( false );
			}

			// キャラグラ表示設定.
			_charaGraph.color		= GetFinalGraphColor( Color.white );
			// _damageAnimation belongs to FaceIconBase; its starting color is given the same tint
			// as the portrait.
			_damageAnimation.colorFrom	= GetFinalGraphColor( Color.white );
		}

		//======================================================================
		// private 関数

		/// <summary>
		/// 必殺ボタン演出の表示設定.
		/// </summary>
		/// <param name="visible"></param>
		/// <param name="isGaugeFull"></param>
		private void ExtraAttackVisible( bool visible, bool isGaugeFull = false )
		{
			if( visible )
			{
				if(isGaugeFull)
				{
					_charaGraph.color = GetFinalGraphColor( Color.white );
					_extraBgEffect.Replay();
					this._extraBgButton.enabled = true;
				}
				else
				{
					_charaGraph.color = GetFinalGraphColor( Color.gray );
					// Button.enabled toggles the component, not the object: a gauge that is not
					// full keeps the button visible but unclickable, with the portrait gray.
					this._extraBgButton.enabled = false;
				}
			}
			else
			{
				_charaGraph.color = GetFinalGraphColor( Color.white );
				_extraBgEffect.Stop();
			}

			this._extraTypeWord.gameObject.SetActive( visible );
			this._extraBgButton.gameObject.SetActive( visible );
			// The effect object shows only while visible with a full gauge; e.g. visible with a
			// gauge not full shows the word and button but no effect.
			this._extraBgEffect.gameObject.SetActive( visible && isGaugeFull );
			// Hiding through SetDisable passes the default false, so IsEnoughExtraGauge also reads
			// false after the actor dies.
			this._isEnoughExtraGauge = isGaugeFull;
		}

		// 色の確定計算.
		private Color GetFinalGraphColor( Color color )
		{
			return _isActorDead ? _charaGraphDisableColor : color;
		}
	}
}
