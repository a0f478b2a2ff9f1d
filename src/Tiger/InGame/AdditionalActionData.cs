/*
 * Builds the extra action IDs an actor carries: two active skill IDs, one lethal-action ID and a
 * set of passive action/condition pairs. The rival constructor reads one BattleRivalParam row,
 * leaves the skills and lethal action at zero, and copies three passive entries. The card
 * constructor takes the two actives, the lethal action and three passives from the leader card's
 * skill slots, then appends the tank's passive as a fourth entry. The card constructor calls
 * PreValidation first; it is compiled in only because ENABLE_ACTOR_DATA_VALIDATION is defined
 * above.
 */
#define ENABLE_ACTOR_DATA_VALIDATION


using DBaccessor;

namespace Tiger.InGame
{
/// <summary>
///  付加情報
/// </summary>
public struct AdditionalActionData
{
	/// <summary>
	/// Expected BattleActionParam categories for each kind of skill slot, compared in
	/// ValidationSkill.
	/// </summary>
	private const int CategoryPassive = 1;
	private const int CategoryActive = 2;
	private const int CategoryExtra = 3;

	/// <summary>
	/// スキルアクションテーブルID　Active1 Active2
	/// </summary>
	public uint[] skillUid;

	/// <summary>
	/// 起死回生アクションテーブルID
	/// </summary>
	public uint lethalActionUid;

	/// <summary>
	/// パッシブアクションテーブルID
	/// </summary>
	public PassiveSettings[] passiveSettings;



	public AdditionalActionData(uint rivalParamUID)
	{
		//Ⅰ.敵の行動適用
		var targetData	= DB.Instance.BattleRivalParam[rivalParamUID];

		// Rivals get no active skills here, so both slots hold zero.
		skillUid		= new uint[2];
		for (uint i = 0; i < skillUid.Length; ++i)
		{
			skillUid[i] = 0;
		}

		lethalActionUid	= 0;

		// Assumes the rival row has at least three passive entries; fewer would throw when
		// indexed.
		passiveSettings	= new PassiveSettings[3];
		for (int i = 0; i < passiveSettings.Length; ++i)
		{
			passiveSettings[i].actionParamUid = targetData.passive[i].action;
			passiveSettings[i].passiveParamUid = targetData.passive[i].condition;
		}
	}



	public AdditionalActionData(OutGame.Card leaderData, OutGame.Tank tankData)
	{
		//Ⅰ.リードカードの適用

		PreValidation(leaderData);

		var skillTitleDef = leaderData.skill;

		skillUid = new uint[2];

		for (int i = 0; i < skillUid.Length; ++i)
		{
			// Enum arithmetic: i = 1 gives Active_01 + 1, so this relies on Active_02 directly
			// following Active_01.
			skillUid[i] = skillTitleDef[CARDSKILLTITLEDEF.Defs.Active_01 + i].skill.uid;
		}

		lethalActionUid = skillTitleDef[CARDSKILLTITLEDEF.Defs.Extra].skill.uid;

		// Four entries: indices 0 to 2 come from the card and index 3 is filled by the tank below.
		passiveSettings = new PassiveSettings[4];
		for (int i = 0; i < 3; ++i)
		{
			passiveSettings[i].actionParamUid = skillTitleDef[CARDSKILLTITLEDEF.Defs.Passive_01 + i].skill.uid;
			passiveSettings[i].passiveParamUid = leaderData.info.passive[i].condition;
		}


		//Ⅱ.戦車カードの適用
		uint skillSet = tankData.info.Passive.skillSet;

		var card4Skill = DB.Instance.CardSkillDef[skillSet];
		// Only the first skill of the tank's skill set is used.
		passiveSettings[passiveSettings.Length - 1].actionParamUid = card4Skill.skill[0];
		passiveSettings[passiveSettings.Length - 1].passiveParamUid = tankData.info.Passive.condition;
	}

	//------------------------------
	// Conditional
	//------------------------------

	// データのバリデーション関連のコードはここに詰めておきます
	// でないとdefine設定毎のifdefを散りばめなければならなくなります

	[System.Diagnostics.Conditional("ENABLE_ACTOR_DATA_VALIDATION")]
	private static void PreValidation(OutGame.Card leaderData)
	{
		var skillDef = leaderData.skill;

		// Each index up to the slot count is cast to a slot type; indices that match no case fall
		// to the default branch and are skipped.
		for (int i = 0; i < skillDef.Length; i++)
		{
			//EX,スキル１，スキル２
			ValidationSkill(leaderData, (CARDSKILLTITLEDEF.Defs)i);
		}
	}

	[System.Diagnostics.Conditional("ENABLE_ACTOR_DATA_VALIDATION")]
	private static void ValidationSkill(OutGame.Card leaderData, CARDSKILLTITLEDEF.Defs type)
	{
		// A zero uid means an empty slot and is accepted without a category check.
		var uid = leaderData.skill[type].skill.uid;

		if (0 == uid)
			return;//Valid

		//スキルタイプのチェック
		int err = 0;
		switch (type)
		{
			case CARDSKILLTITLEDEF.Defs.Extra:
				err = CategoryExtra;
				break;
			case CARDSKILLTITLEDEF.Defs.Active_01:
				err = CategoryActive;
				break;
			case CARDSKILLTITLEDEF.Defs.Active_02:
				err = CategoryActive;
				break;
			case CARDSKILLTITLEDEF.Defs.Passive_01:
				err = CategoryPassive;
				break;
			case CARDSKILLTITLEDEF.Defs.Passive_02:
				err = CategoryPassive;
				break;
			case CARDSKILLTITLEDEF.Defs.Passive_03:
				err = CategoryPassive;
				break;
			default:
				return;
		}

		var actionParamTable = DB.Instance.BattleActionParam;

		var category = actionParamTable.get_category(uid);

		if (err == category)
			return;//Valid
	}
}




}
