/*
 * Shows the wave counter as "WAVE current/max" in a UI text, with the WAVE label at size 16. Each
 * setter redraws the text using the stored value of the other number. The current wave starts at
 * 1, and calling SetWave before SetMaxWave shows a maximum of 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    public class StageInfoControl : MonoBehaviour
    {
        [Header("Wave")]
        [SerializeField]
        private Text waveText;
        [SerializeField]
        private const string WAVE_TEXT_FORMAT = "<size=16>WAVE</size>  {0}/{1}";

        private int _maxWave;
        private int _currentWave = 1;
        public int CurrentWave { get { return _currentWave; } }

        public void SetMaxWave(int max)
        {
            _maxWave = max;
            SetWaveText(_currentWave, _maxWave);
        }

        public void SetWave(int nextWave)
        {
            _currentWave = nextWave;
            SetWaveText(_currentWave, _maxWave);
        }

        private void SetWaveText(int current, int max)
        {
            waveText.text = string.Format(WAVE_TEXT_FORMAT, current, max);
        }
    }
}
