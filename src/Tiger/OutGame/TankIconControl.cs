/*
 * Drives one tank icon cell. Assigning a Tank through tank, SetData or Value refreshes each UI
 * element that is present from that tank's fields. Assigning null hides the tank image and shows
 * the remove graphic. The stat shown in the status text comes from the static s_statusType, which
 * SetStatusType sets once for every icon; icons that already hold data only pick up a change when
 * their tank is assigned again. The Selected and SelectNumber setters also write their values back
 * into the Tank.
 */
using System.Collections.Generic;
using Message;
using Tiger.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {
  /// <summary>
  /// 戦車のアイコン
  /// </summary>
  public class TankIconControl : MonoBehaviour, 
    IDataSelector<Tank>, IDataHandler<Tank> {

    /// <summary>
    /// ボタン
    /// </summary>
    public Button _button;
    /// <summary>
    /// 戦車のアイコン
    /// </summary>
    public Image _tankImage;
    /// <summary>
    /// 使用中のリボン
    /// </summary>
    public Graphic _ribbonIcon;
    /// <summary>
    /// 所属戦隊
    /// </summary>
    public Graphic _lockIcon;
    /// <summary>
    /// 新（未使用）
    /// </summary>
    public Graphic _newIcon;
    /// <summary>
    /// 外す
    /// </summary>
    public Graphic _remove;
    /// <summary>
    /// ステータス
    /// </summary>
    public Text _status;
    /// <summary>
    /// シート番号
    /// </summary>
    public Text _seatNumber;
    /// <summary>
    ///  選択番号
    /// </summary>
    public Text _selectNumberText;
    /// <summary>
    ///  選択番号台座
    /// </summary>
    public Graphic _selectNumberBase;
    /// <summary>
    /// 選択フレーム
    /// </summary>
    public Graphic _selectFrame;
    /// <summary>
    ///  文字付き未所持テキスト用
    /// </summary>
    public Graphic _overlayImage;
    /// <summary>
    /// 未所持テキスト
    /// </summary>
    public Text _overlayText;
    /// <summary>
    /// S&tの転生デッキ編集で
    /// レーベル化した日付を使うためのバッファとして
    /// </summary>
    private static Dictionary<long, string> unitNumber;

    /// <summary>
    /// Maps sort names to the stat shown under each icon; SetStatusType maps any name not found
    /// here to Level.
    /// </summary>
    private static Dictionary<string, StatusType> iconStatus = new Dictionary<string, StatusType>() {
      { "LevelSort", StatusType.Level },
      { "HPSort", StatusType.HP },
      { "TotalSort", StatusType.Total },
      { "AttackSort", StatusType.Attack },
      { "DefenceSort", StatusType.Defence },
      { "ReloadSort", StatusType.Reload },
      { "UnitSort", StatusType.Unit }
    };

    /// <summary>
    /// 表示するステータスの項目
    /// </summary>
    public enum StatusType {
      Level,
      HP,
      Total,
      Attack,
      Defence,
      Reload,
      /// <summary>
      /// S&t小隊編成タブ用
      /// </summary>
      Unit,
      /// <summary>
      ///なし
      /// </summary>
      None
    }

    private static StatusType s_statusType = StatusType.Level;

    /// <summary>
    /// ステータスタイプを設定する
    /// </summary>
    public static void SetStatusType(string statusName) {
      // statusName must not be null, because Dictionary.ContainsKey throws on a null key.
      s_statusType = iconStatus.ContainsKey(statusName) ? iconStatus[statusName] : StatusType.Level;

      // 転生の生産日ソートでレーベル化ナンバーを使うため
      if (statusName.Equals("UnitSort")) {
        // The Unit branch of statusType reads this map, and it is only assigned here. So
        // "UnitSort" must be chosen, which rebuilds it, before any icon shows Unit.
        unitNumber = Deck.TankUnitNumber();
      }
    }

    private Tank _tank;

    /// <summary>
    /// 戦車データ
    /// </summary>
    public Tank tank {
      get { return _tank; }
      set {
        // The field is stored first because the statusType and IsUnit code below read _tank.
        _tank = value;

        if (_tank != null) {
          // 戦車データがあるなら
          // 削除アイコン非表示 & 無効化
          if (_remove != null) {
            _remove.gameObject.SetActive(false);
            _remove.enabled = false;
          }

          // This must run before statusType, because the Unit case then replaces the note with the
          // unit-number message or clears it.
          OverlayText = _tank.note;

          statusType = s_statusType;
          seat = _tank.seat;

          if (_tankImage != null)
            ImageCache.SubscribeToImage(_tankImage, _tank.imageId);

          IsLocked = _tank.isLock;
          IsNew = _tank.isNew;
          // 使用中か 編成編集のときだけチェック
          var lm = LocalSaveData.Instance.listMode == ListControl.ListMode.TankTeamEdit;
          // In TankTeamEdit mode only the arranged deck is checked; otherwise every deck in
          // deckList is searched.
          IsUsed = IsUnit(lm);

          // These setters write back into _tank. Here they only restore the tank's own isSelected
          // and selectNumber while updating the frame and number text.
          Selected = _tank.isSelected;
          SelectNumber = _tank.selectNumber;
        } else {
          // 戦車データがないなら
          // 削除アイコン表示 & 有効化
          if (_remove != null) {
            _remove.gameObject.SetActive(true);
            _remove.enabled = true;
          }

          OverlayText = null;
          // The None case never reads _tank, so this is safe while _tank is null; it sets the
          // status text to null.
          statusType = StatusType.None;
          seat = 0;

          // The selection frame and select number are left as they were for an empty slot.
          if (_tankImage != null)
            _tankImage.enabled = false;

          IsLocked = false;
          IsNew = false;
          IsUsed = false;
        }
      }
    }

    /// <summary>
    /// 戦車データ
    /// </summary>
    public void SetData(Tank tank) {
      this.tank = tank;
    }

    /// <summary>
    /// 表示するステータスの種類
    /// </summary>
    public StatusType statusType {
      set {
        if (_status == null)
          return;

        // Each case formats one field of _tank into a message, so _tank must be non-null for every
        // case except None. Any value outside the enum falls through to Level.
        switch (value) {
          case StatusType.Level:
          default:
            _status.text = MessageManager.Instance.GetMessage(12973, _tank.level);
            break;
          case StatusType.HP:
            _status.text = MessageManager.Instance.GetMessage(12968, _tank.hp);
            break;
          case StatusType.Total:
            _status.text = MessageManager.Instance.GetMessage(12967, _tank.total);
            break;
          case StatusType.Attack:
            _status.text = MessageManager.Instance.GetMessage(12969, _tank.attack);
            break;
          case StatusType.Defence:
            _status.text = MessageManager.Instance.GetMessage(12970, _tank.defence);
            break;
          case StatusType.Reload:
            _status.text = MessageManager.Instance.GetMessage(12971, _tank.reload);
            break;
          case StatusType.Unit:
            {
              _status.text = string.Empty;
              string txt;
              // A tank whose id is a key shows its stored string through the overlay. Any other
              // tank gets an empty overlay, which hides both the overlay text and the overlay
              // image.
              if (unitNumber.TryGetValue(_tank.id, out txt)) {
                OverlayText = MessageManager.Instance.GetMessage(12972, txt);
              }
              else {
                OverlayText = string.Empty;
              }
            }
            break;
          case StatusType.None:
            _status.text = (string) null;
            break;
        }
      }
    }

    /// <summary>
    /// シート番号
    /// </summary>
    public int seat {
      set {
        if (_seatNumber != null)
          _seatNumber.text = MessageManager.Instance.GetMessage(12974, value);
      }
    }

    /// <summary>
    /// 使用中か(Ribbonの有効化切り替え)
    /// </summary>
    public bool IsUsed {
      get {
        // A missing ribbon graphic reads as not used.
        return _ribbonIcon != null ? _ribbonIcon.enabled : false;
      }
      set {
        if (_ribbonIcon != null)
          _ribbonIcon.enabled = value;
      }
    }

    /// <summary>
    /// ロック中か(Lockの有効化切り替え)
    /// </summary>
    public bool IsLocked {
      get {
        return _lockIcon != null ? _lockIcon.enabled : false;
      }
      set {
        if (_lockIcon != null)
          _lockIcon.enabled = value;
      }
    }

    /// <summary>
    /// 未使用か (Newの有効化切り替え)
    /// </summary>
    public bool IsNew {
      set {
        if (_newIcon != null)
          _newIcon.enabled = value;
      }
    }

    public string OverlayText {
      get {
        return _overlayText != null ? _overlayText.text : string.Empty;
      }
      set {
        if (_overlayText != null) {
          _overlayText.text = value;
          // With a null or empty value, as for a tank with no note, the text object is
          // deactivated, and so is the image below.
          _overlayText.gameObject.SetActive(!string.IsNullOrEmpty(value));
        }
        // 文字が存在しない場合はアイコンも非表示
        if (_overlayImage != null) {
          _overlayImage.gameObject.SetActive(!string.IsNullOrEmpty(value));
        }
      }
    }

    public Tank Value {
      get { return tank; }
      set { tank = value; }
    }

    /// <summary>
    /// 選択中か（SelectFrameの有効化切り替え）
    /// </summary>
    public bool Selected {
      get {
        // This reports the frame's active state, not tank.isSelected, so the two can differ if the
        // frame is toggled elsewhere.
        return _selectFrame != null ? _selectFrame.gameObject.activeSelf : false;
      }
      set {
        if (_selectFrame != null) {
          _selectFrame.gameObject.SetActive(value);
        }
        if (_selectNumberBase != null) {
          _selectNumberBase.gameObject.SetActive(value);
        }
        if (tank != null) {
          tank.isSelected = value;
        }
      }
    }

    /// <summary>
    /// 選択番号
    /// </summary>
    public int SelectNumber {
      get { return _selectNumber; }
      set {
        _selectNumber = value;
        if (_selectNumberText != null) {
          // For example, a value of 3 shows "3", and 0 shows "0", since nothing hides the number
          // here.
          _selectNumberText.text = _selectNumber.ToString();
        }
        if (tank != null) {
          tank.selectNumber = value;
        }
      }
    }

    private int _selectNumber = 0;

    /// <summary>
    /// 編成している戦車の場合はtrue
    /// </summary>
    /// <param name="arrange">式典デッキならtrue</param>
    /// <returns>どれかの編成にいるならtrue</returns>
    private bool IsUnit(bool arrange) {
      // If arrangedDeck is null, the code skips the search and falls through to the final false.
      if (arrange) {
        if (PlayerStatus.current.arrangedDeck != null) {
          Deck arrangedDeck = PlayerStatus.current.arrangedDeck;
          Team team;
          if (arrangedDeck.ExistsTank(tank.id, out team)) {
            return true;
          }
          return false;
        }
      }
      else {
        // Returns true as soon as any deck holds this tank's id; an empty deckList gives false.
        foreach (Deck deck in PlayerStatus.current.deckList) {
          Team team;
          if (deck.ExistsTank(tank.id, out team)) {
            return true;
          }
        }
        return false;
      }
      return false;
    }
  }
}
