/*
 * Keeps a fixed set of TankAttachUI instances, created once as inactive children of this object,
 * and treats an inactive instance as free and an active one as in use. The first component to
 * register becomes the static Instance and fills the pool in Awake. TryGetInstance activates and
 * returns a free entry, and MightRevoke deactivates an entry so it can be handed out again. The
 * pool never grows: with poolCount 3, a fourth request while three are shown returns null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Tiger.InGame.UI;

namespace Tiger.InGame
{
    public class AttachUIPool : MonoBehaviour
    {
        [SerializeField]
        private TankAttachUI originalPrefab;

        [SerializeField]
        private uint poolCount = 1;

        public static AttachUIPool Instance { get; private set; }

        private List<TankAttachUI> pool = new List<TankAttachUI>();
        
        private void Awake()
        {
            // A second pool destroys only this component and returns before creating any objects,
            // so the first registered pool keeps serving every request.
            if (!TrySetReference())
            {
                return;
            }

            CreatePoolObject(poolCount);
        }

        /// <summary>
        /// プールから、使われていないモノを取得する
        /// </summary>
        /// <returns>使われていないモノ。空きがない場合はnull</returns>
        public TankAttachUI TryGetInstance()
        {
            for (int i = 0; i < pool.Count; i++)
            {
                // Entries are scanned in list order, so the lowest-index free entry is reused
                // first.
                if (pool[i].gameObject.activeSelf == true)
                {
                    continue;
                }

                pool[i].gameObject.SetActive(true);

                return pool[i];
            }

            return null;
        }

        /// <summary>
        /// instanceを非表示にする。instanceがpoolから生成されたものでない場合は何もしない
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="attachToPool">回収する際に、オブジェクト下層にぶら下げる場合はtrue(省略可)</param>
        public void MightRevoke(TankAttachUI instance, bool attachToPool = false)
        {
            if(null == instance)
            {
                return;
            }

            if (attachToPool)
            {
                // Reparenting under the pool takes the instance out of the view that SetTarget
                // attached it to.
                instance.transform.SetParent(transform);
            }

            instance.gameObject.SetActive(false);
        }

        /// <summary>
        /// 外部からの参照を有効にする
        /// </summary>
        private bool TrySetReference()
        {
            if (null != Instance)
            {
                Destroy(this);
                return false;
            }

            Instance = this;

            return true;
        }

        /// <summary>
        /// オブジェクトプールの生成
        /// </summary>
        /// <param name="count">生成数</param>
        private void CreatePoolObject(uint count)
        {
            TankAttachUI obj = null;

            for (uint index = 0; index < count; ++index)
            {
                obj = GameObject.Instantiate(originalPrefab, this.transform);

                obj.gameObject.SetActive(false);

                pool.Add(obj);
            }
        }
    }
}
