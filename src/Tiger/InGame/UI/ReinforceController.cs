/*
 * Manages the reinforcement request buttons, one per team index. Start activates each button,
 * registers this controller with it, then clears the request state, which hides every button. Show
 * is refused while a request is active or when the index is out of range; Hide checks only the
 * range.
 */
using UnityEngine;

namespace Tiger.InGame.UI
{
	/// <summary>
	/// 友軍要請ボタンコントローラー.
	/// ボタンの管理と制御
	/// </summary>
	public class ReinforceController : MonoBehaviour
	{
		//===============================================================
		// 初期化要素
		//===============================================================

		/// <summary>
		/// 友軍要請ボタン(チームのインデックス順)
		/// </summary>
		[SerializeField]
		[Tooltip("友軍要請ボタン(チームのインデックス順)")]
		private ReinforceButton[]	buttons = null;


		//===============================================================
		// プロパティー
		//===============================================================

		/// <summary>
		/// 要請ウエーブ回数
		/// </summary>
		public int RequestWaveCount { get; private set; }

		/// <summary>
		/// 要請インデックス
		/// </summary>
		public uint RequestIndex { get; private set; }

		/// <summary>
		/// 要請動作中のフラグ
		/// </summary>
		public bool IsRequested { get { return 0 <= this.RequestWaveCount; } }

		//===============================================================
		// unity処理
		//===============================================================

		void Start()
		{
			// Start walks the array without a null check, so the buttons must be assigned in the
			// inspector.
			for(int i = 0 ; i < this.buttons.Length ; i++)
			{
				this.buttons[i].gameObject.SetActive(true);
				this.buttons[i].Register(this);
			}

			this.ClearRequestStatus();
		}

		//===============================================================
		// インスタンスメソッド
		//===============================================================

		/// <summary>
		/// 要請情報の初期化
		/// </summary>
		public void ClearRequestStatus()
		{
			// -1 means no request: IsRequested tests 0 <= RequestWaveCount, so any value of 0 or
			// more counts as requested.
			this.RequestWaveCount = -1;

			this.RequestIndex = 5;

			// ボタンの非表示
			this.HideAll();
		}

		 /// <summary>
		 /// 指定の友軍要請ボタンを表示
		 /// </summary>
		 /// <param name="index">表示するボタンのインデックス</param>
		public void Show(uint index)
		{
			// While a request is active no button can be shown.
			if(this.IsRequested)
			{
				//要請時は非表示
				return;
			}

			if(!this.IsValidIndex(index))
			{
				return;
			}

			this.buttons[index].Show();
		}

		/// <summary>
		/// 指定の友軍要請ボタンを非表示
		/// </summary>
		/// <param name="index">非表示にするボタンのインデックス</param>
		public void Hide(uint index)
		{
			if(!this.IsValidIndex(index))
			{
				return;
			}

			this.buttons[index].Hide();
		}

		/// <summary>
		/// 全ての友軍要請ボタンを非表示
		/// </summary>
		public void HideAll()
		{
			// Index 0 is valid only when the array exists and is non-empty, so this one check
			// covers both cases.
			if(!this.IsValidIndex(0))
			{
				return;
			}

			for(int i = 0 ; i < this.buttons.Length ; i++)
			{
				this.buttons[i].Hide();
			}
		}

		//===============================================================
		// インスタンスメソッド
		//===============================================================
		private bool IsValidIndex(uint index)
		{
			if(null == this.buttons)
			{
				return false;
			}
			// The index is unsigned, so only the upper bound matters: with 3 buttons, 0 to 2 pass
			// and 3 fails.
			if(this.buttons.Length <= index)
			{
				return false;
			}

			return true;
		}
	}
}
