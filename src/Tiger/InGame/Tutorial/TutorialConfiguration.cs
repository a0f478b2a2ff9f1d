/*
 * Holds inspector-assigned references, a replacement parent, a cursor template and per-highlight
 * group settings, which TutorialService hands to UIAttention.Initialize.
 */
using UnityEngine;

namespace Tiger.InGame.Tutorial
{
	public class TutorialConfiguration : MonoBehaviour
	{
		[Tooltip("置換先のトランスフォーム(入力を受け付けるキャンバス以下を想定)")]
		public RectTransform replaceTo;
		[Tooltip("入力を促すカーソル用オブジェクト")]
		public RectTransform cursorImageOrigin;
		[Tooltip("強調表示ごとの設定")]
		public UIAttentionGroup[] attentionGroups;
	}
}
