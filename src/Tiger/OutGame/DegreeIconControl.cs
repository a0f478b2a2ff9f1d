/*
 * Displays one Degree in a UI cell. Assigning the degree property, directly or through SetData,
 * pushes the icon, name and description into the referenced Image and Text components. The open,
 * set and selected flags are applied through the write-only properties below.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DBaccessor;
using Message;

namespace Tiger.OutGame
{
	/// <summary>称号アイコン操作</summary>
	public class DegreeIconControl : MonoBehaviour, IDataHandler<Degree>
    {
        #region 外部参照
        /// <summary>
        /// titleIcon, setIcon and selectedFrame are used without null checks, so they must be
        /// assigned; the two Text fields under Option may be left empty.
        /// </summary>
        public Image titleIcon = null;
        public Image setIcon = null;
        public Image selectedFrame = null;
        
        [Header("Option")]
        public Text titleName = null;
        public Text titleFlavor = null;
		#endregion

		#region データ構造
        private Degree _degree = null;
        #endregion

        #region アクセサ
        public Degree degree
        {
            get { return _degree; }
            set {
                _degree = value;
                // A null degree hides the icon and clears both texts, but the set icon and
                // selected frame keep whatever state the previous degree left.
                if (_degree != null)
                {
                    // The icon is requested through ImageCache by the degree's image id rather
                    // than assigned directly.
                    ImageCache.SubscribeToImage(titleIcon, _degree.degreeImage);
                    nameText = _degree.degreeName;
                    flavorText = _degree.degreeFlavor;
                    isOpen = _degree.isOpen;
                    isSet = _degree.isSet;
                    isSelected = _degree.isSelected;
                }
                else {
                    // 称号なしは画像なしで
                    titleIcon.enabled = false;
                    nameText = null;
                    flavorText = null;
                }
            }
        }
		#endregion
		
		#region データ更新
		public void SetData(Degree data)
		{
			degree = data;
		}
        #endregion

        #region インターフェース実装
        /// <summary>開放状況</summary>
        public bool isOpen
        {
            set {
                // A locked title stays visible and is only tinted gray.
                titleIcon.color = (value == true) ?  Color.white : Color.gray;
            }
        }
        /// <summary>セット状況</summary>
        public bool isSet
        {
            set {
                setIcon.gameObject.SetActive(value);
            }
        }
        /// <summary>選択状況</summary>
        public bool isSelected
        {
            set {
                selectedFrame.gameObject.SetActive(value);
            }
        }
        /// <summary>称号名</summary>
        public string nameText
        {
            set {
                if (titleName != null)
                {
                    titleName.text = value;
                }
            }
        }
        /// <summary>概要</summary>
        public string flavorText
        {
            set {
                if (titleFlavor != null)
                {
                    titleFlavor.text = value;
                }
            }
        }
        #endregion
    }
}
