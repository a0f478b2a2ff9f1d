/*
 * Runs a dialog where the player swaps two teams of a deck by tapping their leader icons. It is a
 * serializable helper, not a component, so its owner must call Initialize once, then Update every
 * frame, then Open with a deck. Open clones the deck and enters ApplyData, which draws the icons
 * and waits for a first pick. Card clicks are queued and run by Main in the two waiting states,
 * and a second pick moves to SwitchTeam, which swaps the teams and returns to ApplyData. OnClosing
 * checks an OK close, and OnClose hands the recorded button to the SetCloseAction callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    using Message = global::Message.MessageManager;
    [Serializable]
    public class DeckArrangeDialog
    {
        /// <summary>
        /// The button last recorded; Open resets it to CANCEL and OnClose passes it to the close
        /// callback.
        /// </summary>
        public enum ButtonState
        {
            OK,
            CANCEL,
        }

        public delegate void OnButtonEvent(ButtonState button);

        private enum State
        {
            None,
            ApplyData,
            WaitFirstSelect,
            WaitSecondSelect,
            SwitchTeam,
        }

        // UnityEditor
        [SerializeField]
        private State _currentState;

        // class
        private ButtonState _buttonState = ButtonState.CANCEL;
        /// <summary>
        /// Maps each state to its per-frame handler, and both waiting states share Main.
        /// ChangeState looks the handler up here; None has no entry, so it leaves the handler null
        /// and Update does nothing.
        /// </summary>
        private Dictionary<State, Action> _stateMethodTable;
        private Action _stateMethod;
        /// <summary>
        /// A click queued by OnClickCardIcon and run once by Main; a newer click before Main runs
        /// replaces an older one.
        /// </summary>
        private Action _buttonMethod;
        private OnButtonEvent _clickEvent;

        /// <summary>
        /// Indices into _cardIcons and so into the deck's team array; -1 means nothing picked.
        /// </summary>
        private int _firstSelectedIndex = -1;
        private int _secondSelectedIndex = -1;

        //////////////////////////////////////////////
        //////////////////////////////////////////////

        // UnityEditor
        [SerializeField]
        private DialogControl _dialog;
        [SerializeField]
        private PositionContents[] _cardIcons;

        //////////
        [Serializable]
        private class PositionContents
        {
            [SerializeField]
            private CardIconControl _cardIcon;
            [SerializeField]
            private Image _selectedImage;
            [SerializeField]
            private ButtonAdapter _button;

            /// <summary>
            /// A null card hides the icon but keeps its stored card; either way the selection frame
            /// is cleared.
            /// </summary>
            public void SetCard(Card card)
            {
                var exist = card != null;
                if (exist)
                    _cardIcon.card = card;
                //nullだったら表示オフ
                _cardIcon.gameObject.SetActive(exist);

                SetSelected(false);
            }
            public void SetSelected(bool isSelect)
            {
                _selectedImage.gameObject.SetActive(isSelect);
            }
            /// <summary>
            /// The button passes its own entry back, so the handler can find the slot with
            /// Array.IndexOf. An entry without a button never reports clicks.
            /// </summary>
            public void AddClickButtonListner(UnityAction<PositionContents> action)
            {
                if(_button != null)
                {
                    _button.onClick.AddListener(() => action(this));
                }
            }
        }

        ////////////

        private Deck _arrangedDeck;
        public Deck ArrangedDeck
        {
            get { return _arrangedDeck; }
        }

        //////////////////////////////////////////////
        //////////////////////////////////////////////

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            //ダイアログ設定
            if (_dialog != null)
            {
                _dialog.onClosing.AddListener(OnClosing);
                _dialog.onClose.AddListener(OnClose);

                _dialog.confirmButton.onClick.AddListener(() => { OnClickButton(ButtonState.OK); });
                _dialog.cancelButton.onClick.AddListener(() => { OnClickButton(ButtonState.CANCEL); });
            }

            //ステートの初期化
            if(null == _stateMethodTable)
            {
                _stateMethodTable = new Dictionary<State, Action>();
                RegisterStateMethod(State.ApplyData        , ApplyData);
                RegisterStateMethod(State.WaitFirstSelect  , Main);
                RegisterStateMethod(State.WaitSecondSelect , Main);
                RegisterStateMethod(State.SwitchTeam       , SwitchTeam);
            }

            //カード情報ボタンリスナー登録
            if (!_cardIcons.IsNullOrEmpty())
            {
                _cardIcons.ForEach(c =>
                {
                    if (c != null)
                    {
                        c.AddClickButtonListner(OnClickCardIcon);
                    }
                });
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
            // Nothing runs until Open sets a state, since _stateMethod starts null.
            if (null != _stateMethod)
                _stateMethod.Invoke();
        }

        /// <summary>
        /// ダイアログを開く
        /// </summary>
        /// <param name="deck"></param>
        public void Open(Deck deck)
        {
            if (null == _dialog)
                return;

            //リザルト初期化
            OnClickButton(ButtonState.CANCEL);

            //保持したデータを元にパネルを編集状態にする

            _arrangedDeck = Deck.Clone(deck);

            // By now the result is reset to CANCEL and the deck cloned, so closing without OK
            // reports CANCEL and swaps never touch the caller's deck. The caller reads the edited
            // copy from ArrangedDeck.
            _dialog.Show();

            ChangeState(State.ApplyData);
        }
        private void ApplyData()
        {
            if (_arrangedDeck == null)
                return;

            var teams = _arrangedDeck.team;
            if (teams.IsNullOrEmpty())
                return;

            // Runs for a single frame. Icon i shows the leader of team i, and SetCard also clears
            // highlights; the state then waits for a first pick.
            for(int i = 0; i < _cardIcons.Length; ++i)
            {
                if (_cardIcons[i] == null) continue;
                var card = teams[i].Leader;
                _cardIcons[i].SetCard(card);
            }

            ChangeState(State.WaitFirstSelect);
        }

        //////////////////////////////
        //////////////////////////////
        /// メインメソッドが一個しか持てないのでステートを分ける

        private void Main()
        {
            if (null != _buttonMethod)
            {
                _buttonMethod();
                //ボタンメソッド処理が終わったが破棄
                _buttonMethod = null;
            }
        }

        /// <summary>
        /// カードを押されたとき
        /// </summary>
        /// <param name="content"></param>
        private void OnClickCardIcon(PositionContents content)
        {
            if (content == null) return;
            
            // The click is only stored; its state checks run when Main executes it in a waiting
            // state, so they see the state at that time, not at the click.
            _buttonMethod = () =>
            {
                //チームが選ばれた状態ではないとき（最初なら）
                if (_currentState == State.WaitFirstSelect)
                {
                    // A first pick highlights the icon and waits for the second; an icon missing
                    // from _cardIcons falls through to the reset below.
                    _firstSelectedIndex = Array.IndexOf(_cardIcons, content);
                    if (_firstSelectedIndex != -1)
                    {
                        content.SetSelected(true);
                        ChangeState(State.WaitSecondSelect);
                        return;
                    }

                }//チームが選ばれた状態で押されたとき（二つ目なら）
                else if (_currentState == State.WaitSecondSelect) 
                {
                    // An unknown icon here keeps the first pick and keeps waiting. Picking the
                    // same icon twice swaps a team with a copy of itself.
                    _secondSelectedIndex = Array.IndexOf(_cardIcons, content);
                    if (_secondSelectedIndex != -1)
                    {
                        ChangeState(State.SwitchTeam);
                    }
                    return;
                }

                //他はリセット
                ChangeState(State.WaitFirstSelect);
            };
        }

        //入れ替え
        private void SwitchTeam()
        {
            if(_firstSelectedIndex == -1 || _secondSelectedIndex == -1)
            {
                ChangeState(State.WaitFirstSelect);
                return;
            }

            //変更前
            var team1 = _arrangedDeck.team[_firstSelectedIndex] != null ? new Team(_arrangedDeck.team[_firstSelectedIndex]) : null;
            var team2 = _arrangedDeck.team[_secondSelectedIndex] != null ? new Team(_arrangedDeck.team[_secondSelectedIndex]) : null;

            //チームの番号を変更
            if (team1 != null) team1.number = _secondSelectedIndex + 1;
            // Both teams are copied and renumbered to their new 1-based slot. For example, picking
            // 0 then 2 puts a copy of the first team, now number 3, at index 2, and a copy of the
            // third, now number 1, at index 0.
            if (team2 != null) team2.number = _firstSelectedIndex + 1;
            

            //入れ替え処理
            _arrangedDeck.team[_secondSelectedIndex] = team1;
            // The ApplyData that follows redraws the icons, clears the highlight and waits for a
            // new first pick.
            _arrangedDeck.team[_firstSelectedIndex] = team2;

            //データ適用
            ChangeState(State.ApplyData);
        }

        //////////////////////////////
        //////////////////////////////
        /// ダイアログイベント系

        //押された時の記録
        private void OnClickButton(ButtonState button)
        {
            _buttonState = button;
        }

        //閉じる前
        private void OnClosing(DialogControl dialog)
        {
            //決定であればデッキチェック
            if (ButtonState.OK == _buttonState)
            {
                // Only an OK close is checked. When DeckUtility.IsSetBothLeaderAndTankToDeckLeader
                // returns false, the dialog's closingCancel flag is set, an alert is shown, the
                // result reverts to CANCEL and selection restarts, so a later close without OK
                // reports CANCEL.
                if(false == DeckUtility.IsSetBothLeaderAndTankToDeckLeader(_arrangedDeck))//デッキリーダー未設定
                {
                    if (dialog != null)
                    {
                        dialog.closingCancel = true;
                    }
                    GameControl.SetBlockObject( null );
                    var title = Message.Instance.GetMessage(17997);
                    var btnTitle = Message.Instance.GetMessage(10012);
                    HeaderControl.ShowAlertDialog( btnTitle, title, "OK", null, false);
                    OnClickButton(ButtonState.CANCEL);
                    ChangeState(State.WaitFirstSelect);
                    return;
                }
            }
        }

        /// <summary>
        /// ダイアログが閉じられた時のイベントを生やす
        /// </summary>
        /// <param name="dialog"></param>
        private void OnClose(DialogControl dialog)
        {
            //記録された保継を返す
            if (_clickEvent != null)
            {
                // Skipped when no callback is set; otherwise the callback gets OK only if OK was
                // pressed and passed the OnClosing check.
                _clickEvent(_buttonState);
            }
        }

        public void SetCloseAction(OnButtonEvent ev)
        {
            _clickEvent = ev;
        }

        //////////////////////////////
        //////////////////////////////

        /// <summary>
        /// ステートメソッドを登録する
        /// </summary>
        /// <param name="state"></param>
        /// <param name="method"></param>
        private void RegisterStateMethod(State state, Action method)
        {
            // The first method registered for a state is kept and later ones are ignored.
            if (!_stateMethodTable.ContainsKey(state))
            {
                _stateMethodTable.Add(state, method);
            }
        }

        /// <summary>
        /// ステートを変更する
        /// </summary>
        /// <param name="state"></param>
        private void ChangeState(State state)
        {
            //ステートを記憶
            _currentState = state;
            //メソッドを取得
            _stateMethodTable.TryGetValue(state, out _stateMethod);
        }
    }
}
