/*
 * Highlights UI elements for a tutorial. For a named group it lifts the group's elements out of
 * their places into a front root, shows a background image behind them, attaches pointing cursors,
 * and listens once for a click on each element's Button or Toggle. Initialize, or the
 * configuration overload, must run first so the groups are sorted and the background is set.
 * TrySwitch restores the previous group before moving the next one, and MightReplaceToOrigin
 * undoes everything. The background is enabled exactly while UIReplaceTransform reports moved
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tiger.InGame.Tutorial
{
	public class UIAttention : MonoBehaviour
	{
		[SerializeField]
		private UnityEngine.UI.Image bgImage;
		[SerializeField]
		private RectTransform root;
		[SerializeField]
		private UIPointingCursor cursor;
		[SerializeField]
		private UIAttentionGroup[] targets;

		/// <summary>
		/// Records each moved element's original parent and sibling index so it can be put back;
		/// its IsManaged flag drives both the background and the restore step.
		/// </summary>
		private UIReplaceTransform replace = new UIReplaceTransform();
		/// <summary>
		/// Click subscriptions for the current group; they are disposed on restore and on destroy,
		/// so a callback set up for an earlier group cannot fire later.
		/// </summary>
		private List<System.IDisposable> streams = new List<System.IDisposable>();

		public void Initialize()
		{
			for (int i = 0; i < targets.Length; i++) {
				for(int j = 0; j < targets [i].activeRoots.Length; j++) {
					// The highest sibling index is moved first. UIReplaceTransform.To makes each
					// element the first child, so the last one moved (the lowest index) ends up in
					// front and the original order is kept. The reversed restore then sets the
					// lower indices first. E.g. indices 5, 3, 1 end up under root as 1, 3, 5.
					System.Array.Sort(targets[i].activeRoots, OrderByDescending);
				}
			}

			if (null == bgImage)
			{
				return;
			}
			bgImage.raycastTarget = true;
			MightApplyBg();
		}

		public void Initialize(TutorialConfiguration configuration)
		{
			root = configuration.replaceTo;
			targets = configuration.attentionGroups;
			// The serialized cursor must be assigned here; the configuration supplies only the
			// template cursor image.
			cursor.Initialize (configuration.cursorImageOrigin);
			Initialize();
		}

		private void OnDestroy()
		{
			if (null != cursor)
			{
				cursor = null;
			}
			if (null != streams)
			{
				for (int i=0; i<streams.Count; i++)
				{
					streams[i].Dispose();
				}
				streams.Clear();
				streams = null;
			}

			if (null != bgImage)
			{
				bgImage = null;
			}
			if (null != replace)
			{
				// Dispose also puts any elements that are still moved back before the reference is
				// dropped.
				replace.Dispose();
				replace = null;
			}
			if (null != targets)
			{
				targets = null;
			}
			if (null != root)
			{
				root = null;
			}
		}

		public bool TrySwitch(string groupName, UnityAction onClickedButton)
		{
			UIAttentionGroup group;
			// When groupName finds no group, nothing is restored or moved and false is returned.
			if (!targets.TryGetValue(groupName, out group))
			{
				return false;
			}

			// Restoring first keeps only one group out of place at a time; otherwise the earlier
			// group's elements, cursors and click streams would stay active.
			var activeRects = group.activeRoots;
			// 元に戻す
			MightReplaceToOrigin();
			// 置き換え
			replace.To(activeRects, root);

			// streamの追加
			AddEventStreams(group.cursorTargets, onClickedButton);

			// カーソルを付ける
			cursor.Attach(group.cursorTargets, group.cursorPosition);

			// 表示の管理
			MightApplyBg();

			return true;
		}

		/// <summary>
		/// 置き換えられていたら元に戻す
		/// </summary>
		public void MightReplaceToOrigin()
		{
			if (replace.IsManaged)
			{
				cursor.Detach();
				replace.ToOrigin();
				DisposeEventStreams();
			}
			MightApplyBg();
		}

		/// <summary>
		/// 背景スプライトの表示を管理する
		/// </summary>
		private void MightApplyBg()
		{
			if (null == bgImage)
			{
				return;
			}
			// The raycast-blocking background is shown only while elements are moved in front of
			// it.
			bgImage.enabled = replace.IsManaged;
		}

		private void AddEventStreams(RectTransform[] rects, UnityAction onClickedButton)
		{
			for (int i = 0; i < rects.Length; i++)
			{
				// コールバックがnullだったら気をつかう
				if (null == onClickedButton)
				{
					// A null callback means no subscription is made for any element.
					continue;
				}
				var button = rects[i].GetComponentInChildren<Button>();
				if (null != button)
				{
					// FirstOrDefault completes after the first click, so the callback runs at most
					// once per subscription; AddTo also ends the subscription when this object is
					// destroyed.
					var stream = button.OnClickAsObservable()
						.FirstOrDefault()
						.Subscribe(
							_ =>
							{
								onClickedButton();
							})
						.AddTo(this);
					streams.Add(stream);
				}
				else
				{
					var toggle = rects[i].GetComponentInChildren<Toggle>();
					if (null != toggle)
					{
						// Skip(1) drops the current value that UniRx emits on subscribe, so only a
						// real change of the toggle calls back. Elements with neither a Button nor
						// a Toggle get no subscription.
						var stream = toggle.OnValueChangedAsObservable()
										   .Skip(1)
										   .FirstOrDefault()
										   .Subscribe(
										   	_ =>
										   	{
										   		onClickedButton();
										   	})
										   .AddTo(this);
						streams.Add(stream);
					}
					else
					{
						// borad指示では、ボタン以外も今入っているのでボタンの処理が入っている場合は
						// このパスに入ることがあります(ドロップの場所クリックなど)
					}
				}
			}
		}

		private void DisposeEventStreams()
		{
			for (int i = 0; i < streams.Count; i++)
			{
				streams[i].Dispose();
			}
			streams.Clear();
		}

		private static int OrderBy(RectTransform x, RectTransform y)
		{
			return x.GetSiblingIndex ().CompareTo (y.GetSiblingIndex ());
		}

		private static int OrderByDescending(RectTransform x, RectTransform y)
		{
			return y.GetSiblingIndex ().CompareTo (x.GetSiblingIndex ());
		}
	}
}
