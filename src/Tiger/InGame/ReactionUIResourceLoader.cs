/*
 * Set-up and building follow a fixed order. SetLoadResources walks every reaction UI setting,
 * records its uid and requests its caption sprites, then requests every reaction colour's digit
 * sprites. The base loader then loads them. CreateEntity rebuilds the captions from the recorded
 * uids and fills a colour-by-digit sprite table. Clear drops the recorded uids when the loader is
 * unloaded.
 */
using System.Collections.Generic;
using UnityEngine;
using DBaccessor;
using Tiger.InGame.UI;

namespace Tiger.InGame
{
	/// <summary>
	/// Loads the reaction captions of every reaction setting and the digit sprites of every
	/// reaction colour.
	/// </summary>
	public class ReactionUIResourceLoader : ResourceLoader<ReactionUIResourceEntity>
	{
		private List<uint> settingUids = new List<uint>();

		public void SetLoadResources()
		{
			foreach (uint uid in DB.Instance.BattleReactionUISettings)
			{
				// The uids are kept so CreateEntity reads captions from exactly the settings whose
				// sprites were requested.
				settingUids.Add(uid);
				uint[] captions = DB.Instance.BattleReactionUISettings[uid].captions;
				for (int i = 0; i < captions.Length; i++)
				{
					// MightRequest skips uid 0 and any uid already requested, so a sprite shared
					// by several settings is loaded once.
					MightRequest<Sprite>(captions[i]);
				}
			}
			BattleReactionColor_accessor colors = DB.Instance.BattleReactionColor;
			for (int color = 0; color < colors.GetSize(); color++)
			{
				for (int digit = 0; digit < BATTLEREACTIONCOLOR.NUMBERS_NUMBER; digit++)
				{
					MightRequest<Sprite>(colors.get_numbers(color, digit));
				}
			}
		}

		public override ReactionUIResourceEntity CreateEntity()
		{
			ReactionUIResourceEntity entity;
			entity.captions = new Dictionary<uint, ReactionResources.Caption>();
			foreach (uint uid in settingUids)
			{
				uint[] captions = DB.Instance.BattleReactionUISettings[uid].captions;
				ReactionResources.Caption caption;
				// Only the first two caption uids are used, as base and overlay; a uid that was
				// never requested gives a null sprite.
				caption.baseSprite = GetEntity<Sprite>(captions[0]);
				caption.overlaySprite = GetEntity<Sprite>(captions[1]);
				entity.captions[uid] = caption;
			}
			BattleReactionColor_accessor colors = DB.Instance.BattleReactionColor;
			// One row per colour; for example numbers[2][7] holds colour 2's sprite at digit index
			// 7.
			entity.numbers = new Sprite[colors.GetSize()][];
			for (int color = 0; color < entity.numbers.Length; color++)
			{
				entity.numbers[color] = new Sprite[BATTLEREACTIONCOLOR.NUMBERS_NUMBER];
				for (int digit = 0; digit < BATTLEREACTIONCOLOR.NUMBERS_NUMBER; digit++)
				{
					entity.numbers[color][digit] = GetEntity<Sprite>(colors.get_numbers(color, digit));
				}
			}
			return entity;
		}

		protected override void Clear()
		{
			// Called by the base Unload after the requests are released, so the next
			// SetLoadResources starts from an empty uid list.
			settingUids.Clear();
		}
	}
}
