/*
 * Drives the player profile screen. Start wires the buttons and dialogs, then subscribes each
 * display element to a reactive PlayerStatus property, and AddTo(this) ties every subscription to
 * this component's lifetime. Name and intro edits go through ApiControl and write the new value
 * back to PlayerStatus on success, and the subscriptions then push it to the texts. The favorite
 * card and degree buttons push OnBack onto the header state before leaving, so going back reloads
 * this profile scene.
 */
namespace Tiger.OutGame
{
    using DBaccessor;
    using Tiger.Common;
    using System;
    using Caltenex.WebNetwork;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    public class ProfileControl : MonoBehaviour
    {
        public CompositeAnimatorGroup profilePanel;

        public CardImageControl cardImage;

        public Button favoriteButton;

        [Space]
        public ButtonAdapter degreeButton;

        [Space]
        public Text userRank;

        public Text userName;

        public DegreeIconControl userDegree;

        public Button nameEditButton;

        public DialogControl nameEditDialog;

        public InputField inputUserName;

        [Space]
        public Image guildIcon;

        public Text guildName;

        [Space]
        public Text userId;

        public Button IDCopyButton;

        public DialogControl copyDialog;

        [Space]
        public Text introText;

        public Button introEditButton;

        public DialogControl introEditDialog;

        public InputField inputIntroText;


        private void Start()
        {
            nameEditButton.onClick.AddListener(nameEditDialog.Show);
            IDCopyButton.onClick.AddListener(CopyUserID);
            introEditButton.onClick.AddListener(introEditDialog.Show);

            // OnNameValidate is registered as the name dialog's validation; it returns false for a
            // name that is empty after trimming.
            nameEditDialog.OnValidation(OnNameValidate);
            nameEditDialog.OnNext(OnName);
            introEditDialog.OnNext(OnIntro);

            favoriteButton.onClick.AddListener(OnFavoriteCard);
            degreeButton.onClick.AddListener(OnChangeDegree);

            // The rank text is rebuilt from message 9872, with the level as its argument, on each
            // level change.
            PlayerStatus.current.playerLevel.Select(n => MessageBuilder.GetMessage(9872, n)).SubscribeToText(userRank).AddTo(this);
            PlayerStatus.current.playerName.SubscribeToText(userName).AddTo(this);
            PlayerStatus.current.playerId.SubscribeToText(userId).AddTo(this);
            PlayerStatus.current.playerIntro.SubscribeToText(introText).AddTo(this);
            PlayerStatus.current.guildName.SubscribeToText(guildName).AddTo(this);
            PlayerStatus.current.guildIcon.SubscribeToImage(guildIcon).AddTo(this);

            PlayerStatus.current.currentDegree.Subscribe(a => userDegree.degree = a).AddTo(this);
            PlayerStatus.current.favoriteCard.Subscribe(a => cardImage.card = a).AddTo(this);

            // Unity calls onValidateInput once per typed character, so
            // ValidateInputText.Validation filters both fields as the user types.
            inputUserName.onValidateInput += ValidateInputText.Validation;

            // The intro field is filled once here from the current value; the name field is not
            // prefilled.
            inputIntroText.text = PlayerStatus.current.playerIntro.Value;
            inputIntroText.onValidateInput += ValidateInputText.Validation;
        }


        /// <summary>
        /// Static so it can be pushed as a header state; it reloads the Profile scene with goback
        /// set.
        /// </summary>
        private static void OnBack()
        {
            Debug.Log("プロフィールに戻る");
            GameControl.SetBlockObject(GameControl.current.gameObject);
            GameControl.GotoScene("Profile", goback: true);
        }


        private bool OnNameValidate()
        {
            var username = this.inputUserName.text.Trim();

            return !string.IsNullOrEmpty(username);
        }


        private void OnName()
        {
            var username = this.inputUserName.text.Trim();
            Debug.Log("OnName: " + username);
            // The trimmed name is both sent and stored, so the shown name matches the one in the
            // request.
            StartCoroutine(ApiControl.UserName(username, (ApiUserSetname res) =>
            {
                PlayerStatus.current.playerName.Value = username;
            }));
        }

        private void OnIntro()
        {
            Debug.Log("OnIntro: " + this.inputIntroText.text);
            StartCoroutine(
                ApiControl.UserComment(this.inputIntroText.text, (ApiUserSetcomment res) =>
                {
                    // The field text is read again when the response arrives, not captured when
                    // the request was sent.
                    PlayerStatus.current.playerIntro.Value = this.inputIntroText.text;
                }));
        }

        private void CopyUserID()
        {
            Debug.Log("CopyUserID: " + userId.text);
            brivovio.TBClipboard.SetText(this.userId.text);
            this.copyDialog.Show();
        }

        private void OnFavoriteCard()
        {
            Debug.Log("OnFavoriteCard");

            HeaderControl.PushState(OnBack);
            LocalSaveData.Instance.listMode = ListControl.ListMode.CardFavorite;
            // The target card is cleared before the list opens in favorite mode.
            PlayerStatus.current.targetCard = null;
            GameControl.GotoScene("CardAndTankList", goback: true);
        }


        private void OnChangeDegree()
        {
            Debug.Log("OnChangeDegree");

            HeaderControl.PushState(OnBack);
            GameControl.SetBlockObject(GameControl.current.gameObject);
            GameControl.GotoScene("DegreeList", goback: true);
        }
    }
}
