/*
 * Plays one pooled reaction popup: a caption and an optional number, each drawn in base and
 * overlay layers. GetSettingsUid turns an action and its result into a UI settings uid. Play uses
 * that uid to choose the caption sprites, number colour and scale, then fades the animator group
 * in. When the fade completes, OnFinish reparents the object under its owner and resets it for
 * reuse. SetPosition and Play rely on the RectTransform cached in Start.
 */
using DBaccessor;
using Tiger.OutGame;
using UniRx;
using UnityEngine;
using brivovio;

namespace Tiger.InGame.UI
{
    /// <summary>
    /// アクションに対するリアクションを再生する
    /// </summary>
    public class Reaction : MonoBehaviour
    {
        /// <summary>
        /// Slot 0 of the captions and numbers arrays is the base layer and slot 1 the overlay,
        /// which may be left empty.
        /// </summary>
        private static int BaseIndex = 0;
        private static int OverlayIndex = 1;
        [SerializeField]
        private CompositeAnimatorGroup uiAnimator = null;
        [SerializeField]
        private GameObject captionsParent;
        [SerializeField]
        private GameObject numbersParent;
        [SerializeField, NamedArray("Base", "Overlay")]
        private CaptionView[] captions;
        [SerializeField, NamedArray("Base", "Overlay")]
        private NumbersView[] numbers;

        private RectTransform rect;
        private Transform owner = null;

        /// <summary>
        /// Scales by level; GetScale clamps its digit-based index to this array's bounds, while
        /// forced levels index it directly.
        /// </summary>
        [SerializeField]
        private float[] levelOfScale = new float[5];

        /// <summary>
        /// BattleActionDefのUIDとダメージ結果からリアクションUI用のUIDを取得
        /// </summary>
        /// <param name="actionDefUid">BattleActionDefのUID</param>
        /// <param name="type">ダメージタイプ</param>
        /// <param name="isHit">当たった場合はtrue 当たらなかった場合にはfalse</param>
        /// <returns>UI用のUID</returns>
        public static uint GetSettingsUid(uint actionDefUid, ReactionType type, int amount, bool isHit = true)
        {
            // Misses always map to 7. Otherwise the table value is remapped by type only when it
            // is 1, or is replaced by the clear uid for EffectClear.
            uint settingsUid = DB.Instance.BattleActionDef.get_uiSettings(actionDefUid);

            // 回避の場合は確定で設定が取られる
            if (!isHit)
            {
                settingsUid = 7;
            }
            // 攻撃した場合
            else if (settingsUid == 1)
            {
                switch (type)
                {
                    case ReactionType.Critical:
                        settingsUid = 3;
                        break;
                    case ReactionType.Block:
                        settingsUid = 4;
                        break;
                    case ReactionType.Avoid:
                        settingsUid = 6;
                        break;
                    case ReactionType.Fail:
                        settingsUid = 5;
                        break;
                    case ReactionType.Effective:
                        settingsUid = 8;
                        break;
                    case ReactionType.NotEffective:
                        settingsUid = 9;
                        break;
                    case ReactionType.EffectClear:
                        // EffectClear, and any type not listed, keep uid 1 on this branch.
                        break;
                }
            }
            else if (type == ReactionType.EffectClear)
            {
                settingsUid = DB.Instance.BattleActionDef.get_uiSettingsAtClear(actionDefUid);
            }
            return settingsUid;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(Transform owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// 位置の指定
        /// </summary>
        /// <param name="position">初期ポジション</param>
        /// <param name="screenTransform">ペアとなるスクリーンのトランスフォーム</param>
        public void SetPosition(Vector2 position, RectTransform screenTransform)
        {
            transform.SetParent(screenTransform);
            rect.localPosition = position;
        }

        /// <summary>
        /// リアクションの再生
        /// </summary>
        /// <param name="uiSettingsUid">DBの反応を示すuid</param>
        public void Play(uint uiSettingsUid, int amount)
        {
            // Colour 0 means the settings show no number.
            uint changes = GetNumberColor(uiSettingsUid);
            SetCaptions(uiSettingsUid);
            uint dstDigitNum = 0;

            if (0 == changes)
            {
                //ショートカット
                UnsetNumbers();
            }
            else
            {
                SetNumbers(changes, amount, out dstDigitNum);
            }

            // dstDigitNum stays 0 when no number is drawn, which gives the smallest scale unless a
            // level is forced.
            float toScale = GetScale(uiSettingsUid, dstDigitNum);
            rect.localScale = new Vector3(toScale, toScale, 1f);
            // Completion of the fade-in triggers OnFinish, through a subscription bound to this
            // component by AddTo.
            uiAnimator.Mark();
            // アニメーションを再生させる
            uiAnimator.FadeIn(false).onComplete
                .Subscribe(time =>
                {
                    OnFinish();
                })
                .AddTo(this);
        }

        private void OnFinish()
        {
            // Returns to the owner given in Initialize and resets scale and position, so the next
            // SetPosition starts clean, then hides.
            transform.SetParent(owner);
            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;
            gameObject.SetActive(false);
        }

        private void SetNumbers(uint reactionColorUid, int amount, out uint dstDigitNum)
        {
            // Colour uid 2 also shows the plus sign on both layers.
            bool isPlus = (2 == reactionColorUid);
            numbersParent.SetActive(true);
            // The overlay call, when present, overwrites dstDigitNum, so its digit count is what
            // reaches GetScale.
            numbers[BaseIndex].Set(reactionColorUid, amount, out dstDigitNum, isPlus);
            if (null != numbers[OverlayIndex])
            {
                //Overlay = 7(赤色)決め打ちはExcelのUI用ScriptingSheetに依存している。
                numbers[OverlayIndex].Set(7, amount, out dstDigitNum, isPlus);
            }
        }

        private void UnsetNumbers()
        {
            numbers[BaseIndex].Unset();
            if (null != numbers[OverlayIndex])
            {
                numbers[OverlayIndex].Unset();
            }
            numbersParent.SetActive(false);
        }

        private void SetCaptions(uint uiSettingsUid)
        {
            captionsParent.SetActive(true);
            captions[BaseIndex].Set(uiSettingsUid, false);
            if (null != captions[OverlayIndex])
            {
                captions[OverlayIndex].Set(uiSettingsUid, true);
            }
        }

        private void UnsetCaptions()
        {
            captions[BaseIndex].Unset();
            if (null != captions[OverlayIndex])
            {
                captions[OverlayIndex].Unset();
            }
            captionsParent.SetActive(false);
        }

        /// <summary>
        /// 数値の色の取得
        /// 回復も反応も
        /// </summary>
        private uint GetNumberColor(uint uiSettingsUid)
        {
            return DB.Instance.BattleReactionUISettings.get_numberColor(uiSettingsUid);
        }

        /// <summary>
        /// スケールの取得
        /// </summary>
        private float GetScale(uint uiSettingsUid, uint digitNum)
        {
            // A non-negative table level overrides the digit-based choice.
            sbyte index = DB.Instance.BattleReactionUISettings.get_forceScaleLevel(uiSettingsUid);
            if (0 <= index)
            {
                return levelOfScale[index];
            }

            // Uid 3 bumps the lookup one level up and uid 4 one level down.
            if(uiSettingsUid == 3)
            {
                digitNum++;
            }
            else if (uiSettingsUid == 4)
            {
                digitNum--;
            }

            // Example: 3 digits give index 2, or 3 for uid 3. With 0 digits and uid 4 the uint
            // wraps, the int cast reads -1, and the index clamps to 0.
            index = (sbyte)TBMath.Clamp((int)digitNum - 1, 0, levelOfScale.Length - 1);
            return levelOfScale[index];
        }

        private void Start()
        {
            rect = GetComponent<RectTransform>();
            // Pooled instances start hidden until played.
            this.gameObject.SetActive(false);
        }
    }
}
