/*
 * Adds extension methods over the DBaccessor table accessors, so a field is read as
 * accessor.field(key) instead of accessor.get_field(key). Each method passes its receiver and
 * arguments unchanged to the matching getter and returns that result, with no checks or caching of
 * its own. The same short name, such as name or icon, is declared for several accessors, and the
 * receiver's static type picks among them. Most accessors are keyed by a uint uid and a few by an
 * int recordno; indexed fields add an int idx after the key.
 */
using System;
using DBaccessor;

/// <summary>
/// The getters under the names the game calls them by, without the get_ prefix.
/// </summary>
public static class AccessorCallForms {
	/// <summary>
	/// An extension method is considered only when the accessor type has no applicable instance
	/// member of the same name. Adding an icon method to AttributeType_accessor would therefore
	/// silently take over these calls.
	/// </summary>
	public static uint icon(this AttributeType_accessor a, uint uid) { return a.get_icon(uid); }
	/// <summary>
	/// The extra int idx is passed through after uid in the same order. Swapping them would not
	/// compile with variables, since neither uint nor int converts implicitly to the other.
	/// </summary>
	public static float weaknessAddRate(this AttributeType_accessor a, uint uid, int idx) { return a.get_weaknessAddRate(uid, idx); }
	public static int arg0(this BattleActionDef_accessor a, uint uid) { return a.get_arg0(uid); }
	/// <summary>
	/// The return is declared sbyte, so a caller storing it in a byte needs an explicit cast.
	/// </summary>
	public static sbyte resistBadStatusIndex(this BattleActionDef_accessor a, uint uid) { return a.get_resistBadStatusIndex(uid); }
	public static uint iconForResult(this BattleDropType_accessor a, uint uid) { return a.get_iconForResult(uid); }
	public static uint backGround(this BattleWaveParam_accessor a, uint uid) { return a.get_backGround(uid); }
	public static uint accessoryResource(this BocoAccessory_accessor a, uint uid) { return a.get_accessoryResource(uid); }
	/// <summary>
	/// String forms hand back whatever reference the getter returns, so what a missing record
	/// yields is decided by get_backPackLocatorName, not here.
	/// </summary>
	public static string backPackLocatorName(this BocoInfo_accessor a, uint uid) { return a.get_backPackLocatorName(uid); }
	public static uint bodyResource(this BocoInfo_accessor a, uint uid) { return a.get_bodyResource(uid); }
	public static uint BustshotGraphicId(this CardInfo_accessor a, uint uid) { return a.get_BustshotGraphicId(uid); }
	public static uint CardFrontImage(this CardInfo_accessor a, uint uid) { return a.get_CardFrontImage(uid); }
	public static uint CardGraphicId(this CardInfo_accessor a, uint uid) { return a.get_CardGraphicId(uid); }
	public static uint CardIconId(this CardInfo_accessor a, uint uid) { return a.get_CardIconId(uid); }
	/// <summary>
	/// String and UInt32 are the System aliases of string and uint, so this signature matches the
	/// other uid forms despite its spelling; the System import is what makes these short alias
	/// names resolve.
	/// </summary>
	public static String Trigger(this CharacterAnimatorTrigger_accessor a, UInt32 uid) { return a.get_Trigger(uid); }
	public static uint UnlockReward(this CharacterInfo_accessor a, uint uid, int idx) { return a.get_UnlockReward(uid, idx); }
	public static uint default_costume_body(this CharacterInfo_accessor a, uint uid) { return a.get_default_costume_body(uid); }
	public static uint full_length_Image(this CharacterInfo_accessor a, uint uid) { return a.get_full_length_Image(uid); }
	/// <summary>
	/// name is declared for CharacterInfo, CostumeBody, CostumeHair, ItemGroup, ItemInfo, SchoolDef
	/// and TeamDef, and the receiver's static type decides which getter a call reaches.
	/// </summary>
	public static uint name(this CharacterInfo_accessor a, uint uid) { return a.get_name(uid); }
	/// <summary>
	/// original_team and school come back as byte, so comparing them with an int promotes them
	/// first, while storing them in a byte needs no cast.
	/// </summary>
	public static byte original_team(this CharacterInfo_accessor a, uint uid) { return a.get_original_team(uid); }
	public static uint override_body_animator_controller(this CharacterInfo_accessor a, uint uid) { return a.get_override_body_animator_controller(uid); }
	public static uint override_head_animator_controller(this CharacterInfo_accessor a, uint uid) { return a.get_override_head_animator_controller(uid); }
	public static uint result_cameraOC_win(this CharacterInfo_accessor a, uint uid) { return a.get_result_cameraOC_win(uid); }
	public static byte school(this CharacterInfo_accessor a, uint uid) { return a.get_school(uid); }
	/// <summary>
	/// Each method name keeps the exact spelling of the getter it wraps, so renaming either side
	/// alone breaks the pairing; text_birtday forwards to get_text_birtday as written.
	/// </summary>
	public static uint text_birtday(this CharacterInfo_accessor a, uint uid) { return a.get_text_birtday(uid); }
	public static uint text_bloodType(this CharacterInfo_accessor a, uint uid) { return a.get_text_bloodType(uid); }
	public static uint text_fvorite_tank(this CharacterInfo_accessor a, uint uid) { return a.get_text_fvorite_tank(uid); }
	public static uint text_height(this CharacterInfo_accessor a, uint uid) { return a.get_text_height(uid); }
	public static uint touch_reaction(this CharacterInfo_accessor a, uint uid, int idx) { return a.get_touch_reaction(uid, idx); }
	/// <summary>
	/// The CharacterReaction TalkTrigger forms take uid then idx. The body, hair and head forms
	/// return string, and TalkTrigger_waitTime returns float.
	/// </summary>
	public static string TalkTrigger_body(this CharacterReaction_accessor a, uint uid,int idx) { return a.get_TalkTrigger_body(uid, idx); }
	public static string TalkTrigger_hair(this CharacterReaction_accessor a, uint uid,int idx) { return a.get_TalkTrigger_hair(uid, idx); }
	public static string TalkTrigger_head(this CharacterReaction_accessor a, uint uid,int idx) { return a.get_TalkTrigger_head(uid, idx); }
	public static float TalkTrigger_waitTime(this CharacterReaction_accessor a, uint uid,int idx) { return a.get_TalkTrigger_waitTime(uid, idx); }
	public static string endTriggerBody(this CharacterReaction_accessor a, uint uid) { return a.get_endTriggerBody(uid); }
	public static string endTriggerHair(this CharacterReaction_accessor a, uint uid) { return a.get_endTriggerHair(uid); }
	public static string endTriggerHead(this CharacterReaction_accessor a, uint uid) { return a.get_endTriggerHead(uid); }
	public static uint lipSync(this CharacterReaction_accessor a, uint uid) { return a.get_lipSync(uid); }
	public static uint text(this CharacterReaction_accessor a, uint uid) { return a.get_text(uid); }
	public static uint textGroup(this CharacterReaction_accessor a, uint uid) { return a.get_textGroup(uid); }
	public static uint trigger(this CharacterReaction_accessor a, uint uid) { return a.get_trigger(uid); }
	public static int voice(this CharacterReaction_accessor a, uint uid) { return a.get_voice(uid); }
	public static Int32 value_int(this CommonKeyValue_accessor a, uint uid) { return a.get_value_int(uid); }
	public static UInt32 battleBodyResource(this CostumeBody_accessor a, uint uid) { return a.get_battleBodyResource(uid); }
	/// <summary>
	/// The UInt16 return is promoted to int in arithmetic, so assigning such a result back to a
	/// ushort needs a cast.
	/// </summary>
	public static UInt16 battleBodySize(this CostumeBody_accessor a, uint uid) { return a.get_battleBodySize(uid); }
	public static UInt32 battleHeadResource(this CostumeBody_accessor a, uint uid) { return a.get_battleHeadResource(uid); }
	/// <summary>
	/// charaUid is declared for both CostumeBody and CostumeHair, and UInt32 and uint name the same
	/// type, so both calls give a uint.
	/// </summary>
	public static UInt32 charaUid(this CostumeBody_accessor a, uint uid) { return a.get_charaUid(uid); }
	public static UInt32 iconResource(this CostumeBody_accessor a, uint uid) { return a.get_iconResource(uid); }
	public static UInt32 name(this CostumeBody_accessor a, uint uid) { return a.get_name(uid); }
	public static uint charaUid(this CostumeHair_accessor a, uint uid) { return a.get_charaUid(uid); }
	public static uint iconResource(this CostumeHair_accessor a, uint uid) { return a.get_iconResource(uid); }
	public static uint name(this CostumeHair_accessor a, uint uid) { return a.get_name(uid); }
	public static uint DetailText(this ItemGroup_accessor a, uint uid) { return a.get_DetailText(uid); }
	public static uint icon(this ItemGroup_accessor a, uint uid) { return a.get_icon(uid); }
	public static uint icon_sub(this ItemGroup_accessor a, uint uid) { return a.get_icon_sub(uid); }
	public static uint name(this ItemGroup_accessor a, uint uid) { return a.get_name(uid); }
	public static uint detail_text(this ItemInfo_accessor a, uint uid) { return a.get_detail_text(uid); }
	public static uint icon(this ItemInfo_accessor a, uint uid) { return a.get_icon(uid); }
	public static uint max(this ItemInfo_accessor a, uint uid) { return a.get_max(uid); }
	public static uint mini_icon(this ItemInfo_accessor a, uint uid) { return a.get_mini_icon(uid); }
	public static uint name(this ItemInfo_accessor a, uint uid) { return a.get_name(uid); }
	public static int NextExp(this PlayerExpTable_accessor a, uint uid) { return a.get_NextExp(uid); }
	/// <summary>
	/// ResourceFiles gives two strings per uid. fileName also exists for SoundVoice, keyed by int
	/// recordno, so the same call shape needs a different key type depending on the receiver.
	/// </summary>
	public static String assetBundleName(this ResourceFiles_accessor a, UInt32 uid) { return a.get_assetBundleName(uid); }
	public static String fileName(this ResourceFiles_accessor a, UInt32 uid) { return a.get_fileName(uid); }
	public static UInt32 Group(this RewardInfo_accessor a, UInt32 uid) { return a.get_Group(uid); }
	public static Int32 Num(this RewardInfo_accessor a, UInt32 uid) { return a.get_Num(uid); }
	public static UInt32 Value(this RewardInfo_accessor a, UInt32 uid) { return a.get_Value(uid); }
	/// <summary>
	/// SchoolDef, SoundVoice and StageDifficultyType are keyed by int recordno. A uint uid variable
	/// passed here needs an explicit cast, since uint does not convert implicitly to int.
	/// </summary>
	public static uint iconResId(this SchoolDef_accessor a, int recordno) { return a.get_iconResId(recordno); }
	public static uint name(this SchoolDef_accessor a, int recordno) { return a.get_name(recordno); }
	public static string fileName(this SoundVoice_accessor a, int recordno) { return a.get_fileName(recordno); }
	public static int group(this SoundVoice_accessor a, int recordno) { return a.get_group(recordno); }
	public static uint ChapterSelectFrame(this StageDifficultyType_accessor a, int recordno) { return a.get_ChapterSelectFrame(recordno); }
	public static uint ChapterSelectProgress(this StageDifficultyType_accessor a, int recordno) { return a.get_ChapterSelectProgress(recordno); }
	public static uint Icon(this StageDifficultyType_accessor a, int recordno) { return a.get_Icon(recordno); }
	public static uint StageDifficultyNameID(this StageDifficultyType_accessor a, int recordno) { return a.get_StageDifficultyNameID(recordno); }
	public static uint StageSelectBG(this StageDifficultyType_accessor a, int recordno) { return a.get_StageSelectBG(recordno); }
	/// <summary>
	/// StageInfo returns a mix of Byte, UInt32 and Int32, the aliases of byte, uint and int;
	/// attribute, costStamina, costType and enableSpeedTicket come back as single bytes.
	/// </summary>
	public static Byte attribute(this StageInfo_accessor a, UInt32 uid) { return a.get_attribute(uid); }
	public static UInt32 bossImage(this StageInfo_accessor a, UInt32 uid) { return a.get_bossImage(uid); }
	public static UInt32 costItem(this StageInfo_accessor a, UInt32 uid) { return a.get_costItem(uid); }
	public static Byte costStamina(this StageInfo_accessor a, UInt32 uid) { return a.get_costStamina(uid); }
	public static Byte costType(this StageInfo_accessor a, UInt32 uid) { return a.get_costType(uid); }
	public static Byte enableSpeedTicket(this StageInfo_accessor a, UInt32 uid) { return a.get_enableSpeedTicket(uid); }
	public static UInt32 indexMsg(this StageInfo_accessor a, UInt32 uid) { return a.get_indexMsg(uid); }
	public static Int32 recommendedLevel(this StageInfo_accessor a, UInt32 uid) { return a.get_recommendedLevel(uid); }
	public static UInt32 title(this StageInfo_accessor a, UInt32 uid) { return a.get_title(uid); }
	public static uint BGResId(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_BGResId(uid); }
	/// <summary>
	/// The Talk3DScriptInfo CharaModel forms all take idx after uid. body, charaId and hair return
	/// uint, the trigger forms return string, and the Ttime forms return float.
	/// </summary>
	public static uint CharaModel_body(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_body(uid, idx); }
	public static uint CharaModel_charaId(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_charaId(uid, idx); }
	public static string CharaModel_firstLineMiddleTrigger_Boby(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_firstLineMiddleTrigger_Boby(uid, idx); }
	public static string CharaModel_firstLineMiddleTrigger_Hair(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_firstLineMiddleTrigger_Hair(uid, idx); }
	public static string CharaModel_firstLineMiddleTrigger_Head(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_firstLineMiddleTrigger_Head(uid, idx); }
	public static float CharaModel_firstLineMiddleTtime(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_firstLineMiddleTtime(uid, idx); }
	public static string CharaModel_firstLineStartTrigger_Boby(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_firstLineStartTrigger_Boby(uid, idx); }
	public static string CharaModel_firstLineStartTrigger_Hair(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_firstLineStartTrigger_Hair(uid, idx); }
	public static string CharaModel_firstLineStartTrigger_Head(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_firstLineStartTrigger_Head(uid, idx); }
	public static float CharaModel_firstLineStartTtime(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_firstLineStartTtime(uid, idx); }
	public static uint CharaModel_hair(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_hair(uid, idx); }
	public static string CharaModel_secondLineMiddleTrigger_Boby(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_secondLineMiddleTrigger_Boby(uid, idx); }
	public static string CharaModel_secondLineMiddleTrigger_Hair(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_secondLineMiddleTrigger_Hair(uid, idx); }
	public static string CharaModel_secondLineMiddleTrigger_Head(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_secondLineMiddleTrigger_Head(uid, idx); }
	public static float CharaModel_secondLineMiddleTtime(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_secondLineMiddleTtime(uid, idx); }
	public static string CharaModel_secondLineStartTrigger_Boby(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_secondLineStartTrigger_Boby(uid, idx); }
	public static string CharaModel_secondLineStartTrigger_Hair(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_secondLineStartTrigger_Hair(uid, idx); }
	public static string CharaModel_secondLineStartTrigger_Head(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_secondLineStartTrigger_Head(uid, idx); }
	public static float CharaModel_secondLineStartTtime(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_secondLineStartTtime(uid, idx); }
	public static string CharaModel_startTrigger(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_CharaModel_startTrigger(uid, idx); }
	/// <summary>
	/// The four FadeColor channels take no idx and are read one call each, so building a colour
	/// makes four lookups on the same uid.
	/// </summary>
	public static float FadeColor_A(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_FadeColor_A(uid); }
	public static float FadeColor_B(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_FadeColor_B(uid); }
	public static float FadeColor_G(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_FadeColor_G(uid); }
	public static float FadeColor_R(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_FadeColor_R(uid); }
	public static float FadeTime(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_FadeTime(uid); }
	/// <summary>
	/// Name is capitalised here, unlike the name forms on other accessors, and C# treats the two as
	/// distinct methods.
	/// </summary>
	public static uint Name(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_Name(uid); }
	public static uint NextId(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_NextId(uid); }
	public static uint PageFeed(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_PageFeed(uid); }
	public static uint SelectCharaId(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_SelectCharaId(uid); }
	/// <summary>
	/// StopSE, se_Continue, se_id and se_wait take idx; the other Talk3DScriptInfo forms around
	/// them are keyed by uid alone.
	/// </summary>
	public static uint StopSE(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_StopSE(uid, idx); }
	public static uint Text(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_Text(uid); }
	public static uint TextWindow(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_TextWindow(uid); }
	public static uint bgmId(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_bgmId(uid); }
	public static float bgmWait(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_bgmWait(uid); }
	public static float charaMoveWait(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_charaMoveWait(uid); }
	public static byte se_Continue(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_se_Continue(uid, idx); }
	public static uint se_id(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_se_id(uid, idx); }
	public static float se_wait(this Talk3DScriptInfo_accessor a, uint uid, int idx) { return a.get_se_wait(uid, idx); }
	public static int shakeId(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_shakeId(uid); }
	public static float shakeWait(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_shakeWait(uid); }
	/// <summary>
	/// voice is declared for both CharacterReaction and Talk3DScriptInfo, returning int on the
	/// first and uint here, so the same call yields a different type depending on the receiver.
	/// </summary>
	public static uint voice(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_voice(uid); }
	public static float voiceWait(this Talk3DScriptInfo_accessor a, uint uid) { return a.get_voiceWait(uid); }
	public static uint backResId(this TalkDef_accessor a, uint uid) { return a.get_backResId(uid); }
	public static uint resId(this TalkDef_accessor a, uint uid) { return a.get_resId(uid); }
	public static uint se(this TalkDef_accessor a, uint uid) { return a.get_se(uid); }
	/// <summary>
	/// text returns string here but uint on CharacterReaction, so code that holds the result in var
	/// takes whichever type the receiver gives.
	/// </summary>
	public static string text(this TalkDef_accessor a, uint uid) { return a.get_text(uid); }
	public static UInt32 EpTitle(this TalkInfo_accessor a, UInt32 uid) { return a.get_EpTitle(uid); }
	public static Int32 VoiceGroup(this TalkInfo_accessor a, UInt32 uid) { return a.get_VoiceGroup(uid); }
	/// <summary>
	/// The TalkScriptInfo CharaData forms all take Int32 idx. MoveTiem, Pos and WaitTime return
	/// float, and the rest return UInt32.
	/// </summary>
	public static UInt32 CharaData_CharaId(this TalkScriptInfo_accessor a, UInt32 uid, Int32 idx) { return a.get_CharaData_CharaId(uid, idx); }
	public static UInt32 CharaData_Emotion(this TalkScriptInfo_accessor a, UInt32 uid, Int32 idx) { return a.get_CharaData_Emotion(uid, idx); }
	public static UInt32 CharaData_InOut(this TalkScriptInfo_accessor a, UInt32 uid, Int32 idx) { return a.get_CharaData_InOut(uid, idx); }
	public static UInt32 CharaData_Motion(this TalkScriptInfo_accessor a, UInt32 uid, Int32 idx) { return a.get_CharaData_Motion(uid, idx); }
	public static UInt32 CharaData_MoveMotion(this TalkScriptInfo_accessor a, UInt32 uid, Int32 idx) { return a.get_CharaData_MoveMotion(uid, idx); }
	public static float CharaData_MoveTiem(this TalkScriptInfo_accessor a, UInt32 uid, Int32 idx) { return a.get_CharaData_MoveTiem(uid, idx); }
	public static float CharaData_Pos(this TalkScriptInfo_accessor a, UInt32 uid, Int32 idx) { return a.get_CharaData_Pos(uid, idx); }
	public static UInt32 CharaData_ResId(this TalkScriptInfo_accessor a, UInt32 uid, Int32 idx) { return a.get_CharaData_ResId(uid, idx); }
	public static UInt32 CharaData_Spotlight(this TalkScriptInfo_accessor a, UInt32 uid, Int32 idx) { return a.get_CharaData_Spotlight(uid, idx); }
	public static float CharaData_WaitTime(this TalkScriptInfo_accessor a, UInt32 uid, Int32 idx) { return a.get_CharaData_WaitTime(uid, idx); }
	/// <summary>
	/// effect_seUid is the only form for TankAnimationDrivenEffect, and it takes idx after uid.
	/// </summary>
	public static UInt32 effect_seUid(this TankAnimationDrivenEffect_accessor a, UInt32 uid, Int32 idx) { return a.get_effect_seUid(uid, idx); }
	/// <summary>
	/// TankInfo mixes float scales, uint ids, the string bocoAttachLocatorName and the idx-keyed
	/// effectSettings, all keyed by the same uint uid.
	/// </summary>
	public static float DetailDisplayScale(this TankInfo_accessor a, uint uid) { return a.get_DetailDisplayScale(uid); }
	public static float ModelDisplayScale(this TankInfo_accessor a, uint uid) { return a.get_ModelDisplayScale(uid); }
	public static uint TankGraphicId(this TankInfo_accessor a, uint uid) { return a.get_TankGraphicId(uid); }
	public static uint TankShortName(this TankInfo_accessor a, uint uid) { return a.get_TankShortName(uid); }
	public static string bocoAttachLocatorName(this TankInfo_accessor a, uint uid) { return a.get_bocoAttachLocatorName(uid); }
	public static uint bodyAnimation_forBoco(this TankInfo_accessor a, uint uid) { return a.get_bodyAnimation_forBoco(uid); }
	public static uint bodyAnimation_sizeM(this TankInfo_accessor a, uint uid) { return a.get_bodyAnimation_sizeM(uid); }
	public static uint bodyAnimation_sizeSS(this TankInfo_accessor a, uint uid) { return a.get_bodyAnimation_sizeSS(uid); }
	public static uint effectSettings(this TankInfo_accessor a, uint uid, int idx) { return a.get_effectSettings(uid, idx); }
	public static uint modelBody(this TankInfo_accessor a, uint uid) { return a.get_modelBody(uid); }
	/// <summary>
	/// System.UInt32 is the same type as uint. Like SchoolDef, TeamDef is keyed by int recordno,
	/// while its name shares a short name with the uid-keyed name forms above.
	/// </summary>
	public static System.UInt32 iconResId(this TeamDef_accessor a, int recordno) { return a.get_iconResId(recordno); }
	public static System.UInt32 name(this TeamDef_accessor a, int recordno) { return a.get_name(recordno); }
}
