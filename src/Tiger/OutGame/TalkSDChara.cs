/*
 * Places and animates a talk-scene character from one talk-script row at a time. SetStartData
 * loads the base and back sprites in a setup coroutine. That coroutine, like SetNextData, stops
 * any running work and then starts a chain of steps. MovePos slides the character between its
 * previous and next screen fractions. ChangeSprite swaps in a preloaded sprite partway through an
 * animation and shows the emotion effect. SetMotion plays the row's motion after a wait. The prev*
 * and next* fields hold the state of the last row and the current row, and the timed waits share
 * executionTime, which FixedUpdate advances.
 */
using Sound;
using UniRx;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DBaccessor;

namespace Tiger.OutGame
{
    /// <summary>
    /// キャラクタ制御 ※スクリプトトスクリプトレポート用の制御
    /// </summary>
    public class TalkSDChara : MonoBehaviour
	{
        /// <summary>
        /// Emotion ids from the data are offset by Dummy. PlayEmotion subtracts 3000 to index
        /// emotions, so id 3002 turns on emotions[2].
        /// </summary>
        public enum Emotion
        {
            Non,                        //無し
            Dummy   = 3000,
        }

        /// <summary>
        /// イン＆アウト動作指定
        /// </summary>
        public enum InOut
        {
            Non,
            In_Left    = 2000,
            In_Right,
            In_Under,
            In_Top,
            Out_Left,
            Out_Right,
            Out_Under,
            Out_Top,
        }

        /// <summary>
        /// モーション
        /// </summary>
        public enum Motion
        {
            Non,
            Hop         = 1000,
        }
        /// <summary>
        /// スポットライト動作指定
        /// </summary>
        public enum Spotlight
        {
            Default     = 0,
            On          = 4000,
            Off         = 4001,
        }

        [Space]
        // キャラクタの初期位置（左）
        public float leftOutPos = -0.2f;
        // キャラクタの初期位置（右）
        public float rightOutPos = 1.2f;
        // キャラクタの初期位置（下）
        public float underOutPos = -0.6f;
        // キャラクタの終了位置（上）
        public float topOutPos = 1.3f;

        // 画像変更
        public float spriteChangeRate = 0.5f;

        // モーションが重なった時にランダムで開始する
        public float motionRandomDelay = 0.3f;

        // 搖動時間設定
        public int inOutSwingMin = 1;
        /// <summary>
        /// Random.Range with ints excludes the maximum, so MovePos adds one. With 1 and 2, the
        /// swing is 0.5 or 1.0 sine cycles, each of inOutSwingRange reference units sideways.
        /// </summary>
        public int inOutSwingMax = 2;
        public float inOutSwingRange = 25.0f;

        public UnityEngine.UI.CanvasScaler canvasScaler = null;             // キャラクタの座標計算用スケーラ
        public UnityEngine.UI.Image charaImage = null;                      // キャラクタの直描きイメージ
        public UnityEngine.UI.Image backCharaImage = null;                  // キャラクタの背景描きイメージ
        public CompositeAnimator emotionStageAnime = null;                  // エフェクトのアニメーション
        public GameObject[] emotions;                                       // キャラクタのエフェクト(喜怒哀楽の感情表現用)
        public GameObject spotlightObj = null;                              // スポットライト用オブジェクト
        private uint prevResId = 0;                                         // 前回のキャラ画像ID保存用メンバ変数
        private uint nextResId = 0;                                         // 今回のキャラ画像ID保存用メンバ変数
        private float prevPos = 0.0f;                                       // 前回の画像位置保存用メンバ変数
        private float nextPos = 0.0f;                                       // 今回の画像位置保存用メンバ変数
        private uint motion = 0;                                            // 動作データ保存用メンバ変数
        private uint nextEmotion = 0;                                       // 表情データ保存用メンバ変数
        private uint prevEmotion = 0;                                       // 前回の表情データ保存用メンバ変数
        /// <summary>
        /// Non-null while the setup coroutine runs. While set, SetStartData is ignored and MovePos
        /// waits.
        /// </summary>
        private System.IDisposable setupCoroutine = null;                   // セットアップ用変数     
        private System.IDisposable charaImageCoroutine = null;              // 画像ロード用変数
        private Coroutine moveCoroutine = null;                             // 移動制御用変数
        private Coroutine imageCoroutine = null;                            // 画像制御用変数
        private Coroutine motionCoroutine = null;                           // モーション制御用変数

        private CompositeAnimator[] motionList = null;                      // キャラクタの動作情報取得用変数

        /// <summary>
        /// Shared by the random delay in MovePos, the move duration and the wait in SetMotion.
        /// These run one after another in the chain, never together.
        /// </summary>
        private float executionTime = 0.0f;                                 // 各実行力シンの時間
        private float executionTimeCount = 0.0f;                            // 各実行力シンの時間経過管理
        private RectTransform myRect = null;                                // 自分の位置情報を保持する変数
        private TalkSpotlight spotlight = null;                             // スポットライト制御変数
        private Sprite spriteBuff = null;                                   // 画像切替用バッファ

        private uint playTableId = 0;                                       // データテーブルID保持用変数
        private int playCharaIndex = 0;                                     // キャラ配列保持用変数


        public uint charaId {get; protected set;}
        public InOut inOut { get; protected set;} = InOut.Non;                    // キャラクタのイン＆アウト情報
        public bool outFlag { get; protected set;} = false;                       // アウト時にposが変わらないので対策

        // 次に表示するセットへ記憶を移動
        public void PrepareSetDat()
		{
			//イン、アウトの変更
			prevPos = nextPos;
			prevResId = nextResId;
            prevEmotion = nextEmotion;
            outFlag = true;
            // Chooses the exit side from the position: below 0.5 leaves to leftOutPos, otherwise
            // to rightOutPos. For example, a prevPos of 0.3 gives -0.2.
            nextPos = (prevPos < 0.5f) ? leftOutPos : rightOutPos;
		}
        public bool IsEndSetup()
        {
            return (setupCoroutine == null);
        }
        public bool IsPlay()
        {
            // True while any step of the move, sprite and motion chain is running. Each step
            // clears its own field when it finishes.
            return (moveCoroutine != null || imageCoroutine != null || motionCoroutine != null);
        }
        public void SetStartData(uint tableId, int index, TalkSpotlight setSpotlight)
        {
            if(setupCoroutine != null)
            {
                return;
            }
            spotlight = setSpotlight;
            Debug.AssertFormat(DBaccessor.DB.Instance.TalkScriptInfo.CharaData_CharaId(tableId, index) != 0, "必須情報不足 table=" + tableId + " index=" + index + " CharaId = 0");

            charaId = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_CharaId(tableId, index);
            prevPos = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_Pos(tableId, index);
            // The first entry starts just off screen on the side nearer its data position, so 0.7
            // starts at 1.2 and slides in.
            prevPos = (prevPos < 0.5f) ? leftOutPos : rightOutPos;

            inOut = (InOut)InOut.Non;
            motion = 0;
            motionList = gameObject.GetComponentsInChildren<CompositeAnimator>();

            // セットアッププロセスを実行
            setupCoroutine = Observable.FromCoroutine(_ => StartSetup(tableId, index))
            .Subscribe(_ =>
            {
            	// Runs when StartSetup completes, which makes IsEndSetup return true.
            	setupCoroutine = null;
            	return;
            }).AddTo(this);
            return;
        }

        IEnumerator StartSetup(uint tableId, int index)
        {
            // Kept hidden until both sprites are loaded. If the row has no ResId, the character
            // table's base image is used.
            gameObject.SetActive(false);
            uint imageId = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_ResId(tableId, index);
            if (imageId == 0)
            {
                imageId = GetCharaBaseSDImege(charaId);
            }
            bool loadEnd = false;
            yield return Observable.FromCoroutine(_ => CharaImageSet(imageId, charaImage))
            .Subscribe(_ =>
            {
				loadEnd = true;
				return;
			}).AddTo(this);

            // 読み込みが終了するまで待機
            while (loadEnd == false)
            {
                yield return null;
            }

            loadEnd = false;
            yield return Observable.FromCoroutine(_ => CharaImageSet(GetCharaBackSDImege(charaId),backCharaImage))
			.Subscribe(_ =>
			{
				loadEnd = true;
				return;
			}).AddTo(this);

			// 読み込みが終了するまで待機
			while (loadEnd == false)
			{
				yield return null;
			}

            // 読み込んだキャラ画像IDを記録する
            prevResId = imageId;
            nextResId = 0;
            gameObject.SetActive(true);

			nextPos = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_Pos(tableId, index);
            nextEmotion = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_Emotion(tableId, index);
            inOut = (InOut)DBaccessor.DB.Instance.TalkScriptInfo.CharaData_InOut(tableId, index);
            outFlag = false;

            // X座標を変更する。
            StopCoroutine();
            // Starts the move for this row while setupCoroutine is still set, so MovePos waits
            // until this coroutine has completed.
            StartStateCoroutine(tableId, index);
        }
        IEnumerator CharaImageSet(uint resId, Image target)
        {
            // When the id is 0, the target is missing or no load operation exists, the coroutine
            // ends without a sprite. That still completes it, so the waits in StartSetup end.
            if(resId != 0 && target != null)
            {
                var ab = LoadAssetAsync(resId, typeof(Sprite));
                if (null != ab)
                {
                    yield return new WaitUntil(ab.IsDone);
                    SetSprite(ref target, ref ab, nextResId);
                }
            }
        }

        public void SetNextData(uint tableId, int index)
        {
			//イン、アウトの変更
            updatePos(1.0f);
			nextPos = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_Pos(tableId, index);
			nextResId = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_ResId(tableId, index);
			nextEmotion = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_Emotion(tableId, index);
            inOut = (InOut)DBaccessor.DB.Instance.TalkScriptInfo.CharaData_InOut(tableId, index);
            outFlag = false;

            // X座標を変更する。
            StopCoroutine();
            // The new sprite is loaded into spriteBuff only when it differs from the shown one.
            // ChangeSprite waits while charaImageCoroutine is set.
            if (nextResId != 0 && nextResId != prevResId)
            {
                charaImageCoroutine = Observable.FromCoroutine(_ => LoadSpriteBuff()).Subscribe(_ =>
                {
                	charaImageCoroutine = null;
                	return;
                }).AddTo(this);
            }
            StartStateCoroutine(tableId, index);
        }

        private void StopCoroutine()
		{
            // playTableId and playCharaIndex still name the previous row here, because
            // StartStateCoroutine runs only after this method.
            if (moveCoroutine != null)
            {
                uint motionId = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_MoveMotion(playTableId, playCharaIndex);
                if (motionId != 0)
                {
                    StopMotion(motionId);
                }
            }
            if (IsPlayMotion(prevEmotion) == false)
            {
                // ※SE再発火防止
                PlayEmotion(prevEmotion, false);
            }
            StopFunc(ref moveCoroutine);
			StopFunc(ref imageCoroutine);
            StopFunc(ref motionCoroutine);
            // The emotion effects are kept when the next row repeats the same emotion, so that
            // effect continues without restarting.
            if (nextEmotion == 0 || nextEmotion != prevEmotion)
            {
                StopAllEmotion();
            }
            if (charaImageCoroutine != null)
            {
                // Cancels a pending sprite load, so a swap for an older row cannot happen.
                charaImageCoroutine.Dispose();
                charaImageCoroutine = null;
            }
        }
		private void StartStateCoroutine(uint tableId, int index)
		{
            // Must be set first, because StartMove and SetSpotlightData read the row from these
            // fields.
            playTableId = tableId;
            playCharaIndex = index;
            StartMove();
            SetSpotlightData();
        }

        IEnumerator LoadSpriteBuff()
        {
			var ab = LoadAssetAsync(nextResId, typeof(Sprite));
            if (null != ab)
            {
                yield return new WaitUntil(ab.IsDone);
                var chara = ab.GetAsset<Sprite>();
                // On failure spriteBuff is left as it was. After a swap it is null, so
                // ChangeSprite then skips the swap.
                if (null == chara)
                {
                    string fileName = DBaccessor.DB.Instance.ResourceFiles.fileName(nextResId);
                    TigerLog.LogWarning(typeof(Sprite) + " load failed: " + fileName);
                    yield break;
                }
                spriteBuff = chara;
            }
        }

        private void FixedUpdate()
		{
			// In FixedUpdate, Time.deltaTime is the fixed step. The count is capped at
			// executionTime, so waits compare against an exact value.
			if (executionTimeCount < executionTime)
			{
				executionTimeCount += Time.deltaTime;
				if (executionTimeCount >= executionTime)
				{
                    executionTimeCount = executionTime;
                }
			}
		}

        private void StopFunc(ref Coroutine target)
        {
            if(target != null)
            {
                StopCoroutine(target);
                target = null;
            }
        }
        private void SetSpotlightData()
        {
            if(spotlight == null)
            {
                return;
            }
            TalkSDChara.Spotlight spot = GetSpotlight(playTableId, playCharaIndex);
            if (spot == TalkSDChara.Spotlight.On)
            {
                spotlight.SetSpotlight(this);
            }
            else if (spot == TalkSDChara.Spotlight.Off)
            {
                spotlight.RemoveSpotlight(this);
            }
        }
        private void StartMove()
        {
            // The move motion starts from a reset state. updatePos(0) puts the character at its
            // start position at once, before the coroutine's first frame.
            uint setMotion = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_MoveMotion(playTableId, playCharaIndex);
            if (setMotion != 0)
            {
                ResetAllMotion();
                PlayMotion(setMotion);
            }
            updatePos(0);
            moveCoroutine = StartCoroutine(MovePos(setMotion != 0));
        }
		IEnumerator MovePos(bool motionStop)
		{
            while (IsEndSetup() == false)
            {
                yield return null;
            }

            // モーションの偏りを防ぐ
            executionTime = Random.Range(0, motionRandomDelay);
            executionTimeCount = 0;
            while (executionTimeCount < executionTime)
            {
                yield return null;
            }

            // データテーブルから実行時間を取得する
            executionTime = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_MoveTiem(playTableId, playCharaIndex);
			executionTimeCount = 0;

            // 搖動時間設定
            float swingNum = 0.5f * Random.Range(inOutSwingMin, inOutSwingMax + 1);

            // The rate is count divided by duration, so a count of 0.25 in a 0.5 s move places the
            // character halfway. A duration of 0 skips the loop, and the final updatePos(1.0f)
            // snaps it into place.
            while (executionTimeCount < executionTime)
			{
				updatePos(executionTimeCount / executionTime, swingNum);
                yield return null;
			}
			updatePos(1.0f);
            if (motionStop)
            {
                ResetAllMotion();
            }
			// Cleared before the next step starts, so IsPlay stays true through the change-over.
			moveCoroutine = null;
            StartChangeSprite();
        }
        public void updatePos(float nowTimeRate, float setSwingNum = 0.0f)
        {
            // Only values above 1 are clamped. The position is prev + (next - prev) * rate, so
            // going from -0.2 to 0.3 at rate 0.5 gives 0.05, which is 50 units for a reference
            // width of 1000.
            nowTimeRate = nowTimeRate > 1.0f ? 1.0f : nowTimeRate;
            if (myRect == null)
            {
                myRect = gameObject.GetComponent<RectTransform>();
            }

            float prev = GetPrevPos();
            float next = GetNextPos();
            float nowPos = prev + (next - prev) * nowTimeRate;
            Vector2 pos = Vector2.zero;
            // インとアウトのアップンダウンの場合は対象を変更する。
            if (inOut == InOut.In_Under || inOut == InOut.Out_Under || inOut == InOut.In_Top || inOut == InOut.Out_Top)
            {
                // For vertical entries and exits, x stays at nextPos and only y moves. At rate
                // 0.25 with one swing cycle, the sine term is 1, so x shifts by the full
                // inOutSwingRange.
                pos.x = canvasScaler.referenceResolution.x * nextPos;
                pos.y = canvasScaler.referenceResolution.y * nowPos;
                // インとアウトのアップンダウンの場合の搖動対応
                if (0 < setSwingNum)
                {
                    pos.x += inOutSwingRange * Mathf.Sin(2.0f * Mathf.PI * (nowTimeRate * setSwingNum));
                }
            }
            else
            {
                pos.x = canvasScaler.referenceResolution.x * nowPos;
                pos.y = myRect.anchoredPosition.y;
            }

            // Positions above are fractions measured from the left edge, while anchoredPosition is
            // relative to the anchor. With anchorMin.x 0.5, width 1000 and position 0.3, the
            // result is 300 - 500 = -200.
            pos.x -= myRect.anchorMin.x * canvasScaler.referenceResolution.x;
            myRect.anchoredPosition = pos;
        }
        /// <summary>
        /// In_* entries start at their off-screen edge. Vertical exits start at 0. Every other case
        /// starts from prevPos.
        /// </summary>
        float GetPrevPos()
        {
            if (inOut == InOut.In_Left)
            {
                return leftOutPos;
            }
            else if (inOut == InOut.In_Right)
            {
                return rightOutPos;
            }
            else if (inOut == InOut.In_Under)
            {
                return underOutPos;
            }
            else if (inOut == InOut.In_Top)
            {
                return topOutPos;
            }
            else if (inOut == InOut.Out_Top || inOut == InOut.Out_Under)
            {
                return 0.0f;
            }
            return prevPos;
        }
        /// <summary>
        /// Out_* entries end at their off-screen edge. Vertical entries end at 0. Every other case
        /// ends at nextPos.
        /// </summary>
        float GetNextPos()
        {
            if (inOut == InOut.Out_Left)
            {
                return leftOutPos;
            }
            else if (inOut == InOut.Out_Right)
            {
                return rightOutPos;
            }
            else if (inOut == InOut.Out_Under)
            {
                return underOutPos;
            }
            else if (inOut == InOut.Out_Top)
            {
                return topOutPos;
            }
            else if (inOut == InOut.In_Top || inOut == InOut.In_Under)
            {
                return 0.0f;
            }
            return nextPos;
        }

        private void StartChangeSprite()
        {
			uint setEmotion = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_Emotion(playTableId, playCharaIndex);

            imageCoroutine = StartCoroutine(ChangeSprite(setEmotion));
        }
        IEnumerator ChangeSprite(uint setEmotion)
		{
			// For a new sprite: play the swap motion until its seek reaches spriteChangeRate,
			// freeze it there, wait for the load, swap the sprite, then resume from that same
			// point. Without a sprite, only the emotion effect is shown.
			if (charaImage != null && 0 < nextResId)
			{
				ResetAllMotion();
				PlayMotion(1006);
				PlayStartEmotionAnime(0);
				while (GetSeekMotion(1006) < spriteChangeRate)
				{
					yield return null;
				}
				StopMotion(1006, spriteChangeRate);
				StopStartEmotionAnime(spriteChangeRate);
				while (charaImageCoroutine != null)
				{
					yield return null;
				}
				// Nothing is swapped if the id matches the shown sprite or the load failed, but
				// the motion still resumes.
				if (nextResId != prevResId && spriteBuff != null && charaImage != null)
				{
					charaImage.sprite = spriteBuff;
					spriteBuff = null;
					prevResId = nextResId;
				}
				// ResetAllMotion sets motion to 0. Without that, PlayMotion would ignore the same
				// id it just played.
				ResetAllMotion();
				PlayMotion(1006, spriteChangeRate);
				PlayEmotion(spriteChangeRate);
				while (IsPlayMotion(1006))
				{
					yield return null;
				}
			}
            else
            {
                PlayEmotion(0.5f);
            }

            // Cleared before SetMotion starts, so the steps run one after another.
            imageCoroutine = null;
            StartMotion();
        }
		private void StartMotion()
		{
			motionCoroutine = StartCoroutine(SetMotion());
		}
		IEnumerator SetMotion()
		{
			uint setMotion = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_Motion(playTableId, playCharaIndex);
			// The current motion is kept when the row asks for the same one, and PlayMotion then
			// leaves it running.
			if (motion != setMotion)
			{
				ResetAllMotion();
			}

			// モーションの偏りを防ぐ
			executionTime = DBaccessor.DB.Instance.TalkScriptInfo.CharaData_WaitTime(playTableId, playCharaIndex);
			// A WaitTime of 0 in the data means a random delay is used instead. A motion id of 0
			// plays nothing, and the coroutine ends at once.
			if (executionTime == 0)
			{
				executionTime = Random.Range(0, motionRandomDelay);
			}
			executionTimeCount = 0;
			while (executionTimeCount < executionTime)
			{
				yield return null;
			}
			PlayMotion(setMotion);
			while (IsPlayMotion(setMotion))
			{
				yield return null;
			}
			motionCoroutine = null;
		}
        private void PlayMotion(uint setMotion, float seek = 0)
        {
            // Does nothing for id 0 or for the motion already recorded. Every animator whose group
            // matches the id's TalkDef text is replayed, and motion is updated only if one of them
            // matched.
            if (motionList != null && setMotion != 0 && setMotion != motion)
            {
                string motionStr = DBaccessor.DB.Instance.TalkDef.text(setMotion);
                for (int i = 0; i < motionList.Length; i++)
                {
                    if (motionList[i].group == motionStr)
                    {
                        motionList[i].Replay();
                        motionList[i].Seek = seek;
                        motion = setMotion;
                    }
                }
            }
        }
		private void SeekMotion(uint setMotion, float setSeek)
		{
			if (motionList != null && setMotion != 0)
			{
				string motionStr = DBaccessor.DB.Instance.TalkDef.text(setMotion);
				for (int i = 0; i < motionList.Length; i++)
				{
					if (motionList[i].group == motionStr)
					{
						motionList[i].Seek = setSeek;
					}
				}
			}
		}
        private bool IsPlayMotion(uint setMotion)
        {
            if (motionList != null && setMotion != 0)
            {
                string motionStr = DBaccessor.DB.Instance.TalkDef.text(setMotion);
                for (int i = 0; i < motionList.Length; i++)
                {
                    // Only the first matching animator that is not looping is checked. A group
                    // with only looping animators reports false, so waits on it end at once.
                    if (motionList[i].style != CompositeAnimator.Style.Loop && motionList[i].group == motionStr)
                    {
                        return motionList[i].IsPlaying();
                    }
                }
            }
            return false;
        }
        private float GetSeekMotion(uint setMotion)
        {
            // Returns the seek of the first animator in the group, looping or not, and 0 when none
            // match.
            if (motionList != null && setMotion != 0)
            {
                string motionStr = DBaccessor.DB.Instance.TalkDef.text(setMotion);
                for (int i = 0; i < motionList.Length; i++)
                {
                    if (motionList[i].group == motionStr)
                    {
                        return motionList[i].Seek;
                    }
                }
            }
            return 0.0f;
        }
        private void StopMotion(uint setMotion, float seek = 0.0f)
        {
            if (motionList != null && setMotion != 0)
            {
                string motionStr = DBaccessor.DB.Instance.TalkDef.text(setMotion);
                for (int i = 0; i < motionList.Length; i++)
                {
                    if (motionList[i].group == motionStr)
                    {
                        motionList[i].Seek = seek;
                        motionList[i].Stop();
                    }
                }
            }
        }
        public void ResetAllMotion()
		{
			if (motionList == null)
			{
				return;
			}
            // Inactive or disabled animators are left untouched.
            for (int i = 0; i < motionList.Length; i++)
            {
				if (motionList[i].isActiveAndEnabled)
				{
					motionList[i].Seek = 0.0f;
					motionList[i].Stop();
				}
			}
			motion = 0;
        }
		private void PlayEmotion(float seek, bool playSound = true)
		{
			// An unchanged emotion is skipped here, so its effect, which StopCoroutine left on,
			// keeps playing without replaying its sound.
			if (nextEmotion == 0 || nextEmotion == prevEmotion)
			{
				return;
			}
            if (playSound == true)
            {
                uint seId = DBaccessor.DB.Instance.TalkDef.se(nextEmotion);
                if (0 < seId)
                {
                    SoundManager.PlaySE(seId);
                }
            }
			// Subtracting 3000 turns the emotion id into an index into emotions.
			int index = (int)nextEmotion - (int)Emotion.Dummy;
			emotions[index].SetActive(true);
			PlayStartEmotionAnime(seek);
        }
        public void StopAllEmotion()
        {
            if (emotions == null)
            {
                return;
            }
            for (int i = 0; i < emotions.Length; i++)
            {
                emotions[i].SetActive(false);
            }
            StopStartEmotionAnime();
        }
		private void PlayStartEmotionAnime(float seek)
		{
			if (emotionStageAnime != null)
			{
				emotionStageAnime.Replay();
				emotionStageAnime.Seek = seek;
			}
		}
		private void SeekStartEmotionAnime(float seek)
		{
			if (emotionStageAnime != null)
			{
				emotionStageAnime.Seek = seek;
			}
		}
		private void StopStartEmotionAnime(float seek = 0.0f)
		{
			if (emotionStageAnime != null)
			{
				emotionStageAnime.Seek = seek;
				emotionStageAnime.Stop();
			}
		}

        private AssetBundles.LoadAssetOperation LoadAssetAsync(uint resId, System.Type type)
        {
            // An id of 0 returns null without a warning. A failed request logs the bundle name and
            // returns null.
            if (resId == 0)
            {
                return null;
            }

            var ab = AssetBundles.AssetBundleManager.LoadAssetAsync(resId, type);
            if (null == ab)
            {
                string assetBundleName = DBaccessor.DB.Instance.ResourceFiles.assetBundleName(resId);
				TigerLog.LogWarning(type + " load failed: " + assetBundleName);
            }
            return ab;
        }
        private void SetSprite(ref UnityEngine.UI.Image targetImage, ref AssetBundles.LoadAssetOperation ab, uint resId)
        {
            if (null == ab)
            {
                return;
            }

            // On failure a warning is logged and the image keeps its current sprite.
            var chara = ab.GetAsset<Sprite>();
            if (null == chara)
            {
                string fileName = DBaccessor.DB.Instance.ResourceFiles.fileName(resId);
				TigerLog.LogWarning(typeof(Sprite) + " load failed: " + fileName);
                return;
            }

            targetImage.sprite = chara;
        }
        private uint GetCharaBaseSDImege(uint charaId)
        {
            if(charaId == 0)
            {
                return 0;
            }
            // The first CharacterInfo row with a matching uid supplies the image. If none matches,
            // the TalkDef resource id for the same character is used.
            for (int i = 0; i < DBaccessor.DB.Instance.CharacterInfo.GetSize(); i++)
            {
                var info = DBaccessor.DB.Instance.CharacterInfo.GetData(i);
                if (info.uid == charaId)
                {
                    return info.sd_image;
                }
            }
            return DBaccessor.DB.Instance.TalkDef.resId(charaId);
        }
        private uint GetCharaBackSDImege(uint charaId)
        {
            if (charaId == 0)
            {
                return 0;
            }
            // Same lookup as GetCharaBaseSDImege, but it reads the back image and falls back to
            // TalkDef's backResId.
            for (int i = 0; i < DBaccessor.DB.Instance.CharacterInfo.GetSize(); i++)
            {
                var info = DBaccessor.DB.Instance.CharacterInfo.GetData(i);
                if (info.uid == charaId)
                {
                    return info.sd_back_image;
                }
            }
            return DBaccessor.DB.Instance.TalkDef.backResId(charaId);
        }
        private Spotlight GetSpotlight(uint id, int charaIndex)
        {
            return (Spotlight)DBaccessor.DB.Instance.TalkScriptInfo.CharaData_Spotlight(id, charaIndex);
        }
    }
}
