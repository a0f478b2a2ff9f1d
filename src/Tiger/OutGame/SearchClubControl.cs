/*
 * Runs the club search dialog: searching by ID or by name, listing the results, and requesting to
 * join a chosen club. Open stores the player's current club, shows the dialog and fills the table
 * with recommended clubs while the static ClubIconControl.isRecommend flag is raised. The search
 * buttons start SearchClub, which reads its results from PlayerStatus and rebuilds the same table.
 * Selecting an icon's button opens a confirmation, and confirming runs GuildControl.JoinClub and
 * then closes the dialog. Update keeps the two search buttons enabled or disabled according to the
 * input field.
 */
namespace Tiger.OutGame
{
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 所属クラブを検索する画面のクラス
    /// </summary>
    public class SearchClubControl : GenericTableControl<ClubIconControl, Club>
    {
        /// <summary> Footer Button </summary>
        [Header("Footer Button")]
        public ButtonAdapter serachIdButton;
        /// <summary>
        /// Searches by the raw input text, with ID 0.
        /// </summary>
        public ButtonAdapter serachNameButton;
        public ButtonAdapter closeButton;

        /// <summary> Input ID </summary>
        [Header("Input ID")]
        public InputField clubId;

        /// <summary> ギルドのコントローラ </summary>
        public GuildControl guildControl;

        /// <summary> 参加申請の確認通知で使うクラブアイコン(参加希望するクラブアイコン)</summary>
        private ClubIconControl selectClubIcon;

        /// <summary> キャンセル時に使う前回の所属クラブの保存用 </summary>
        private Club oldClub;

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Start()
        {
            // ボタン押下時のイベント処理
            serachIdButton.onClick.AddListener(() =>
            {
                // Text that does not parse, or parses to 0, leaves id at 0, and no search is
                // started.
                int id = 0;
                int.TryParse(clubId.text, out id);
                if (id != 0)
                {
                    StartCoroutine(SearchClub(id, string.Empty));
                }
            });
            serachNameButton.onClick.AddListener(() => 
            {
                StartCoroutine(SearchClub(0, clubId.text));
            });

            // ID入力で使用する文字のValidationを指定   
            clubId.onValidateInput += ValidateInputText.Validation;

            // 閉じるボタン
            closeButton.onClick.AddListener(() =>
            {
                // Closing with Cancel does not join anything; the club stored in oldClub is used
                // only to build the join confirmation text.
                this.gameObject.GetComponent<DialogControl>().Close(DialogControl.DialogResult.Cancel);
            });

            // +ボタン押下(参加対象クラブの申請)
            this.onSelectWithButton.AddListener((icon)=> 
            { 
                // 同クラブは参加申請NGの為、処理を終了する
                if(PlayerStatus.current.club.isAssigned)
                {
                    // Joining the club the player already belongs to is refused with a message,
                    // and no confirmation appears.
                    if(PlayerStatus.current.club.club.id == icon.id)
                    {
                        this.guildControl.MessageDialog(Message.MessageManager.Instance.GetMessage(13004u), Message.MessageManager.Instance.GetMessage(13005u), null, null, null, null);
                        return;
                    }
                }

                // 確認用に、引数のClubIconControlを保存しておく。
                this.selectClubIcon = icon;
                Debug.Log("ClubIconControl icon = " + icon.gameObject.name + ", Button = " + selectedButton + " がクリックされました。");
                // The confirmation text depends on whether the club's approval_type is 1. It also
                // receives the previous club and the target club. The join uses selectClubIcon,
                // which is stored just before the dialog opens.
                this.guildControl.ConfirmDialog((icon.club.approval_type == 1) ? Message.MessageManager.Instance.GetMessage(18171u): Message.MessageManager.Instance.GetMessage(18172u), this.guildControl.clubJoinMessage(this.oldClub, icon.club, false), 
                    () => 
                    {
                        StartCoroutine(this.guildControl.JoinClub(this.selectClubIcon.club, () =>
                        {
                            // When the join finishes, the block object is cleared, the dialog
                            // closes with None, the guild screen is flagged to reload its club
                            // data, and the chat log is loaded again.
                            GameControl.SetBlockObject(null);
                            this.gameObject.GetComponent<DialogControl>().Close(DialogControl.DialogResult.None);
                            guildControl.isReqClubReload = true;
                            Tiger.EvdevanJackpot.ChatManager.Instance.LoadLog();
                        }));
                    }, null, null, null);
            });
        }

        /// <summary>
        /// ダイアログを開き、おすすめクランを表示する
        /// </summary>
        /// <param name="clubList">おすすめクラブリスト</param>
        public void Open(List<Club> clubList)
        {
            // 新規加入ボタンの状態をおすすめモードにする
            ClubIconControl.isRecommend = true;

            // キャンセル時の為に、所属クランを保存しておく
            this.oldClub = PlayerStatus.current.club.club;

            // 画面を表示する
            this.gameObject.GetComponent<DialogControl>().Show();

            // クランリスト表示
            StartCoroutine(UpdateClubList(clubList));
        }

        /// <summary>
        /// 入力フィールドの内容により、各ボタンの状態を制限する。
        /// </summary>
        private void Update()
        {
            // 入力フィールドの数値取得
            int index = 0;
            // Parsed the same way as the ID button's handler, so the enabled state matches what a
            // click would do. For example, "abc" gives 0 and disables ID search, while name search
            // stays enabled because the text is not empty.
            int.TryParse(clubId.text, out index);

            // 入力内容により、Buttonの状態を制御する。
            serachNameButton.targetButton.interactable = (clubId.text != string.Empty);
            serachIdButton.targetButton.interactable = (index == 0) ? false : true;
        }

        /// <summary>
        /// 検索結果をクラブリストで受け取り、画面に表示する
        /// </summary>
        /// <param name="clubList">クラブリスト</param>
        /// <returns></returns>
        private IEnumerator UpdateClubList(List<Club> clubList)
        {
            // isRecommend stays true while ResetList builds the icons, so the recommended-mode
            // button state applies only to this first list.
            if (clubList != null)
            {
                // アイコンの初期化
                yield return (StartCoroutine(ResetList(clubList)));

                // 一時的にローカル変数に格納したList＜Club＞を解放する
                clubList = null;

                // クランID等がないため、新規加入ボタンの状態を「おすすめモードではない」に戻す
                ClubIconControl.isRecommend = false;
            }
        }

        /// <summary>
        /// クラブを検索し、結果を画面に表示する
        /// </summary>
        /// <param name="guildId">クランＩＤ</param>
        /// <param name="guildName">クラン名</param>
        /// <returns></returns>
        private IEnumerator SearchClub(int guildId, string guildName)
        {
            // クランを検索する。
            yield return ApiControl.ClubSearch(guildId, 0, 0, 0, guildName, 5, null);

            // GetClubListは利用を控えて、WebAPIの戻り値からクラブリストを取得する
            List<Club> clubList = PlayerStatus.current.club.clubList;

            // クランID等がないため、新規加入ボタンの状態を「おすすめモードではない」に戻す
            ClubIconControl.isRecommend = false;

            // The list is read from PlayerStatus.current.club.clubList after the request finishes,
            // not from a return value.
            Debug.Log("クラブを検索しました。件数 = " + clubList.Count);

            // 検索結果が１件以上の場合は、出力する。そうでない場合はメッセージを表示
            if (clubList.Count >= 1)
            {
                Debug.Log("クラブを検索しました。件数 = " + clubList.Count);

                // アイコンの初期化
                yield return (StartCoroutine(this.ResetList(clubList)));

                this.guildControl.MessageDialog(Message.MessageManager.Instance.GetMessage(13004u), Message.MessageManager.Instance.GetMessage(13006u), null, null, null, null);
            }
            else
            {
                // With no hits, the table is not reset, so the previous results stay on screen
                // under the "not found" message.
                this.guildControl.MessageDialog(Message.MessageManager.Instance.GetMessage(13004u), Message.MessageManager.Instance.GetMessage(13007u), null, null, null, null);
            }
        }
    }
}
