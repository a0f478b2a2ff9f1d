/*
 * Battle action categories as int constants Nil 0 through Extra 3, plus a RECORD_SIZE of 0.
 */
namespace DBaccessor {
    [System.Serializable]
    public struct BATTLEACTIONCATEGORY {
        public const int Nil = 0;
        public const int Passive = 1;
        public const int Active = 2;
        public const int Extra = 3;
        public const int RECORD_SIZE = 0;
    }
}
