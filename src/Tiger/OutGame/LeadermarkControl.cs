/*
 * Holds the image reference for the leader skill mark and has no behaviour of its own.
 */
using UnityEngine;
using UI = UnityEngine.UI;

namespace Tiger.OutGame
{
	//	リーダースキル発動マーク
	public class LeadermarkControl : MonoBehaviour {
		public UI.Image leaderMark;	//	リーダーマーク表示設定
	}
}
