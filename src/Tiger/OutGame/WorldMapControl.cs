/*
 * Drives the world map screen. The static GoToWorldMap coroutine fetches the map information,
 * preloads the schoolship sprite and each owned character's home SD image into static caches, and
 * only then loads the scene, so Start can read those caches without waiting. Start hides every
 * balloon slot and shows the schoolship only if its sprite loaded. It then launches two
 * coroutines: one fills each balloon's slots with random characters from the saved set that
 * animate and may rotate, and the other waits for loading and player data before wiring the
 * buttons and the cafe's level and maintenance gating.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using DB = DBaccessor.DB;
using AssetBundles;

namespace Tiger.OutGame
{
    public class WorldMapControl : MonoBehaviour
    {
        //-------------------
        #region UI
        //-------------------

        [SerializeField]
        Button homeButton;

        [Space, SerializeField]
        ButtonAdapter cafeButton;
        [SerializeField]
        Image cafeMaintenanceImage;

        [Space, SerializeField]
        Button mallButton;
        [SerializeField]
        Button deskButton;

        [Space, SerializeField]
        CharaDisplayBalloon[] charaBalloonArray;

        [Space, SerializeField]
        Image schoolship;

        /// <summary>
        /// Upper bound in seconds of the random delay before each slot's first animation, so the
        /// slots do not animate in step.
        /// </summary>
        [SerializeField]
        float startWaitMaxTime = 0.3f;
        /// <summary>
        /// How many times a slot plays its animation back to back before its image may be swapped.
        /// </summary>
        [SerializeField]
        int waitAnimePlayNum = 3;

        /// <summary>
        /// Static caches outlive the scene: the schoolship id is compared with the server's value
        /// so the sprite is reloaded only when it changes, and the character image dictionary is
        /// filled before the scene loads and cleared in OnDestroy.
        /// </summary>
        static uint schoolshipResourceId = 0;
        static Sprite schoolshipSprite = null;
        static Dictionary<uint, Sprite> charaImageDictionary = null;

        [System.Serializable]
        public class CharaDisplayBalloon
        {
            public int setIndex = 0;
            public CharaDisplayData[] data = null;
            public GameObject badgeIcon = null;
        }

        [System.Serializable]
        public class CharaDisplayData
        {
            public GameObject obj = null;
            public Image charaImage = null;
            public CompositeAnimator animator = null;
            
            /// <summary>
            /// Id currently shown in this slot, 0 until assigned or when no candidate was
            /// available; IsSetDisplay reads it to keep duplicates out of the pool.
            /// </summary>
            public uint charaId { get; set; }
        }

        //-------------------
        #endregion UI
        //-------------------

        //-------------------
        #region Event
        //-------------------

        public static void OnBack()
        {
            // Blocks input on the current GameControl object and ties the coroutine to that
            // object's lifetime; OnCafe registers this method as the header's back handler.
            GameControl.SetBlockObject(GameControl.current.gameObject);
            Observable.FromCoroutine(GoToWorldMap)
                .Subscribe()
                .AddTo(GameControl.current.gameObject);
        }
        public static IEnumerator GoToWorldMap()
        {
            Tiger.Common.PickupUiFilter.Instance.SetTarget(null);
            GameControl.SetBlockObject(GameControl.current.gameObject);

            uint schoolshipResourceIdBuff = 0;
            // If the response has no replace block the id stays 0. On a first visit that matches
            // the cached 0, so no schoolship is loaded and Start hides it. Example: cached 0,
            // server 5 → the cache becomes 5, the sprite is cleared and it is loaded if resource 5
            // exists.
            yield return ApiControl.WorldmapInformation(res =>
            {
                if (res.response.replace == null) { return; }
                schoolshipResourceIdBuff = res.response.replace.schoolship_resource_id;
            });
            GameControl.LoadingNow = true;
            if (schoolshipResourceId != schoolshipResourceIdBuff)
            {
                schoolshipResourceId = schoolshipResourceIdBuff;
                schoolshipSprite = null;

                if (DB.Instance.ResourceFiles.HasUIDRecord(schoolshipResourceId))
                {
                    yield return LoadImage(schoolshipResourceId, a => { schoolshipSprite = a; });
                }
            }

            // Character data and images are loaded before GotoScene is called.
            yield return CharacterList.Instance.Setup(GameControl.current.gameObject);
            yield return SetupCharaImage();

            GameControl.GotoScene("WorldMap", true, true, false, HeaderControl.StaminaType.Stamina, 1u, 18556u, true, 15f, 100f, null);
            GameControl.LoadingNow = false;

            Tiger.Common.PickupUiFilter.Instance.DeleteFilter();
        }

        void Start()
        {
            // Every slot starts hidden; CharaDisplay later enables only the slots that receive a
            // character.
            if (charaBalloonArray != null && charaBalloonArray.Length > 0)
            {
                for (int i = 0; i < charaBalloonArray.Length; i++)
                {
                    CharaDisplayData[] dataBuff = charaBalloonArray[i].data;
                    for (int j = 0; j < dataBuff.Length; j++)
                    {
                        if (dataBuff[j] == null) { continue; }
                        if (dataBuff[j].obj != null) { dataBuff[j].obj.SetActive(false); }
                        if (dataBuff[j].charaImage != null) { dataBuff[j].charaImage.enabled = false; }
                        if (dataBuff[j].animator != null) { dataBuff[j].animator.enabled = false; }
                    }
                }
            }

            if (schoolship != null)
            {
                schoolship.gameObject.SetActive(schoolshipSprite != null);
                schoolship.sprite = schoolshipSprite;
            }

            // StartCharaDisplayBalloon has no yield before its work, so the slots are filled
            // during this call, while StartSetup waits for loading to finish.
            StartCoroutine(StartCharaDisplayBalloon());
            StartCoroutine(StartSetup());
        }
        IEnumerator StartSetup()
        {
            // Buttons are wired only after loading ends and player data is loaded, because the
            // cafe gating below reads the player level and maintenance state.
            while (GameControl.IsLoading()) { yield return null; }
            yield return StartCoroutine(PlayerStatus.current.LoadData());

            HeaderControl.ClearState();

            homeButton.onClick.AddListener(OnHome);
            cafeButton.onClick.AddListener(OnCafe);
            mallButton.onClick.AddListener(OnMall);
            deskButton.onClick.AddListener(OnDesk);

            if (cafeButton != null)
            {
                // The cafe opens only at or above the level stored under common key 22005 and
                // outside maintenance; otherwise the label shows message 14171 with that level.
                bool buff = CanGotoGuild() && !IsUnderMaintenance();
                cafeButton.targetButton.interactable = buff;
                if (!buff)
                {
                    int needPlayerLV = DB.Instance.CommonKeyValue.IntValue(22005);
                    cafeButton.buttonLabel.text = Message.MessageManager.Instance.GetMessage(14171, new object[] { needPlayerLV });
                }
                // The label is visible only when the level is too low; at a sufficient level
                // during maintenance it hides and the maintenance image appears instead.
                cafeButton.buttonLabel.gameObject.SetActive(!CanGotoGuild());

                if (cafeMaintenanceImage != null)
                {
                    cafeMaintenanceImage.gameObject.SetActive(CanGotoGuild() && IsUnderMaintenance());
                }
            }
        }
        void OnDestroy()
        {
            // Clearing the shared static cache here means the next GoToWorldMap reloads every
            // character image.
            if (charaImageDictionary != null && charaImageDictionary.Count > 0)
            {
                charaImageDictionary.Clear();
            }
        }
        bool CanGotoGuild()
        {
            return PlayerStatus.current.playerLevel.Value >= DB.Instance.CommonKeyValue.IntValue(22005);
        }
        bool IsUnderMaintenance()
        {
            return PlayerStatus.current.isUnderMaintenance_club.Value;
        }

        void OnHome()
        {
            if (GameControl.IsBlocked(gameObject)) { return; }
            PlayerStatus.current.homeSceneName = "Home";
            GameControl.GotoScene("Home", true, false, false, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 15f, 100f, null);
        }
        void OnCafe()
        {
            // Same gating as the button's interactable state, checked again at click time.
            if (!CanGotoGuild() || IsUnderMaintenance()) { return; }
            if (GameControl.IsBlocked(gameObject)) { return; }
            // Pushing OnBack makes the header's back action rebuild the world map through
            // GoToWorldMap.
            HeaderControl.PushState(OnBack);
            GameControl.GotoScene("Guild", true, true, false, HeaderControl.StaminaType.Stamina, 10002u, 12846u, true, 15f, 100f, null);
        }
        void OnMall()
        {
            if (GameControl.IsBlocked(gameObject)) { return; }
            GameControl.GotoScene("ShoppingMall", true, false, false, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 0.1f, 25f, null);
        }
        void OnDesk()
        {
            if (GameControl.IsBlocked(gameObject)) { return; }
            GameControl.GotoScene("TouristOffice", true, false, false, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 0.1f, 25f, null);
        }
        #endregion Event

        //-------------------
        #region 機能
        //-------------------

        IEnumerator StartCharaDisplayBalloon()
        {
            if (charaBalloonArray.IsNullOrEmpty()) { yield break; }

            HomeSDCharaControl.ResetSDChara();
            SetCharaDisplay();
        }

        void SetCharaDisplay()
        {
            for (int i = 0; i < charaBalloonArray.Length; i++)
            {
                if (charaBalloonArray[i] == null ||
                    charaBalloonArray[i].data == null ||
                    charaBalloonArray[i].data.Length == 0) { continue; }

                //バッジ表示
                if (charaBalloonArray[i].badgeIcon != null)
                {
                    charaBalloonArray[i].badgeIcon.gameObject.SetActive(false);
                }

                List<uint> buff = GetUidList(charaBalloonArray[i].setIndex);
                if (buff.IsNullOrEmpty()) { continue; }
                if (charaBalloonArray[i].badgeIcon != null)
                {
                    charaBalloonArray[i].badgeIcon.gameObject.SetActive(buff.Exists(charaId => { return HomeSDCharaControl.Can3DTalk(charaId); }));
                }

                var charaData = charaBalloonArray[i].data;
                int buffNum = buff.Count;
                // charaChange is true when the pool holds more candidates than there are slots, so
                // the slots swap characters after each animation round. Example: 5 candidates and
                // 3 slots → true, 3 coroutines; 2 candidates and 3 slots → false, and only slots 0
                // and 1 start.
                bool charaChange = buffNum > charaData.Length;
                for (int j = 0; j < charaData.Length && j < buffNum; j++)
                {
                    if (charaData[j] == null) { continue; }
                    // The slot index comes first and the balloon index second. Each coroutine's
                    // SetCharaImage runs before its first yield and removes a candidate from the
                    // shared list, which is why buffNum was captured beforehand.
                    StartCoroutine(CharaDisplay(j, i, Random.Range(0f, startWaitMaxTime), charaChange));
                }
            }
        }

        IEnumerator CharaDisplay(int balloonArrayIndex, int balloonArraySetIndex, float waitTime, bool charaChange)
        {
            // balloonArraySetIndex selects the balloon and balloonArrayIndex the slot within it; a
            // missing entry at any level ends the coroutine without showing the slot.
            if (charaBalloonArray.IsNullOrEmpty() ||
                charaBalloonArray.Length <= balloonArraySetIndex ||
                charaBalloonArray[balloonArraySetIndex] == null ||
                charaBalloonArray[balloonArraySetIndex].data.IsNullOrEmpty() ||
                charaBalloonArray[balloonArraySetIndex].data.Length <= balloonArrayIndex ||
                charaBalloonArray[balloonArraySetIndex].data[balloonArrayIndex] == null) { yield break; }

            var target = charaBalloonArray[balloonArraySetIndex].data[balloonArrayIndex];
            if (target.obj == null || target.charaImage == null || target.animator == null) { yield break; }

            int setIndex = charaBalloonArray[balloonArraySetIndex].setIndex;

            target.obj.SetActive(true);
            // The animator is rewound, disabled and set to play once, so nothing moves until the
            // start delay passes and IsPlaying ends after each run.
            target.animator.Stop();
            target.animator.Seek = 0f;
            target.animator.enabled = false;
            target.animator.style = CompositeAnimator.Style.Once;
            target.charaImage.enabled = true;
            SetCharaImage(target, setIndex);

            // Runs for as long as the component lives: one start delay, then rounds of
            // waitAnimePlayNum plays, each waited on until IsPlaying is false, followed by an
            // image swap when charaChange is set.
            while (true)
            {
                if (waitTime > 0f)
                {
                    yield return new WaitForSeconds(waitTime);
                    waitTime = 0f;
                }
                if (target.animator != null)
                {
                    for (int i = 0; i < waitAnimePlayNum; i++)
                    {
                        target.animator.enabled = true;
                        target.animator.Seek = 0f;
                        target.animator.Play();
                        while (target.animator.IsPlaying()) { yield return null; }
                    }
                    target.animator.Seek = 0f;
                    target.animator.Stop();
                }

                if (charaChange)
                {
                    SetCharaImage(target, setIndex);
                }
            }
        }

        void SetCharaImage(CharaDisplayData target, int setIndex)
        {
            if (target == null) { return; }

            // With no candidate the id is 0, which gives a null sprite and a zero offset.
            target.charaId = GetCharaId(setIndex);
            target.charaImage.sprite = GetCharaImage(target.charaId);
            RectTransform rectTransform = target.charaImage.GetComponent<RectTransform>();
            if (rectTransform != null) { rectTransform.anchoredPosition = GetCharaOffset(target.charaId); }
        }
        uint GetCharaId(int saveSetIndex)
        {
            List<uint> uidListBuff = GetUidList(saveSetIndex);
            if (uidListBuff.IsNullOrEmpty()) { return 0; }

            // Picks a random index in [0, Count) and removes that id from the cached pool, so each
            // candidate is used once before the pool refills. Example: pool [7, 9, 12] and index 1
            // → returns 9, and the pool becomes [7, 12].
            uint charaId = uidListBuff[Random.Range(0, uidListBuff.Count)];
            uidListBuff.Remove(charaId);
            return charaId;
        }
        List<UidListBuff> uidList = new List<UidListBuff>();
        List<uint> GetUidList(int saveSetIndex)
        {
            UidListBuff uidListBuff = uidList?.Find(a => { return a.setIndex == saveSetIndex; });
            if (uidListBuff == null)
            {
                uidListBuff = new UidListBuff();
                uidListBuff.setIndex = saveSetIndex;
                uidList.Add(uidListBuff);
            }
            // An emptied pool is rebuilt from the saved set, skipping null entries, ids already
            // shown in a slot of this set and characters the player does not own. A slot's charaId
            // is overwritten only after GetCharaId returns, so the character being replaced is
            // also excluded.
            if (uidListBuff.dataList.IsNullOrEmpty())
            {
                HomeSDCharaControl.SDCharaSetDataList charaSetList = GetSaveSetList(saveSetIndex);
                if (charaSetList == null ||
                    charaSetList.charaList.IsNullOrEmpty()) { return null; }

                List<uint> buff = new List<uint>();
                for (int a = 0; a < charaSetList.charaList.Count; a++)
                {
                    if (charaSetList.charaList[a] == null) { continue; }
                    uint uid = charaSetList.charaList[a].charaId;
                    if (IsSetDisplay(saveSetIndex, uid) || !CharacterList.Instance.IsHaveChara(uid))
                    {
                        continue;
                    }
                    buff.Add(charaSetList.charaList[a].charaId);
                }
                uidListBuff.dataList = buff;
            }
            // Returns the cached list itself, which GetCharaId mutates, or null when no candidate
            // qualifies.
            return uidListBuff != null && !uidListBuff.dataList.IsNullOrEmpty() ? uidListBuff.dataList : null;
        }
        bool IsSetDisplay(int saveSetIndex, uint charaId)
        {
            if (charaBalloonArray != null && charaBalloonArray.Length == 0) { return false; }
            for (int i = 0; i < charaBalloonArray.Length; i++)
            {
                if (charaBalloonArray[i] == null || charaBalloonArray[i].setIndex != saveSetIndex) { continue; }

                CharaDisplayData[] dataBuff = charaBalloonArray[i].data;
                if (dataBuff == null || dataBuff.Length == 0) { return false; }
                for (int j = 0; j < dataBuff.Length; j++)
                {
                    if (dataBuff[j] != null && dataBuff[j].charaId == charaId) { return true; }
                }
            }

            return false;
        }

        protected class UidListBuff
        {
            public int setIndex = 0;
            public List<uint> dataList = null;
        }


        HomeSDCharaControl.SDCharaSetDataList GetSaveSetList(int saveSetIndex)
        {
            if (Tiger.Common.LocalSaveData.Instance.sdCharaSetDataList == null) { Tiger.Common.LocalSaveData.LoadData(); }
            List<HomeSDCharaControl.SDCharaSetDataList> data = Tiger.Common.LocalSaveData.Instance.sdCharaSetDataList;

            // Null when there is no saved list or no entry with this setIndex.
            return data.IsNullOrEmpty() ? null : data.Find(a => { return a.setIndex == saveSetIndex; }); ;
        }

        Sprite GetCharaImage(uint charaId)
        {
            // Returns null for id 0, for an empty cache, or for an id whose image never loaded.
            if (charaId == 0 || charaImageDictionary == null || charaImageDictionary.Count == 0) { return null; }

            Sprite data = null;
            return charaImageDictionary.TryGetValue(charaId, out data) ? data : null;
        }
        Vector3 GetCharaOffset(uint charaId)
        {
            if (charaId == 0) { return Vector3.zero; }

            Vector3 data = Vector3.zero;
            data.x = DB.Instance.CharacterInfo.get_worldMap_offset_x(charaId);
            data.y = DB.Instance.CharacterInfo.get_worldMap_offset_y(charaId);
            return data;
        }

        static IEnumerator SetupCharaImage()
        {
            List<CharacterList.CharaData> listBuff = CharacterList.Instance.dataList;
            if (!listBuff.IsNullOrEmpty())
            {
                for (int i = 0; i < listBuff.Count; i++)
                {
                    if (listBuff == null) { continue; }
                    yield return LoadCharaImage(listBuff[i].uid);
                }
            }
        }
        static IEnumerator LoadCharaImage(uint charaId)
        {
            if (DB.Instance.CharacterInfo.HasUIDRecord(charaId))
            {
                if (charaImageDictionary == null) { charaImageDictionary = new Dictionary<uint, Sprite>(); }
                // Ids already cached are skipped; the sprite comes from the character's default
                // home SD image resource.
                if (!charaImageDictionary.ContainsKey(charaId))
                {
                    yield return LoadImage(DB.Instance.CharacterInfo.get_default_home_sd_image(charaId),
                                           a => { charaImageDictionary.Add(charaId, a); });
                }
            }
        }
        static IEnumerator LoadImage(uint resId, System.Action<Sprite> loadedAction)
        {
            if (DB.Instance.ResourceFiles.HasUIDRecord(resId) && loadedAction != null)
            {
                //画像読み込み
                var ab = AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));
                if (ab != null)
                {
                    yield return new WaitUntil(ab.IsDone);
                    var spriteBuff = ab.GetAsset<Sprite>();

                    // The callback runs only when a sprite is returned, so on a missing record or
                    // a failed load the caller's target keeps its previous value.
                    if (spriteBuff != null)
                    {
                        loadedAction(spriteBuff);
                    }
                }
            }
        }
        #endregion 機能

        //-------------------
        #region Buff
        //-------------------
        protected class SpriteBuff
        {
            public Sprite data = null;
        }
        //-------------------
        #endregion Buff

    }
}
