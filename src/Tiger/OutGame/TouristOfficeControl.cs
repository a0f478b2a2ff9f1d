/*
 * Drives the tourist office screen's three navigation buttons: home, world map, and an outing that
 * opens only once the player reaches the level stored in the common key-value table under key
 * 22003. Start wires the listeners, pushes GoMap onto the header state, applies the level lock to
 * the outing button and starts a coroutine that sets the background once loading ends. Each
 * navigation handler first checks GameControl.IsBlocked for this object and returns if it is
 * blocked. Going on an outing pushes OnBack so the header can bring the player back to this scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Message;
using DBaccessor;

namespace Tiger.OutGame
{
    public class TouristOfficeControl : MonoBehaviour
    {
        #region - Public Field
        public Button goHomeButton;
        public Button goMapButton;
        public ButtonAdapter gooutButton;
        #endregion

        #region - Private Field
        static Action dgo;
        #endregion

        #region - Public Method
        public TouristOfficeControl()
        {
        }
		
		/// <summary>
		/// GoOuting pushes this onto the header state. It blocks the current GameControl object
		/// before reloading the TouristOffice scene.
		/// </summary>
		private static void OnBack()
		{
            GameControl.SetBlockObject(GameControl.current.gameObject);
            GameControl.GotoScene("TouristOffice", true, false, false, HeaderControl.StaminaType.Stamina, 10004, 0, true, .1f, 25.0f);
		}
        #endregion

        #region - Private Method
        void Start()
        {
            if (goHomeButton != null)
            {
                goHomeButton.onClick.AddListener(GoHome);
            }
            if (goMapButton != null)
            {
                goMapButton.onClick.AddListener(GoMap);
            }
            if (gooutButton != null)
            {
                gooutButton.interactable = false;
                gooutButton.onClick.AddListener(GoOuting);
            }
            // Pushes GoMap onto the header state, the same call GoOuting makes with OnBack to
            // return here.
            HeaderControl.PushState(GoMap);
            SetButtonUnlockState(gooutButton);
            StartCoroutine(setup());
        }

        IEnumerator setup()
        {
            // ローディングがおわるまで待機
            while (GameControl.IsLoading())
            {
                yield return null;
            }
            // 背景はいつもの場所
            HeaderControl.SetBG(0U);
        }

        private void GoHome()
        {
            if (GameControl.IsBlocked(gameObject))
            {
                return;
            }
            GameControl.GotoScene("Home", true, false, false, HeaderControl.StaminaType.Stamina, 1U, 0U, true, 15.0f, 100.0f);
        }

        private void GoMap()
        {
            if (GameControl.IsBlocked(gameObject))
            {
                return;
            }
            StartCoroutine(WorldMapControl.GoToWorldMap());
        }

        private void GoOuting()
        {
            // The level is checked again on click, not only in SetButtonUnlockState, against the
            // same key 22003.
            if (!CanGoToGoout() || GameControl.IsBlocked(gameObject))
            {
                return;
            }
            HeaderControl.PushState(OnBack);
            GameControl.GotoScene("Walk", true, true, false, HeaderControl.StaminaType.Stamina, 1, 15097u, true, 15.0f, 100.0f);
        }

        private bool CanGoToGoout()
        {
            return PlayerStatus.current.playerLevel.Value >= DB.Instance.CommonKeyValue.IntValue(22003);
        }

        private void SetButtonUnlockState(ButtonAdapter button)
        {
            if (button == null)
            {
                return;
            }
            uint massageId = 22003;
            int requirePlayerLevel = DB.Instance.CommonKeyValue.IntValue(massageId);
            button.targetButton.interactable = PlayerStatus.current.playerLevel.Value >= requirePlayerLevel;
            // Only a locked button gets new label text: message 14171 formatted with the required
            // level. An unlocked button keeps its label.
            if (!button.targetButton.interactable)
            {
                button.buttonLabel.text = MessageManager.Instance.GetMessage(14171, requirePlayerLevel);
            }
        }
        #endregion
    }
}
