/*
 * Campaign kind codes as int constants, with NONE at 0 and a RECORD_SIZE of 0; the struct holds
 * only constants, so it carries no instance data.
 */
namespace DBaccessor {
    [System.Serializable]
    public struct CAMPAIGNDEFS {
        public const int NONE = 0;
        /// <summary>
        /// Codes step by 1000 per kind and each ends in 001, running from 1001 to 16001, so a code
        /// divided by 1000 gives its position in this list, for example 7001 gives 7.
        /// </summary>
        public const int GIRLPOWER_UP_CAMPAIGN = 1001;
        public const int STAMINA_LESS_CAMPAIGN = 2001;
        public const int DROPUP_CAMPAIGN = 3001;
        public const int INSESSION_EVENT_CAMPAIGN = 4001;
        public const int IN_SALE_CAMPAIGN = 5001;
        public const int INSESSION_RAID_CAMPAIGN = 6001;
        public const int EVENTPOINTUP_CAMPAIGN = 7001;
        public const int ADVENT_CAMPAIGN = 8001;
        public const int RAID_BOSS_SEARCHUP_CAMPAIGN = 9001;
        public const int CARD_ENHANCE_GREAT_CAMPAIGN = 10001;
        public const int PVP_EVENTPTUP_CAMPAIGN = 11001;
        public const int GOOUT_LESS_CAMPAIGN = 12001;
        public const int GASHA_DISP_CAMPAIGN = 13001;
        public const int QUEST_DISP_CAMPAIGN = 14001;
        public const int MISSION_DISP_CAMPAIGN = 15001;
        public const int PVP_DISP_CAMPAIGN = 16001;
        public const int RECORD_SIZE = 0;
    }
}
