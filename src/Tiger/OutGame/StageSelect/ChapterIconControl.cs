/*
 * Shows one Chapter as an icon on the stage-select screen. SetData sets the icon, index and title;
 * SetDifficulty must follow to set the button, unlock message, frame and progress for the chosen
 * difficulty. A chapter id of 0 gets fixed icon and frame images and a disabled button.
 * UnlockEffect plays the unlock animation and enables the button once it finishes.
 */
using System.Collections;
using Tiger.Common;
using DBaccessor;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.StageSelect
{
	/// <summary>ステージ選択画面:チャプターアイコン表示データ保持クラス.</summary>
	public class ChapterIconControl: MonoBehaviour,IDataHandler<Chapter>
	{
		[SerializeField]
		private Image _image;

		/// <summary>遷移先を保持.</summary>
		[SerializeField]
		private ButtonAdapter _button;
		/// <summary>説明文.</summary>
		[SerializeField]
		private Text _conditionText;
		[SerializeField]
		private Image _frame;
		/// <summary>ステージNo文字列.</summary>
		[SerializeField]
		private Text _index;
		/// <summary>タイトル.</summary>
		[SerializeField]
		private Text _title;
		/// <summary>チャレンジ達成度数値.</summary>
		[SerializeField]
		private Text _challangeProgressNumber;
		/// <summary>チャレンジ達成度.</summary>
		[SerializeField]
		private Image _challangeProgress;
		[SerializeField]
		private CompositeAnimatorGroup _unlockEffect;


		private Chapter _data;

		/// <summary>選択中のチャプター詳細.</summary>
		public Chapter Data { get { return this._data; } }

		/// <summary>データを反映.</summary>
		public void SetData(Chapter data)
		{
			// A null chapter is ignored and keeps any chapter set before, and SetDifficulty also
			// returns early while no chapter has been set.
			if (data == null)
			{
				return;
			}

			this._data = data;
			if (this._image != null)
			{
				// Chapter id 0 uses a fixed image id instead of the table icon.
				var iconUid = (this._data.ChapterId != 0u) ?
					this._data.info.icon : 600017;
				ImageCache.SubscribeToImage(this._image, iconUid);
			}
			if (this._index != null)
			{
				this._index.text = this._data.IndexMsg;
			}
			if (this._title != null)
			{
				this._title.text = this._data.Title;
			}
		}
		/// <summary>難易度情報を反映.</summary>
		public void SetDifficulty(int difficulty)
		{
			if (this._data == null)
			{
				return;
			}

			if (this._data.ChapterId != 0u)
			{
				if (this._button != null)
				{
					this._button.interactable = !this._button.interactable;
					// The button is usable only when the chapter has stages for this difficulty
					// and BattleMode already marks the chapter open, which Chapter.SetUnlockEffect
					// records.
					this._button.interactable = !this._data.IsLock(difficulty) && this._data.IsUnlockEffect();
				}
				if (this._conditionText != null)
				{
					this._conditionText.text = this._data.UnlockMsg(difficulty);
				}
				if (this._frame != null)
				{
					ImageCache.SubscribeToImage(this._frame, DB.Instance.StageDifficultyType.ChapterSelectFrame(difficulty));
				}
				if (this._challangeProgressNumber != null)
				{
					// The progress ratio is turned into a whole percent by truncation, so 0.375
					// shows 37.
					this._challangeProgressNumber.text = Message.MessageManager.Instance .GetMessage(13069, (int)(100 * this._data.GetProgress(difficulty)));
				}
				if (this._challangeProgress != null)
				{
					ImageCache.SubscribeToImage(this._challangeProgress, DB.Instance.StageDifficultyType.ChapterSelectProgress(difficulty));
				}
			}
			else
			{
				// Chapter id 0 gets a disabled button, no condition text, a fixed frame and no
				// progress image.
				if (this._button != null)
				{
					this._button.SetDisabledDisplay(true);
					this._button.interactable = false;
				}
				if (this._conditionText != null)
				{
					this._conditionText.gameObject.SetActive(false);
				}
				if (this._frame != null)
				{
					ImageCache.SubscribeToImage(this._frame, 600016);
				}
				if (this._challangeProgress != null)
				{
					this._challangeProgress.gameObject.SetActive(false);
				}
			}
		}

		public IEnumerator UnlockEffect()
		{
			Sound.SoundManager.PlaySE(SOUNDSE.Defs.SE_1079);
			this._unlockEffect.FadeIn();
			// The button is enabled only after the fade-in animation stops playing.
			yield return new WaitUntil(() => !this._unlockEffect.isPlaying.Value);

			if (this._button != null)
			{
				this._button.interactable = true;
			}
			this._unlockEffect.FadeOut();

			// Waiting for the fade-out too means a caller that yields on this coroutine resumes
			// only after the whole effect.
			yield return new WaitUntil(() => !this._unlockEffect.isPlaying.Value);
		}
	}
}
