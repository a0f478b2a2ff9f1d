/*
 * Manages the player team's status panels as one group. Initialize gathers every PlayerStatus
 * child, including inactive ones, and records each one's original sibling position. ResetPosition
 * restores that order and shows only starting members. SwitchPosition then lets a member take
 * another's place in the layout. Mode switches and pause go to every member.
 */
using UnityEngine;
using Tiger.OutGame;

namespace Tiger.InGame.UI
{
    public class PlayerTeamStatus : TeamStatusBase<PlayerStatus>
    {
        /// <summary>
        /// Original sibling index of each member, in the same order as _member. ResetPosition needs
        /// it.
        /// </summary>
        int[] originSibling;

        public override void Initialize()
        {
            // Passing true includes inactive panels, so benched members are found as well.
            _member = gameObject.GetComponentsInChildren<PlayerStatus>(true);

            originSibling = new int[_member.Length];
            for (int i = 0; i < _member.Length; ++i)
            {
                originSibling[i] = _member[i].transform.GetSiblingIndex();
            }

            ResetPosition();

            this.Pause(false);
        }

        public void ResetPosition()
        {
            for (uint i = 0; i < _member.Length; i++)
            {
                _member[i].transform.SetSiblingIndex(originSibling[i]);

                // Members without an actor keep their current active state. Those with one are
                // shown only when their index is a starting slot.
                if (_member[i].HasActor)
                {
                    _member[i].gameObject.SetActive(BattleDefinitions.IsStartingMember(i));
                }
            }
        }

        /// <summary>
        /// The member at fromIndex moves to toIndex's position in the layout and is shown, and the
        /// member at toIndex is hidden. Only ResetPosition undoes this.
        /// </summary>
        public void SwitchPosition(int fromIndex, int toIndex)
        {
            int sibling = _member[toIndex].transform.GetSiblingIndex();
            _member[fromIndex].gameObject.SetActive(true);
            _member[fromIndex].transform.SetSiblingIndex(sibling);
            _member[toIndex].gameObject.SetActive(false);
        }

        public void SwitchPlayersIcon(bool isActiveExtraAttackIcon)
        {
            for (int i = 0; i < _member.Length; i++)
            {
                _member[i].SwitchIcon(isActiveExtraAttackIcon);
            }
        }

        public void Pause(bool isPause)
        {
            if(null == this._member)
            {
                return;
            }

            for(int i = 0; i < this._member.Length; ++i)
            {
                this._member[i].Pause(isPause);
            }
        }
    }
}
