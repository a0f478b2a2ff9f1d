/*
 * Records a member's face, cut-in and attribute-icon uids, asks the loader base to request each
 * one as a Sprite, and packs the loaded sprites into an entity in CreateEntity. Targets come
 * either as raw uids or from a BattleRivalParam row. Clear resets them to Nil.
 */
using UnityEngine;
using DBaccessor;

namespace Tiger.InGame
{
	/// <summary>
	/// Loads a member's face icon, skill cut-in and battle attribute icon.
	/// </summary>
	public class UIResourceLoader : ResourceLoader<UIResourceEntity>
	{
		private uint faceUid;
		private uint cutinUid;
		private uint attributeIconUid;

		public void SetLoadTargets(uint faceUid, uint cutinUid, uint attributeUid)
		{
			this.faceUid = faceUid;
			this.cutinUid = cutinUid;
			// The attribute uid itself is not loaded. The AttributeType table first maps it to the
			// uid of its battle icon.
			this.attributeIconUid = DB.Instance.AttributeType.get_iconForBattle(attributeUid);
			MightRequest<Sprite>(this.faceUid);
			MightRequest<Sprite>(this.cutinUid);
			MightRequest<Sprite>(this.attributeIconUid);
		}

		public void SetLoadTargetsFromRivalParam(uint rivalParamUid)
		{
			BattleRivalParam_accessor rival = DB.Instance.BattleRivalParam;
			SetLoadTargets(rival.get_face(rivalParamUid), rival.get_skillCutIn(rivalParamUid), rival.get_attribute(rivalParamUid));
		}

		public override UIResourceEntity CreateEntity()
		{
			UIResourceEntity entity;
			entity.faceIcon = GetEntity<Sprite>(faceUid);
			entity.cutinSprite = GetEntity<Sprite>(cutinUid);
			entity.attributeIcon = GetEntity<Sprite>(attributeIconUid);
			return entity;
		}

		protected override void Clear()
		{
			faceUid = Nil;
			cutinUid = Nil;
			attributeIconUid = Nil;
		}
	}
}
