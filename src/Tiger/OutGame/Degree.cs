/*
 * Holds one title: its id plus open, set and selected flags. The image, name and description are
 * read on demand from the DegreeInfo master entry keyed by degreeId, and the text fields are
 * resolved through MessageManager. Instances order by degreeId through CompareTo.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DBaccessor;
using Message;

namespace Tiger.OutGame
{
	public class Degree : SortHandler<Degree>, IComparable<Degree>
	{
		#region データ層

		/// <summary>DEGREE_INFO.csv対応</summary>
		public uint degreeId;
		/// <summary>開放</summary>
		public bool isOpen;
        /// <summary>セット</summary>
        public bool isSet;
        /// <summary>選択</summary>
        public bool isSelected;

		public Degree(uint degreeId, bool isOpen = true)
		{
			this.degreeId = degreeId;
			this.isOpen = isOpen;
		}
		public override string ToString()
		{
            return string.Format("Degree[{0}, {1}, {2}, {3}]", degreeId, degreeImage, degreeName, degreeFlavor);
		}
		#endregion

		#region アクセサ
		/// <summary>
		/// Looked up again on every property access, so degreeImage, degreeName, degreeFlavor and
		/// ToString all need degreeId to be present in that table.
		/// </summary>
		private DEGREEINFO DegreeInfo { get { return DB.Instance.DegreeInfo[degreeId]; } }

		/// <summary>マスタ：アイコン画像( (バトル)称号(称号ID) ) </summary>
        public uint          degreeImage { get { return DegreeInfo.image; }}
		/// <summary>マスタ：名称</summary>
        public string        degreeName { get { return MessageManager.Instance.GetMessage(DegreeInfo.name); } }
		/// <summary>マスタ：説明</summary>
        public string        degreeFlavor { get { return MessageManager.Instance.GetMessage(DegreeInfo.text); } }
		#endregion

        #region 比較
        public int CompareTo(Degree other)
        {
            // A null other compares as equal rather than sorting first or last.
            if (other == null)
            {
                return 0;
            }
            return degreeId.CompareTo(other.degreeId);	// 称号ID順
        }
        #endregion
    }
}
