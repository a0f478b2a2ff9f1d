/*
 * Battle AI condition codes as int constants, numbered 1 to 10 after Default at 0, grouped by
 * Self, OwnTeam and RivalTeam prefixes, with a RECORD_SIZE of 0; the struct holds no instance
 * data.
 */
namespace DBaccessor {
    [System.Serializable]
    public struct BATTLEAICONDITIONTYPE {
        public const int Default = 0;
        public const int Self_UnderHp = 1;
        public const int Self_SickStatusEffect = 2;
        public const int Self_PassedTurn = 3;
        public const int Self_FullOfExtraGauge = 4;
        public const int OwnTeam_UnderHp = 5;
        public const int OwnTeam_SickStatusEffect = 6;
        public const int OwnTeam_TankCount = 7;
        public const int RivalTeam_UnderHp = 8;
        public const int RivalTeam_TankCount = 9;
        /// <summary>
        /// WaitOrder is the only code without a Self, OwnTeam or RivalTeam prefix.
        /// </summary>
        public const int WaitOrder = 10;
        public const int RECORD_SIZE = 0;
    }
}
