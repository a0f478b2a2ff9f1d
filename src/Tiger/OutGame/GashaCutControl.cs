/*
 * Drives a gacha reveal cutscene whose shells can first show a lower rarity than the pulled cards
 * and are raised to it later. Start builds the real rarity of each shell from the player's result
 * cards, or repeats effectType shellCount times when there are none. SetRarityArray then shows
 * either the single shell or one shell per result, randomly lowers the displayed rarities, and
 * picks the opening shell, tank effect and closing shell. The cut-in and SE handlers later read
 * the shared rarity, single and isUpgrade state: single_cut_in plays the upgrade cut-in and
 * play_rarity_real restores each shell to its real rarity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DBaccessor;
using Message;
using Sound;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class GashaCutControl : CutsceneControl
	{
		#region ENUM
		/// <summary>
		/// Values are used as indexes into firstShellObject, lastShellObject and tankEffectObject,
		/// so this order (Copper 0 to Rainbow 3) must match the element order of those arrays.
		/// </summary>
		public enum EffectType
		{
			Copper,
			Silver,
			Gold,
			Rainbow
		}
		#endregion

		#region PUBLIC

		public EffectType effectType;
		[NamedArray(new string[] { "Copper", "Silver", "Gold", "Rainbow" })] public GameObject[] firstShellObject;
		public GameObject[] shellObject; //回数分ある殻
		/// <summary>
		/// Number of copies of effectType used as the real rarities when the player has no result
		/// cards.
		/// </summary>
		public int shellCount = 11;
		public GameObject singleShellObject; //単発時の殻
		[NamedArray(new string[] { "Copper", "Silver", "Gold", "Rainbow" })] public GameObject[] lastShellObject; //最後に殻がなるやつ
		[NamedArray(new string[] { "Copper", "Silver", "Gold", "Rainbow" })] public GameObject[] tankEffectObject; //配送前のエフェクト

		[Header("Upgrade Cutin")]
		public  CompositeAnimatorGroup singleCutinCompositeAnimatorGroup; //UpGradeカットイン
		#endregion

		#region SE

		[Header("SE")]
		[SerializeField] private DBaccessor.SOUNDSE.Defs[] seArray;
		#endregion

		#region PRIVATE
		/// <summary>
		/// Real rarity of each shown shell, taken from the result cards; the shells may display a
		/// lower one until play_rarity_real runs.
		/// </summary>
		private EffectType[] rarity;
		/// <summary>
		/// Set once any shell is lowered in SetShellRarityRandom, and never cleared; it gates the
		/// cut-in, its SE and play_rarity_real.
		/// </summary>
		private bool isUpgrade;
		private bool single;

		#endregion
		/// <summary>
		/// Unity API : Start.
		/// FIX演出なので、最後に結果通りの殻に変えてあげる。
		/// </summary>
		private void Start()
		{
			// Must be filled before SetRarityArray, which reads it.
			this.rarity = HasResult
				? PlayerStatus.current.resultCardList.Select(CardToRarity).ToArray()
				: Enumerable.Repeat(this.effectType, this.shellCount).ToArray();
			SetRarityArray();
			cutscene.Optimize();
			// Back stays off for the whole cutscene and is turned on again in OnDestroy.
			HeaderControl.SetEnableOnBack(false);
		}
		private void OnDestroy()
		{
			HeaderControl.SetEnableOnBack(true);
		}

		private bool HasResult
		{
			get { return PlayerStatus.current.resultCardList != null && PlayerStatus.current.resultCardList.Length > 0; }
		}

		private bool WithPercent(int percent)
		{
			// Range with ints excludes 100, so it yields 0 to 99 and exactly percent of the 100
			// values pass; with 20, the values 0 to 19 pass.
			return UnityEngine.Random.Range(0, 100) < percent;
		}

		/// <summary>
		/// Picks the rarity a shell first displays, never higher than the real one: Gold or Rainbow
		/// drops to Silver with 20% chance, and a Silver, original or just dropped, then drops to
		/// Copper with 30%. So a Gold ends at Copper with 0.2 × 0.3 = 6%, and Copper is never
		/// changed.
		/// </summary>
		private EffectType SetShellRarityRandom(GameObject shell, EffectType shellRarity)
		{
			// 最上位レアリティに対してUP判定を行うとき
			if (shellRarity == EffectType.Rainbow || shellRarity == EffectType.Gold)
			{
				//20%
				if (WithPercent(20))
				{
					// 抽選対象が虹である場合には、シルバーランクへ挑戦
					shellRarity = EffectType.Silver;
					this.isUpgrade = true;
				}
			}

			//シルバーランクへの挑戦が失敗している時だけ、銅ランクへ挑戦
			if (shellRarity == EffectType.Silver)
			{
				//30%
				if (WithPercent(30))
				{
					// 抽選対象がシルバーランクである場合には、銅ランクへ挑戦
					shellRarity = EffectType.Copper;
					this.isUpgrade = true;
				}
			}
			SetShellRarity(shell, shellRarity);
			return shellRarity;
		}

		private void SetShellRarity(GameObject shell, EffectType shellRarity)
		{
			// Lets a missing shell object pass through without failing.
			if (shell == null)
			{
				return;
			}
			shell.SetShellColor(shellRarity);
			shell.SetShellEffect(shellRarity);
		}

		private void SetRarityArray()
		{
			if (this.rarity.IsNullOrEmpty())
			{
				return;
			}
			//結果のレアリティを抜き出し　配列にぶち込む
			var result = new EffectType[this.rarity.Length];
			// One result uses singleShellObject and hides every entry of shellObject; more results
			// hide the single shell.
			this.single = this.rarity.Length == 1;
			singleShellObject.SetShellActive(this.single);

			if (this.single)
			{
				result[0] = SetShellRarityRandom(singleShellObject, this.rarity[0]);
			}

			for (int k = 0; k < shellObject.Length; k++)
			{
				GameObject shell = shellObject[k];
				// Shells past the result count are hidden and keep the Copper default in result.
				var active = !this.single && (k < this.rarity.Length);
				shell.SetShellActive(active);
				if (!active)
				{
					//アクティブじゃなかったら終了
					continue;
				}
				result[k] = SetShellRarityRandom(shell, this.rarity[k]);
			}
			//----------------------
			//排出前の殻
			EffectType firstRarity = result.Min();
			EffectType lastRarity = this.rarity.Max();

			// With at least two displayed levels, 30% of the time the opening shell shows the next
			// level above the lowest; for displayed Copper, Copper, Silver, Gold it becomes
			// Silver.
			bool withAny = !this.single && result.Exists(a => (a != firstRarity));

			if (withAny && WithPercent(30))
			{
				firstRarity = result.FindAll(a => a > firstRarity).Min();
			} 

			this.firstShellObject.ForEach(a => a.SetActive(false));
			this.firstShellObject[(int)firstRarity].SetActive(true);
			SetTankEffect(firstRarity);

			this.lastShellObject.ForEach(a => a.SetActive(false));
			this.lastShellObject[(int)lastRarity].SetActive(true);
		}

		private EffectType CardToRarity(Card card)
		{
			if (card.Rarity >= 5)
			{
				return EffectType.Rainbow;
			}
			else if (card.Rarity == 4)
			{
				return EffectType.Gold;
			}
			else if (card.Rarity == 3)
			{
				return EffectType.Silver;
			}
			else
			{
				return EffectType.Copper;
			}
		}
		// Cutinイベント
		private void single_cut_in()
		{
			Debug.LogWarningFormat("single_cut_in: {0}/{1}, {2}, {3}", cutscene.RunningTime, cutscene.Duration, this.rarity.Length, this.isUpgrade);
			// Switches the tank effect from the opening rarity to the highest real rarity.
			SetTankEffect(this.rarity.Max());
			// The cut-in animation and SE_1050 only play when some shell was lowered.
			if (this.isUpgrade)
			{
				if (this.singleCutinCompositeAnimatorGroup != null)
				{
					StartCoroutine(PlayOnce(this.singleCutinCompositeAnimatorGroup));
				}
				SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1050);
			}
		}
		private void multi_cut_in()
		{
			Debug.LogWarningFormat("multi_cut_in: {0}/{1}, {2}, {3}", cutscene.RunningTime, cutscene.Duration, this.rarity.Length, this.isUpgrade);
		}

		/// <summary>
		/// Shows the group, starts its fade-in, waits one frame at a time until isPlaying turns
		/// false and then hides it again.
		/// </summary>
		private IEnumerator PlayOnce(CompositeAnimatorGroup animation)
		{
			Debug.LogWarning("PlayOnce: " + animation.fadeInGroup, animation.gameObject);
			animation.gameObject.SetActive(true);
			animation.enabled = true;
			animation.FadeIn(false);
			while (animation.isPlaying.Value)
			{
				yield return null;
			}
			animation.gameObject.SetActive(false);
		}

		private void play_gasha_cut_se(int index)
		{
			if (seArray == null)
			{
				return;
			}
			// Out-of-range indexes and default entries in seArray play nothing.
			if (seArray.Length <= index)
			{
				return;
			}
			var se = seArray[index];
			if (se == default(DBaccessor.SOUNDSE.Defs))
			{
				return;
			}
			SoundManager.PlaySE(se);
		}

		/// <summary>
		/// Restores the real rarity on the single shell or on each shown shell, then plays SE_1051;
		/// does nothing when no shell was lowered.
		/// </summary>
		private void play_rarity_real()
		{
			if (!this.isUpgrade)
			{
				return;
			}
			Debug.LogWarning("SetRarityReal: " + this.rarity.Dump());
			if (this.single)
			{
				RarityReal(singleShellObject, this.rarity[0]);
			}
			else
			{
				for (int k = 0; k < shellObject.Length; k++)
				{
					GameObject shell = shellObject[k];
					if (!shell.IsShellActive())
					{
						//アクティブじゃなかったら終了
						continue;
					}
					RarityReal(shell, this.rarity[k]);
				}
			}
			SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1051);
		}

		private void RarityReal(GameObject shell, EffectType shellRarity)
		{
			// Only shells for which IsUpgrade reports true get child 4 turned on and, one second
			// later, their real colour and effect; AddTo(this) disposes the timer when this
			// component is destroyed, so no callback runs afterwards.
			if (shell.IsUpgrade(shellRarity))
			{
				shell.transform.GetChild(4).gameObject.SetActive(true);
				Observable.Timer(TimeSpan.FromSeconds(1.0)).Subscribe(_ =>
				{
					SetShellRarity(shell, shellRarity);
				}).AddTo(this);
			}
		}

		private void SetTankEffect(EffectType setRarity)
		{
			// Null entries are skipped, so the array may leave some rarities without an effect.
			if (this.tankEffectObject.IsNullOrEmpty())
			{
				return;
			}
			this.tankEffectObject.ForEach(a =>
			{
				if (a != null)
					a.SetActive(false);
			});
			if (this.tankEffectObject[(int)setRarity] != null)
			{
				this.tankEffectObject[(int)setRarity].SetActive(true);
			}
		}
	}
}
