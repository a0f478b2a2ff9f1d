/*
 * Shows or hides GameObjects according to a costume ID. The per-ID entries in targetArray are
 * checked first. Any ID without a matching entry falls back to the shared target and displayObj
 * arrays.
 */
namespace Tiger.OutGame
{
    using UnityEngine;

    /// <summary>
    /// 衣装IDごとの表示オブジェクトのコントロール
    /// </summary>
    public class HideCharaModelObject : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] target;

        [SerializeField]
        private GameObject[] displayObj;
        
        [SerializeField]
        private ObjSet[] targetArray;
        
        public void Hide(uint id)
        {
            if(!targetArray.IsNullOrEmpty())
            {
                for(int i = 0; i < targetArray.Length; ++i)
                {
                    // Only the first matching entry applies, so later entries with the same id are
                    // never reached. Null entries are skipped.
                    if(targetArray[i] != null && targetArray[i].id == id)
                    {
                        SetActive(targetArray[i].hideObj, false);
                        SetActive(targetArray[i].displayObj, true);
                        return;
                    }
                }
            }
            
            // Fallback when no entry matches: id 0 shows target and hides displayObj, while id 5,
            // for example, hides target and shows displayObj.
            SetActive(target, id == 0);
            SetActive(displayObj, id != 0);
        }

        private void SetActive(GameObject[] setObj, bool setActive)
        {
            if (setObj != null && setObj.Length > 0)
            {
                for (int i = 0; i < setObj.Length; ++i)
                {
                    // Null slots are skipped so one missing reference does not stop the remaining
                    // objects from being switched.
                    if(setObj[i] == null)
                    {
                        continue;
                    }
                    setObj[i].SetActive(setActive);
                }
            }
        }

        [System.Serializable]
        private class ObjSet
        {
            public uint id;
            
            public GameObject[] hideObj;
            
            public GameObject[] displayObj;
        }
    }
}
