/*
 * Plays a card's rarity-up effect, then shows an optional dialog listing new costumes and the
 * extra skill, then moves to the card detail scene. Start takes the before and after cards from
 * PlayerStatus.current.resultCardList when it holds exactly two, gives them to the two card
 * images, and starts a coroutine that polls the effect animator. When the animation ends, or when
 * the skip button is pressed, OnFinish runs. OnFinish lets only one start through. It then starts
 * ShowResult, which fills the dialog through SetResultDialog and waits for it to close. OnResult
 * then stores the upgraded card as the target and loads the detail scene with both cards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using Message;

namespace Tiger.OutGame.CardLimitUp
{
    public class CardRarityUpEffectControl : MonoBehaviour
    {
        public Animator effectAnimator;

        public CardImageControl beforeCard;
        public CardImageControl afterCard;

        public ButtonAdapter skipButton;

        public DialogControl resultDialog;
        public GameObject content;

        public GameObject costumeLabel;
        public CostumeIconControl costumeIconBase;
        public List<CostumeIconControl> costumeIconList;

        public GameObject skillLabel;
        public SkillIconControl skillIconBase;
        public List<SkillIconControl> skillIconList;

        /// <summary>
        /// Set only after OnFinish passes its blocked-screen check, so the skip button and the
        /// animation-end coroutine together start the result at most once.
        /// </summary>
        private bool _isFinish;

        /// <summary>
        /// Static and shared by every instance; they are read by SetResultDialog but not set in
        /// this class. When true, a hair costume icon is added.
        /// </summary>
        public static bool IsNewHair = false;
        /// <summary>
        /// When true, SetResultDialog adds a body costume icon built from the upgraded card.
        /// </summary>
        public static bool IsNewBody = false;

        void Start()
        {
            // Back navigation stays off while the effect plays and is turned on again in OnFinish.
            HeaderControl.SetEnableOnBack(false);

            Debug.Log("CardRarityUpEffectControl: " + PlayerStatus.current.resultCardList.CountOrElse(0));

            skipButton.onClick.AddListener(OnFinish);

            // ベースコピー時は無効化
            costumeIconBase.gameObject.SetActive(false);
            skillIconBase.gameObject.SetActive(false);

            // リザルトが開かれたらコンテンツを再読み込みする
            resultDialog.onOpen.AddListener((_) =>
            {
                // Turning content off and on again in the same call makes everything under it run
                // OnDisable and then OnEnable.
                content.SetActive(false);
                content.SetActive(true);
            });

            // With any other count, neither card image is set and nothing waits on the animator,
            // so only the skip button can reach OnFinish.
            if (PlayerStatus.current.resultCardList.CountOrElse(0) == 2)
            {
                Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1068);

                var before = PlayerStatus.current.resultCardList[0];
                var after = PlayerStatus.current.resultCardList[1];

                beforeCard.card = before;
                afterCard.card = after;

                // EffectのAnimatorは最終フレームで止められているので、再生が終わるか見る
                StartCoroutine(WaitForAnimator(effectAnimator, 0));
            }
            _isFinish = false;
        }

        /// <summary>
        /// Animator.IsInTransition が常にfalseになる不具合があったので
        /// ステートを直接見て監視する
        /// 最終フレームを見る
        /// </summary>
        IEnumerator WaitForAnimator(Animator animator, int layerIndex = 0)
        {
            // Checks once per frame. For example, a normalizedTime of 0.97 yields another frame,
            // while 1.0 or more ends the loop.
            while (true)
            {
                var currentAnimatorState = animator.GetCurrentAnimatorStateInfo(layerIndex);
                Debug.LogFormat("WaitForAnimator: {0}, {1}, {2}", layerIndex, currentAnimatorState.fullPathHash, currentAnimatorState.normalizedTime);
                if (currentAnimatorState.normalizedTime < 1.0f)
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }
            // If the screen is blocked, this call is dropped. The coroutine has already ended, so
            // only the skip button can start the result after that.
            OnFinish();
        }

        private void OnFinish()
        {
            if (_isFinish) return;

            // While the screen is blocked the call is dropped and the flag stays clear, so a later
            // call can still show the result.
            if (GameControl.IsBlocked(gameObject)) return;
            _isFinish = true;
            // The skip button is turned off only after the guard passes, so a dropped call leaves
            // it usable.
            skipButton.targetButton.interactable = false;

            Debug.Log("OnFinish: " + PlayerStatus.current.resultCardList.CountOrElse(0));

            var before = PlayerStatus.current.resultCardList[0];
            var after = PlayerStatus.current.resultCardList[1];

            HeaderControl.SetEnableOnBack(true);
			StartCoroutine(ShowResult(before, after));
        }

        private IEnumerator ShowResult(Card before, Card after)
        {
            // If SetResultDialog returns false, the dialog is skipped and the scene change follows
            // at once.
            if (SetResultDialog(before, after))
            {
                // ダイアログはどこを押しても閉じるようにするため、ブロックしない
                GameControl.SetBlockObject(null);

                resultDialog.Show();
                yield return resultDialog.WaitOnClose();
            }

            OnResult(before, after);
        }

        private bool SetResultDialog(Card before, Card after)
        {            
            // The list is rebuilt on each call. Each copy is made from the hidden base and placed
            // under the same parent, then turned on.
            costumeIconList = new List<CostumeIconControl>();

            // 髪
            if (IsNewHair)
            {
                var icon = Instantiate(costumeIconBase, costumeIconBase.transform.parent);
                icon.gameObject.SetActive(true);

                // 強化後カードで判定すること
                icon.SetData(after, false);
                costumeIconList.Add(icon);
            }

            // 体
            if (IsNewBody)
            {
                var icon = Instantiate(costumeIconBase, costumeIconBase.transform.parent);
                icon.gameObject.SetActive(true);

                // 強化後カードで判定すること
                icon.SetData(after, true);
                costumeIconList.Add(icon);
            }

            // 衣装が見つかった場合は表示する
            bool costumeFound = costumeIconList.Count > 0;
            costumeLabel.SetActive(costumeFound);

            skillIconList = new List<SkillIconControl>();

            // エクストラスキルを表示する
            {
                var icon = Instantiate(skillIconBase, skillIconBase.transform.parent);
                icon.gameObject.SetActive(true);

                // The icon shows the upgraded card's skill stored under the Extra key.
                icon.skill = after.skill[DBaccessor.CARDSKILLTITLEDEF.Defs.Extra];
                skillIconList.Add(icon);
            }
            bool skillFound = skillIconList.Count > 0;
            skillLabel.SetActive(skillFound);

            // 両方見つからなかったらダイアログ表示なし
            return costumeFound || skillFound;
        }

        private void OnResult(Card before, Card after)
        {
            // この先でlaunchToMainをする場合あるので、先にクリアする
            HeaderControl.ClearState();

            // この前にターゲットカードを更新しておくこと
            // 次ステートに遷移することによって、前ステートが更新され、即座に前ステートでやった演出がリセットされてしまうのを抑制する
            PlayerStatus.current.targetCard = after;

            // 強化結果ページへ（スワイプ可能な画面へ）
            GameControl.GotoScene
            (
                sceneName: "CardDetail_002",
                usingWaitScreen: true,
                usingFade: true,
                crossFade: true,
                HeaderControl.StaminaType.Stamina,
                contentsNameId: 1u,
                BGMUid: 10116,
                loadNextBGMToPreload: true,
                bgmFadeInTime: 15.0f,
                bgmFadeOutTime: 100.0f,
                param =>
                {
					// Passed as the last argument to GotoScene. It hands the pre-upgrade and
					// post-upgrade cards to the detail screen in rarity-up mode.
					CardDetail.CardDetailControl.SetCard(before, after, CardDetail.CardDetailControl.Mode.RarityUp);
                }
            );
        }

    }
}
