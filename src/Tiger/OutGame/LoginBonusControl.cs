/*
 * Shows one login-bonus calendar and its reward dialogs. Assigning loginBonus lays out the day
 * icons, copies today's reward into the open-item dialog and records today's stamp graphic.
 * ShowLoginBonus must come after that assignment, because OpenSequence relies on both and also
 * fills the next-notice panel. Closing the calendar dialog, or taking the header back action,
 * leads to OnSkip, which asks GameControl to go to the "LoginBonus" scene.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Tiger.OutGame
{
    public class LoginBonusControl : MonoBehaviour
    {
        public DialogControl bonusDialog;
        public UnityEngine.UI.Image bonusBackground;
        public RectTransform bonusContent;

        /// <summary>
        /// Filled once from bonusContent's children and reused by later assignments. Their child
        /// order decides which icon stands for which day.
        /// </summary>
        LoginBonusIconControl[] itemControl;
        /// <summary>
        /// Stamp graphic of today's icon. The loginBonus setter sets it, and OpenSequence switches
        /// it on after stampDelay seconds.
        /// </summary>
        Graphic itemStamp;

        float stampDelay = 1.0f;

        public DialogControl openItemDialog;
        public LoginBonusIconControl openItem;
        float dialogDelay = 1.0f;

        [Space]
        public LoginBonusIconControl nextItem;
        public Text nextItemText1, nextItemText2, nextItemText3;

        public UnityEvent onSkip = new UnityEvent();



        LoginBonus _loginBonus = null;

        public LoginBonus loginBonus
        {
            get { return _loginBonus; }

            set
            {
                _loginBonus = value;

                Debug.Log("LoginBonus: " + loginBonus);

                // Assigning null only hides this panel and leaves the icons and itemStamp as they
                // were.
                this.gameObject.SetActive(loginBonus != null);

                if (loginBonus != null) // 表示可能のとき
                {
                    if (bonusBackground)
                    {
                        ImageCache.SubscribeToImage(bonusBackground, loginBonus.bundle,
                            loginBonus.image, false);
                    }


                    if (itemControl.IsNullOrEmpty()) // 初回アクセスのとき
                    {
                        itemControl = bonusContent.GetComponentsInChildren<LoginBonusIconControl>();
                    }


                    // このままだとindexOutOfRangeが出るので、
                    // 先頭からloginBonusの日数だけ表示する

                    int startIndex = itemControl.Length - loginBonus.items.Length;

                    Debug.LogWarningFormat("startIndex: {0}, {1}/{2}",
                        startIndex, loginBonus.items.Length, itemControl.Length);

                    // Icons are right-aligned to the bonus length. With 10 icons and 7 items,
                    // startIndex is 3, so icons 0–2 are hidden and icons 3–9 show days 1–7. More
                    // items than icons makes startIndex negative; the setter then logs and stops,
                    // and the panel stays active.
                    if (startIndex < 0)
                    {
                        Debug.LogErrorFormat("日数が多すぎます: {0} > {1}",
                            loginBonus.items.Length, itemControl.Length);
                        return;
                    }


                    // startIndexまでは非表示にする
                    LoginBonusIconControl[] invisibles = itemControl.Take(startIndex).ToArray();
                    invisibles.ForEach(a => a.gameObject.SetActive(false));


                    // startIndex以降を表示させる

                    LoginBonusIconControl[] visibles = itemControl.Skip(startIndex).ToArray();
                    visibles.ForEach(a => a.gameObject.SetActive(true));

                    // Visible icon i shows day i + 1 and item i. Its state is Done before
                    // loginBonus.day, Open on that day and None after it, so day 3 gives Done,
                    // Done, Open, then None for the rest.
                    for (int i = 0; i < visibles.Length; ++i)
                    {
                        LoginBonusIconControl item = visibles[i];

                        item.dateNumber.text = string.Format("{0}", i + 1);

                        item.targetItem.item = loginBonus.items[i];

                        if (i < loginBonus.day - 1)
                        {
                            item.bonusType = LoginBonusIconControl.LoginBonusType.Done;
                        }
                        else if (i == loginBonus.day - 1)
                        {
                            // SetOpenBonus reads the item from itemControl[startIndex + i], which
                            // is this same icon, so the item assignment above has to run first.
                            SetOpenBonus(startIndex + i);
                            item.bonusType = LoginBonusIconControl.LoginBonusType.Open;

                            itemStamp = item.stampAnimator.GetComponent<Graphic>();
                        }
                        else
                        {
                            item.bonusType = LoginBonusIconControl.LoginBonusType.None;
                        }
                    }
                }
            }
        }

        private void Start()
        {
            HeaderControl.ClearState();
            // The header back action and the dialog's onClose both lead to OnSkip, so either way
            // of leaving moves on to the next bonus.
            HeaderControl.PushState(() =>
            {
                OnSkip(null);
            });

            bonusDialog.closingCancel = true;
            bonusDialog.onClose.AddListener(OnSkip);
        }

        public void ShowLoginBonus()
        {
            Debug.LogWarningFormat(this.gameObject, "ShowLoginBonus: {0}, {1}",
                this.gameObject, loginBonus);

            // Turning the dialog object off and on runs its components' OnDisable and OnEnable
            // again before it is shown. closingCancel stays true until OpenSequence has waited for
            // the opening, then it is set to false.
            bonusDialog.gameObject.SetActive(false);
            bonusDialog.gameObject.SetActive(true);
            bonusDialog.closingCancel = true;

            StartCoroutine(OpenSequence());
        }

        /// <summary>
        /// The steps run in a fixed order: next-notice panel, calendar dialog opening, stampDelay
        /// wait, today's stamp with a sound effect, dialogDelay wait, then the open-item dialog.
        /// With the default delays the stamp appears one second after the dialog opens, and the
        /// item dialog one second after that.
        /// </summary>
        System.Collections.IEnumerator OpenSequence()
        {
            // notice処理
            int next = loginBonus.bonusNotice.Find(a => a > loginBonus.day);
            // next is the first notice day after loginBonus.day.
            SetNextBonus(loginBonus.day, next);


            bonusDialog.Show();
            yield return bonusDialog.WaitOnOpen();

            bonusDialog.closingCancel = false;

            Debug.LogWarning("OpenSequence: " + bonusDialog,
                bonusDialog);

            // wait
            yield return new WaitForSeconds(stampDelay);

            if (itemStamp)
            {
                itemStamp.gameObject.SetActive(true);
            }

            // SE
            Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1005);

            // wait
            yield return new WaitForSeconds(dialogDelay);

            GameControl.SetBlockObject(null);
            openItemDialog.Show();
        }


        /// <summary>
        /// Clones src under dst's parent, copies dst's anchors, position, size and sibling index
        /// onto the clone, then hides dst, so the clone takes dst's place in the layout. Each call
        /// adds a new clone.
        /// </summary>
        T CopyItem<T>(T src, T dst) where T : Component
        {
            var item = Instantiate(src, dst.transform.parent) as T;

            var rect = item.GetComponent<RectTransform>();
            var src_rect = dst.GetComponent<RectTransform>();

            // 複製するときは同じ座標
            rect.anchorMin = src_rect.anchorMin;
            rect.anchorMax = src_rect.anchorMax;

            rect.anchoredPosition = src_rect.anchoredPosition;
            rect.sizeDelta = src_rect.sizeDelta;

            rect.SetSiblingIndex(src_rect.GetSiblingIndex());

            dst.gameObject.SetActive(false);

            return item;
        }

        /// <summary>
        /// Clones the icon at index into the openItem slot. It also writes that item's name and
        /// count into the open-item dialog message.
        /// </summary>
        void SetOpenBonus(int index)
        {
            var itemCtrl = itemControl[index];
            var bonusItem = itemCtrl.targetItem.item;

            Debug.Log("openBonus: " + bonusItem);

            var ctrl = CopyItem(itemCtrl, openItem);

            ctrl.targetItem.item = bonusItem;

            openItemDialog.messageText.text = MessageBuilder.GetMessage(9716, bonusItem.name, bonusItem.count);

        }

        // 何日的の報酬か
        void SetNextBonus(int current, int next)
        {
            // Without a nextItem slot, nothing is filled.
            if (nextItem == null)
            {
                return;
            }

            // A next day before the current one leaves the panel unchanged. Equal days still pass
            // this check.
            if (current > next)
            {
                return;
            }

            // Day next is shown by the icon after the hidden leading ones, as in the setter.
            var itemCtrl = itemControl[itemControl.Length - loginBonus.items.Length + next - 1];
            // The same right-alignment as the setter applies: with 10 icons, 7 items and next 6,
            // the icon used is 10 - 7 + 6 - 1 = 8, which is the sixth visible icon.
            var bonusItem = itemCtrl.targetItem.item;

            Debug.Log("nextBonus: " + bonusItem);

            var ctrl = CopyItem(itemCtrl, nextItem);

            ctrl.targetItem.item = bonusItem;

            if (nextItemText1)
            {
                // The first text receives next - current + 1, so current 4 and next 6 pass 3.
                nextItemText1.text = Message.MessageManager.Instance.GetMessage(12861, next - current + 1);
            }
            if (nextItemText2)
            {
                nextItemText2.text = MessageBuilder.GetMessage(9806, bonusItem.name, bonusItem.count);
            }
            if(nextItemText3)
            {
                nextItemText3.text = Message.MessageManager.Instance.GetMessage(12862);
            }
        }

        void OnSkip(DialogControl dlg)
        {
            Debug.LogWarning("OnSkip: " + gameObject, gameObject);

            GameControl.GotoScene("LoginBonus", false, true, true, HeaderControl.StaminaType.Stamina, 0x1, 0x0, true, 15f, 100f);
        }
    }
}
