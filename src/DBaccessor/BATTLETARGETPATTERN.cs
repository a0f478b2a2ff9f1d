// DBaccessor.BattleTargetPattern_accessor の実装(auto generate)

using System;
using System.IO;

namespace DBaccessor
{
    /// <summary>
    /// Holds a target-pattern record, of which only the uid is loaded, along with the pattern
    /// constants Other, Single, Forward_All, Back_All and All, numbered 0 to 4. AttachData reads
    /// one 4-byte unsigned uid at the stream's current position through a BinaryReader that is
    /// never disposed, so the caller's stream stays open.
    /// </summary>
    [System.Serializable]
    public struct BATTLETARGETPATTERN {
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("ユニークID")]
        private uint   _uid;
        /// <summary>
        /// 指定なし
        /// これより大きい場合は各filtersの値ごとに意味が異る。
        /// </summary>
        public const uint Other = 0;
        /// <summary>
        /// 一人だけ選択
        /// </summary>
        public const uint Single = 1;
        /// <summary>
        /// 前列を対象とする
        /// </summary>
        public const uint Forward_All = 2;
        /// <summary>
        /// 後列を対象とする
        /// </summary>
        public const uint Back_All = 3;
        public const uint All = 4;
		public const Int32 RECORD_SIZE = 0;
        public uint uid
        {
            get { return _uid; }
            private set { _uid = value; }
        }

        public void AttachData(Stream stream, AccessorBase<BATTLETARGETPATTERN> accessor)
        {
			var reader = new BinaryReader(stream);
			this._uid = (uint)reader.ReadUInt32();
        }
    };
}
