/*
 * Shows an attack gauge as a fill that empties as the value rises from 0 to 1; at 1 or more the
 * standby marker shows, and at exactly 1 both appear.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame
{
    public class FaceIcon: MonoBehaviour
    {
        public Button    Button;
        public GameObject Standby;
        public Image AttackGuage;
        public Image Icon;

        public void SetGauge(float gauge)
        {
            Standby.SetActive(1.0f <= gauge);

            AttackGuage.fillAmount = 1.0f - gauge;
            AttackGuage.gameObject.SetActive(gauge <= 1.0f);

        }

    }

}
