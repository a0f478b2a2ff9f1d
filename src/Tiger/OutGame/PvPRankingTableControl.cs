/*
 * Drives the PvP ranking list and scrolls it so a chosen row sits mid-view. Start reads the
 * content layout's top padding and spacing and the template row height. SetData replaces the data
 * list, refreshes the rows and starts SetScrollRatio. That coroutine resets the view to the top,
 * waits a frame for the layout, then turns the row's pixel offset into a normalized scroll
 * position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// PvPのランキングテーブル制御
	/// </summary>
	/// <seealso cref="GenericTableControl{T}" />
	public class PvPRankingTableControl : GenericTableControl<PvPRankerIconControl, PvPRanker>
	{
		/// <summary>
		/// These three stay 0 when the layout group or template is missing, and the scroll maths
		/// then treats every row as zero height.
		/// </summary>
		float _verticalPadding_Top;
		float _verticalSpacing;
		float _templateHeight;

		void Start()
		{
			//PaddingTop, Spacing, テンプレートのアイコンサイズの取得
			VerticalLayoutGroup verticalLayout = content.GetComponent<VerticalLayoutGroup>();
			if (null != verticalLayout) {
				_verticalPadding_Top = verticalLayout.padding.top;
				_verticalSpacing = verticalLayout.spacing;
			}
			if (null != template) {
				_templateHeight = template.GetComponent<RectTransform>().sizeDelta.y;
			}
		}

		/// <summary>
		/// 指定のフォーカスを当てた状態で更新する
		/// </summary>
		/// <param name="data"></param>
		/// <param name="focusIconIndex"></param>
		public void SetData(List<PvPRanker> data, int focusIconIndex = 0) {
			// The list is used as passed, so the dialog's cached list is shared with the table.
			dataList = data;
			Refresh();

			// スクロール位置を決める
			StartCoroutine(SetScrollRatio(focusIconIndex));
		}


		/// <summary>
		/// スクロール位置を決定する
		/// </summary>
		/// <param name="focusIconIndex"></param>
		private IEnumerator SetScrollRatio(int focusIconIndex) {
			// 左上で初期化
			yield return SetScroll(1.0f);

			// 1fで起きれば必要な情報が揃っているので動くはず
			yield return null;


			//スクロール先Contentの高さ
			float contentHeight = 1f;
			// Falls back to 1 rather than 0 when there is no content.
			if (null != content) {
				contentHeight = content.rect.height;
			}

			//現在見えている高さ
			float viewportHeight = 0;
			if (null != scrollView) {
				viewportHeight = scrollView.viewport.rect.height;
			}

			// スクロール可能な距離
			contentHeight -= viewportHeight;

			// 移動させたい地点を設定する
			// ※ ViewPortの高さによってスクロールの量は変わる
			float viewportHalfHeight = viewportHeight * 0.5f;
			// 1 is the top, the same value used for the reset above, and is kept when
			// focusIconIndex is 0 or negative.
			float moveHeight = 1f;

			// どのアイコンを見せるのかが指定されているかどうか
			if (0 < focusIconIndex) {
				// スクロールを指定の位置まで移動
				// 移動位置とオブジェクトのサイズ+スペースを足して指定のアイコンのある場所を取得
				moveHeight = (_verticalPadding_Top + ((_templateHeight + _verticalSpacing) * focusIconIndex));
				// 指定のアイコンの中心までの距離を求める
				moveHeight += (_templateHeight * 0.5f);

				// 計算上マイナスになってしまった場合の対処
				// もし、全体の距離よりも距離が長かったら全体の長さに合わせる
				moveHeight = Mathf.Clamp01(1f - ((moveHeight - viewportHalfHeight) / contentHeight));
			}

			// 設定する
			yield return SetScroll(moveHeight);

			yield break;
		}

	}

}
