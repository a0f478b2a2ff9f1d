/*
 * Shows one status row of name, total and correction, and each Text can be left out. The total is
 * a plain ToString, while the correction is formatted through message 10020, so its look comes
 * from that message.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Message;
using DBaccessor;

namespace Tiger.OutGame
{
	/// <summary>
	/// ステータステキスト制御
	/// </summary>
	public class StatusTextControl : MonoBehaviour
	{
		#region メンバ
		[SerializeField]
		private Text _statusNameText;
		[SerializeField]
		private Text _totalValueText;
		[SerializeField]
		private Text _correctionValueText;
		#endregion

		/// <summary>
		/// データのセット
		/// </summary>
		/// <param name="statusName">ステータス名</param>
		/// <param name="total">ステータス値</param>
		/// <param name="correction">ステータス補正</param>
		public void SetData(string statusName, int total, int correction)
		{
			if (_statusNameText != null)
			{
				_statusNameText.text = statusName;
			}

			if (_totalValueText != null)
			{
				_totalValueText.text = total.ToString();
			}

			if (_correctionValueText != null)
			{
				string MessageText = MessageManager.Instance.GetMessage(10020, correction);
				_correctionValueText.text = MessageText;
			}
		}
	}
}
