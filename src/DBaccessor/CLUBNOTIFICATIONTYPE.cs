/*
 * Club notification codes 1, 2, 5, 6 and 7; no constant here has the value 3 or 4.
 */
namespace DBaccessor {
    [System.Serializable]
    public struct CLUBNOTIFICATIONTYPE {
        public const int ApproveRequest = 1;
        public const int Invitation = 2;
        public const int Approved = 5;
        public const int Rejected = 6;
        public const int TransferMaster = 7;
        public const int RECORD_SIZE = 0;
    }
}
