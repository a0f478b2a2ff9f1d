/*
 * Scene names kept two ways: string constants whose text matches their identifiers, and an ID enum
 * that lists the same scenes in the same order. Nothing here maps one to the other, so the
 * parallel order is held only by how the entries are written, and a scene added to one list has no
 * counterpart in the other until it is added there too.
 */
using System;

public static class SceneName
{
    /// <summary>
    /// As const strings these values are inlined into calling code at compile time, so a changed
    /// value reaches other assemblies only when they are rebuilt.
    /// </summary>
    public const String DebugTop = "DebugTop";
    public const String Title = "Title";
    public const String Header = "Header";
    public const String Home = "Home";
    public const String Option = "Option";
    public const String OtherOption = "OtherOption";
    public const String CardRarityUpEffect = "CardRarityUpEffect";
    public const String CardZoom = "CardZoom";
    public const String Gasha = "Gasha";
    public const String GashaResult = "GashaResult";
    public const String LoginBonus = "LoginBonus";
    public const String PresentBox = "PresentBox";
    public const String Battle = "Battle";
    public const String Talk = "Talk";
    public const String Talk3D = "Talk3D";
    public const String WorldMap = "WorldMap";
    public const String Shop = "Shop";
    public const String ItemList = "ItemList";
    public const String Configuration = "Configuration";
    public const String MemberSelect = "MemberSelect";
    public const String MemberDetail = "MemberDetail";
    public const String Profile = "Profile";
    public const String FriendList = "FriendList";
    public const String DegreeList = "DegreeList";
    public const String Guild = "Guild";
    public const String TouristOffice = "TouristOffice";
    public const String Dialog = "Dialog";
    public const String Result = "Result";
    public const String Walk = "Walk";
    public const String ShoppingMall = "ShoppingMall";
    public const String GashaCut = "GashaCut";
    public const String GashaCard = "GashaCard";
    public const String PvPmatching = "PvPmatching";
    public const String Photography = "Photography";
    public const String CardAndTankList = "CardAndTankList";
    public const String UnitEdit = "UnitEdit";
    public const String CardDetail_002 = "CardDetail_002";
    public const String CardLimitUp_002 = "CardLimitUp_002";
    public const String TeamEdit_002 = "TeamEdit_002";
    public const String TankDetail_002 = "TankDetail_002";
    public const String StageSelect_002 = "StageSelect_002";
    public const String EpisodeSelect = "EpisodeSelect";
    public const String MultiMain = "MultiMain";
    public const String MultiMatching = "MultiMatching";
    public const String StageDetail = "StageDetail";
    public const String DeckSelect_002 = "DeckSelect_002";
    public const String CardSkillUp_002 = "CardSkillUp_002";
    public const String CardLevelUp_002 = "CardLevelUp_002";
    public const String PvPmain_002 = "PvPmain_002";
    public const String Raid_002 = "Raid_002";
    public const String CashShop = "CashShop";
    public const String CardLuckUp_002 = "CardLuckUp_002";
    public const String TutorialDialog = "TutorialDialog";
    public const String CardAlbum = "CardAlbum";

    /// <summary>
    /// Entries follow the string constants one for one from 0; for example TALK is 13, matching
    /// Talk, the fourteenth constant, and CARD_ALBUM is 53, matching the last one.
    /// </summary>
    public enum ID {
        DEBUG_TOP = 0,
        TITLE,
        HEADER,
        HOME,
        OPTION,
        OTHER_OPTION,
        CARD_RARITY_UP_EFFECT,
        CARD_ZOOM,
        GASHA,
        GASHA_RESULT,
        LOGIN_BONUS,
        PRESENT_BOX,
        BATTLE,
        TALK,
        TALK3D,
        WORLD_MAP,
        SHOP,
        ITEM_LIST,
        CONFIGURATION,
        MEMBER_SELECT,
        MEMBER_DETAIL,
        PROFILE,
        FRIEND_LIST,
        DEGREE_LIST,
        GUILD,
        TOURIST_OFFICE,
        DIALOG,
        RESULT,
        WALK,
        SHOPPING_MALL,
        GASHA_CUT, 
        GASHA_CARD,
        PV_PMATCHING,
        PHOTOGRAPHY,
        CARD_AND_TANK_LIST,
        UNIT_EDIT,
        CARD_DETAIL_002,
        CARD_LIMIT_UP_002,
        TEAM_EDIT_002,
        TANK_DETAIL_002,
        STAGE_SELECT_002,
        EPISODE_SELECT,
        MULTI_MAIN,
        MULTI_MATCHING,
        STAGE_DETAIL,
        DECK_SELECT_002,
        CARD_SKILL_UP_002,
        CARD_LEVEL_UP_002,
        PV_PMAIN_002,
        RAID_002,
        CASH_SHOP,
        CARD_LUCK_UP_002,
        TUTORIAL_DIALOG,
        CARD_ALBUM,

        /// <summary>
        /// Not a scene: it sits after the last entry, so its value, 54, equals the scene count and
        /// grows by one for each scene added before it.
        /// </summary>
        SCENE_MAX
    }
}
