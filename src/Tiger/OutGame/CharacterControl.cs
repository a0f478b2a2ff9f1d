/*
 * Assembles a character model from body, head and hair prefabs, an optional hair accessory and a
 * skin texture, all loaded asynchronously from asset bundles using costume ids looked up in the
 * game database. SetCharacter or SetCardData resolves the character and costume ids, cancels
 * running loads and starts LoadAll. LoadAll starts parallel loads whose IDisposable fields are
 * nulled on completion, waits until they are all null, then instantiates the parts as a chain:
 * head under a locator in the body, hair under a locator in the head, accessories under the hair.
 * Renderers stay disabled during assembly and the subclass hook, and are switched on with the
 * DynamicBone components only at the end. After that, OnLoadEnd and onLoad fire.
 */
using System;
using System.Collections;
using AssetBundles;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Tiger.OutGame
{
    public class CharacterControl : MonoBehaviour
    {
        #region パブリック変数

        /// <summary>
        /// Filled by the asynchronous loads and instantiated by the Reflect methods; Reload
        /// rebuilds from whatever these currently hold, so they can also be set by hand.
        /// </summary>
        public GameObject bodyPrefab;
        public GameObject headPrefab;
        public GameObject hairPrefab;
        public GameObject hairAccessoriesPrefab;
        /// <summary>
        /// Written into the body material's texture property named by skinLoc when the body is
        /// instantiated.
        /// </summary>
        public Texture    skinTexture;

        [Header("Runtime")]
        public GameObject bodyObject;
        public GameObject headObject;
        public GameObject hairObject;
        public GameObject hairAccessoriesObj;

        [Header("2D Pos Offset")]
        public RectTransform pos2DOffsetTarget;

        #endregion

        #region プロパティ

        /// <summary>
        /// When true, SetDynamicBoneEnabled disables every bone whatever argument it gets.
        /// </summary>
        public bool dynamicBonesOff { get; set; }

        /// <summary>
        /// Set before a load starts, from the resolved character id.
        /// </summary>
        public uint currentCharaId { get; protected set; }
        /// <summary>
        /// Updated only when the body or hair prefab load completes, so during a load these still
        /// hold the previous costume; PrefabAdjust reads them after all loads have finished.
        /// </summary>
        public uint currentCostumeBodyId { get; protected set; }
        public uint currentCostumeHairId { get; protected set; }

        #endregion

        #region プライベート変数

        /// <summary>
        /// The world position captured on the first size adjustment while this is still zero;
        /// offsets are added to this base rather than to the current position, so repeated
        /// SetCharacter calls don't stack offsets.
        /// </summary>
        private Vector3 basePosBuff;
        /// <summary>
        /// Child transform names searched with FindFirst to find where the head and hair are
        /// attached.
        /// </summary>
        protected string headLoc = "Head__POS__";
        protected string hairLoc = "Hair__POS__";
        private string skinLoc = "_SkinTex";

        #region 非同期ロード関連
        /// <summary>
        /// Tracks the whole LoadAll run; IsLoadEnd reports true only when this is null.
        /// </summary>
        protected IDisposable requestLoad;
        /// <summary>
        /// One subscription per asset load; each is set to null by its completion callback or by
        /// StopLoadFunc, so null means "nothing running" for the IsLoadEnd checks.
        /// </summary>
        private   IDisposable loadingBody;
        private   IDisposable loadingSkin;
        private   IDisposable loadingHead;
        private   IDisposable loadingHair;
        private   IDisposable loadingHairAccessories;
        /// <summary>
        /// Wraps the OnLoadModelCreate hook so LoadAll can wait on it.
        /// </summary>
        private   IDisposable loadEnd;
        #endregion

        /// <summary>
        /// Renderer lists cached lazily by DoArrayFunc; they must be reset to null whenever the
        /// matching object is replaced, or the cache would point at the old instance.
        /// </summary>
        protected SkinnedMeshRenderer[] skinnedMeshRendererBuffBody;
        protected SkinnedMeshRenderer[] skinnedMeshRendererBuffHead;
        protected SkinnedMeshRenderer[] skinnedMeshRendererBuffHair;
        protected MeshRenderer[]        meshRendererBuffHairAccessories;

        /// <summary>
        /// Cached from bodyObject's children by SetDynamicBoneEnabled and refetched when empty or
        /// when any entry has been destroyed.
        /// </summary>
        private DynamicBone[] dynamicBones;

        /// <summary>
        /// Locator name for the accessories, read per hair costume; null or empty attaches them
        /// directly to the hair root.
        /// </summary>
        private string hairAccessoriesLoc;

        #endregion

        #region パブリック関数

        /// <summary>
        /// Invoked as the last step of LoadAll.
        /// </summary>
        public UnityEvent onLoad = new UnityEvent();

        /// <summary>
        /// Destroys only the body instance, which takes the nested head, hair and accessories with
        /// it, then drops all instance references and renderer caches. Running loads and the loaded
        /// prefabs are left alone; DeleteChara also cancels and clears those.
        /// </summary>
        public virtual void Clear()
        {
            if (bodyObject != null)
            {
                Destroy(bodyObject);
                bodyObject = null;
                dynamicBones.Clear();
            }

            bodyObject                      = null;
            headObject                      = null;
            hairObject                      = null;
            hairAccessoriesObj              = null;
            skinnedMeshRendererBuffBody     = null;
            skinnedMeshRendererBuffHead     = null;
            skinnedMeshRendererBuffHair     = null;
            meshRendererBuffHairAccessories = null;
        }

        /// <summary>
        /// Rebuilds synchronously from the current prefabs. The Reflect methods disable the new
        /// renderers and Reload does not re-enable them, so SetMeshRendererActive(true) is needed
        /// afterwards to show the model.
        /// </summary>
        [ContextMenu("Reload")]
        public virtual void Reload()
        {
            Clear();

            // body
            ReflectBody();

            // head 
            ReflectHead();

            // hair
            ReflectHair();
        }

        /// <summary>
        /// Full reset: removes the model, cancels every load and clears ids, prefabs and skin, so a
        /// later Reload builds nothing.
        /// </summary>
        public void DeleteChara()
        {
            Clear();
            StopLoad();

            currentCharaId = 0;
            currentCharaId = 0;
            currentCostumeBodyId = 0;
            currentCostumeHairId = 0;
            bodyPrefab           = null;
            headPrefab           = null;
            hairPrefab           = null;
            hairAccessoriesPrefab = null;
            skinTexture = null;
        }

        /// <summary>
        /// Disposing a FromCoroutine subscription stops its coroutine, so completion callbacks
        /// never run. Prefab fields already filled by finished loads keep their values.
        /// </summary>
        public virtual void StopLoad()
        {
            StopLoadFunc(ref requestLoad);
            StopLoadFunc(ref loadingBody);
            StopLoadFunc(ref loadingSkin);
            StopLoadFunc(ref loadingHead);
            StopLoadFunc(ref loadingHair);
            StopLoadFunc(ref loadingHairAccessories);
            StopLoadFunc(ref loadEnd);
        }

        /// <summary>
        /// Nulling after Dispose is what lets the IsLoadEnd checks treat a cancelled load as
        /// finished.
        /// </summary>
        protected void StopLoadFunc(ref IDisposable target)
        {
            if(target != null)
            {
                target.Dispose();
                target = null;
            }
        }

        /// <summary>
        /// Also true before any load and after a load was cancelled.
        /// </summary>
        public virtual bool IsLoadEnd()
        {
            return (requestLoad == null);
        }
        /// <summary>
        /// Body, skin and head are grouped because LoadAsyncBody starts all three.
        /// </summary>
        public bool IsLoadEndBody()
        {
            return ((loadingBody == null) && (loadingSkin == null) && (loadingHead == null));
        }
        public bool IsLoadEndHair()
        {
            return ((loadingHair == null) && (loadingHairAccessories == null));
        }

        /// <summary>
        /// Instantiates the body at this object's root with its renderers hidden, then sets the
        /// skin on the material of the first SkinnedMeshRenderer found in its children. Reading
        /// .material gives that renderer its own material instance.
        /// </summary>
        private void ReflectBody()
        {
            bodyObject = LoadModel(bodyPrefab, this.gameObject);
            if (bodyObject == null)
            {
                return;
            }

            skinnedMeshRendererBuffBody = null;
            SetMeshRendererActive(bodyObject, false, ref skinnedMeshRendererBuffBody);

            if (skinTexture == null)
            {
                return;
            }
            SkinnedMeshRenderer bodyMesh = bodyObject.GetComponentInChildren<SkinnedMeshRenderer>();
            if ((bodyMesh == null) || (bodyMesh.material == null))
            {
                return;
            }
            bodyMesh.material.SetTexture(skinLoc, skinTexture);
        }
        /// <summary>
        /// If the body is missing, LoadModel returns null and the renderer step does nothing.
        /// </summary>
        private void ReflectHead()
        {
            headObject = LoadModel(headPrefab, bodyObject, headLoc);

            skinnedMeshRendererBuffHead = null;
            SetMeshRendererActive(headObject, false, ref skinnedMeshRendererBuffHead);
        }
        /// <summary>
        /// The hair is attached under the head's locator and the accessories under the hair. The
        /// accessories use MeshRenderer rather than SkinnedMeshRenderer, so they have their own
        /// cache and are hidden here directly.
        /// </summary>
        private void ReflectHair()
        {
            hairObject = LoadModel(hairPrefab, headObject, hairLoc);
            if (hairObject == null)
            {
                return;
            }

            meshRendererBuffHairAccessories = null;
            if (hairAccessoriesPrefab != null)
            {
                hairAccessoriesObj = LoadModel(hairAccessoriesPrefab, hairObject, hairAccessoriesLoc);

                meshRendererBuffHairAccessories = null;
                DoArrayFunc(hairAccessoriesObj, ref meshRendererBuffHairAccessories, rendererBuff => rendererBuff.enabled = false);
            }

            // Pins the hair to the locator's origin, overriding any local offset stored in the
            // hair prefab.
            hairObject.transform.SetLocalPositionXYZ(0.0f, 0.0f, 0.0f);
            
            skinnedMeshRendererBuffHair = null;
            SetMeshRendererActive(hairObject, false, ref skinnedMeshRendererBuffHair);
        }

        /// <summary>
        /// Returns null when the prefab or parent is missing. With a locator name, the first
        /// matching descendant of parent becomes the attach point; otherwise parent itself is used.
        /// </summary>
        private static GameObject LoadModel(GameObject prefab, GameObject parent, string locatorName = null)
        {
            if ((prefab == null) || (parent == null))
            {
                return null;
            }

            Transform trans = !string.IsNullOrEmpty(locatorName) ? parent.transform.FindFirst(locatorName) : parent.transform;
            if (trans == null)
            {
                Debug.LogErrorFormat("{0}/{1} が見つかりません。", parent.name, locatorName);
            }

            // worldPositionStays false keeps the prefab's local transform relative to the attach
            // point.
            var obj      = Instantiate(prefab, trans, false);
            // Overwrites the "(Clone)" suffix Unity adds, so the instance carries the prefab's
            // name.
            obj.name = prefab.name;
            
            return obj;
        }

        #region LoadAll

        /// <summary>
        /// キャラクター設定
        /// </summary>
        public virtual void SetCharacter(uint charaId = 0, uint cosBodyId = 0, uint cosHairId = 0, Action endAction = null)
        {
            // An id of 0 selects character 1 with its default costumes and discards any costume
            // ids that were passed in.
            if(charaId == 0)
            {
                charaId = 1;
                cosBodyId = DBaccessor.DB.Instance.CharacterInfo.get_default_costume_body(charaId);
                cosHairId = DBaccessor.DB.Instance.CharacterInfo.get_default_costume_hair(charaId);
            }

            currentCharaId = charaId;

            // Applied before the load, from the new character's model size, so the model is moved
            // even if the load is then skipped.
            SizeElevatorShoes();

            // Fills zero costume ids from the player's owned character, then from database
            // defaults. If either is still 0, the method returns without cancelling a load already
            // in progress.
            ReflectionCharaData(ref cosBodyId, ref cosHairId);
            if ((cosBodyId == 0) || (cosHairId == 0))
            {
                return;
            }

            StopLoad();
            StopLoadFunc(ref requestLoad);
            // publishEveryYield false makes the observable emit once when LoadAll finishes, which
            // nulls requestLoad. AddTo disposes the subscription, and so stops the load, when this
            // GameObject is destroyed.
            requestLoad = Observable.FromCoroutine(_ => LoadAll(cosBodyId, cosHairId, endAction), false).
                                    Subscribe(_ => requestLoad = null).
                                    AddTo(this);
        }

        #region サイズ別の上げ底設定
        /// <summary>
        /// Vertical offsets in world units, chosen by the database model size 0 to 3 (SS, S, M, L).
        /// </summary>
        [Header("サイズ別の上げ底設定")]
        public bool  sizeElevatorShoesActive    = true;
        public float sizeElevatorShoesOffsetSS = 0.125f;
        public float sizeElevatorShoesOffsetS  = 0.05f;
        public float sizeElevatorShoesOffsetM  = -0.05f;
        public float sizeElevatorShoesOffsetL  = -0.05f;

        /// <summary>
        /// Example: a base y of 1.0 with model size 0 gives y = 1.125; size 2 gives y = 0.95.
        /// </summary>
        private void SizeElevatorShoes()
        {
            if(!sizeElevatorShoesActive)
            {
                return;
            }

            if(basePosBuff == Vector3.zero)
            {
                basePosBuff = this.gameObject.transform.position;
            }

            Vector3 pos = basePosBuff;
            pos.y += GetSizeElevatorShoes();
            this.gameObject.transform.position = pos;
        }

        /// <summary>
        /// Sizes outside 0 to 3 get no offset.
        /// </summary>
        protected float GetSizeElevatorShoes()
        {
            switch(DBaccessor.DB.Instance.CharacterInfo.get_model_size(currentCharaId))
            {
            case 0: return sizeElevatorShoesOffsetSS;  // SS
            case 1: return sizeElevatorShoesOffsetS;   // S
            case 2: return sizeElevatorShoesOffsetM;   // M
            case 3: return sizeElevatorShoesOffsetL;   // L
            default: break;
            }

            return 0.0f;
        }
        #endregion

        /// <summary>
        /// カードデータ設定
        /// </summary>
        public void SetCardData(Card card, Action endAction = null)
        {
            SetCardData(card.card_id , endAction);
        }

        /// <summary>
        /// カードデータ設定
        /// </summary>
        public virtual void SetCardData(uint cardId, Action endAction = null)
        {
            uint charaId = 0;
            uint cosBodyId = 0;
            uint cosHairId = 0;
            if (!GetIdByCard(cardId, ref charaId, ref cosBodyId, ref cosHairId))
            {
                return;
            }

            currentCharaId = charaId;

            StopLoad();
            StopLoadFunc(ref requestLoad);
            requestLoad = Observable.FromCoroutine(_ => LoadAll(cosBodyId, cosHairId, endAction), false).
                                    Subscribe(_ => requestLoad = null).
                                    AddTo(this);
        }

        /// <summary>
        /// Returns false for card 0, for a card with neither costume set, or when any final id is
        /// 0; the out values may already have been written when it returns false. Example: body
        /// costume 5 with hair costume 0 keeps 5 and takes the character's default hair.
        /// </summary>
        protected bool GetIdByCard(uint cardId, ref uint out_charaId, ref uint out_cosBodyId, ref uint out_cosHairId)
        {
            if(cardId == 0)
            {
                return false;
            }

            out_charaId   = DBaccessor.DB.Instance.CardInfo.get_CharacterType(cardId);
            out_cosBodyId = DBaccessor.DB.Instance.CardInfo.get_CostumeBodyType(cardId);
            out_cosHairId = DBaccessor.DB.Instance.CardInfo.get_CostumeHairType(cardId);
            if ((out_cosBodyId == 0) && (out_cosHairId == 0))
            {
                return false;
            }

            if (out_cosBodyId == 0)
            {
                out_cosBodyId = DBaccessor.DB.Instance.CharacterInfo.get_default_costume_body(out_charaId);
            }
            if (out_cosHairId == 0)
            {
                out_cosHairId = DBaccessor.DB.Instance.CharacterInfo.get_default_costume_hair(out_charaId);
            }
            if ((out_charaId == 0) || (out_cosBodyId == 0) || (out_cosHairId == 0))
            {
                return false;
            }
            return true;
        }

        private IEnumerator LoadAll(uint setCostumeBodyTableId, uint setCostumeHairTableId, Action endAction = null)
        {
            // The old model disappears at the start of the load, not at its end.
            Clear();

            #region 素材読み込み
            LoadAsyncBody(setCostumeBodyTableId);
            LoadAsyncHair(setCostumeHairTableId);
            // Loads skipped because their resource id was 0 never set their field, so they count
            // as finished at once.
            while ((!IsLoadEndBody()) || (!IsLoadEndHair()))
            {
                yield return null;
            }
            #endregion

            // Runs on the prefabs before instantiation, so changes made there, such as the added
            // AudioSource or hidden parts, carry into every instance.
            OnLoadModelEnd();

            // body
            ReflectBody();

            // head
            ReflectHead();

            // hair
            ReflectHair();

            // DynanicBone
            SetDynamicBoneEnabled(false);

            #region 仮想関数呼び出し用
            // Wrapping the virtual coroutine lets the loop below wait for an override that takes
            // several frames.
            StopLoadFunc(ref loadEnd);
            loadEnd = Observable.FromCoroutine(_ => OnLoadModelCreate(), false).
                                    Subscribe(_ => loadEnd = null).
                                    AddTo(this);
            while (loadEnd != null)
            {
                yield return null;
            }
            #endregion

            #region 外見調整
            if (pos2DOffsetTarget != null)
            {
                var bufPos = transform.position;
                bufPos.x = pos2DOffsetTarget.position.x;
                transform.position = bufPos;
            }
            #endregion

            // Runs before the renderers are enabled, while the model is still invisible.
            if(endAction != null)
            {
                endAction();
            }

            SetMeshRendererActive(true);
            SetDynamicBoneEnabled(true);

            OnLoadEnd();
            onLoad.Invoke();
        }

        /// <summary>
        /// Overrides should call the base to keep the head AudioSource and the costume-based
        /// hiding.
        /// </summary>
        protected virtual void OnLoadModelEnd()
        {
            if((headPrefab !=null) && (headPrefab.GetComponent<AudioSource>() == null))
            {
                headPrefab.AddComponent<AudioSource>();
            }

            PrefabAdjust();

            return;
        }
        /// <summary>
        /// The default hook just waits one frame.
        /// </summary>
        protected virtual IEnumerator OnLoadModelCreate()
        {
            yield return null;
        }
        
        protected virtual void OnLoadEnd()
        {
            return;
        }

        /// <summary>
        /// Does nothing without a body. The bone list is refetched when empty or stale, and
        /// m_UpdateRate is set from Application.targetFrameRate only at refetch.
        /// </summary>
        public void SetDynamicBoneEnabled(bool enable)
        {
            if(bodyObject == null)
            {
                return;
            }

            if (dynamicBones.IsNullOrEmpty() || dynamicBones.Exists(data => data == null))
            {
                dynamicBones = bodyObject.GetComponentsInChildren<DynamicBone>();
                if (dynamicBones.IsNullOrEmpty())
                {
                    return;
                }

                for (int i = 0; i < dynamicBones.Length; ++i)
                {
                    if (dynamicBones[i] == null)
                    {
                        continue;
                    }
                    dynamicBones[i].m_UpdateRate = Application.targetFrameRate;
                }
            }

            for (int i = 0; i < dynamicBones.Length; ++i)
            {
                if (dynamicBones[i] == null)
                {
                    continue;
                }
                dynamicBones[i].enabled = (dynamicBonesOff == false) ? enable : false;
            }
        }


        /// <summary>
        /// When the body resource id is 0, this returns before the skin and head loads start, so
        /// skinTexture and headPrefab keep whatever they held before.
        /// </summary>
        protected void LoadAsyncBody(uint setCostumeBodyTableId)
        {
            #region 非同期読み込み
            StopLoadFunc(ref loadingBody);

            uint bodyResId = GetBodyResId(setCostumeBodyTableId);
            if (bodyResId == 0)
            {
                return;
            }
            loadingBody = Observable.FromCoroutine(_ => LoadAsync(bodyResId, typeof(GameObject), (ab, resId) => bodyPrefab = TakeOutPrefab(ab, resId)), false).
                                     Subscribe(_ => 
                                     {
                                         loadingBody = null;
                                         // The costume id is committed only on completion, so a
                                         // cancelled load leaves the previous id.
                                         currentCostumeBodyId = setCostumeBodyTableId;
                                     }).
                                     AddTo(this);

            LoadAsyncSkin(setCostumeBodyTableId);
            LoadAsyncHead(setCostumeBodyTableId);
            #endregion
        }
        /// <summary>
        /// Uses the costume's skin resource, or the skin of the character's default body costume
        /// when that is 0. The texture is cleared first, so a load that yields nothing leaves no
        /// skin.
        /// </summary>
        private void LoadAsyncSkin(uint setCostumeBodyTableId)
        {
            skinTexture = null;

            #region 非同期読み込み
            StopLoadFunc(ref loadingSkin);
            
            uint siknResTableId = DBaccessor.DB.Instance.CostumeBody.get_skinResource(setCostumeBodyTableId);
            if (siknResTableId == 0)
            {
                uint defCosBodyId = DBaccessor.DB.Instance.CharacterInfo.get_default_costume_body(currentCharaId);
                siknResTableId = DBaccessor.DB.Instance.CostumeBody.get_skinResource(defCosBodyId);
            }

            loadingSkin = Observable.FromCoroutine(_ => LoadAsync(siknResTableId, typeof(Texture), (ab, resId) => skinTexture = TakeOutTexture(ab, resId)), false).
                                     Subscribe(_ => loadingSkin = null).
                                     AddTo(this);
            #endregion
        }
        /// <summary>
        /// Uses the same fallback to the default body costume as the skin.
        /// </summary>
        private void LoadAsyncHead(uint setCostumeBodyTableId)
        {
            #region 非同期読み込み
            StopLoadFunc(ref loadingHead);

            uint headResId = GetHeadResId(setCostumeBodyTableId);

            if (headResId == 0)
            {
                uint defCosBodyId = DBaccessor.DB.Instance.CharacterInfo.get_default_costume_body(currentCharaId);

                headResId = GetHeadResId(defCosBodyId);
            }

            loadingHead = Observable.FromCoroutine(_ => LoadAsync(headResId, typeof(GameObject), (ab, resId) => headPrefab = TakeOutPrefab(ab, resId)), false).
                                     Subscribe(_ => loadingHead = null).
                                     AddTo(this);
            #endregion
        }

        /// <summary>
        /// When the hair resource id is 0, this returns before the accessories load starts.
        /// </summary>
        protected void LoadAsyncHair(uint setCostumeHairTableId)
        {
            #region 非同期読み込み
            StopLoadFunc(ref loadingHair);

            uint hairResId = GetHairResId(setCostumeHairTableId);
            if (hairResId == 0)
            {
                return;
            }
            loadingHair = Observable.FromCoroutine(_ => LoadAsync(hairResId, typeof(GameObject), (ab, resId) => hairPrefab = TakeOutPrefab(ab, resId)), false).
                                     Subscribe(_ => 
                                     {
                                         loadingHair = null;
                                         currentCostumeHairId = setCostumeHairTableId;
                                     }).
                                     AddTo(this);

            LoadAsynchairAccessories(setCostumeHairTableId);
            #endregion
        }
        /// <summary>
        /// The prefab is cleared before the id check, so a hair costume without accessories never
        /// reuses the previous ones.
        /// </summary>
        private void LoadAsynchairAccessories(uint setCostumeHairTableId)
        {
            #region 非同期読み込み

            StopLoadFunc(ref loadingHairAccessories);

            hairAccessoriesPrefab = null;
            hairAccessoriesLoc = DBaccessor.DB.Instance.CostumeHair.get_accessoriesLoc(setCostumeHairTableId);
            uint accessoriesResTableId = DBaccessor.DB.Instance.CostumeHair.get_accessories(setCostumeHairTableId);

            if (accessoriesResTableId == 0)
            {
                return;
            }

            loadingHairAccessories = Observable.FromCoroutine(_ => LoadAsync(accessoriesResTableId, typeof(GameObject), (ab, resId) => hairAccessoriesPrefab = TakeOutPrefab(ab, resId)), false).
                                     Subscribe(_ => loadingHairAccessories = null).
                                     AddTo(this);
            #endregion
        }

        /// <summary>
        /// Waits for the asset operation and hands it to the callback, which stores the asset in a
        /// field. When the id is 0 or no operation is returned, the coroutine ends without a
        /// callback and the target field is left unchanged.
        /// </summary>
        private IEnumerator LoadAsync(uint resId, Type type, SetLoadedObjectFunc setLoadedObject)
        {
            if (resId != 0)
            {
                LoadAssetOperation ab = AssetBundleManager.LoadAssetAsync(resId, type);
                if (ab != null)
                {
                    yield return new WaitUntil(ab.IsDone);
                    setLoadedObject(ab, resId);
                }
                else
                {
                    var loadFile = DBaccessor.DB.Instance.ResourceFiles.get_assetBundleName(resId);
                }
            }
        }
        /// <summary>
        /// Returns null when the bundle holds no GameObject; the matching Reflect step then creates
        /// nothing.
        /// </summary>
        private GameObject TakeOutPrefab(LoadAssetOperation ab, uint resId)
        {
            var obj = ab.GetAsset<GameObject>();
            if (obj == null)
            {
                var loadFile = DBaccessor.DB.Instance.ResourceFiles.get_fileName(resId);
            }
            return obj;
        }
        private Texture TakeOutTexture(LoadAssetOperation ab, uint resId)
        {
            var tex = ab.GetAsset<Texture>();
            if (tex == null)
            {
                var loadFile = DBaccessor.DB.Instance.ResourceFiles.get_fileName(resId);
            }
            return tex;
        }
        #endregion

        /// <summary>
        /// 指定したモーションを再生
        /// </summary>
        public void SetTriggerAll(string setTrigger)
        {
            SetTrigger(bodyObject, setTrigger);
            SetTrigger(headObject, setTrigger);
            SetTrigger(hairObject, setTrigger);
        }
        protected void SetTrigger(GameObject target, string setTrigger)
        {
            if(setTrigger.IsNullOrEmpty())
            {
                return;
            }
            Animator comAnim = target != null ? target.GetComponent<Animator>() : null;
            if (comAnim != null)
            {
                comAnim.SetTrigger(setTrigger);
            }
        }

        /// <summary>
        /// 再生中のモーションをリセット
        /// </summary>
        public void ResetAnimeAll()
        {
            ResetAnime(bodyObject);
            ResetAnime(headObject);
            ResetAnime(hairObject);
        }
        protected void ResetAnime(GameObject target)
        {
            Animator animator = (target != null) ? target.GetComponent<Animator>() : null;
            if (animator != null)
            {
                // Assigning null and then the same controller makes the Animator rebind, so it
                // starts again from the controller's default state.
                RuntimeAnimatorController runtimeAnimatorBuff = animator.runtimeAnimatorController;
                animator.runtimeAnimatorController = null;    // 一旦nullを入れる
                animator.runtimeAnimatorController = runtimeAnimatorBuff;
            }
        }

        /// <summary>
        /// Looks only at base layer 0 of the body's Animator. Outside a transition, the next-state
        /// info has normalizedTime 0, so a positive value means a transition is under way.
        /// </summary>
        public bool IsMotionLoop()
        {
            Animator animator = (bodyObject != null) ? bodyObject.GetComponent<Animator>() : null;
            if (animator == null)
            {
                return false;
            }

            AnimatorStateInfo next = animator.GetNextAnimatorStateInfo(0);
            AnimatorStateInfo now = animator.GetCurrentAnimatorStateInfo(0);
            if (!now.loop)
            {
                // 現在のモーションがループなし
                return false;
            }
            if (next.normalizedTime > 0.0f)
            {
                // 遷移中
                return false;
            }
            return true;
        }

        #endregion

        #region プロテクトイベント

        /// <summary>
        /// Virtual lookups from costume table id to resource id, so subclasses can load other
        /// resources.
        /// </summary>
        protected virtual uint GetBodyResId(uint tableId)
        {
            return DBaccessor.DB.Instance.CostumeBody.get_bodyResource(tableId);
        }
        protected virtual uint GetHeadResId(uint tableId)
        {
            return DBaccessor.DB.Instance.CostumeBody.get_headResource(tableId);
        }
        protected virtual uint GetHairResId(uint tableId)
        {
            return DBaccessor.DB.Instance.CostumeHair.get_hairResource(tableId);
        }

        /// <summary>
        /// The three main parts use their skinned caches; the accessories use the MeshRenderer
        /// cache.
        /// </summary>
        public void SetMeshRendererActive(bool active)
        {
            SetMeshRendererActive(bodyObject, active, ref skinnedMeshRendererBuffBody);
            SetMeshRendererActive(headObject, active, ref skinnedMeshRendererBuffHead);
            SetMeshRendererActive(hairObject, active, ref skinnedMeshRendererBuffHair);

            DoArrayFunc(hairAccessoriesObj, ref meshRendererBuffHairAccessories, rendererBuff => rendererBuff.enabled = active);
        }
        protected void SetMeshRendererActive(GameObject target, bool active, ref SkinnedMeshRenderer[] buff)
        {
            DoArrayFunc(target, ref buff, rendererBuff => rendererBuff.enabled = active);
        }

        /// <summary>
        /// Applies only to the skinned renderers of body, head and hair, not to the accessories.
        /// </summary>
        public void SetUpdateWhenOffscreen(bool active)
        {
            SetUpdateWhenOffscreen(bodyObject, active, ref skinnedMeshRendererBuffBody);
            SetUpdateWhenOffscreen(headObject, active, ref skinnedMeshRendererBuffHead);
            SetUpdateWhenOffscreen(hairObject, active, ref skinnedMeshRendererBuffHair);
        }
        protected void SetUpdateWhenOffscreen(GameObject target, bool active, ref SkinnedMeshRenderer[] buff)
        {
            DoArrayFunc(target, ref buff, rendererBuff => rendererBuff.updateWhenOffscreen = active);
        }

        /// <summary>
        /// Fills an empty cache with GetComponentsInChildren&lt;T&gt;, which skips inactive
        /// children, and reuses it afterwards. The loop stops at the first null (destroyed) entry,
        /// leaving later entries untouched.
        /// </summary>
        private void DoArrayFunc<T>(GameObject target, ref T[] buff, RendererFunc<T> playFunc)
        {
            if (target == null)
            {
                return;
            }

            if ((buff == null) || (buff.Length == 0))
            {
                // バッファを取得
                buff = (target != null) ? target.GetComponentsInChildren<T>() : null;
                if((buff == null) || (buff.Length == 0))
                {
                    return;
                }
            }

            for (int loop = 0; loop < buff.Length; loop++)
            {
                if (buff[loop] == null)
                {
                    return;
                }

                playFunc(buff[loop]);
            }
        }

        #endregion

        #region プライベート関数
        private delegate void RendererFunc<T>(T target);
        private delegate void SetLoadedObjectFunc(LoadAssetOperation ab, uint resId);

        /// <summary>
        /// Costumes are resolved in order: the passed id, then the owned character's saved costume,
        /// then the database default. Nonzero ids pass through unchanged.
        /// </summary>
        private void ReflectionCharaData(ref uint cosBodyId, ref uint cosHairId)
        {
            Character chara = GetChara(currentCharaId);

            #region 衣装補完
            if (cosBodyId == 0)
            {
                if(chara != null)
                {
                    cosBodyId = chara.bodyCostume;
                }

                if(cosBodyId == 0)
                {
                    cosBodyId = DBaccessor.DB.Instance.CharacterInfo.get_default_costume_body(currentCharaId);
                }
            }
            if (cosHairId == 0)
            {
                if(chara != null)
                { 
                    cosHairId = chara.hairCostume;
                }

                if (cosHairId == 0)
                {
                    cosHairId = DBaccessor.DB.Instance.CharacterInfo.get_default_costume_hair(currentCharaId);
                }
            }
            #endregion
        }

        /// <summary>
        /// Linear search of the player's character list by info.uid; returns null when the list is
        /// missing or has no match.
        /// </summary>
        private Character GetChara(uint uid)
        {
            if(PlayerStatus.current.characterList != null)
            {
                var list = PlayerStatus.current.characterList;
                if(!list.IsNullOrEmpty())
                {
                    for(int loop = 0; loop < list.Count; ++loop)
                    {
                        if(list[loop].info.uid == uid)
                        {
                            return list[loop];
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the costume ids committed by the load callbacks; LoadAll calls this only after
        /// every load has finished, so they match the loaded prefabs.
        /// </summary>
        private void PrefabAdjust()
        {
            HideObjct(bodyPrefab, DBaccessor.DB.Instance.CostumeBody.get_hideBodyObject(currentCostumeBodyId));
            HideObjct(headPrefab, DBaccessor.DB.Instance.CostumeBody.get_hideHeadObject(currentCostumeBodyId));
            HideObjct(hairPrefab, DBaccessor.DB.Instance.CostumeHair.get_hideObject(currentCostumeHairId));
        }
        /// <summary>
        /// Passes the database hide id to the HideCharaModelObject component on the prefab root; a
        /// missing target or component means nothing is hidden.
        /// </summary>
        private void HideObjct(GameObject target, byte hideId)
        {
            if (target == null)
            {
                return;
            }
            HideCharaModelObject comHideCharaModelObject = target.GetComponent<HideCharaModelObject>();
            if (comHideCharaModelObject != null)
            {
                comHideCharaModelObject.Hide(hideId);
            }
        }
        #endregion
    }
}
