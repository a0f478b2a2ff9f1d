/*
 * Runs the shopping mall screen. Start wires the home, map and shop buttons, gives GoMap to
 * HeaderControl.PushState, and waits for loading to finish before setting the header background.
 * Each button handler returns early while GameControl reports this object as blocked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using System.Collections.Generic;

namespace Tiger.OutGame
{
    public class ShoppingMallControl : MonoBehaviour
    {
        public Button goHomeButton;
        public Button goMapButton;
        public Button shopButton;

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
            if (shopButton != null)
            {
                shopButton.onClick.AddListener(Shopping);
            }

            // GoMap is registered with the same call that Shopping later uses to register OnBack.
            HeaderControl.PushState(GoMap);

            StartCoroutine(setup());
        }

        IEnumerator setup()
        {
            // Polls once per frame until GameControl stops loading, so SetBG runs only after the
            // load.
            while (GameControl.IsLoading())
            {
                yield return null;
            }

            HeaderControl.SetBG(0u, false);
        }

        void GoHome()
        {
            if (GameControl.IsBlocked(this.gameObject))
            {
                return;
            }
            GameControl.GotoScene("Home", true, false, false, HeaderControl.StaminaType.Stamina, 1u, 0, true, 15f, 100f, null);
        }
        void GoMap()
        {
            if (GameControl.IsBlocked(this.gameObject))
            {
                return;
            }
            StartCoroutine(WorldMapControl.GoToWorldMap());
        }

        void Shopping()
        {
            if (GameControl.IsBlocked(this.gameObject))
            {
                return;
            }

            // 戻ってきたらリフレッシュ
            HeaderControl.PushState(OnBack);

            GameControl.GotoScene("Shop", true, true, false,
                                  HeaderControl.StaminaType.Stamina,
                                  10003u,
                                  15082u,
                                  true, 15f, 100f, null);
        }

        private static void OnBack()
        {
            // Static, so it holds no reference to this instance. It blocks the current
            // GameControl's object before reloading the ShoppingMall scene, which runs this
            // screen's Start again.
            GameControl.SetBlockObject(GameControl.current.gameObject);

            GameControl.GotoScene("ShoppingMall", true, false, false,
                                  HeaderControl.StaminaType.Stamina,
                                  10003u,
                                  0, true, 0.1f, 25f, null);
        }

    }
}
