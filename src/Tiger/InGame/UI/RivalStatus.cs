/*
 * Status panel for a rival character. It follows the base behaviour, except that each new actor
 * binding first deactivates the panel.
 */
using Tiger.Photon;
using Tiger.Common;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    public class RivalStatus : CharacterStatusBase
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void SetActorData(Actor data)
        {
            // Deactivating before the base call means the panel starts hidden after every binding.
            this.gameObject.SetActive(false);
            base.SetActorData(data);
        }

        /// <summary>
        /// Rivals have no action buttons to enable.
        /// </summary>
        protected override void SetActiveButton()
        {
        }

        public override void OnHeal(int hp, int maxHp)
        {
            base.OnHeal(hp, maxHp);
        }
    }
}
