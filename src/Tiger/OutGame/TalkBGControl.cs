/*
 * Shows talk backgrounds cloned from a hidden template and swaps them one queued resource id at a
 * time. SetBg queues ids; Update takes the next one only while at most one background is listed
 * and the previously falling one is gone, and SetNextBG puts a new loading clone at the front of
 * bgList while flagging the current one to leave. Once the front clone has loaded, Update
 * activates it and moves the flagged one under outStage, remembering it in fallBG. nowBGId, shared
 * by Setup and SetNextBG through IsSetBG, turns a request for the last accepted id into a no-op.
 */
using UniRx;
using UnityEngine;

namespace Tiger.OutGame
{

    public class TalkBGControl : MonoBehaviour
    {
        public class TalkBG : MonoBehaviour
        {
            public UnityEngine.UI.Image bgImage;

            /// <summary>
            /// Holds the pending load subscription; null means no load is running, which IsLodeEnd
            /// reports as finished.
            /// </summary>
            private System.IDisposable loadFunc;

            public bool IsLodeEnd()
            {
                return loadFunc == null;
            }

            public void Load(uint resId)
            {
                // Disposing the earlier subscription stops its coroutine, so an older sprite
                // cannot land after a newer request.
                if (loadFunc != null)
                {
                    loadFunc.Dispose();
                }
                bool done = false;
                var sub = UniRx.Observable.FromCoroutine(token => LoadSet(resId))
                    .Subscribe(_ => { done = true; loadFunc = null; })
                    .AddTo(this);
                // If the coroutine already finished during Subscribe, the callback has cleared
                // loadFunc, and this keeps it null instead of storing a finished subscription.
                loadFunc = done ? null : sub;
            }

            private System.Collections.IEnumerator LoadSet(uint resId)
            {
                // With id 0, no image, no load handle or a null sprite, the coroutine just ends,
                // so the load still counts as finished and the image keeps its current sprite.
                if (resId != 0 && bgImage != null)
                {
                    var ab = AssetBundles.AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));
                    if (ab != null)
                    {
                        yield return new WaitUntil(ab.IsDone);
                        var sprite = ab.GetAsset<Sprite>();
                        if (sprite == null)
                        {
                            yield break;
                        }
                        bgImage.sprite = sprite;
                    }
                }
            }

            /// <summary>
            /// With no parent given this does nothing; otherwise the object is moved to the front
            /// of the new parent's children, so it is drawn behind its siblings.
            /// </summary>
            public virtual void Fall(UnityEngine.GameObject newParent = null)
            {
                if (newParent != null)
                {
                    gameObject.transform.SetParent(newParent.transform);
                    gameObject.transform.SetAsFirstSibling();
                }
            }
        }

        public class BG
        {
            public TalkBG bg;
            public bool outFlag;
        }

        public TalkBG bgBase;
        public GameObject outStage;

        /// <summary>
        /// The background last moved to outStage; Update starts no new swap until this is cleared
        /// or its TalkBG reads as null, that is, destroyed.
        /// </summary>
        private BG fallBG;
        /// <summary>
        /// Last accepted resource id; 0 means none, so the next nonzero id always passes IsSetBG.
        /// </summary>
        private uint nowBGId;
        /// <summary>
        /// Queue of requested ids, consumed from index 0 by Update, one per swap.
        /// </summary>
        private System.Collections.Generic.List<uint> bgResIdList = new System.Collections.Generic.List<uint>();
        /// <summary>
        /// Index 0 is the newest background and the last entry the one currently shown.
        /// </summary>
        private System.Collections.Generic.List<BG> bgList = new System.Collections.Generic.List<BG>();

        private void Start()
        {
            if (bgBase != null)
            {
                // Keeping the template inactive means every clone also starts inactive until
                // activated.
                bgBase.gameObject.SetActive(false);
            }
        }

        public void Setup(uint resId)
        {

            BG newBG = null;
            // Id 0 builds a plain clone with no sprite load and leaves nowBGId untouched.
            if (resId == 0)
            {
                //デフォルト生成
                TalkBG newBg = Instantiate(bgBase, gameObject.transform);
                newBg.transform.SetAsFirstSibling();
                newBG = new BG()
                {
                    bg = newBg,
                };
            }
            else
            {
                // Repeating the current id adds nothing; otherwise nowBGId becomes resId.
                if (!IsSetBG(resId))
                {
                    return;
                }
                newBG = CreateBG(resId);
            }
            if (newBG != null)
            {
                newBG.bg.gameObject.SetActive(true);
                bgList.Add(newBG);
            }
        }

        /// <summary>
        /// True when the list is empty or no background still has a load running.
        /// </summary>
        public bool IsSetup()
        {
            if (!bgList.IsNullOrEmpty())
            {
                for (var ii = 0; ii < bgList.Count; ii++)
                {
                    if (bgList[ii].bg != null && !bgList[ii].bg.IsLodeEnd())
                    {//遷移可能ならtrue
                        return false;
                    }
                }
            }
            return true;
        }

        public void SetBg(uint resId)
        {
            if (bgResIdList == null)
            {
                return;
            }
            bgResIdList.Add(resId);
        }

        private BG CreateBG(uint resId)
        {
            if (resId == 0)
            {
                return null;
            }
            //バナー生成
            var newBg = Instantiate(bgBase, gameObject.transform);
            newBg.transform.SetAsFirstSibling();
            newBg.Load(resId);
            return new BG()
            {
                bg = newBg,
            };
        }

        /// <summary>
        /// Accepting an id also records it, so calling this twice with the same id returns true
        /// then false.
        /// </summary>
        private bool IsSetBG(uint resId)
        {
            if (resId == 0 || resId == nowBGId)
            {
                return false;
            }
            nowBGId = resId;
            return true;
        }


        private void Update()
        {
            //最初の1回目かつ、次のbannerに変更が可能になったら
            if (!bgResIdList.IsNullOrEmpty())
            {
                // With two entries a swap is still in progress, so the queue waits.
                if (bgList.Count <= 1)
                {
                    if (fallBG == null || fallBG.bg == null)
                    {	
						fallBG = null;
                        SetNextBG(bgResIdList[0]);
                        // The id leaves the queue even when SetNextBG rejected it as a repeat.
                        bgResIdList.Remove(bgResIdList[0]);
                    }
                }
            }

            if (bgList.IsNullOrEmpty())
            {
                return;
            }
            int lastindex = bgList.Count - 1;
            // Example: [B(new), A(flagged)] gives lastindex 1; once B has loaded, B is shown, A
            // moves under outStage and the list becomes [B].
            if (lastindex > 0 && bgList[lastindex].outFlag && bgList[lastindex-1].bg.IsLodeEnd())
            {//スケール落下を開始させる
				bgList[lastindex-1].bg.gameObject.SetActive(true);

                bgList[lastindex].bg.Fall(outStage);
                fallBG = bgList[lastindex];
                bgList.Remove(bgList[lastindex]);
            }
        }

        private void SetNextBG(uint resId)
        {
            if (!IsSetBG(resId))
            {
                return;
            }
            if (!bgList.IsNullOrEmpty())
            {
                // Update only gets here with one entry, so the flagged entry becomes the last one
                // after the insert.
                bgList[0].outFlag = true;
                var newBG = CreateBG(resId);
                if (newBG != null)
                {
                    bgList.Insert(0, newBG);
                }
            }
            else
            {//フェードアウト中
                // Clearing nowBGId lets Setup's own IsSetBG check accept the same id that was just
                // recorded.
                nowBGId = 0;
                Setup(resId);
            }
        }
    }
}
