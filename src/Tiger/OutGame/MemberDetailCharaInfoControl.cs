/*
 * Fills a character profile panel: name, school and team with their icons, physical details, level
 * and experience, plus a button that opens the level bonus list. StartSetup must run first; its
 * coroutine loads the CharacterProfile message group and caches the label fragments used later.
 * Only after that does SetChara accept a character. SetChara reads each value from the character
 * table by uid, starts icon sprite loads as coroutines and passes the uid and rank to the bonus
 * list so it can build its rows. The message group is unloaded when the component is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;
using System.Collections;
using Message;

namespace Tiger.OutGame
{
    public class MemberDetailCharaInfoControl : MonoBehaviour
    {
        public Text belongingText;

        public Text nameText;

        public Text schoolText;

        public Text teamText;

        public Text heightText;

        public Text bloodTypeText;

        public Text birtdayText;

        public Text fvoriteTankText;

        public Image schoolIcon;

        public Image teamIcon;

        public Image charaImage;

        public Image expBar;

        public Text lvTitleText;

        public Text lvText;

        public Text nextExpText;

        public MemberDetailBonusListControl bonusList;

        public Button bonusListButton;

        /// <summary>
        /// Font size written into the rich-text size tag around the level unit; see GetLvText.
        /// </summary>
        public int lvUnitSize = 19;

        /// <summary>
        /// True once Setup has cached the message strings below; SetChara does nothing until then.
        /// </summary>
        private bool setup = false;

        private string nextInfo;

        private string nextUnit;

        private string lvUnit;

        private string notHave;

        private string connectingText;

        private string teamUnit;

        public void SetChara(Character setData)
        {
            if (setData == null || !IsSetup())
            {
                return;
            }

            uint uid = setData.info.uid;

            // Stops sprite loads still pending for a previously shown character, so they cannot
            // overwrite this character's icons.
            StopAllCoroutines();

            // The character table returns message ids here, and SetText turns them into text.
            SetText(nameText, DBaccessor.DB.Instance.CharacterInfo.name(uid));

            // SetSchool must run before SetTeam: it resets belongingText to the school name, and
            // SetTeam then appends the team part.
            SetSchool(uid);

            SetTeam(uid);      

            SetExp(setData);

            SetText(heightText, DBaccessor.DB.Instance.CharacterInfo.text_height(uid));

            SetText(bloodTypeText, DBaccessor.DB.Instance.CharacterInfo.text_bloodType(uid));

            SetText(birtdayText, DBaccessor.DB.Instance.CharacterInfo.text_birtday(uid));

            SetText(fvoriteTankText, DBaccessor.DB.Instance.CharacterInfo.text_fvorite_tank(uid));

            if (bonusList != null)
            {
                bonusList.StartSetup(uid, setData.Rank);
            }
        }

        public void StartSetup()
        {
            setup = false;

            StartCoroutine(Setup());
        }

        public bool IsSetup()
        {
            return setup;
        }

        public bool IsDialogOpen()
        {
            return bonusList != null && bonusList.IsOpen();
        }

        private void Start()
        {
            // Blanks every label until real data arrives; the icons and portrait hidden below
            // become visible again only when LoadSetSprite has a sprite for them.
            InitText(belongingText);
            InitText(nameText);
            InitText(schoolText);
            InitText(teamText);
            InitText(heightText);
            InitText(bloodTypeText);
            InitText(birtdayText);
            InitText(fvoriteTankText);
            InitText(lvTitleText);
            InitText(lvText);
            InitText(nextExpText);

            if(schoolIcon != null)
            {
                schoolIcon.gameObject.SetActive(false);
            }

            if(teamIcon != null)
            {
                teamIcon.gameObject.SetActive(false);
            }

            if (charaImage != null)
            {
                charaImage.gameObject.SetActive(false);
            }

            if (bonusListButton != null)
            {
                // Open on the bonus list shows the dialog only after its rows are built, so early
                // presses do nothing.
                bonusListButton.onClick.AddListener(OnBonusListButton);
            }

            ResetExp();
        }

        private void OnDestroy()
        {
            // Releases the message group that Setup loaded.
            MessageManager.Instance.UnloadGroup(DBaccessor.MESSAGEGROUP.Defs.CharacterProfile);
        }

        private void InitText(Text target)
        {
            if (target != null)
            {
                target.text = null;
            }
        }

        /// <summary>
        /// メッセージをロードしてテキストを設定しておく
        /// </summary>
        private IEnumerator Setup()
        {
            // The group is loaded only when it is not already ready, so calling StartSetup again
            // does not reload it.
            if (!MessageManager.Instance.IsReadyGroup(DBaccessor.MESSAGEGROUP.Defs.CharacterProfile))
            {
                yield return MessageManager.Instance.LoadGroup(DBaccessor.MESSAGEGROUP.Defs.CharacterProfile);
            }

            if (lvTitleText != null)
            {
                SetText(lvTitleText, (uint)DBaccessor.MESSAGE_ID.OutGame.MEMBER_DETAIL_LV_TITLE);
            }

            // These fragments are combined with values in SetTeam and SetExp, so they must be
            // cached before SetChara runs.
            nextInfo = GetMessage((uint)DBaccessor.MESSAGE_ID.OutGame.MEMBER_DETAIL_NEXT_INFO);
            nextUnit = GetMessage((uint)DBaccessor.MESSAGE_ID.OutGame.MEMBER_DETAIL_NEXT_UNIT);
            lvUnit = GetMessage((uint)DBaccessor.MESSAGE_ID.OutGame.MEMBER_DETAIL_LV_UNIT);
            notHave = GetMessage((uint)DBaccessor.MESSAGE_ID.OutGame.MEMBER_DETAIL_NOT_HAVE);
            connectingText = GetMessage((uint)DBaccessor.MESSAGE_ID.OutGame.MEMBER_DETAIL_TEAM_CONNECT);
            teamUnit = GetMessage((uint)DBaccessor.MESSAGE_ID.OutGame.MEMBER_DETAIL_TEAM_UNIT);

            setup = true;
        }

        /// <summary>
        /// メッセージIDに対応するテキストを取得する
        /// </summary>
        private string GetMessage(uint messageId)
        {
            // An id of 0 means no message and returns null, which clears a label.
            if (messageId == 0)
            {
                return null;
            }

            return MessageManager.Instance.GetMessage(messageId, new object[0]);
        }

        /// <summary>
        /// テキスト要素にメッセージIDに対応するテキストを設定する
        /// </summary>
        private void SetText(Text target, uint setId)
        {
            if (target == null)
            {
                return;
            }
            if(setId != 0)
            {
                target.text = GetMessage(setId);
            }
            else
            {
                target.text = null;
            }
        }

        /// <summary>
        /// 学校情報を設定する
        /// </summary>
        private void SetSchool(uint uid)
        {
            if (uid == 0 || schoolText == null)
            {
                return;
            }

            var schoolId = DBaccessor.DB.Instance.CharacterInfo.school(uid);

            // A school id of 0 means no school: the icon is hidden and the text is cleared.
            if (schoolId != 0)
            {
                schoolText.text = GetMessage(DBaccessor.DB.Instance.SchoolDef.name(schoolId));

                StartCoroutine(LoadSetSprite(DBaccessor.DB.Instance.SchoolDef.iconResId(schoolId), schoolIcon, Color.white));
            }
            else
            {
                schoolIcon.gameObject.SetActive(false);

                schoolText.text = null;
            }

            if (belongingText != null)
            {
                // belongingText starts as the school name alone. SetTeam may extend it to school +
                // connectingText + team + teamUnit.
                belongingText.text = schoolText.text;
            }
        }

        /// <summary>
        /// 所属情報を設定する
        /// </summary>
        private void SetTeam(uint uid)
        {
            if (uid == 0 || teamText == null)
            {
                return;
            }

            var teamId = DBaccessor.DB.Instance.CharacterInfo.original_team(uid);

            if (teamId != 0)
            {
                teamText.text = GetMessage(DBaccessor.DB.Instance.TeamDef.name(teamId));

                StartCoroutine(LoadSetSprite(DBaccessor.DB.Instance.TeamDef.iconResId(teamId), teamIcon, Color.white));

                if (belongingText != null)
                {
                    // String concatenation accepts null, so this still works when the school part
                    // was cleared.
                    belongingText.text += connectingText + teamText.text + teamUnit;
                }
            }
            else
            {
                teamIcon.gameObject.SetActive(false);

                teamText.text = null;
            }
        }

        /// <summary>
        /// 経験値情報を設定する
        /// </summary>
        private void SetExp(Character setData)
        {
            if(lvText != null)
            {
                // With lvUnitSize 19 and rank 7 this gives '<size=19>' + lvUnit + '</size>7'.
                lvText.text = GetLvText() + setData.Rank;
            }

            if(nextExpText != null)
            {
                // Below the maximum level the label reads nextInfo, then the remaining experience,
                // then nextUnit; at the maximum it is cleared.
                if (setData.Rank < DBaccessor.DB.Instance.CommonKeyValue.value_int(DBaccessor.COMMON_KEY_ID.MaxLv))
                {
                    nextExpText.text = nextInfo;

                    nextExpText.text += setData.RemainExp;

                    nextExpText.text += nextUnit;
                }
                else
                {
                    nextExpText.text = null;
                }
            }

            if (expBar != null)
            {
                // NextExpRatio sets the bar's fill, which Image uses in the range 0 to 1.
                expBar.fillAmount = setData.NextExpRatio;
            }
        }

        /// <summary>
        /// 未所持時の代替画像を設定する
        /// </summary>
        private void SetNotHaveCharaImage(uint uid)
        {
            if(uid == 0 || charaImage == null)
            {
                return;
            }

            var imageId = DBaccessor.DB.Instance.CharacterInfo.full_length_Image(uid);

            if(imageId != 0)
            {
                // The full-length image is tinted gray; an image id of 0 loads nothing.
                StartCoroutine(LoadSetSprite(imageId, charaImage, Color.gray));
            }
        }

        /// <summary>
        /// 経験値情報初期化
        /// </summary>
        private void ResetExp()
        {
            if (lvText != null)
            {
                // Shows the level unit followed by the not-owned text, with an empty bar and no
                // next-level info.
                lvText.text = GetNotHaveCharaLvText();
            }

            if (nextExpText != null)
            {
                nextExpText.text = null;
            }

            if (expBar != null)
            {
                expBar.fillAmount = 0;
            }
        }

        /// <summary>
        /// キャラクターごとのレベルリスト表示ボタン押下時の処理
        /// </summary>
        private void OnBonusListButton()
        {
            if (bonusList != null)
            {
                bonusList.Open();
            }
        }


        /// <summary>
        /// 取得したIDからSpriteをセットする
        /// </summary>
        private IEnumerator LoadSetSprite(uint resId, Image imege, Color setColor)
        {
            // Resource id 0 leaves the image untouched, so it stays hidden if Start hid it.
            if (resId == 0)
            {
                yield break;
            }

            var ab = AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));

            if (ab != null)
            {
                // Waits frame by frame until the asset bundle load reports done.
                yield return new WaitUntil(ab.IsDone);

                var sprite = ab.GetAsset<Sprite>();

                if (sprite == null)
                {
                    // A missing sprite also leaves the image as it was.
                    yield break;
                }

                imege.sprite = sprite;

                imege.color = setColor;

                // The image is shown only after its sprite and tint are set.
                imege.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// LvのText
        /// </summary>
        private string GetLvText()
        {
            return "<size=" + lvUnitSize + ">" + lvUnit + "</size>";
        }

        /// <summary>
        /// 未所持時のLvのText
        /// </summary>
        private string GetNotHaveCharaLvText()
        {
            // Used in place of a rank when no owned character is shown.
            return GetLvText() + notHave;
        }
    }
}
