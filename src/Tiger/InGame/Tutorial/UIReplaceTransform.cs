/*
 * Temporarily moves UI elements under another transform and later puts them back. To records each
 * element's parent and sibling index on a stack before reparenting it as the first child. ToOrigin
 * pops the stack to restore the elements in reverse order. Enabled LayoutGroups on the original
 * parents are switched off while their children are away, and ToOrigin switches them back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.Tutorial
{
	/// <summary>
	/// 前に表示したいゲームオブジェクト
	/// </summary>
	public class UIReplaceTransform : IDisposable
	{
		private struct TransformConfiguration
		{
			public RectTransform target;
			public Transform originParent;
			public int originSiblingIndex;
		}

		private Stack<TransformConfiguration> actives = new Stack<TransformConfiguration>();
		private Stack<LayoutGroup> disableLayoutGroups = new Stack<LayoutGroup>();

		public bool IsManaged
		{
			get
			{
				// Also false after Dispose, since actives is then null.
				return null != actives && 0 < actives.Count;
			}
		}

		public void Dispose()
		{
			if (null != actives)
			{
				ToOrigin();
				actives = null;
			}
			if (null != disableLayoutGroups)
			{
				disableLayoutGroups.Clear();
				disableLayoutGroups = null;
			}
		}

		public void To(RectTransform[] targets, Transform to)
		{
			foreach (var t in targets)
			{
				if (null == t)
				{
					continue;
				}
				if (null != t.parent)
				{
					var layoutGroup = t.transform.parent.GetComponent<LayoutGroup>();
					// Only an enabled group is pushed, so a parent shared by two targets is
					// recorded once and re-enabled once.
					if (null != layoutGroup && layoutGroup.enabled)
					{
						layoutGroup.enabled = false;
						disableLayoutGroups.Push(layoutGroup);
					}
				}
				var conf = new TransformConfiguration();
				conf.target = t;
				conf.originParent = t.parent;
				conf.originSiblingIndex = t.GetSiblingIndex();
				actives.Push(conf);
				// SetParent with one argument keeps the element's world position.
				t.SetParent(to);
				t.SetAsFirstSibling();
			}
		}

		public void ToOrigin()
		{
			// Popping reverses the order of To, so sibling indices are restored starting from the
			// last-moved element.
			while (0 < actives.Count)
			{
				var conf = actives.Pop();
				// Elements destroyed since To compare equal to null and are skipped.
				if (null == conf.target)
				{
					continue;
				}
				conf.target.SetParent(conf.originParent);
				conf.target.SetSiblingIndex(conf.originSiblingIndex);
			}
			actives.Clear();

			LayoutGroup item = null;
			while (0 < disableLayoutGroups.Count)
			{
				item = disableLayoutGroups.Pop();
				item.enabled = true;
			}
			disableLayoutGroups.Clear();
		}
	}
}
