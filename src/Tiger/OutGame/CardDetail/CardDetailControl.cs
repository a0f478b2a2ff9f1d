/*
 * Drives the card detail screen. On start it reloads player data, shows
 * PlayerStatus.current.targetCard in the card and detail panels, and then sends the card's state
 * through ApiControl.CardState. The static SetCard lets other code push a changed card into the
 * live screen, which then plays the before-to-after animation for the given mode.
 */
using System.Collections;
using UnityEngine;


namespace Tiger.OutGame.CardDetail
{
    public class CardDetailControl : MonoBehaviour
    {
        public enum Mode
        {
            Detail,
            LevelUpNormal,
            LevelUpRare,
            LevelUpSuperRare,
            ExtraAttack,
            LuckUp,
            ExtraLuck,
            SkillUp,
            SkillUpRare,
            LimitUp,
            RarityUp,
            CardCheck
        }

        /// <summary>
        /// Set in Awake; SetCard does nothing while no instance has woken.
        /// </summary>
        private static CardDetailControl current;
        public CardUI _cardUI;
        public DetailUI _detailUI;
        void Awake()
        {
            current = this; // 設定。
        }
        IEnumerator Start()
        {
            // レベルアップしたとき、戻って来ると描け得られるのを防ぐ。
            yield return PlayerStatus.current.LoadData();
            CardIconControl.SetStatusType("LevelSort");
            TankIconControl.SetStatusType("LevelSort");

            // 所持カード
            var selected = PlayerStatus.current.targetCard ;
            // The new flag is cleared on the shared card object before it is shown and before
            // CardState sends it.
            selected.isNew = false;

            SetCardEntity(selected) ;
            StartCoroutine(FeatureTutorialControl.PlayTutorial(600, this.gameObject, null));
            
            // カード状態更新
            yield return ApiControl.CardState(new Card[1] { selected }, null);
        }

        private void SetCardEntity(Card card)
        {
            _cardUI.SetCard(card);
            _detailUI.card = card;
        }

        public static void SetCard(Card before, Card after, Mode mode)
        {
            if (current != null)
            {
                PlayerStatus.current.cardDetailMode.Value = mode;
                current.SetCardEntity(after) ;
                current.StartCoroutine(current.ParamAnimation(before, after, mode));
            }
        }

        /// <summary>
        /// Interaction stays off until the card effect for the mode finishes. The EXP bar runs as
        /// its own coroutine and is not awaited. For a card going from level 5 to 7, the bar
        /// receives a level gain of 2.
        /// </summary>
        private IEnumerator ParamAnimation(Card before, Card after, Mode mode)
        {
            _cardUI.SetEnable(false);
            _detailUI.SetEnable(false);

            // 表示用。
            _detailUI.SetBeforeCard(before);

            // バーアニメーション開始。
            StartCoroutine(_detailUI._level.PlayEXPBar(before.NextExpRatio, after.NextExpRatio, after.level - before.level));

            // 演出。
            yield return _cardUI.PlayAnimation(mode);

            _cardUI.SetEnable(true);
            _detailUI.SetEnable(true);
        }
    }
}
