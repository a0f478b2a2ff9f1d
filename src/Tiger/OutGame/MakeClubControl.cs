/*
 * Runs the create-club form. The button checks the name, fills the confirmation dialog and shows
 * it. Update polls that dialog's result each frame, and a Yes starts makeClub. makeClub calls the
 * register API, deducts the cost on success and shows the success dialog; that dialog's result
 * then closes this form's own DialogControl. The cost is the CommonKeyValue entry 39006u, which
 * drives the cost label, the button's enabled state, the shortfall text and the local deduction.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Message;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class MakeClubControl : MonoBehaviour
    {
        [Header("Button")]
        public ButtonAdapter makeClubButton;
        [Header("Display Objects")]
        public Text createCost;
        public Text notEnoughCoin;
        public Text coinNumber;
        [Header("Input Field")]
        public InputField clubName;
        public InputField clubIntroduction;
        [Header("Toggle List")]
        public List<Toggle> toggleListPolicy;
        public List<Toggle> toggleListApproval;
        [Header("CreateConfirmation Dialog")]
        public DialogControl createConfirmationDialog;
        public CreateConfirmationControl createConfirmationControl;
        [Header("Success Dialog")]
        public DialogControl createSuccessDialog;

        [Space]
        public ScrollRect scrollbar;
        public ClubmarkTableControl clubmarkTableControl;
        public GuildControl guildControl;

        void Start()
        {
            // Control the name and introductory sentences.
            clubName.onValidateInput += ValidateInputText.Validation;
            clubIntroduction.onValidateInput += ValidateInputText.Validation;

            // A blank name, including one made only of half-width or full-width spaces, gets a
            // message dialog instead of the confirmation. So does a name longer than the 39004u
            // value.
            makeClubButton.onClick.AddListener(() => {
                if (clubName.text.Replace(" ", string.Empty).Replace("　", string.Empty).Length == 0)
                {
                    guildControl.MessageDialog(MessageManager.Instance.GetMessage(13032), MessageManager.Instance.GetMessage(13033));
                    return;
                }
                if (clubName.text.Length > DBaccessor.DB.Instance.CommonKeyValue.get_value_int(39004u))
                {
                    guildControl.MessageDialog(MessageManager.Instance.GetMessage(13032), MessageManager.Instance.GetMessage(13034, DBaccessor.DB.Instance.CommonKeyValue.get_value_int(39004u).ToString()));
                    return;
                }
                createConfirmationControl.clubCostText.text = MessageManager.Instance.GetMessage(13035, string.Format("{0:#,0}", DBaccessor.DB.Instance.CommonKeyValue.get_value_int(39006u)));
                createConfirmationControl.clubName.text = clubName.text;
                createConfirmationControl.clubIntroduction.text = clubIntroduction.text;
                // Policy values count from 1001, so the second policy toggle gives 1002. Approval
                // uses the bare toggle index. makeClub sends these same values.
                createConfirmationControl.clubPolicy.text = GuildControl.debugPolicyString(1001u + GetToggleSelection(toggleListPolicy));
                createConfirmationControl.clubApproval.text = GuildControl.debugApproveString(GetToggleSelection(toggleListApproval));
                createConfirmationControl.oshimen.text = "";
                // The mark id is read here for the preview and read again in makeClub, so the
                // selection at send time is what gets registered.
                uint clubMarkId = clubmarkTableControl.GetSelectionId();
                // Setting the image of the clubmark.
                ImageCache.SubscribeToImage(createConfirmationControl.clubMark, DBaccessor.DB.Instance.ClubMarkInfo.get_image(clubMarkId), false);
                // Displaying the confirmation page.
                createConfirmationDialog.Show();

            });

            createCost.text = string.Format("{0:#,0}", DBaccessor.DB.Instance.CommonKeyValue.get_value_int(39006u));


            // Awake also keeps resetting this position for the first ten frames.
            scrollbar.verticalNormalizedPosition = 1.0f;

        }

        public void Awake()
        {
            StartCoroutine(_scrollInit());
        }

        /// <summary>
        /// Sets the scroll to the top on each of the first ten frames after Awake, so the form
        /// opens at the top even if its layout settles during those frames.
        /// </summary>
        IEnumerator _scrollInit()
        {
            for (int i = 0; i < 10; ++i)
            {
                scrollbar.verticalNormalizedPosition = 1.0f;
                yield return null;
            }
        }

        public void Init()
        {
            StartCoroutine(_Init());
        }

        /// <summary>
        /// Waits until the clubmark table has been filled from guildControl.clubmarkList, then
        /// selects mark 0 and shows the player's coin count.
        /// </summary>
        IEnumerator _Init()
        {
            // clubmark
            yield return StartCoroutine(clubmarkTableControl.SetList2(guildControl.clubmarkList, 0u));
            clubmarkTableControl.Select(0u);

            coinNumber.text = string.Format("{0:#,0}", PlayerStatus.current.coinCount);
        }

        /// <summary>
        /// Clears the name, the introduction and the mark choice, and turns on only the first
        /// toggle of each list.
        /// </summary>
        public void Reset()
        {
            clubName.text = string.Empty;
            clubmarkTableControl.Reset();
            clubIntroduction.text = string.Empty;

            ResetToggleList(toggleListPolicy);
            ResetToggleList(toggleListApproval);
        }

        void ResetToggleList(List<Toggle> toggleList)
        {
            for (int i = 0; i < toggleList.Count; ++i)
            {
                toggleList[i].isOn = i == 0;
            }
        }

        /// <summary>
        /// Returns the index of the first toggle that is on. It returns 0 when no toggle is on or
        /// the list is empty, the same as for the first toggle.
        /// </summary>
        uint GetToggleSelection(List<Toggle> toggleList)
        {
            for (uint i = 0; i < toggleList.Count; ++i)
            {
                if (toggleList[(int)i].isOn)
                {
                    return i;
                }
            }

            return 0;
        }

        void Update()
        {
            // The button is enabled only when coins cover the cost and the name is non-empty.
            // Names of spaces only pass here and are caught on click.
            bool buttonInteractable = (PlayerStatus.current.coinCount >= DBaccessor.DB.Instance.CommonKeyValue.get_value_int(39006u) && !string.IsNullOrEmpty(clubName.text));
            makeClubButton.gameObject.GetComponentInChildren<Button>().interactable = buttonInteractable;

            notEnoughCoin.enabled = !(PlayerStatus.current.coinCount >= DBaccessor.DB.Instance.CommonKeyValue.get_value_int(39006u));

            // Each result is read and reset to None in the same frame, so each dialog answer is
            // acted on only once.
            DialogControl.DialogResult confirmationDialogResult = createConfirmationDialog.result;
            createConfirmationDialog.result = DialogControl.DialogResult.None;
            switch (confirmationDialogResult)
            {
                case DialogControl.DialogResult.Yes:
                    StartCoroutine(makeClub());
                    break;
            }

            DialogControl.DialogResult successDialogResult = createSuccessDialog.result;
            createSuccessDialog.result = DialogControl.DialogResult.None;
            switch (successDialogResult)
            {
                // Cancel on the success dialog also sets isReqMyClubOpen. Both answers clear the
                // block object and close this form.
                case DialogControl.DialogResult.Cancel:
                    guildControl.isReqMyClubOpen = true;
                    GameControl.SetBlockObject(null);
                    gameObject.GetComponent<DialogControl>().Close(DialogControl.DialogResult.None);
                    break;
                case DialogControl.DialogResult.Yes:
                    GameControl.SetBlockObject(null);
                    gameObject.GetComponent<DialogControl>().Close(DialogControl.DialogResult.None);
                    break;
            }
            // Any answer on the success dialog asks the guild view to reload clubs.
            if (successDialogResult != DialogControl.DialogResult.None)
                guildControl.isReqClubReload = true;

            // Dealing with line breaks.
            clubName.text = clubName.text.Replace("\n", string.Empty);
            clubName.text = clubName.text.Replace("\r", string.Empty);
            // Every frame, line breaks are removed, the name is cut to 8 characters and the
            // introduction to 30. This is separate from the 39004u limit checked on click.
            if (clubName.text.Length > 8)
                clubName.text = clubName.text.Substring(0, 8);
            clubIntroduction.text = clubIntroduction.text.Replace("\n", string.Empty);
            clubIntroduction.text = clubIntroduction.text.Replace("\r", string.Empty);
            if (clubIntroduction.text.Length > 30)
                clubIntroduction.text = clubIntroduction.text.Substring(0, 30);
        }
        /// <summary>
        /// Sends the form's current values. The callback then handles three cases: success, already
        /// in a club, and any other listed code.
        /// </summary>
        IEnumerator makeClub()
        {
            yield return ApiControl.ClubRegister( // Arguments
                name: clubName.text,
                mark_id: clubmarkTableControl.GetSelectionId(),
                introduction: clubIntroduction.text,
                policy: 1001u + GetToggleSelection(toggleListPolicy),
                auth: GetToggleSelection(toggleListApproval),
                resultAction: res =>
                {
                    // On success the guild view is refreshed, and the cost is subtracted from the
                    // local coin count rather than reloaded.
                    if (res.ResultCode == 0)
                    {
                        guildControl.Refresh();
                        Debug.Log("makeClub() : club.master_name = " + PlayerStatus.current.club.club.master.playerName + ", club.master_player_id = " + PlayerStatus.current.club.club.master.friendId);
                        Debug.Log("makeClub() : PlayerStatus.current.playerId.Value = " + PlayerStatus.current.playerId.Value);
                        Debug.Log("クラブを作成しました。club = " + PlayerStatus.current.club.club);
                        // Decreasing the amount of money.
                        PlayerStatus.current.coinCount -= DBaccessor.DB.Instance.CommonKeyValue.get_value_int(39006u);
                        // Displaying the confirmation page.
                        GameControl.SetBlockObject(null);
                        createSuccessDialog.Show();
                        return;
                    }
                    // When the player is already in a club, OK on the alert closes this form and
                    // requests a club reload. Any other code only shows the alert.
                    if (res.ResultCode == Caltenex.WebNetwork.ApiClubRegister.RESULT_CODE.ERROR_ALREADY_IN_CLUB_MYSELF)
                    {
                        GameControl.SetBlockObject(null);
                        HeaderControl.ShowAlertDialog(res.ErrorMessage, "サーバーエラー",
                            "OK", () => {
                                GameControl.SetBlockObject(null);
                                gameObject.GetComponent<DialogControl>().Close(DialogControl.DialogResult.None);
                                guildControl.isReqClubReload = true;
                            }, false);
                        return;
                    }
                    GameControl.SetBlockObject(null);
                    HeaderControl.ShowAlertDialog(res.ErrorMessage, "サーバーエラー", "OK", null, false);
                }, // resultAction
                // Success and the errors, which are subject to a dialog
                new int[] {
                    (int)Caltenex.WebNetwork.ApiClubRegister.RESULT_CODE.SUCCESS,
                    (int)Caltenex.WebNetwork.ApiClubRegister.RESULT_CODE.ERROR_ALREADY_IN_CLUB_MYSELF,
                    (int)Caltenex.WebNetwork.ApiClubRegister.RESULT_CODE.ERROR_NG_WORD_CLUB,
                    (int)Caltenex.WebNetwork.ApiClubRegister.RESULT_CODE.ERROR_LOW_ARENA_RANK,
                    (int)Caltenex.WebNetwork.ApiClubRegister.RESULT_CODE.ERROR_LOW_ARENA_RATING,
                    (int)Caltenex.WebNetwork.ApiClubRegister.RESULT_CODE.ERROR_LOW_RAID_SINGLE_RANK,
                    (int)Caltenex.WebNetwork.ApiClubRegister.RESULT_CODE.ERROR_LOW_RAID_MULTI_RANK,
                    (int)Caltenex.WebNetwork.ApiClubRegister.RESULT_CODE.ERROR_LACK_MONEY,
                    (int)Caltenex.WebNetwork.ApiClubRegister.RESULT_CODE.ERROR_ALREADY_IN_CLUB }
            );
        }
    }
}
