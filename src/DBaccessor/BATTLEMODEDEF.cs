/*
 * Chapter and battle types share one numbering, 0 to 4, so no value is reused between the two
 * prefixes.
 */
namespace DBaccessor {
    [System.Serializable]
    public struct BATTLEMODEDEF {
        public const int CHAPTER_TYPE_STORY = 0;
        public const int CHAPTER_TYPE_EVENT = 1;
        public const int BATTLE_TYPE_MULTI = 2;
        public const int BATTLE_TYPE_PVP = 3;
        public const int BATTLE_TYPE_RAID = 4;
        public const int RECORD_SIZE = 0;
    }
}
