/*
 * Keeps running counts of dropped items in three counters, normal, rare and coin, each with a text
 * and a fade-in animator. Initialize zeroes every count and must run before drops arrive.
 * AddDropItemList tallies one batch, adds it to the totals, and redraws and animates only the
 * counters that changed. The first rare drop switches the visible box from normal to rare, and it
 * stays rare until a later Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Tiger.OutGame;

namespace Tiger.InGame.UI
{
	public class DropUIControl : MonoBehaviour
	{
		[System.Serializable]
		private class DropUIContent
		{
			[SerializeField] private Text				_countText;
			[SerializeField] private CompositeAnimatorGroup	_animator;

			public void SetCount(uint count)
			{
				// The count is already a string from N0 (1234 becomes "1,234" under an en-US
				// culture), so the format item's 0 specifier does not reformat it.
				_countText.text = string.Format(ITEM_COUNT_TEXT_FORMAT, count.ToString("N0"));
			}

			public void PlayAnimation()
			{
				_animator.FadeIn(false);
			}

			public void SetVisible(bool isVisible)
			{
				if(null == _animator)
				{
					return;
				}

				_animator.gameObject.SetActive(isVisible);
			}
		}

		[SerializeField]
		public const string ITEM_COUNT_TEXT_FORMAT = "{0:0}";

		[SerializeField]
		private DropUIContent					_rare;
		private uint							_count_rare;
		[SerializeField]
		private DropUIContent					_normal;
		private uint							_count_normal;
		[SerializeField]
		private DropUIContent					_coin;
		private uint							_count_coin;

		/// <summary>
		/// Starts as Normal, the enum's default, so SwitchDropBox(Normal) changes no visibility
		/// until the level has once been Rare.
		/// </summary>
		private ShowBoxLevel					_boxLevel;

		enum ShowBoxLevel
		{
			Normal,
			Rare
		}


		public void Initialize()
		{
			_count_rare     	= 0;
			_rare.SetCount(_count_rare);

			_count_normal   	= 0;
			_normal.SetCount(_count_normal);

			_count_coin			= 0;
			_coin.SetCount(_count_coin);

			this.SwitchDropBox(ShowBoxLevel.Normal);
		}

		public void AddDropItemList(List<DropInfo.DropItemType> itemList)
		{
			uint countNormal	= 0;
			uint countRare		= 0;
			uint countCoin		= 0;
			// Types other than the three listed are ignored. For example, [Normal, Rare, Rare]
			// gives countNormal 1 and countRare 2.
			for(int i = 0 ; i < itemList.Count ; i++)
			{
				switch(itemList[i])
				{
				case DropInfo.DropItemType.Normal:	countNormal++;	break;
				case DropInfo.DropItemType.Rare:	countRare++;	break;
				case DropInfo.DropItemType.Coin:	countCoin++;	break;
				}
			}

			if(0 != countNormal)
			{
				_count_normal += countNormal;

				this.SetCount_Normal(_count_normal);
			}

			if(0 != countRare)
			{
				// Any rare item in the batch moves the display to the rare box before its count is
				// updated.
				this.SwitchDropBox(ShowBoxLevel.Rare);

				_count_rare += countRare;

				this.SetCount_Rare(_count_rare);
			}

			if(0 != countCoin)
			{
				_count_coin += countCoin;

				this.SetCount_Coin(_count_coin);
			}
		}

		private void SetCount_Rare(uint count)
		{
			_rare.SetCount(count);

			_rare.PlayAnimation();
		}

		private void SetCount_Normal(uint count)
		{
			_normal.SetCount(count);

			_normal.PlayAnimation();
		}

		private void SetCount_Coin(uint count)
		{
			_coin.SetCount(count);

			_coin.PlayAnimation();
		}

		private void SwitchDropBox(ShowBoxLevel level)
		{
			// A request for the level already shown is a no-op, so repeated rare drops do not
			// toggle objects again.
			if(level == _boxLevel)
			{
				return;
			}

			// Exactly one of the normal and rare boxes stays active; the coin box is never hidden
			// here.
			_normal.SetVisible(ShowBoxLevel.Normal == level);
			_rare.SetVisible(ShowBoxLevel.Rare == level);

			_boxLevel = level;
		}
	}
}
