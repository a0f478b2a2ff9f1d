/*
 * One effect group constant, PRE_LOAD, and RECORD_SIZE, both 0.
 */
namespace DBaccessor {
    [System.Serializable]
    public struct EFFECTGROUP {
        public const int PRE_LOAD = 0;
        public const int RECORD_SIZE = 0;
    }
}
