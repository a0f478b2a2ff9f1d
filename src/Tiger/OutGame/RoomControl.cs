/*
 * Runs the costume room for the character whose uid is in MemberDetailControl.globalCharaUid. On
 * start it waits for loading and login, builds the body and hair costume tabs from CharacterList,
 * and loads the 3D model. The user then swaps costumes behind an animated curtain. Picks are held
 * in selectBodyId/selectHairId and compared with startBodyId/startHairId; SaveId sends them to the
 * server only when they differ, on back or home. The coroutine handles changeCostumeFunc and
 * saveCostumeFunc act as busy flags that gate changes, resets, rotation and navigation. A rotation
 * button toggles a vertical mode that swaps canvases, locks screen orientation, re-parents the tab
 * icons and resizes the curtain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Caltenex.WebNetwork;
using DBaccessor;
using Message;
using Sound;

namespace Tiger.OutGame
{
    //--------------------------------
    //	ルームコントローラ
    //--------------------------------
    public class RoomControl : MonoBehaviour
    {
        /// <summary>
        /// Z roll in degrees passed to CostumeIconControl.SetIconParent: 0 while the horizontal
        /// canvas is in use, 90 in vertical mode.
        /// </summary>
        private const float HORIZONTAL_ROLL = 0f;
        private const float VERTICAL_ROLL = 90f;

        /// <summary>
        /// Reactivated by GoDetiail just before this object deactivates itself.
        /// </summary>
        public MemberDetailControl memberDetailControl;
        /// <summary>
        /// Faded in on every OnEnable and faded out in GoDetiail before leaving the room.
        /// </summary>
        public CompositeAnimatorGroup animatorGroup;
        [Space(5)]
        //3Dキャラクター
        public RoomCharacterControl charaControl;

        //カメラ
        public CostumeCameraControl cameraControl;

        [Space(20)]
        public Button[] RotationButton;
        [Space(20)]
        public Button[] UIOffButton;
        public Button[] UIOnButton;
        [Space(20)]
        public Button[] resetButton;
        [Space(20)]
        public Toggle[] bodyToggle;
        public Toggle[] hairToggle;

        [Space(20)] // 衣装名表示
        public Text bodyText;
        /// <summary>
        /// The Out animator plays before a body change and the In animator after the new name is
        /// set; PlayCompositeAnimator skips both in vertical mode.
        /// </summary>
        public CompositeAnimator bodyTextIn;
        public CompositeAnimator bodyTextOut;
        [Space(20)]
        public Text hairText;
        public CompositeAnimator hairTextIn;
        public CompositeAnimator hairTextOut;

        [Space(30)]
        public CostumeIconControl bodyCostumeControl;
        public CostumeIconControl hairCostumeControl;

        [Header("横向き")]
        public GameObject horizontalCanvas;
        public GameObject horizontalUIOnCanvas;
        /// <summary>
        /// Icon parents for the tabs in horizontal mode; SetupCostumeList always starts with these,
        /// and OnRotationButton swaps in the vertical ones.
        /// </summary>
        public Transform horizontalBodyTabStage;
        public Transform horizontalHairTabStage;
        public RectTransform horizontalDropArea;

        [Header("縦向き")]
        public GameObject verticalCanvas;
        public GameObject verticalUIOnCanvas;
        public Transform verticalBodyTabStage;
        public Transform verticalHairTabStage;
        public RectTransform verticalDropArea;

        [Header("着替えカーテン")]
        public GameObject curtainObj;
        /// <summary>
        /// Repositioned and resized by ResetupCurtain to match the current orientation.
        /// </summary>
        public RectTransform[] curtainImage;
        /// <summary>
        /// Overlay that ChangeCostume sets to white, then fades to gray over curtainAlphaTime after
        /// the model has loaded.
        /// </summary>
        public Image showThroughCurtain;
        public CompositeAnimatorGroup curtainAnime;
        /// <summary>
        /// Length of that fade in seconds; at zero or below the fade loop is skipped and the
        /// overlay jumps straight to gray.
        /// </summary>
        public float curtainAlphaTime = 0.5f;

        /// <summary> ボディ衣装リスト </summary>
        private List<CharacterList.CostumeData> bodyCostumeList;
        /// <summary> 首から上衣装リスト </summary>
        private List<CharacterList.CostumeData> hairCostumeList;
        /// <summary> 選択したボディID </summary>
        private uint selectBodyId;
        /// <summary> 選択した首から上ID </summary>
        private uint selectHairId;
        /// <summary> 開始時のボディID </summary>
        private uint startBodyId;
        /// <summary> 開始時の首から上ID </summary>
        private uint startHairId;
        /// <summary> 縦に回転しているかどうかのフラグ </summary>
        private bool verticalMode = false;
        /// <summary> セーブ作業 </summary>
        private Coroutine saveCostumeFunc;
        // 衣装変更 : フェード待ち + 着せ替え + ロード待ち + 保存処理まで
        private Coroutine changeCostumeFunc;
        /// <summary>
        /// True from the start of SetCharacter until the model has loaded; OnResetButton ignores
        /// presses while it is set.
        /// </summary>
        private bool setupCharaData = false;
        /// <summary>
        /// Fade progress, advanced only in FixedUpdate while a costume change coroutine exists;
        /// ChangeCostume resets it and reads it.
        /// </summary>
        private float curtainAlphaTimeCount = 0f;
        /// <summary> 選択中の衣装の種類 </summary>
        private CostumeType nowCostumeType;

        // 始まり
        private void Start()
        {
            //ボタン登録
            AddFuncToButton(RotationButton, OnRotationButton);
            // UIOff buttons hide the UI and UIOn buttons bring it back; SetUIHide picks the
            // canvases for the current orientation.
            AddFuncToButton(UIOffButton, () => { SetUIHide(true); });
            AddFuncToButton(UIOnButton, () => { SetUIHide(false); });
            AddFuncToButton(resetButton, OnResetButton);

            // トグルボタン登録
            AddFuncToToggle(bodyToggle, OnBodyToggle);
            AddFuncToToggle(hairToggle, OnHairToggle);
            // Listeners are registered first, so turning the body toggles on here can fire
            // OnBodyToggle.
            UpdateToggleImage(CostumeType.Body);

            // ジャイロを有効に
            Input.gyro.enabled = true;

            // 衣装タブの有効化
            if(bodyCostumeControl != null)
            {
                // Matches the initial body toggle: only the body tab takes input at first.
                bodyCostumeControl.enabled = true;
            }
            if(hairCostumeControl != null)
            {
                hairCostumeControl.enabled = false;
            }
            // Setup is asynchronous; until this coroutine ends the costume lists may be null and
            // the reset button is blocked.
            StartCoroutine(SetCharacter());
        }

        /// <summary>
        /// 全てのボタンに同じ関数を登録する
        /// </summary>
        /// <param name="target">ボタン配列</param>
        /// <param name="func">呼び出す関数</param>
        private void AddFuncToButton(Button[] target, UnityAction func)
        {
            // A null or empty array is a no-op, and null entries are skipped, so unassigned
            // inspector slots are allowed.
            if(target == null || target.Length == 0)
            {
                return;
            }

            for(int i = 0;i < target.Length; i++)
            {
                if(target[i] != null)
                {
                    target[i].onClick.AddListener(func);
                }
            }
        }

        /// <summary>
        /// 全てのToggleに同じ関数を登録する
        /// </summary>
        /// <param name="target">Toggle配列</param>
        /// <param name="func">呼び出す関数</param>
        private void AddFuncToToggle(Toggle[] target, UnityAction<bool> func)
        {
            if(target == null || target.Length == 0)
            {
                return;
            }

            for(int i = 0; i < target.Length; i++)
            {
                if(target[i] != null)
                {
                    target[i].onValueChanged.AddListener(func);
                }
            }
        }

        /// <summary>
        /// 全てのTogglesのフラグON/OFFを切り替える
        /// </summary>
        /// <param name="target">Toggle配列</param>
        private void SetToggleFlag(Toggle[] target, bool isOn)
        {
            if (target == null || target.Length == 0)
            {
                return;
            }
            for (int i = 0; i < target.Length; i++)
            {
                if (target[i] == null)
                {
                    continue;
                }
                target[i].isOn = isOn;
            }
        }

        /// <summary>
        /// 全てのGameObjectのActive切替
        /// </summary>
        /// <param name="target">対象のGameObject配列</param>
        /// <param name="active">Active状態</param>
        private void SetActiveObj(GameObject[] target, bool active)
        {
            if (target == null || target.Length == 0)
            {
                return;
            }
            for (int i = 0; i < target.Length; i++)
            {
                if (target[i] != null)
                {
                    target[i].gameObject.SetActive(active);
                }
            }
        }

        /// <summary> アクティブになった時 </summary>
        private void OnEnable()
        {
            //ハードキー登録
            HeaderControl.PushState(OnBackButton);
            // Registers the back and home handlers with the header; both save before leaving.
            HeaderControl.PushHome(OnHomeButton);
            // 複数タッチ有効にする(スクロールと回転を同時に行うため)
            Input.multiTouchEnabled = true;

            if(animatorGroup != null)
            {
                animatorGroup.FadeIn(false);
            }

            HeaderControl.SetTitle(15100u); // 衣装ルーム

            if(bodyCostumeControl != null)
            {
                // Clears NEW marks on the tab icons each time the room opens.
                bodyCostumeControl.NewFlagOff();
            }
            if(hairCostumeControl != null)
            {
                hairCostumeControl.NewFlagOff();
            }

            // 現在装備中の衣装を番号で保持（変更分が保存されてないかもしれないので装備中の衣装で再設定）
            var chara = GetChara(MemberDetailControl.globalCharaUid);
            // Linear search of PlayerStatus' character list; when no character matches, the
            // previous selection state is kept.
            if (chara != null)
            {
                // Start and selection are set equal, so reset and save see no change until the
                // user picks something.
                startBodyId = selectBodyId = chara.bodyCostume;
                startHairId = selectHairId = chara.hairCostume;
                if ((startBodyId == 0 || startHairId == 0) && !bodyCostumeList.IsNullOrEmpty() && !hairCostumeList.IsNullOrEmpty())
                {
                    // Skipped until SetupCostumeList has filled bodyCostumeList and hairCostumeList;
                    // on the first enable LoadCharaModel applies the same pair afterwards.
                    startBodyId = selectBodyId = bodyCostumeList[0].id;
                    startHairId = selectHairId = hairCostumeList[0].id;
                }
                // Highlights the equipped icons and shows each tab's default button only when the
                // item isn't the default.
                SetSelectIcon(CostumeType.Body, selectBodyId);
                SetSelectIcon(CostumeType.Hair, selectHairId);
            }
        }

        /// <summary> 非アクティブになった時 </summary>
        private void OnDisable()
        {
            // 画面回転設定を戻す
            Screen.orientation = ScreenOrientation.AutoRotation; // 横回転を有効にする

            // Undoes the multi-touch setting made in OnEnable and SetCharacter.
            Input.multiTouchEnabled = false;

            // If the room closes while still vertical, landscape auto-rotation is restored;
            // verticalMode itself is not cleared here.
            if (verticalMode)
            {
                SetOrientationAuto();
            }

            // Turns off the gyro that Start enabled.
            Input.gyro.enabled = false;
        }

        /// <summary>
        /// 着せ替え行う
        /// </summary>
        /// <param name="type">"上半身"か"下半身"か</param>
        /// <param name="clickId">クリックされた衣装のID</param>
        /// <param name="newFlag">NEWのフラグ</param>
        public void ChangeCostume(CostumeType type, uint clickId, bool newFlag)
        {
            // 処理中ならば
            if (changeCostumeFunc != null || saveCostumeFunc != null || clickId == 0)
            {
                // Ignores clicks while another change or a save is running, and ignores id 0.
                return;
            }
            // Each flag is set only when the clicked type matches and the id differs. For example,
            // clicking body 12 while 12 is selected leaves both false; the curtain, camera reset
            // and sound still run, but nothing is reloaded.
            var changeCostumeBody = type == CostumeType.Body && selectBodyId != clickId;
            var changeCostumeHair = type == CostumeType.Hair && selectHairId != clickId;

            if(changeCostumeBody)
            {
                selectBodyId = clickId;
                // The old name animates out before the curtain closes; the new name is set and
                // animated in inside the callback.
                PlayCompositeAnimator(bodyTextOut);
            }
            if (changeCostumeHair)
            {
                selectHairId = clickId;
                PlayCompositeAnimator(hairTextOut);
            }

            // The callback runs in the middle of the coroutine, once the curtain has fully closed,
            // so the swap is hidden.
            changeCostumeFunc = StartCoroutine(ChangeCostume(() =>
            {
                // キャラがいなければ処理を止める
                if (charaControl == null)
                {
                    return;
                }
                // RequestLoadBody starts an asynchronous load; ChangeCostume waits for IsLoadEnd
                // before opening the curtain.
                if (changeCostumeBody)
                {
                    charaControl.RequestLoadBody(selectBodyId);
                    SetSelectIcon(type, selectBodyId);
                    SetCostumeName(bodyText, DBaccessor.DB.Instance.CostumeBody.get_name(clickId));
                    PlayCompositeAnimator(bodyTextIn);
                }
                if (changeCostumeHair)
                {
                    charaControl.RequestLoadHair(selectHairId);
                    SetSelectIcon(type, selectHairId);
                    SetCostumeName(hairText, DBaccessor.DB.Instance.CostumeHair.get_name(clickId));
                    PlayCompositeAnimator(hairTextIn);
                }
                // Resets the camera and reapplies the current orientation mode so the new outfit
                // is framed the same way in either layout.
                if (cameraControl != null)
                {
                    cameraControl.ResetAngle();
                    cameraControl.SetVerticalMode(verticalMode);
                }

                // 着替え音
                SoundManager.PlaySE(SOUNDSE.Defs.SE_1064);
            }
            , type == CostumeType.Body ? DB.Instance.CostumeBody.get_CostumeChangeAction(clickId) : DB.Instance.CostumeHair.get_CostumeChangeAction(clickId)));
        }

        /// <summary>
        /// 全て初期衣装に戻して着替え
        /// </summary>
        public void SetDefault(CostumeType setType)
        {
            // Goes through ChangeCostume, so the same busy guards apply and nothing reloads when
            // the default is already selected.
            ChangeCostume(setType, GetDefaultCostume(setType), false);
        }

        private void SetCostumeName(Text name, uint nameId)
        {
            if (name == null)
            {
                return;
            }
            // nameId is the message id taken from the costume table; MessageManager turns it into
            // the displayed text.
            name.text = Message.MessageManager.Instance.GetMessage(nameId);
        }

        /// <summary>
        /// Order: show curtain, play its fade-in and wait, apply the change, wait for model load,
        /// restart animations, fade the overlay white to gray, play the curtain fade-out and wait,
        /// fire the costume motion, hide the curtain, clear the handle. The trigger uid defaults to
        /// 0, which means no motion.
        /// </summary>
        private IEnumerator ChangeCostume(System.Action change, uint animatorTriggerUid = 0)
        {
            if (showThroughCurtain != null)
            {
                // The previous change left the overlay gray, so it goes back to white before the
                // curtain closes.
                showThroughCurtain.color = Color.white;
            }
            SetCurtainObjActive(true);

            if (curtainAnime != null)
            {
                curtainAnime.FadeIn(false);

                // Polls each frame until the curtain animation group reports it has stopped.
                while (curtainAnime.isPlaying.Value)
                {
                    yield return null;
                }
            }

            // Runs only after the curtain has covered the model.
            change();

            if (charaControl != null)
            {
                // ロード待ち
                while (!charaControl.IsLoadEnd())
                {
                    // Once loading finishes, all animations restart so the new model isn't seen
                    // mid-motion when the curtain opens.
                    yield return null;
                }

                // 見切れて見れちゃいけないのでアニメを初めから再生
                charaControl.ResetAnimeAll();
            }

            if (showThroughCurtain != null)
            {
                // The counter is advanced by FixedUpdate, not by this loop, so the fade follows
                // fixed time steps.
                curtainAlphaTimeCount = 0f;
                var rate = 0f;
                while (curtainAlphaTimeCount < curtainAlphaTime)
                {
                    rate = curtainAlphaTimeCount / curtainAlphaTime;
                    // Linear blend from white toward Color.gray. For example, with
                    // curtainAlphaTime 0.5 and count 0.25, rate is 0.5 and the color is (0.75,
                    // 0.75, 0.75, 1).
                    showThroughCurtain.color = Color.white + (Color.gray - Color.white) * rate;
                    yield return null;
                }
                // Snaps to the exact end color, because the loop exits before rate reaches 1.
                showThroughCurtain.color = Color.gray;
            }
            if (curtainAnime != null)
            {
                curtainAnime.FadeOut();

                while (curtainAnime.isPlaying.Value)
                {
                    yield return null;
                }
            }

            // 衣装のモーションを再生
            if (charaControl != null && animatorTriggerUid > 0)
            {
                // The trigger name comes from the animator trigger table and is sent to every
                // animator on the character once the curtain is open.
                charaControl.SetTriggerAll(DB.Instance.CharacterAnimatorTrigger.get_Trigger(animatorTriggerUid));
            }

            SetCurtainObjActive(false);
            // Clearing the handle last releases everything that waits on it: new changes, reset,
            // rotation, camera control and GoDetiail.
            changeCostumeFunc = null;
        }

        private void Update()
        {
            if(cameraControl != null)
            {
                // Camera rotation pauses while a costume change runs or a tab icon is being
                // dragged.
                cameraControl.play = !IsCameraControlStop();
            }
        }

        private void FixedUpdate()
        {
            // Advances only during a change and stops at the limit, so the counter ends at or just
            // past curtainAlphaTime. Inside FixedUpdate, Unity's Time.deltaTime returns the fixed
            // step.
            if (changeCostumeFunc != null && curtainAlphaTimeCount < curtainAlphaTime)
            {
                curtainAlphaTimeCount += Time.deltaTime;
            }
        }

        private void SetCurtainObjActive(bool active)
        {
            if (curtainObj != null)
            {
                curtainObj.SetActive(active);
            }
        }

        private IEnumerator SetCharacter()
        {
            // 読み込み待ち
            setupCharaData = true;
            // Waits for the game's loading state to clear.
            while (GameControl.IsLoading())
            {
                yield return null;
            }
            // 複数タッチ有効にする(スクロールと回転を同時に行うため)
            Input.multiTouchEnabled = true;

            // ログイン待ち、ログインのネットワークコネクションが出来たときにキャラ情報取得が始まる
            while (!PlayerStatus.current.isLogined)
            {
                // Waits for login before building the lists and loading the model. The lists must
                // exist first, because LoadCharaModel backs out of the room when either is empty.
                yield return null;
            }

            // 衣装一覧を生成
            SetupCostumeList(MemberDetailControl.globalCharaUid);

            // 3Dモデルの読み込みを待つ
            yield return LoadCharaModel(MemberDetailControl.globalCharaUid);

            // Setup is finished, so the reset button works again.
            setupCharaData = false;
        }

        private void SetSelectIcon(CostumeType type, uint setId)
        {
            // Each tab marks the given id as selected and shows its default button only when the
            // id isn't the character's default.
            if(type == CostumeType.Body)
            {
                bodyCostumeControl.SetSelect(setId);
                bodyCostumeControl.SetOnDefaultButton(setId != GetDefaultCostume(CostumeType.Body));
            }
            else if (type == CostumeType.Hair)
            {
                hairCostumeControl.SetSelect(setId);
                hairCostumeControl.SetOnDefaultButton(setId != GetDefaultCostume(CostumeType.Hair));
            }
        }

        private IEnumerator LoadCharaModel(uint charaId)
        {
            // Without both lists there is nothing to dress, so the header goes back and the
            // coroutine stops.
            if (bodyCostumeList.IsNullOrEmpty() || hairCostumeList.IsNullOrEmpty())
            {
                // ちょっと前の画面に戻す
                HeaderControl.OnBack();
                yield break;
            }

            Character chara = GetChara(charaId);
            if (chara != null)
            {
                startBodyId = selectBodyId = chara.bodyCostume;
                startHairId = selectHairId = chara.hairCostume;
                // If either equipped id is 0, both ids are replaced by the first list entries.
                // SaveId then finds start equal to selection, so it sends no request.
                if (startBodyId == 0 || startHairId == 0)
                {
                    startBodyId = selectBodyId = bodyCostumeList[0].id;
                    startHairId = selectHairId = hairCostumeList[0].id;
                    yield return StartCoroutine(SaveId());
                }
                SetSelectIcon(CostumeType.Body, selectBodyId);
                SetSelectIcon(CostumeType.Hair, selectHairId);
            }
            // Names are shown even when the character was not found, using whatever ids are
            // selected.
            SetCostumeName(bodyText, DBaccessor.DB.Instance.CostumeBody.get_name(selectBodyId));
            SetCostumeName(hairText, DBaccessor.DB.Instance.CostumeHair.get_name(selectHairId));
            PlayCompositeAnimator(bodyTextIn);
            PlayCompositeAnimator(hairTextIn);

            // The model is reloaded only when a different character is on display; the wait keeps
            // the coroutine running until it has loaded.
            if (charaControl != null && charaControl.currentCharaId != charaId)
            {
                charaControl.SetCharacter(charaId);

                while (!charaControl.IsLoadEnd())
                {
                    yield return null;
                }
            }
        }

        private Character GetChara(uint uid)
        {
            // Returns the first character whose info.uid matches, or null for a missing or empty
            // list.
            List<Character> characters = PlayerStatus.current.characterList;
            if (!characters.IsNullOrEmpty())
            {
                for (int i = 0; i < characters.Count; i++)
                {
                    if (characters[i].info.uid == uid)
                    {
                        return characters[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Copies nonzero entries as uint; for example, [0, 5, 7] becomes [5, 7]. A null or empty
        /// source returns early and leaves target uncleared.
        /// </summary>
        private void CopyCostumeList(List<int> list, List<uint> target)
        {
            if(list.IsNullOrEmpty() || target == null)
            {
                return;
            }

            target.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                if(list[i] != 0)
                {
                    target.Add((uint)list[i]);
                }
            }
        }

        /// <summary>
        /// リストから衣装を生成する
        /// </summary>
        private void SetupCostumeList(uint charaId)
        {
            // If the character data is missing, the lists keep their earlier values, so on first
            // entry they stay null and LoadCharaModel backs out.
            var chara = CharacterList.Instance.GetCharaData(charaId);
            if(chara == null)
            {
                return;
            }
            // 衣装リストを設定
            bodyCostumeList = chara.bodyCostumeList;
            // The character's own list objects are held, not copies.
            hairCostumeList = chara.hairCostumeList;

            // 着せ替えタブ生成
            bodyCostumeControl.Setup(this, CostumeType.Body, horizontalBodyTabStage, bodyCostumeList, new uint[0]);
            // デフォルトの髪を追加
            uint[] defaultHair = { GetDefaultCostume(CostumeType.Hair) };
            // The hair tab gets the character's default hair as an extra entry; the body tab gets
            // an empty array.
            hairCostumeControl.Setup(this, CostumeType.Hair, horizontalHairTabStage, hairCostumeList, defaultHair);
            // ドロップエリアを設定
            bodyCostumeControl.dropRect = horizontalDropArea;
            // Setup always starts on the horizontal drop area; OnRotationButton switches it for
            // vertical mode.
            hairCostumeControl.dropRect = horizontalDropArea;
            // NEWフラグ更新を送信
            UpdataCostumeSetstate();
        }



        /// <summary>
        /// トグルチェック
        /// </summary>
        private void OnBodyToggle(bool flag)
        {
            // Every toggle change fires, including the one turning off, so only the turn-on event
            // acts.
            if (!flag)
            {
                return;
            }

            // Remembered so SetToggleType can restore the same tab after a rotation.
            nowCostumeType = CostumeType.Body;
            if (bodyCostumeControl != null)
            {
                bodyCostumeControl.enabled = true;
            }
            if (hairCostumeControl != null)
            {
                hairCostumeControl.enabled = false;
            }
        }
        private void OnHairToggle(bool flag)
        {
            if (!flag)
            {
                return;
            }

            nowCostumeType = CostumeType.Hair;
            if (bodyCostumeControl != null)
            {
                bodyCostumeControl.enabled = false;
            }
            if (hairCostumeControl != null)
            {
                hairCostumeControl.enabled = true;
            }
        }

        /// <summary>
        /// ボタンの表示を切り替え
        /// 位置は固定させておく
        /// </summary>
        private void SetToggleType(CostumeType setType)
        {
            // Both arrays are set, so the toggles on the newly shown canvas match the active tab.
            SetToggleFlag(bodyToggle, CostumeType.Body == setType);
            SetToggleFlag(hairToggle, CostumeType.Hair == setType);
        }

        /// <summary>
        /// RotationButtonを押したとき、縦表示と横表示を切り替える
        /// </summary>
        public void OnRotationButton()
        {
            // Rotation is refused while a change runs, input is blocked, the camera is still
            // resetting, or a required reference is missing.
            if (cameraControl == null || horizontalCanvas == null || verticalCanvas == null || changeCostumeFunc != null || GameControl.IsBlocked() || cameraControl.IsPlayingResetAngle())
            {
                return;
            }

            verticalMode = !verticalMode;
            cameraControl.SetVerticalMode(verticalMode);

            //--- HeaderControlにて必要な箇所のみ手前に表示
            HeaderControl.SetEnable(!verticalMode, !verticalMode, !verticalMode, HeaderControl.StaminaType.Stamina);
            // The header is shown only in horizontal mode.
            horizontalCanvas.SetActive(!verticalMode);
            verticalCanvas.SetActive(verticalMode);

            // Vertical mode locks the screen to LandscapeLeft; leaving it goes back to
            // landscape-only auto-rotation.
            if (verticalMode)
            {
                // 画面の向きを固定
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
            else
            {
                SetOrientationAuto();
            }

            // Icons move to the stages of the active layout and are rolled 90 degrees in vertical
            // mode.
            float iconParentRollZ = verticalMode ? VERTICAL_ROLL : HORIZONTAL_ROLL;
            bodyCostumeControl.SetIconParent(verticalMode ? verticalBodyTabStage : horizontalBodyTabStage, iconParentRollZ);
            hairCostumeControl.SetIconParent(verticalMode ? verticalHairTabStage : horizontalHairTabStage, iconParentRollZ);

            bodyCostumeControl.dropRect = verticalMode ? verticalDropArea : horizontalDropArea;
            hairCostumeControl.dropRect = verticalMode ? verticalDropArea : horizontalDropArea;

            SetToggleType(nowCostumeType);

            // The curtain is reshaped for the new orientation.
            ResetupCurtain();
        }

        private void ResetupCurtain()
        {
            // This object's own rect is the reference size; without it, or without curtain images,
            // nothing is changed.
            RectTransform rt = GetComponent<RectTransform>();
            if (rt == null)
            {
                return;
            }
            if (curtainImage.IsNullOrEmpty())
            {
                return;
            }

            for (int i = 0; i < curtainImage.Length; i++)
            {
                if(curtainImage[i] == null)
                {
                    continue;
                }
                // Anchored at the bottom-left corner, with rotation reset to 0.
                TBtransform.SetRotationZ(curtainImage[i], 0f);
                curtainImage[i].anchorMin = Vector2.zero;
                curtainImage[i].anchorMax = Vector2.zero;
                // Vertical places each image at half width on the bottom edge, horizontal at half
                // height on the left edge, and width and height swap. For a 1920x1080 rect,
                // vertical gives position (960, 0) and size (1080, 1920); horizontal gives (0,
                // 540) and (1920, 1080).
                curtainImage[i].anchoredPosition = new Vector3(verticalMode ? rt.rect.width * 0.5f : 0f, verticalMode ? 0f : rt.rect.height * 0.5f, 0f);
                curtainImage[i].sizeDelta = new Vector2(verticalMode ? rt.rect.height : rt.rect.width, verticalMode ? rt.rect.width : rt.rect.height);
            }
        }

        /// <summary>
        /// First sets whichever landscape side the device reports, then switches to AutoRotation
        /// with only the two landscape sides allowed.
        /// </summary>
        private void SetOrientationAuto()
        {
            if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                Screen.orientation = ScreenOrientation.LandscapeRight; // もとに戻る
            }
            else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
            Screen.orientation = ScreenOrientation.AutoRotation; // 横回転を有効にする
            // 縦回転を無効に
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
        }

        /// <summary>
        /// 上半身下半身選択画像を切り替える
        /// 選んでいないほうはグレーにする
        /// </summary>
        private void UpdateToggleImage(CostumeType type)
        {
            // Same result as SetToggleType, but both arrays must be non-null because they are
            // indexed directly.
            for (int i = 0; i < bodyToggle.Length; i++)
            {
                if(bodyToggle[i] != null)
                {
                    bodyToggle[i].isOn = type == CostumeType.Body;
                }
            }
            for (int i = 0; i < hairToggle.Length; i++)
            {
                if (hairToggle[i] != null)
                {
                    hairToggle[i].isOn = type == CostumeType.Hair;
                }
            }
        }

        /// <summary>
        /// 裏UIの表示を切り替える
        /// </summary>
        private void SetUIHide(bool hide)
        {
            // The UIOn canvas is the inverse of the main canvas, so hiding the UI shows its
            // restore button. The header is toggled only in horizontal mode.
            if (verticalMode)
            {
                if (verticalCanvas)
                {
                    verticalCanvas.SetActive(!hide);
                }
                if (verticalUIOnCanvas)
                {
                    verticalUIOnCanvas.SetActive(hide);
                }
            }
            else
            {
                HeaderControl.SetEnable(!hide, !hide, !hide, HeaderControl.StaminaType.Stamina);
                if (horizontalCanvas)
                {
                    horizontalCanvas.SetActive(!hide);
                }
                if (horizontalUIOnCanvas)
                {
                    horizontalUIOnCanvas.SetActive(hide);
                }
            }
        }

        private void OnBackButton()
        {
            // Ignored while a save is already running.
            if (saveCostumeFunc != null)
            {
                return;
            }
            // Returns to horizontal first, so the header and orientation are restored before
            // leaving.
            if (verticalMode)
            {
                OnRotationButton();
            }
            saveCostumeFunc = StartCoroutine(GoDetiail());
        }

        private IEnumerator GoDetiail()
        {
            // Saves before refreshing CharacterList, so the refreshed data includes the saved
            // costume.
            yield return StartCoroutine(SaveId());

            //--- キャラクター情報一覧を最新データに更新する  
            CharacterList.Instance.DataListUpdate();
            // The camera reset and the fade-out run together, and the loop waits until both are
            // done.
            if (cameraControl != null && animatorGroup != null)
            {
                cameraControl.ResetAngle(0.5f);
                animatorGroup.FadeOut();
                while (cameraControl.IsPlayingResetAngle() || animatorGroup.isPlaying.Value)
                {
                    yield return null;
                }
            }
            // A costume change still in progress is allowed to finish before the screen closes.
            while(changeCostumeFunc != null)
            {
                yield return null;
            }

            // キャラ詳細画面が残ってるように見せる
            if (memberDetailControl != null)
            {
                memberDetailControl.gameObject.SetActive(true);
            }

            // カメラの回転操作をやめる
            if (cameraControl != null)
            {
                cameraControl.play = false;
            }

            // 操作ブロックの解除
            GameControl.SetBlockObject(null);
            // Unblocks input set by SaveId, clears the handle, then deactivates, which runs
            // OnDisable.
            saveCostumeFunc = null;
            gameObject.SetActive(false);
        }

        private void OnHomeButton()
        {
            // 保存処理と遷移が中断されると保存が行われなくなるかもしれないのでSaveIdを中断しないようにする
            if (saveCostumeFunc != null)
            {
                return;
            }

            // The save must finish before the scene changes; the callback clears the handle after
            // the scene request.
            saveCostumeFunc = StartCoroutine(SaveId(() =>
            {
                GameControl.GotoScene("Home", true, false, false, HeaderControl.StaminaType.Stamina, 1, 0, true);
                saveCostumeFunc = null;
            }));
        }

        /// <summary> リセットボタンタップ時 </summary>
        private void OnResetButton()
        {
            // Ignored during setup, a costume change or a save.
            if(setupCharaData || changeCostumeFunc != null || saveCostumeFunc != null)
            {
                return;
            }
            // 変更がないときにリセットを起こさない
            if (selectBodyId == startBodyId && selectHairId == startHairId)
            {
                // With nothing changed, only the camera resets, with a 0.5 argument.
                if (cameraControl != null)
                {
                    cameraControl.ResetAngle(0.5f);
                }
                return;
            }
            // Reverts the selection to the ids held since the room opened.
            selectBodyId = startBodyId;
            selectHairId = startHairId;

            PlayCompositeAnimator(bodyTextOut);
            PlayCompositeAnimator(hairTextOut);

            changeCostumeFunc = StartCoroutine(ChangeCostume(() =>
            {
                // キャラがいなければ処理を止める
                if (charaControl == null)
                {
                    return;
                }
                SetSelectIcon(CostumeType.Body, selectBodyId);
                SetSelectIcon(CostumeType.Hair, selectHairId);
                SetCostumeName(bodyText, DBaccessor.DB.Instance.CostumeBody.get_name(selectBodyId));
                SetCostumeName(hairText, DBaccessor.DB.Instance.CostumeHair.get_name(selectHairId));
                PlayCompositeAnimator(bodyTextIn);
                PlayCompositeAnimator(hairTextIn);
                // Reloads the whole character with both start ids in one call, rather than loading
                // body and hair separately.
                charaControl.SetCharacter(MemberDetailControl.globalCharaUid, selectBodyId, selectHairId, null);

                // リセット
                if (cameraControl != null)
                {
                    cameraControl.ResetAngle();
                    cameraControl.SetVerticalMode(verticalMode);
                }
            }));
        }

        /// <summary> IDをセーブ </summary>
        private IEnumerator SaveId(System.Action endActon = null)
        {
            // セーブ時にアクセス集中の防止のため操作をブロックする
            GameControl.SetBlockObject(gameObject);

            // もし選択した装備のIDが保存していたDBのIDと異なったらセーブを行う 
            if (startBodyId != selectBodyId || startHairId != selectHairId)
            {
                // Sent only when the selection differs from the start ids. The callback writes the
                // ids from the server's reply into the player's character record, which OnEnable
                // and LoadCharaModel read later.
                yield return ApiControl.CostumeChange((int)MemberDetailControl.globalCharaUid, (int)selectHairId, (int)selectBodyId, (res) => {
                    // The GetChara result is used without a null check.
                    var character = GetChara(MemberDetailControl.globalCharaUid);
                    character.bodyCostume = (uint)res.response.respace.costume_body_uid;
                    character.hairCostume = (uint)res.response.respace.costume_hair_uid;
                });
            }

            // Runs after the request, or at once when nothing changed.
            if (endActon != null)
            {
                endActon();
            }
        }


        /// <summary>
        /// 着せ替え中かタブを操作中ならどのタブも回転操作を停止する
        /// </summary>
        public bool IsCameraControlStop()
        {
            // True while a costume change runs or either tab is being dragged; Update uses this to
            // pause the camera.
            return changeCostumeFunc != null || IsTabCameraControlStop(bodyCostumeControl) || IsTabCameraControlStop(hairCostumeControl);
        }

        /// <summary>
        /// 対象のタブが操作中かどうかを返す
        /// </summary>
        private bool IsTabCameraControlStop(CostumeIconControl costumeIconControl)
        {
            // A missing tab counts as not dragging.
            return costumeIconControl != null && costumeIconControl.drag;
        }

        /// <summary>
        /// NEWフラグを全OFFに変更した衣装リストをネットに飛ばす
        /// </summary>
        private void UpdataCostumeSetstate()
        {
            // フラグをOFFに変更した衣装リストを作成
            var costumeFlagList = new List<NwoCostumeflag>();
            // Collects only items with the NEW flag from both lists.
            AddListNewCostume(costumeFlagList, bodyCostumeList, CostumeType.Body);
            AddListNewCostume(costumeFlagList, hairCostumeList, CostumeType.Hair);

            // 新衣装がなければ送らない
            if (costumeFlagList.IsNullOrEmpty())
            {
                // No request is sent when no item is new.
                return;
            }

            // コルーチンでネットに送信
            StartCoroutine(ApiControl.CostumeSetstate(costumeFlagList.ToArray()));
        }


        /// <summary>
        /// 衣装リストから新衣装フラグ在りのみ取得してリストに追加
        /// </summary>
        /// <param name="target">NwoCostumeflag型の衣装保存リスト</param>
        /// <param name="costumeList">CostumeDataリストの衣装リスト</param>
        /// <param name="type">衣装の種類</param>
        private void AddListNewCostume(List<NwoCostumeflag> target, List<CharacterList.CostumeData> costumeList, CostumeType type)
        {
            if (target == null || costumeList.IsNullOrEmpty())
            {
                return;
            }

            // 衣装の種類を設定
            uint costumeType = type == CostumeType.Body ? 6001u : 6000u;

            // 新衣装フラグONの衣装リストを作成
            for (int i = 0; i < costumeList.Count; i++)
            {
                // 新衣装フラグOFFならスキップ
                if (costumeList[i] == null || !costumeList[i].newFlag)
                {
                    continue;
                }

                NwoCostumeflag costumeFlag = new NwoCostumeflag();
                // The per-type key chosen above is looked up in CommonKeyValue to get the
                // costume_type value sent to the server.
                costumeFlag.costume_type = DB.Instance.CommonKeyValue.get_value_int(costumeType);
                costumeFlag.costume_uid = (int)costumeList[i].id;
                // Each entry reports the item as no longer new.
                costumeFlag.isNew = false;

                target.Add(costumeFlag);
            }
        }

        private void PlayCompositeAnimator(CompositeAnimator target)
        {
            // Name animations are skipped entirely in vertical mode.
            if (target == null || verticalMode)
            {
                return;
            }
            target.enabled = true;
            // Rewinding to 0 before Play makes repeated calls restart the animation from the
            // beginning.
            target.Seek = 0f;
            target.Play();
        }

        /// <summary>
        /// Selects which tab, list, text and costume table a call applies to.
        /// </summary>
        public enum CostumeType
        {
            Body,
            Hair
        }

        private uint GetDefaultCostume(CostumeType getType)
        {
            // The default costume is looked up in the CharacterInfo table for the character
            // currently shown.
            return getType == CostumeType.Body ? DB.Instance.CharacterInfo.get_default_costume_body(MemberDetailControl.globalCharaUid) : DB.Instance.CharacterInfo.get_default_costume_hair(MemberDetailControl.globalCharaUid);
        }
    }

}
