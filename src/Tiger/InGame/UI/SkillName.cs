/*
 * Shows a skill name with a slide-in and a slide-out, choosing the animation by side. The own-team
 * and rival settings each name a fade-in group and a fade-out group on the CompositeAnimatorGroup.
 * Initialize checks the required references, marks the four group names and hides the object.
 * SkillNameSlideIn shows the object and fades it in, and SkillNameSlideOut fades it out and hides
 * it once finished. Each completion fires the matching public event and then clears its listeners,
 * so callers add a listener before every show or hide.
 */
using System;
using Tiger.OutGame;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
	/// <summary>UI領域: スキル名</summary>
	public class SkillName : MonoBehaviour
	{
		//-------------------------------------------------------
		//	Inspector下設定項目
		//-------------------------------------------------------
		#region Serialize
		[SerializeField, Tooltip("UIアニメーター")] CompositeAnimatorGroup _animatorGroup = null;

		[SerializeField, Tooltip("スキル名表示先")] Text _name = null;

		[SerializeField, Tooltip("自軍用UIアニメ設定")]
		FadeGroupNameConfiguration _ownAnimatorSetting = FadeGroupNameConfiguration.Default;

		[SerializeField, Tooltip("敵軍用UIアニメ設定")]
		FadeGroupNameConfiguration _rivalAnimatorSetting = FadeGroupNameConfiguration.Default;
		#endregion Serialize
		
		//-------------------------------------------------------
		//	見る用外部プロパティ
		//-------------------------------------------------------
		#region Public
		/// <summary>フェードインが完了した時に実行するイベント</summary>
		public UnityEvent FadeInCompleted = new UnityEvent();

		/// <summary>フェードアウトが完了した時に実行するイベント</summary>
		public UnityEvent FadeOutCompleted = new UnityEvent();
		#endregion Public

		//-------------------------------------------------------
		//	MonoBehaviourメソッド
		//-------------------------------------------------------
		#region UnityMessage
		private void OnDestroy()
		{
			if (null != FadeInCompleted)
			{
				FadeInCompleted.RemoveAllListeners();
				FadeInCompleted = null;
			}

			if (null != FadeOutCompleted)
			{
				FadeOutCompleted.RemoveAllListeners();
				FadeOutCompleted = null;
			}

			_name          = null;
			_animatorGroup = null;
		}
		#endregion UnityMessage

		//-------------------------------------------------------
		//	外部操作用メソッド
		//-------------------------------------------------------
		/// <summary>初期化</summary>
		public void Initialize()
		{
			// Without both the animator group and the text target, nothing is marked and the
			// object keeps its current active state.
			if (!CheckPrerequirement())
			{
				return;
			}

			InitializeAnimators();
			gameObject.SetActive(false);
		}

		/// <summary>スキル名UIスライドイン</summary>
		public void SkillNameSlideIn(bool isOwn)
		{
			// The object is activated before the fade starts, so the animation plays on a visible
			// object.
			gameObject.SetActive(true);

			// Each call adds a new subscription tied to this component's lifetime through AddTo.
			_animatorGroup
				.FadeFor(GetFadeGroupName(isOwn, false))
				.onComplete
				.Subscribe(_ => OnFadeInCompleted())
				.AddTo(this);
		}

		/// <summary>スキル名退場スライドアウト</summary>
		public void SkillNameSlideOut(bool isOwn)
		{
			_animatorGroup
				.FadeFor(GetFadeGroupName(isOwn, true))
				.onComplete
				.Subscribe(_ => OnFadeOutCompleted())
				.AddTo(this);
		}

		/// <summary>スキル名設定</summary>
		public void SetName(uint actionUid)
		{
			if (null == _name)
			{
				return;
			}

			// スキル名称取得
			string skillName = BattleFixUI.Instance.GetSkillName(actionUid);

			// スキル名反映
			_name.text = skillName;
		}

		//-------------------------------------------------------
		//	内部メソッド
		//-------------------------------------------------------
		/// <summary>アニメーター登録</summary>
		private void InitializeAnimators()
		{
			if (null == _animatorGroup)
			{
				return;
			}

			_animatorGroup.Mark(_ownAnimatorSetting.fadeInName);
			_animatorGroup.Mark(_ownAnimatorSetting.fadeOutName);
			_animatorGroup.Mark(_rivalAnimatorSetting.fadeInName);
			_animatorGroup.Mark(_rivalAnimatorSetting.fadeOutName);
		}

		private string GetFadeGroupName(bool isOwn, bool isFadeOut)
		{
			// Example: isOwn false with isFadeOut true selects the rival setting's fadeOutName.
			var setting = isOwn ? _ownAnimatorSetting : _rivalAnimatorSetting;
			return isFadeOut ? setting.fadeOutName : setting.fadeInName;
		}
		
		/// <summary>事前条件確認</summary>
		private bool CheckPrerequirement()
		{
			if (null == _animatorGroup)
			{
				return false;
			}

			if (null == _name)
			{
				return false;
			}

			return true;
		}

		/// <summary>スキル名フェードインが完了した時に実行する処理</summary>
		private void OnFadeInCompleted()
		{
			FadeInCompleted.Invoke();
			// Clearing right after invoking makes each listener fire for only one fade-in.
			FadeInCompleted.RemoveAllListeners();
		}

		/// <summary>スキル名退場が完了した時に実行する処理</summary>
		private void OnFadeOutCompleted()
		{
			FadeOutCompleted.Invoke();
			FadeOutCompleted.RemoveAllListeners();
			// The object is hidden only after the listeners have run, so they still see it active.
			gameObject.SetActive(false);
		}
	}
}
