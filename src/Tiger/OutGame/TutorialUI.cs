/*
 * Drives tutorial overlays: a cursor that tracks a UI element, a plain text log, a character
 * speech log with voice, and 3D character models that play body, head and hair triggers timed
 * against that speech. Every field is static, so the lazily created instance is only an entry
 * point and all callers share one canvas, cursor, log set and character list. The UI coroutines
 * wait for PlayerStatus.current.isLoadData, load their prefab once from an asset bundle, build the
 * shared canvas through SetupCanvas and instantiate into it. UpdateUI must be called every frame:
 * it keeps the cursor on its target and advances the speech timer that CharaTalkLog and CharaModel
 * poll. The speech log's new-line callback resets that timer and sets the second-line flag, which
 * moves CharaModel from its first-line triggers to its second-line triggers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    /// <summary>
    /// チュートリアルUI
    /// </summary>
    public partial class TutorialUI
    {
        /// <summary>インスタンス</summary>
        private static TutorialUI _instance = null;

        /// <summary>カメラサイズ</summary>
        private const float CAMERA_SIZE = 0.6f;
        /// <summary>CanvasのX幅</summary>
        private const float CANVAS_W = 1280f;
        /// <summary>CanvasのY幅</summary>
        private const float CANVAS_H = 720f;
        /// <summary>Canvasの手前</summary>
        private const int CANVAS_SORTING_ORDER = 5001;
        /// <summary>Canvasの距離</summary>
        private const float CANVAS_DISTANCE = 0.31f;
        /// <summary>キャラクターの距離</summary>
        private const float CHARA_DISTANCE = 0.5f;
        /// <summary>キャラクターの距離</summary>
        private const float CHARA_DISTANCE_OFFSET = 0.25f;

        /// <summary>シネマチックのメインキャンバス</summary>
        public static Canvas tutorialCanvas = null;
        /// <summary>メインカメラのバッファ</summary>
        private static Camera mainCameraBuff = null;

        /// <summary>ターゲットカーソルプレハブ</summary>
        private static GameObject cursorPrefab;
        /// <summary>ターゲットカーソル</summary>
        private static RectTransform cursorRect;
        /// <summary>ターゲットカーソル目印</summary>
        private static RectTransform cursorTarget;
        /// <summary>ターゲットカーソルオフセット</summary>
        private static Vector2 cursorOffset;
        /// <summary>ターゲットカーソル回転</summary>
        private static float cursorRoll;

        /// <summary>テキストログプレハブ</summary>
        private static GameObject textLogPrefab;
        /// <summary>テキストログ</summary>
        private static RectTransform textLogRect;

        /// <summary>キャラテキストログプレハブ</summary>
        private static GameObject textLogCharaPrefab;
        /// <summary>キャラテキストログ</summary>
        private static RectTransform textLogCharaRect;
        /// <summary>キャラテキストログ第二行の有無</summary>
        private static bool textLogCharaSecondLine;
        /// <summary>トリガーカウント</summary>
        private static float textLogCharaTimeCount;
        /// <summary>キャラコントロールクラスリスト</summary>
        private static List<CharaModelData> charaControlList;

        /// <summary>メインカメラ</summary>
        private static Camera mainCamera = null;

        // ///////////////////////////////////////////////////////	コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private TutorialUI() { }

        /// <summary>
        /// インスタンスの取得
        /// </summary>
        /// <remarks>
        /// 何かあったら使ってください
        /// </remarks>
        public static TutorialUI Instance
        {
            get
            {
                // Created on first access; with every field static, whichever reference a caller
                // holds, it reads and changes the same shared state.
                if (_instance == null)
                {
                    _instance = new TutorialUI();
                }
                return _instance;
            }
        }

        /// <summary>
        /// UI更新
        /// </summary>
        public void UpdateUI()
        {
            // Both steps need to run every frame. UpdateCursor re-follows a target that may move,
            // and UpdateCharaTalk is the only place the speech timer advances, so without these
            // calls the timed waits in CharaTalkLog and CharaModel never complete.
            UpdateCursor();
            UpdateCharaTalk();
        }

        /// <summary>
        /// リソース開放
        /// </summary>
        public void ReleaseResource()
        {
            // Dropping the cached prefabs makes the next SetCursor, TextLog or CharaTalkLog load
            // its prefab from the asset bundle again; objects already instantiated from them are
            // left as they are.
            if (cursorPrefab != null)
            {
                cursorPrefab = null;
            }
            if (textLogPrefab != null)
            {
                textLogPrefab = null;
            }
            if (textLogCharaPrefab != null)
            {
                textLogCharaPrefab = null;
            }

            // Character objects are marked DontDestroyOnLoad in GetChara, so they outlive scene
            // changes until destroyed here; clearing the list afterwards makes GetChara build new
            // ones next time.
            if (!charaControlList.IsNullOrEmpty())
            {
                for (int i = 0; i < charaControlList.Count; ++i)
                {
                    if (charaControlList[i] != null && charaControlList[i].chara != null)
                    {
                        MonoBehaviour.Destroy(charaControlList[i].chara.gameObject);
                    }
                }
                charaControlList.Clear();
            }

        }

        /// <summary>
        /// カーソルをセットする
        /// </summary>
        /// <param name="target">目印となるUIパーツ</param>
        /// <param name="offset">目印となるUIパーツからどのくらいずれているか</param>
        /// <param name="roll">目印となるUIパーツからどのくらい回転しているか( degree )</param>
        /// <returns>コルーチン</returns>
        public IEnumerator SetCursor(RectTransform target, Vector2 offset, float roll)
        {
            // A null target ends the coroutine before anything is stored, so an existing cursor
            // keeps following its previous target.
            if (target == null)
            {
                yield break;
            }

            // The target, offset and roll are stored before any waiting, so an existing cursor
            // already follows the new target on the next UpdateUI while this coroutine is still
            // waiting for data or assets.
            cursorTarget = target;
            cursorOffset = offset;
            cursorRoll = roll;

            while (!PlayerStatus.current.isLoadData)
            {
                yield return null;
            }

            // The prefab is loaded once and cached in a static field; later calls go straight to
            // instantiation or reuse.
            if (cursorPrefab == null)
            {
                AssetBundles.LoadAssetOperation ab = AssetBundles.AssetBundleManager.LoadAssetAsync(279901u, typeof(GameObject));
                if (ab != null)
                {
                    yield return new WaitUntil(ab.IsDone);
                    cursorPrefab = ab.GetAsset<GameObject>();
                    if (cursorPrefab == null)
                    {
                        yield break;
                    }
                }
            }
            // Only one cursor object exists, so a repeat call just retargets it. SetupCanvas has
            // to run first because the cursor is parented to tutorialCanvas.
            if (cursorRect == null)
            {
                SetupCanvas();

                GameObject newObject = MonoBehaviour.Instantiate(cursorPrefab,
                    tutorialCanvas.transform);
                cursorRect = newObject.GetComponent<RectTransform>();
            }

            // Positions the cursor at once instead of leaving it at the prefab's default until the
            // next UpdateUI.
            UpdateCursor();
        }

        /// <summary>
        /// カーソル更新
        /// </summary>
        private void UpdateCursor()
        {
            // Does nothing until SetCursor has both created the cursor and set a target, and again
            // after DeleteCursor clears them.
            if (cursorRect == null || cursorTarget == null)
            {
                return;
            }

            // cursorRoll is applied as the Z rotation value after the cursor is moved onto the
            // target.
            SetUIPos(cursorRect, cursorTarget, cursorOffset);
            TBtransform.SetRotationXYZ(cursorRect, 0f, 0f, cursorRoll);

            // The cursor mirrors the target's own activeSelf, so hiding the target object hides
            // the cursor on the next update and showing it again brings the cursor back.
            cursorRect.gameObject.SetActive(cursorTarget.gameObject.activeSelf);
        }

        /// <summary>
        /// カーソル削除
        /// </summary>
        public void DeleteCursor()
        {
            if (cursorRect != null)
            {
                MonoBehaviour.Destroy(cursorRect.gameObject);
                cursorRect = null;
                cursorTarget = null;
            }
            // DeleteCanvas leaves the canvas in place while a text log or another piece it checks
            // is still set, so removing only the cursor may keep the canvas alive.
            DeleteCanvas();
        }

        /// <summary>
        /// テキストログ
        /// </summary>
        /// <param name="messageId">文章ID</param>
        /// <param name="podTarget">出現ポジション</param>
        /// <param name="offset">縦位置の割合</param>
        /// <returns>コルーチン</returns>
        public IEnumerator TextLog(uint messageId, RectTransform podTarget, float offset)
        {
            // Nothing is loaded or shown until player data has finished loading; the coroutine
            // polls once per frame.
            while (!PlayerStatus.current.isLoadData)
            {
                yield return null;
            }

            // Same load-once caching as the cursor prefab, with its own asset ID.
            if (textLogPrefab == null)
            {
                AssetBundles.LoadAssetOperation ab = AssetBundles.AssetBundleManager.LoadAssetAsync(800700u, typeof(GameObject));
                if (ab != null)
                {
                    yield return new WaitUntil(ab.IsDone);
                    textLogPrefab = ab.GetAsset<GameObject>();
                    if (textLogPrefab == null)
                    {
                        yield break;
                    }
                }
            }
            // A single text log object is reused, so a later call replaces the text shown in the
            // existing log instead of stacking a second one.
            if (textLogRect == null)
            {
                SetupCanvas();

                GameObject newObject = MonoBehaviour.Instantiate(textLogPrefab,
                    tutorialCanvas.transform);
                textLogRect = newObject.GetComponent<RectTransform>();
            }

            // A messageId of 0 skips the lookup and passes null text to SetTalkText.
            string text = (messageId != 0) ? Message.MessageManager.Instance.GetMessage(messageId) : null;
            SetTalkText(textLogRect, text);

            if (textLogRect != null)
            {
                // Anchors and position are applied one frame after the text is set. The log is
                // anchored at the bottom centre with a centred pivot, and offset is a fraction of
                // the 720-unit reference height: offset 0.25 gives anchoredPosition y = 0.25 × 720
                // = 180, putting the log's centre 180 units above the bottom edge.
                yield return null;

                textLogRect.anchorMax = new Vector2(0.5f, 0f);
                textLogRect.anchorMin = new Vector2(0.5f, 0f);
                textLogRect.pivot = new Vector2(0.5f, 0.5f);
                textLogRect.anchoredPosition = new Vector3(0f, offset * CANVAS_H);
            }
        }

        /// <summary>
        /// テキストログ
        /// </summary>
        public void DeleteTextLog()
        {
            if (textLogRect != null)
            {
                MonoBehaviour.Destroy(textLogRect.gameObject);
                textLogRect = null;
            }
            // Canvas removal follows the same rule as in DeleteCursor and depends on what else is
            // still present.
            DeleteCanvas();
        }

        /// <summary>
        /// キャラ会話更新
        /// </summary>
        private void UpdateCharaTalk()
        {
            // The timer only runs while a speech log exists and no character model is loading, so
            // loading time is not counted against trigger or voice wait times.
            if (textLogCharaRect == null)
            {
                return;
            }

            if (IsLoadingCharaModel())
            {
                return;
            }

            // Accumulates frame time since the last reset in CharaTalkLog or the new-line
            // callback. At 60 fps each step adds about 0.0167 s, so a waitTime of 1.5 is reached
            // after roughly 90 UpdateUI calls.
            textLogCharaTimeCount += Time.deltaTime;
        }

        /// <summary>
        /// キャラ会話
        /// </summary>
        /// <param name="messageId">文章ID</param>
        /// <param name="charaNameId">キャラ名ID</param>
        /// <param name="voiceId">ボイスID</param>
        /// <param name="voiceWaitTime">ボイス再生までの待ち時間</param>
        /// <returns>コルーチン</returns>
        public IEnumerator CharaTalkLog(uint messageId, uint charaNameId, int voiceId, float voiceWaitTime)
        {
            // As in TextLog, waits for player data before anything else.
            while (!PlayerStatus.current.isLoadData)
            {
                yield return null;
            }

            if (textLogCharaPrefab == null)
            {
                // Same load-once caching with the speech log's own asset ID.
                AssetBundles.LoadAssetOperation ab = AssetBundles.AssetBundleManager.LoadAssetAsync(800701u, typeof(GameObject));
                if (ab != null)
                {
                    yield return new WaitUntil(ab.IsDone);
                    textLogCharaPrefab = ab.GetAsset<GameObject>();
                    if (textLogCharaPrefab == null)
                    {
                        yield break;
                    }
                }
            }
            // Created once and anchored at the bottom centre with a bottom pivot, so its lower
            // edge sits on the bottom of the canvas; later calls only change its text.
            if (textLogCharaRect == null)
            {
                SetupCanvas();

                GameObject newObject = MonoBehaviour.Instantiate(textLogCharaPrefab,
                    tutorialCanvas.transform);
                textLogCharaRect = newObject.GetComponent<RectTransform>();
                if (textLogCharaRect != null)
                {
                    textLogCharaRect.anchorMax = new Vector2(0.5f, 0f);
                    textLogCharaRect.anchorMin = new Vector2(0.5f, 0f);
                    textLogCharaRect.pivot = new Vector2(0.5f, 0f);
                    textLogCharaRect.anchoredPosition = Vector3.zero;
                }
                TalkLog talkLog = newObject.GetComponent<TalkLog>();
                if (talkLog != null)
                {
                    // Registered only when the object is created, so each speech log object
                    // carries one callback. When TalkLog starts a new line the callback sets the
                    // second-line flag and restarts the timer, so second-line trigger times and a
                    // pending voice wait count from that moment.
                    talkLog.newLineAction.Add(() =>
                    {
                        textLogCharaSecondLine = true;
                        textLogCharaTimeCount = 0f;
                    });
                }
            }

            // Any voice still playing from a previous line is stopped before the next one is
            // loaded.
            Sound.SoundManager.StopVoice();

            if (voiceId != 0)
            {
                // The coroutine yields whatever SoundManager.Load returns for the voice's group,
                // so the text is not shown until that step finishes.
                yield return Sound.SoundManager.Load(DBaccessor.DB.Instance.SoundVoice.get_group(voiceId));
            }

            // Reset after voice loading and before the text is shown, so CharaModel's first-line
            // wait times are measured from roughly when this line appears. The timer also stays
            // still while the next loop waits for models.
            textLogCharaSecondLine = false;
            textLogCharaTimeCount = 0f;
            while (IsLoadingCharaModel())
            {
                yield return null;
            }

            // A zero message or name ID yields null for that field.
            string text = (messageId != 0) ? Message.MessageManager.Instance.GetMessage(messageId) : null;
            string charaName = (charaNameId != 0) ? Message.MessageManager.Instance.GetMessage(charaNameId) : null;
            SetTalkText(textLogCharaRect, text, charaName);

            // The voice starts once the timer reaches voiceWaitTime: with 0.8 it plays after about
            // 0.8 s of UpdateUI-accumulated time, and with 0 or less it plays on the first check.
            // If the new-line callback fires first, the timer returns to 0 and the wait starts
            // over.
            if (voiceId != 0)
            {
                while (textLogCharaTimeCount < voiceWaitTime)
                {
                    yield return null;
                }

                Sound.SoundManager.PlayVoice(DBaccessor.DB.Instance.SoundVoice.get_group(voiceId),
                                             DBaccessor.DB.Instance.SoundVoice.get_fileName(voiceId));
            }
        }

        /// <summary>
        /// テキストログ
        /// </summary>
        public void DeleteCharaTalkLog()
        {
            // Destroys only the speech log object and does not call DeleteCanvas. Once it is gone,
            // UpdateCharaTalk stops advancing the timer, so any CharaModel wait still running on
            // it stops progressing.
            if (textLogCharaRect != null)
            {
                MonoBehaviour.Destroy(textLogCharaRect.gameObject);
                textLogCharaRect = null;
            }
        }

        /// <summary>
        /// テキストログ
        /// </summary>
        public void EndCharaTalkLog()
        {
            // The voice is stopped even when there is no speech log; the TalkLog display is ended
            // only when one exists.
            Sound.SoundManager.StopVoice();

            TalkLog talkLog = (textLogCharaRect != null) ? textLogCharaRect.GetComponent<TalkLog>() : null;
            if (talkLog != null)
            {
                talkLog.EndDisplay();
            }
        }

        /// <summary>
        /// テキストログが終わったか
        /// </summary>
        /// <returns></returns>
        public bool IsEndCharaTalkLog()
        {
            // Returns true when there is no speech log or it has no TalkLog, and also while its
            // window animation is unfinished or it is still being displayed. It returns false only
            // when a TalkLog exists, IsEndWindowAnime is true and IsBeingDisplayed is false.
            TalkLog talkLog = (textLogCharaRect != null) ? textLogCharaRect.GetComponent<TalkLog>() : null;
            return (talkLog != null) ? !talkLog.IsEndWindowAnime() || talkLog.IsBeingDisplayed() : true;
        }

        /// <summary>
        /// キャラ生成
        /// </summary>
        public IEnumerator CharaModel(uint tableId, int index, Vector2 charaPos, uint charaId)
        {
            // Waits for player data like the UI coroutines.
            while (!PlayerStatus.current.isLoadData)
            {
                yield return null;
            }
            // The camera is cached once here. SetCharaPos needs it, so it has to be set before
            // GetChara positions anything.
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            // リソース
            if (charaControlList == null)
            {
                // The list is created lazily on the first CharaModel call.
                charaControlList = new List<CharaModelData>();
            }

            // キャラ生成
            CharaModelData data = GetChara(index, charaPos, charaId);

            // Waits until every listed character, not just this one, reports that loading has
            // ended.
            while (IsLoadingCharaModel())
            {
                yield return null;
            }

            // 発言開始
            TriggerData trigger = GetFirstLineStartTrigger(tableId, index);
            // The first-line start trigger fires when the timer reaches its waitTime, unless the
            // new-line callback arrives first, in which case it is dropped. With waitTime 1.5 it
            // fires about 1.5 s after the line's timer starts.
            if (trigger != null)
            {
                while (!textLogCharaSecondLine && textLogCharaTimeCount < trigger.waitTime)
                {
                    yield return null;
                }

                if (!textLogCharaSecondLine)
                {
                    CharaAction(data.chara, GetFirstLineStartTrigger(tableId, index));
                }
            }
            // 発言中
            trigger = GetFirstLineMiddleTrigger(tableId, index);
            // The middle trigger follows the same rule but is checked only after the start step,
            // so a middle waitTime at or below the start's fires right after it.
            if (trigger != null)
            {
                while (!textLogCharaSecondLine && textLogCharaTimeCount < trigger.waitTime)
                {
                    yield return null;
                }

                if (!textLogCharaSecondLine)
                {
                    CharaAction(data.chara, trigger);
                }
            }

            // もし２行目じゃなかったら止まっている
            while (!textLogCharaSecondLine)
            {
                yield return null;
            }

            // 発言開始
            trigger = GetSecondLineStartTrigger(tableId, index);
            // Execution reaches this point only after the new-line callback has set the flag and
            // reset the timer, so second-line waitTimes count from the start of the second line,
            // and these triggers fire whatever happens next. A talk that never reaches a second
            // line leaves this coroutine waiting at the loop above.
            if (trigger != null)
            {
                while (textLogCharaTimeCount < trigger.waitTime)
                {
                    yield return null;
                }

                CharaAction(data.chara, trigger);
            }
            // 発言中
            trigger = GetSecondLineMiddleTrigger(tableId, index);
            // Checked after the second-line start trigger, on the same timer.
            if (trigger != null)
            {
                while (textLogCharaTimeCount < trigger.waitTime)
                {
                    yield return null;
                }

                CharaAction(data.chara, trigger);
            }
        }

        /// <summary>
        /// キャラ取得
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="charaPos">表示位置</param>
        /// <param name="charaId">キャラID</param>
        /// <returns>キャラコントローラー</returns>
        private CharaModelData GetChara(int index, Vector2 charaPos, uint charaId)
        {
            // Matches by currentCharaId, not by index, so asking for the same character at another
            // index moves and re-indexes the existing model instead of creating a duplicate.
            CharaModelData data = charaControlList.Find(a => a.chara != null && a.chara.currentCharaId == charaId);
            if (data == null)
            {
                data = new CharaModelData();
                data.index = index;
                charaControlList.Add(data);

                // "D2" pads the ID to at least two digits: charaId 7 gives "TutorialChara_07".
                var charaObject = new GameObject("TutorialChara_" + charaId.ToString("D2"));
                MonoBehaviour.DontDestroyOnLoad(charaObject);
                data.chara = charaObject.AddComponent<Talk3DCharaControl>();
                data.chara.headerOffset = false;
                // Positioning is deferred to the load-completion callback, using the index and
                // charaPos captured at creation time.
                data.chara.SetCharacter(charaId, DBaccessor.DB.Instance.CharacterInfo.get_default_costume_body(charaId),
                                        DBaccessor.DB.Instance.CharacterInfo.get_default_costume_hair(charaId), () =>
                                        {
                                            // ロード終了時のコールバック
                                            SetCharaPos(index, charaPos, charaObject.transform);
                                        });
            }
            else
            {
                // A reused character is positioned immediately and reactivated, since
                // DeleteCharaModel only hides models.
                SetCharaPos(index, charaPos, data.chara.transform);
                data.index = index;
                data.chara.gameObject.SetActive(true);
            }
            return data;
        }

        /// <summary>
        /// キャラ位置の設定
        /// </summary>
        /// <param name="charaPos">キャラ位置</param>
        /// <param name="target">対象</param>
        private void SetCharaPos(int index, Vector2 charaPos, Transform target)
        {
            // Without the camera cached by CharaModel, the model stays where it is.
            if (target == null || mainCamera == null)
            {
                return;
            }
            // charaPos is a fraction of the screen: (0.5, 0.25) on a 1920×1080 screen becomes
            // pixel (960, 270).
            Ray ray = mainCamera.ScreenPointToRay(new Vector3(charaPos.x * Screen.width, charaPos.y * Screen.height));
            // Each index stands farther along the ray: index 0 is 0.5 units from the camera, index
            // 1 is 0.75 and index 2 is 1.0.
            target.position = ray.GetPoint(CHARA_DISTANCE + (index * CHARA_DISTANCE_OFFSET));
            // Turns the model to face the ray origin, which is the camera position for this ray.
            target.transform.LookAt(ray.origin);
        }

        /// <summary>
        /// キャラアクション
        /// </summary>
        /// <remarks>
        /// 現状は
        /// ・ボディ小モーション
        /// ・ボディ中モーション
        /// ・ボディ大モーション
        /// しか想定していない
        /// </remarks>
        private void CharaAction(Talk3DCharaControl targetChara, TriggerData trigger)
        {
            if (targetChara == null)
            {
                return;
            }
            // All three strings go through as they are, including empty ones; callers in this
            // class pass only triggers that have at least one non-empty string.
            targetChara.SetTriggerAll(trigger.bodyTrigger, trigger.headTrigger, trigger.hairTrigger);
        }

        /// <summary>
        /// キャラアクションのスキップ
        /// </summary>
        /// <param name="charaId">キャラID</param>
        public void SkipCharaAction(uint tableId, int index, uint charaId)
        {
            // Does nothing for a character that is not in the list.
            CharaModelData data = charaControlList.Find(a => a.chara != null && a.chara.currentCharaId == charaId);
            if (data == null)
            {
                return;
            }

            // Merges the four table rows into one trigger. The first non-null row is adopted, and
            // later rows overwrite its non-empty strings; waitTime is overwritten only by rows of
            // the current line. Example: during the first line at timer 0.5, a first-line start
            // row (1.0, body "A") and a second-line middle row (2.0, head "B") merge to waitTime
            // 1.0, body "A", head "B", and timeUpdate becomes true.
            bool timeUpdate = false;
            TriggerData currentTrigger = null;
            ReflectTrigger(ref currentTrigger, GetFirstLineStartTrigger(tableId, index), !textLogCharaSecondLine);
            ReflectTrigger(ref currentTrigger, GetFirstLineMiddleTrigger(tableId, index), !textLogCharaSecondLine);
            timeUpdate = ReflectTrigger(ref currentTrigger, GetSecondLineStartTrigger(tableId, index), textLogCharaSecondLine);
            timeUpdate |= ReflectTrigger(ref currentTrigger, GetSecondLineMiddleTrigger(tableId, index), textLogCharaSecondLine);

            // Skips when the merged wait has not yet been reached (1.0 > 0.5 in the example), or
            // when the first line is still showing and a second-line row exists; otherwise the
            // pose has already been reached and nothing changes.
            if ((currentTrigger != null && currentTrigger.waitTime > textLogCharaTimeCount) || (!textLogCharaSecondLine && timeUpdate))
            {
                SkipCharaAction(data.chara, currentTrigger);
            }
        }

        /// <summary>
        /// キャラアクションのスキップ
        /// </summary>
        /// <param name="targetChara">タゲキャラ</param>
        private void SkipCharaAction(Talk3DCharaControl targetChara, TriggerData trigger)
        {
            if (targetChara == null || trigger == null)
            {
                return;
            }

            // Resetting first makes the merged pose replace whatever animation is in progress
            // instead of layering onto it.
            targetChara.ResetAnimeAll();
            targetChara.SetTriggerAll(trigger.bodyTrigger, trigger.headTrigger, trigger.hairTrigger);
        }

        /// <summary>
        /// キャラ削除
        /// </summary>
        public void DeleteCharaModel(int index = -1)
        {
            // With the default -1 every model is hidden; with 0 or above only entries whose stored
            // index matches are hidden. Models are deactivated, not destroyed, so GetChara can
            // show them again.
            if (charaControlList.IsNullOrEmpty())
            {
                return;
            }

            for (int i = 0; i < charaControlList.Count; ++i)
            {
                if (charaControlList[i] == null)
                {
                    continue;
                }
                else if (0 <= index && index != charaControlList[i].index)
                {
                    continue;
                }

                if (charaControlList[i].chara != null)
                {
                    charaControlList[i].chara.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// キャラロード中か
        /// </summary>
        /// <returns></returns>
        public bool IsLoadingCharaModel()
        {
            // True as soon as any listed character reports IsLoadEnd() as false; null entries and
            // entries without a character are skipped.
            if (charaControlList.IsNullOrEmpty())
            {
                return false;
            }
            for (int i = 0; i < charaControlList.Count; ++i)
            {
                if (charaControlList[i] != null && charaControlList[i].chara != null && charaControlList[i].chara.IsLoadEnd() == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 参照方式の情報の更新
        /// </summary>
        /// <param name="target">参照先</param>
        /// <param name="refrectData">反映するデータ</param>
        /// <param name="timeUpdate">時間更新するか</param>
        /// <returns>反映されたら真</returns>
        private bool ReflectTrigger(ref TriggerData target,
                                    TriggerData refrectData, bool timeUpdate)
        {
            // Returns false and leaves target as it is when there is nothing to merge.
            if (refrectData == null)
            {
                return false;
            }
            else if (target == null)
            {
                // Each Get*Trigger call builds a fresh object, so adopting it by reference and
                // changing it in later merges touches only this temporary.
                target = refrectData;
            }
            else
            {
                if (timeUpdate)
                {
                    // waitTime is taken only when timeUpdate is true, while each trigger string is
                    // replaced only when the incoming one is non-empty, so an empty field never
                    // erases an earlier value.
                    target.waitTime = refrectData.waitTime;
                }
                target.bodyTrigger = (refrectData.bodyTrigger.IsNullOrEmpty()) ? target.bodyTrigger : refrectData.bodyTrigger;
                target.headTrigger = (refrectData.headTrigger.IsNullOrEmpty()) ? target.headTrigger : refrectData.headTrigger;
                target.hairTrigger = (refrectData.hairTrigger.IsNullOrEmpty()) ? target.hairTrigger : refrectData.hairTrigger;
            }

            return true;
        }

        /// <summary>
        /// 初めの一行目にしたトリガーデータ取得
        /// </summary>
        /// <returns>トリガーデータ</returns>
        private TriggerData GetFirstLineStartTrigger(uint tableId, int index)
        {
            // Returns null when all three trigger strings are empty, even if a wait time is set,
            // so such a row counts as no trigger in CharaModel and SkipCharaAction.
            TriggerData buff = new TriggerData();
            buff.waitTime = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_firstLineStartTtime(tableId, index);
            buff.bodyTrigger = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_firstLineStartTrigger_Boby(tableId, index);
            buff.headTrigger = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_firstLineStartTrigger_Head(tableId, index);
            buff.hairTrigger = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_firstLineStartTrigger_Hair(tableId, index);

            return (buff.bodyTrigger.IsNullOrEmpty() && buff.headTrigger.IsNullOrEmpty() && buff.hairTrigger.IsNullOrEmpty()) ? null : buff;
        }

        /// <summary>
        /// 初めの一行目にしたトリガーデータ取得
        /// </summary>
        /// <returns>トリガーデータ</returns>
        private TriggerData GetFirstLineMiddleTrigger(uint tableId, int index)
        {
            // Same construction and null rule as the start trigger, for the middle of the first
            // line.
            TriggerData buff = new TriggerData();
            buff.waitTime = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_firstLineMiddleTtime(tableId, index);
            buff.bodyTrigger = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_firstLineMiddleTrigger_Boby(tableId, index);
            buff.headTrigger = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_firstLineMiddleTrigger_Head(tableId, index);
            buff.hairTrigger = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_firstLineMiddleTrigger_Hair(tableId, index);

            return (buff.bodyTrigger.IsNullOrEmpty() && buff.headTrigger.IsNullOrEmpty() && buff.hairTrigger.IsNullOrEmpty()) ? null : buff;
        }

        /// <summary>
        /// ２行目にしたトリガーデータ取得
        /// </summary>
        /// <returns>トリガーデータ</returns>
        private TriggerData GetSecondLineStartTrigger(uint tableId, int index)
        {
            // Same construction and null rule, read from the second-line start columns.
            TriggerData buff = new TriggerData();
            buff.waitTime = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_secondLineStartTtime(tableId, index);
            buff.bodyTrigger = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_secondLineStartTrigger_Boby(tableId, index);
            buff.headTrigger = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_secondLineStartTrigger_Head(tableId, index);
            buff.hairTrigger = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_secondLineStartTrigger_Hair(tableId, index);

            return (buff.bodyTrigger.IsNullOrEmpty() && buff.headTrigger.IsNullOrEmpty() && buff.hairTrigger.IsNullOrEmpty()) ? null : buff;
        }

        /// <summary>
        /// ２行目にしたトリガーデータ取得
        /// </summary>
        /// <returns>トリガーデータ</returns>
        private TriggerData GetSecondLineMiddleTrigger(uint tableId, int index)
        {
            // Same construction and null rule, read from the second-line middle columns.
            TriggerData buff = new TriggerData();
            buff.waitTime = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_secondLineMiddleTtime(tableId, index);
            buff.bodyTrigger = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_secondLineMiddleTrigger_Boby(tableId, index);
            buff.headTrigger = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_secondLineMiddleTrigger_Head(tableId, index);
            buff.hairTrigger = DBaccessor.DB.Instance.TutorialProgress.get_modelTalk_secondLineMiddleTrigger_Hair(tableId, index);

            return (buff.bodyTrigger.IsNullOrEmpty() && buff.headTrigger.IsNullOrEmpty() && buff.hairTrigger.IsNullOrEmpty()) ? null : buff;
        }

        /// <summary>
        /// 会話文章を設定
        /// </summary>
        /// <param name="target">ログを表示する先</param>
        /// <param name="text">文章</param>
        /// <param name="charaName">キャラ名、会話のキャラ名で固定</param>
        private void SetTalkText(RectTransform target, string text, string charaName = null)
        {
            // A TalkLog component takes priority; CharaTalkBalloon is used only when TalkLog is
            // absent, and a target with neither is left unchanged.
            if (target != null)
            {
                TalkLog talkLog = target.GetComponent<TalkLog>();
                if (talkLog != null)
                {
                    // TextLog calls without a name, so its log receives a null name.
                    talkLog.SetName(charaName);
                    talkLog.SetText(text);
                    talkLog.PlayDisplay(false);
                }
                else
                {
                    // In the balloon path each text field is set only if it exists, and the
                    // fade-in plays only when an animator group exists.
                    CharaTalkBalloon charaTalk = target.GetComponent<CharaTalkBalloon>();
                    if (charaTalk == null)
                    {
                        return;
                    }

                    if (charaTalk.nameText != null)
                    {
                        charaTalk.nameText.text = charaName;
                    }
                    if (charaTalk.talkText != null)
                    {
                        charaTalk.talkText.text = text;
                    }
                    if (charaTalk.animatorGroup != null)
                    {
                        charaTalk.animatorGroup.FadeIn(false);
                    }
                }
            }
        }

        /// <summary>
        /// UIポジションを常に更新
        /// </summary>
        /// <param name="setUI">ポジションを変えたいやつ</param>
        /// <param name="target">目印となるUIパーツ</param>
        /// <param name="offset">目印となるUIパーツからどのくらいずれているか</param>
        private void SetUIPos(RectTransform setUI, RectTransform target, Vector2 offset)
        {
            // mainCameraBuff is set only by SetupCanvas, so nothing moves until the canvas has
            // been created.
            if (setUI == null || target == null || mainCameraBuff == null)
            {
                return;
            }
            // The target's screen-space centre is taken from GetScreenPos.
            Vector2 screenPos = GetScreenPos(target);

            // 3Dモデルとターゲットとのポジションを合わせる
            if (mainCameraBuff != null)
            {
                // The UI is placed in world space at CANVAS_DISTANCE (0.31) along the camera ray
                // through the target's centre. The offset is then added to anchoredPosition in
                // canvas units, so offset (20, -10) shifts the element 20 right and 10 down from
                // that point.
                setUI.position = mainCameraBuff.ScreenPointToRay(screenPos).GetPoint(CANVAS_DISTANCE);
            }
            else
            {
                setUI.anchoredPosition = screenPos;
            }

            // ポジション調整
            setUI.anchoredPosition = new Vector3(setUI.anchoredPosition.x + offset.x,
                                                 setUI.anchoredPosition.y + offset.y);
        }

        /// <summary>
        /// スクリーン画面でのポジションの取得
        /// </summary>
        /// <param name="target">UIのRectTransform</param>
        /// <returns>x(左下くっつけは0で右にスライドすると1)はX軸、y(左下くっつけは0で上にスライドすると1)はY軸</returns>
        private Vector2 GetScreenPos(RectTransform target)
        {
            // A null target yields zero.
            if (target == null)
            {
                return Vector3.zero;
            }

            Vector4 ret = Vector4.zero;
            // GetUIScreenPos fills ret, and the result is the midpoint of x and z and of y and w:
            // x = 100, z = 300, y = 50, w = 150 gives (200, 100).
            GetUIScreenPos(target, ref ret);

            return new Vector2(ret.x + (ret.z - ret.x) / 2f,
                               ret.y + (ret.w - ret.y) / 2f);
        }

        /// <summary>
        /// キャンバス作成
        /// </summary>
        private void SetupCanvas()
        {
            // One canvas is shared by all pieces; only the first call after creation or deletion
            // builds it.
            if (tutorialCanvas != null)
            {
                return;
            }

            GameObject canvasObject = new GameObject("TutorialUICanvas");
            tutorialCanvas = canvasObject.AddComponent<Canvas>();
            // Renders through a camera at sorting order 5001, so it draws above canvases with
            // lower order.
            tutorialCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            tutorialCanvas.sortingOrder = CANVAS_SORTING_ORDER;

            // Falls back to Camera.current when there is no main camera. The chosen camera is
            // changed in place to orthographic, size 0.6, with orthographic transparency sorting,
            // and nothing in this class restores those settings when the canvas is deleted.
            mainCameraBuff = (Camera.main != null) ? Camera.main : Camera.current;
            tutorialCanvas.worldCamera = mainCameraBuff;
            mainCameraBuff.transparencySortMode = TransparencySortMode.Orthographic;
            mainCameraBuff.orthographic = true;
            mainCameraBuff.orthographicSize = CAMERA_SIZE;

            // From the DuelStandbyPod state onward the canvas plane sits just inside the far clip
            // plane (farClipPlane 1000 gives 999.69); before that it sits 0.31 units in front of
            // the camera.
            bool isDuelStandbyPodAnim = TutorialStateControl.tutorialNowState >= TutorialStateControl.TutorialState.DuelStandbyPod;
            tutorialCanvas.planeDistance = isDuelStandbyPodAnim ? mainCameraBuff.farClipPlane - CANVAS_DISTANCE : CANVAS_DISTANCE;
            // GraphicRaycaster lets graphics on this canvas receive pointer events.
            canvasObject.AddComponent<GraphicRaycaster>();

            // UI scales from a 1280×720 reference, so anchoredPosition values used here, such as
            // TextLog's offset × 720, are in reference units.
            CanvasScaler canvasRef = canvasObject.AddComponent<CanvasScaler>();
            canvasRef.referenceResolution = new Vector2(CANVAS_W, CANVAS_H);
            canvasRef.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasRef.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        }

        /// <summary>
        /// キャンバス削除
        /// </summary>
        private void DeleteCanvas()
        {
            // The canvas is kept while the cursor, the text log or the cached speech-log prefab is
            // set, so once that prefab has been loaded the canvas stays until ReleaseResource
            // clears it and a later delete call runs.
            if (tutorialCanvas == null
                || cursorRect != null
                || textLogRect != null
                || textLogCharaPrefab != null)
            {
                return;
            }

            // Clearing the field lets the next SetupCanvas build a new canvas and pick up the
            // camera again.
            MonoBehaviour.Destroy(tutorialCanvas.gameObject);
            tutorialCanvas = null;
        }

        /// <summary>
        /// キャラの会話データクラス
        /// </summary>
        private class CharaModelData
        {
            // 会話キャラ
            public Talk3DCharaControl chara;
            // Index
            public int index;
        }

        /// <summary>
        /// トリガー関係の情報
        /// </summary>
        private class TriggerData
        {
            // 待ち時間
            public float waitTime = 0f;
            // 体のトリガー初期化
            public string bodyTrigger = string.Empty;
            // 頭のトリガー初期化
            public string headTrigger = string.Empty;
            // 髪のトリガー初期化
            public string hairTrigger = string.Empty;
        }
    }
}
