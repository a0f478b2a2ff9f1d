/*
 * Shows one rival row and reports its selection. SetData fills the leader card, rank, name and
 * title image. Start routes toggle changes to OnToggle, which drives the highlight and then calls
 * back whatever the list registered. OnSortRule adds a total power line when the list is sorted by
 * power.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {
    public class PvPRivalIconControl : MonoBehaviour, IDataHandler<PvPRivalData> {

        [SerializeField] private CardIconControl _cardIcon;
        [SerializeField] private Image _selectedImage;
        [SerializeField] private Text _rankText;


        [SerializeField] private Text _nameText;
        [SerializeField] private Image _degreeIcon;
        [SerializeField] private Text _totalPowerText;
        [SerializeField] private Toggle _selectToggle;


        [SerializeField] private Image _friendIcon;
        private PvPRivalData _data;
        public PvPRivalData Data {
            get { return _data; }
            private set {
                _data = value;
                // Null data leaves the previously shown values on screen.
                if(_data != null) {
                    _cardIcon.card = _data.Deck.DeckLeader.Leader;
                    // The rank text is message 9873 formatted with the player's rank.
                    _rankText.text = Message.MessageManager.Instance.GetMessage(9873u, _data.Player.playerRank);
                    _nameText.text = _data.Player.playerName;
                    ImageCache.SubscribeToImage(_degreeIcon, _data.Player.titleImage, false);
                }
            }
        }


        // Use this for initialization
        void Start() {
            if(_selectToggle != null) {
                _selectToggle.onValueChanged.AddListener(OnToggle);
            }
            if(_friendIcon != null) {
                _friendIcon.gameObject.SetActive(false);
            }
        }

        private void OnToggle(bool isOn) {

            if(_selectedImage != null) {
                // Both the object and the image component follow the toggle, so the highlight
                // shows only while the row is on.
                _selectedImage.gameObject.SetActive(isOn);
                _selectedImage.enabled = isOn;
            }

            if(_toggleOnEvent != null) {
                // The callback gets this icon so the list can tell which row changed; it is
                // skipped until the list registers one.
                _toggleOnEvent(this, isOn);
            }
        }
        /// <summary>
        /// Setting isOn fires onValueChanged when the value actually changes, so this also runs
        /// OnToggle and the registered callback.
        /// </summary>
        public void SetToggleValue(bool isOn) {
            if(_selectToggle != null) {
                _selectToggle.isOn = isOn;
            }
        }

        public void SetData(PvPRivalData data) {
            Data = data;
        }

        public void OnSortRule(PvPRivalSortRule sortRule) {
            // Any other sort name leaves the power text as it was.
            if(sortRule.sortName == "TotalPower") {
                if(_totalPowerText != null) {
                    var totalPower = Message.MessageManager.Instance.GetMessage(13043u);
                    // Message 13042 is formatted with the label from message 13043 and this
                    // rival's power.
                    _totalPowerText.text = Message.MessageManager.Instance.GetMessage(13042u, totalPower, _data.TotalPower);
                }
            }
        }
        PvPRivalIconControl.ToggleOnEvent _toggleOnEvent;
        public delegate void ToggleOnEvent(PvPRivalIconControl icon, bool isOn);
        public void SetToggleOnEvent(ToggleOnEvent ev) {
            _toggleOnEvent = ev;
        }
    }
}
