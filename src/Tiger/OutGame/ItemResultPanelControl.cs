/*
 * Result panel that reveals three groups of reward icons: host bonus, luck bonus and normal drops.
 * SetInfo fills the groups and hides the empty bonus groups. The show sequence waits one second,
 * then reveals the three groups in parallel coroutines, each one setting its finish flag when
 * done. Once all three flags are set, it pauses half a second and reports completion. The flags
 * are only ever set to true in this class.
 */
using UnityEngine;
using System.Collections;
using Tiger.Common;
using Caltenex.WebNetwork;
using Sound;
using DBaccessor;

namespace Tiger.OutGame
{
	public class ItemResultPanelControl : ResultPanelBase	{
		[SerializeField, Header("Item")] private ResultItemContent _hostBonus;
		[SerializeField] private ResultItemContent _luckBonus;
		[SerializeField] private ResultItemContent _drop;

		[SerializeField] private UnityEngine.UI.Text _noDropLabel;

		bool _finishHost;
		bool _finishLuck;
		bool _finishDrop;

        public bool IsFinishedUpdate => _finishHost && _finishLuck && _finishDrop;

		public void SetInfo(ResultData.Drop[] host, ResultData.Drop[] luck, ResultData.Drop[] drop, OnCompleteEvent onComplete)
		{
			_onCompleteEvent = onComplete;

			gameObject.SetActive(true);

			_hostBonus.SetData(host);
			var hostActive = !host.IsNullOrEmpty();
			_hostBonus.gameObject.SetActive(hostActive);

			_luckBonus.SetData(luck);
			var luckActive = !luck.IsNullOrEmpty();
			_luckBonus.gameObject.SetActive(luckActive);

			_drop.SetData(drop);
			// The label appears only when all three lists are empty. Host and luck may be null,
			// but drop is read through Length here, so it must not be null.
			_noDropLabel.gameObject.SetActive((!hostActive && !luckActive) && drop.Length == 0);


			// 位置補正
			gameObject.SetActive(false);
			gameObject.SetActive(true);
		}

		public void SetOnIconEvent(System.Action<Reward> action)
		{
			if (action == null)
				return;

			_hostBonus.SetOnIconEvent(action);
			_luckBonus.SetOnIconEvent(action);
			_drop.SetOnIconEvent(action);
		}

		public void SetIconInteractable(bool isActive)
		{
			_hostBonus.SetIconInteractable(isActive);
			_luckBonus.SetIconInteractable(isActive);
			_drop.SetIconInteractable(isActive);
		}

		#region ResultPanelBaseの実装

		protected override IEnumerator OnShowEvent()
		{
			yield return new WaitForSeconds(1);

			// All three groups animate at the same time, so the total wait is set by the longest
			// group.
			StartCoroutine(UpdateHost());
			StartCoroutine(UpdateLuck());
			StartCoroutine(UpdateDrop());
			yield return new WaitUntil(() => IsFinishedUpdate);

			yield return new WaitForSeconds(0.5f);
			OnComplete();
		}

		IEnumerator UpdateHost()
		{
			yield return UpdateIcon(_hostBonus.GetContents());
			_finishHost = true;
		}

		IEnumerator UpdateLuck()
		{
			yield return UpdateIcon(_luckBonus.GetContents());
			_finishLuck = true;
		}

		IEnumerator UpdateDrop()
		{
			yield return UpdateIcon(_drop.GetContents());
			_finishDrop = true;
		}
		
		/// <summary>
		/// Shows the icons one by one, with a sound and a 0.1 second gap each. Inactive icons are
		/// skipped, so three active icons take about 0.3 seconds. A null or empty array finishes at
		/// once.
		/// </summary>
		IEnumerator UpdateIcon(ResultItemIconControl[] icons)
		{
			if (!icons.IsNullOrEmpty())
			{
				for (int i = 0; i < icons.Length; i++)
				{
					if (!icons[i].gameObject.activeSelf)
						continue;

					icons[i].Show();
					SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1039);	// 「決定１」
					yield return new WaitForSeconds(0.1f);
				}
			}
		}

		public override ResultPanelBase GetNextPanel(ResultControl ctrl)
		{
			// A null result ends the chain of panels; otherwise the event result panel follows.
			return ctrl.NeedEventResult ? ctrl.EventResultPanel : null;
		}

		public override CompositeAnimatorGroup GetButtonAnimator(ResultControl ctrl)
		{
			return ctrl.NeedEventResult ? ctrl.NextGroup : ctrl.RetryFinishGroup;
		}

		#endregion
	}
}
