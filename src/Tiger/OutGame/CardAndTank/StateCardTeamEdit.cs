/*
 * Lets the player pick a card for a team slot. Enter seeds the target card with the card being
 * switched out and rebinds the shared card table. A tap sets the target card and goes back, but a
 * card already placed in the arranged deck, other than the one being switched, needs confirmation
 * first because it would be swapped.
 */
using System.Collections;
using System.Collections.Generic;
using Caltenex;
using UniRx;
using UnityEngine;

namespace Tiger.OutGame.CardAndTank
{
    public class StateCardTeamEdit : MonoBehaviour, StateBase
    {
        public ListControl listControl;


        public IEnumerator Enter()
        {
            // Because of this seed, backing out without tapping leaves the slot's target
            // unchanged.
            PlayerStatus.current.targetCard = PlayerStatus.current.switchedCard;
            listControl.cardTableControl.gameObject.SetActive(true);
            //∨画面遷移
            listControl.cardTableControl.switchButton.gameObject.SetActive(false);
            listControl.cardTableControl.onHold.RemoveAllListeners();
            // During the tutorial a long-press does nothing, because the card detail handler is
            // not bound.
            if (!Common.LocalSaveData.Instance.IsTutorial())
            {
                listControl.cardTableControl.onHold.AddListener(listControl.OnCardDetail);
            }
            listControl.cardTableControl.onSelect.RemoveAllListeners();
            listControl.cardTableControl.onSelect.AddListener(OnTeamEdit);
            listControl.cardTableControl.OnLayout();
            listControl.cardTableControl.title.text = MessageBuilder.GetMessage(9894);//カードを選択
            listControl.cardTableControl.NoDataText = MessageBuilder.GetMessage(9913);//カードが選択されていません。
            listControl.tankTableControl.gameObject.SetActive(false);

            yield return null;
        }

        public IEnumerator Exit()
        {
            yield return null;
        }

        void OnTeamEdit(CardIconControl icon)
        {
            //強化画面のブロック中はreturn する
            if (GameControl.IsBlocked(icon.gameObject))
            {
                return;
            }
            Debug.LogFormat("OnTeamEdit: {0}, {1} -> {2}", PlayerStatus.current.targetPos, PlayerStatus.current.currentTeam.targetCard, icon.card);
            // An icon with no card skips the deck check and falls to the else branch, so the
            // target becomes null.
            if (icon.card != null && IsUnit(icon.card) && icon.card != PlayerStatus.current.switchedCard)
            {
                GameControl.SetBlockObject(null);
                HeaderControl.ShowConfirmDialog(MessageBuilder.GetMessage(9905), MessageBuilder.GetMessage(18769)/*メッセージ：既存カードと入れ替えます。*/, MessageBuilder.GetMessage(9906), MessageBuilder.GetMessage(9907)/*メッセージ：キャンセル*/, () =>
                {
                    PlayerStatus.current.targetCard = icon.card;
                    HeaderControl.OnBack();
                });
            }
            else
            {
                GameControl.SetBlockObject(null);
                PlayerStatus.current.targetCard = icon.card;
                HeaderControl.OnBack();
            }
        }
        
        /// <summary>
        /// Returns true only when an arranged deck exists and holds a card with the target's id;
        /// the team that is found is not used.
        /// </summary>
        bool IsUnit(Card target)
        {
            var deck = PlayerStatus.current.arrangedDeck;
            if (deck != null)
            {
                Team team;
                if (deck.ExistsCard(target.id, out team))
                {
                    return true;
                }
            }
            return false;

        }
    }

}
