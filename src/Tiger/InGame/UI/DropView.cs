/*
 * Shows the dropped items at one position. Start maps each item type to its sprite, with Nil
 * mapped to null. Play plays a sound, moves the view and starts one DropIcon coroutine per item,
 * pairing item i with icon i.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections.Generic;

namespace Tiger.InGame.UI
{
    public class DropView : MonoBehaviour
    {
        private RectTransform rect;
        [SerializeField]
        private DropIcon[] instances;

        [Header("Icon")]
        [SerializeField]
        private Sprite normal;
        [SerializeField]
        private Sprite rare;
        [SerializeField]
        private Sprite coin;
        private Dictionary<DropInfo.DropItemType, Sprite> iconTable;
        void Start()
        {
            rect = GetComponent<RectTransform>();

            iconTable = new Dictionary<DropInfo.DropItemType, Sprite>()
            {
                { DropInfo.DropItemType.Nil, null },
                { DropInfo.DropItemType.Normal, normal },
                { DropInfo.DropItemType.Rare, rare },
                { DropInfo.DropItemType.Coin, coin }
            };
        }
        
        public void Play(List<DropInfo.DropItemType> itemList, Vector2 pos)
        {
            Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_0012);

            rect.transform.localPosition = pos;

            for (int ix = 0; ix < itemList.Count; ++ix)
            {
                Sprite sprite = null;
                // An unmapped type stops the remaining items; Nil yields a null sprite, which
                // DropIcon.Play skips.
                if (!iconTable.TryGetValue(itemList[ix], out sprite))
                {
                    return;
                }
                // Item i uses icon i, so itemList must be no longer than the instances array.
                StartCoroutine(instances[ix].Play(sprite));
            }
        }
    }
}
