/*
 * Shows one card as a list icon. Assigning a card through card, SetData, Value or CardIcon fills
 * the frame, role icon, face, stars, lock, new, luck, limit and selection marks; a null card turns
 * the icon into an empty slot. A static status mode, chosen by SetStatusType from a sort name,
 * decides which stat the status line shows. That mode is shared by all icons and only takes effect
 * when an icon next receives a card. Team ribbons and the Unit status look the card up in the
 * arranged deck while the list is in team-edit mode, and in every deck otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tiger.Common;

namespace Tiger.OutGame
{
    public class CardIconControl : MonoBehaviour, IDataSelector<Card>, IDataHandler<Card>
    {
        /// <summary>
        /// Unknown names fall back to Level: "RangeSort" selects Range, but a name not in the table
        /// selects Level. Icons already on screen keep their text until they are given a card
        /// again, because only the card setter reads m_statusType.
        /// </summary>
        public static void SetStatusType(string statusName)
        {
            Debug.LogWarning("SetStatusType: " + statusName);
            m_statusType = iconStatus.ContainsKey(statusName) ? iconStatus[statusName] : StatusType.Level;
        }
        /// <summary>
        /// Maps sort names to status modes. Total, Range, HitRate and Speed have no case of their
        /// own in statusType, so they show the level line.
        /// </summary>
        private static Dictionary<string, StatusType> iconStatus =
            new Dictionary<string, StatusType> {
            {"LevelSort" , StatusType.Level},
            {"HPSort" , StatusType.HP},
            {"TotalSort" , StatusType.Total},
            {"AttackSort" , StatusType.Attack},
            {"DefenceSort" , StatusType.Defence},
            {"RangeSort" , StatusType.Range},
            {"AccuracySort" , StatusType.HitRate},
            {"SpeedSort" , StatusType.Speed},
            {"ReloadSort" , StatusType.Reload},
            {"LuckSort" , StatusType.Luck},
            {"UnitSort" , StatusType.Unit},
            {"BookIdSort" , StatusType.Book},
        };

        public GameObject m_child;

        public Button button;
        public Image m_face;
        public Image m_frame;
        public Image m_roleIcon;
        public Image m_ribbon;
        public Graphic m_lock;
        public Text m_status;
        public Graphic m_new;
        public Graphic m_unknown;
        public Graphic m_remove;
        public Text m_selectNumber;
        public Graphic m_selectNumberBase;
        public Graphic m_selectFrame;
        public Graphic m_overlayImage;
        public Text m_overlayText;
        public Graphic limitUpIcon;
        public Graphic[] m_luckIcon;
        public Text m_luckText;
        public Graphic luckUpIcon;
        public Graphic extraUpIcon;

        private Card _card;

        /// <summary>
        /// Copies another icon's card and then its face sprite. The sprite is set last, so it
        /// replaces whatever the card setter subscribed for m_face.
        /// </summary>
        public CardIconControl CardIcon { set { card = value.card; FaceSprite = value.FaceSprite; } }

        private int _level;
        private int _rarity;
        private uint _type;
        private int _selectNumber;
        public Card card
        {
            get { return _card; }
            set
            {
                _card = value;
                if (_card != null)
                {
                    if (m_frame)
                        m_frame.enabled = true;
                    if (m_remove)
                    {
                        m_remove.gameObject.SetActive(false);
                        m_remove.enabled = false;
                    }
                    // Order matters: in Unit mode the statusType setter on the next line
                    // overwrites this overlay text, so the note only stays in other modes.
                    OverlayText = _card.note;
                    // Applies the shared mode to this icon. This setter never stores its value; it
                    // only rewrites m_status and, for Unit, the overlay.
                    statusType = m_statusType;
                    Rarity = _card.Rarity;
                    Type = _card.AttributeTypeId;
                    if (m_frame)
                        ImageCache.SubscribeToImage(m_frame, _card.CardIconFrame);
                    if (m_roleIcon)
                        ImageCache.SubscribeToImage(m_roleIcon, _card.CardRoleIcon);
                    if (m_ribbon)
                    {
                        // In team-edit list mode the ribbon reflects only the deck being arranged.
                        // Otherwise, membership in any deck in deckList counts.
                        bool arrange = LocalSaveData.Instance.listMode == ListControl.ListMode.CardTeamEdit;
                        m_ribbon.gameObject.SetActive(IsUnit(arrange));
                        // One image id is used when the card leads a team and the other for any
                        // other team member. The ribbon itself is hidden above when the card is in
                        // no team.
                        uint roleArtifact = IsLeader(arrange) ? 136180u : 136181u;
                        ImageCache.SubscribeToImage(m_ribbon, roleArtifact);
                    }
                    IsLocked = _card.isLock;
                    IsNew = _card.isNew;
                    if (button != null)
                        button.interactable = !_card.isUnknown;
                    Luck = _card.luck;
                    LimitBreak = _card.displayLimitLevel;

                    if (m_face)
                        ImageCache.SubscribeToImage(m_face, _card.info.CardIconId);


                    Selected = _card.isSelected;
                    SelectNumber = _card.selectNumber;

                    // Hidden here and shown again by Update once the frame, role and face images
                    // are all enabled.
                    if (m_child)
                        m_child.SetActive(false);

                }
                else
                {
                    if (m_frame)
                        m_frame.enabled = false;
                    if (m_remove)
                    {
                        m_remove.gameObject.SetActive(true);
                        m_remove.enabled = true;
                    }
                    // None keeps the statusType setter from reading _card, which is null in this
                    // branch.
                    statusType = StatusType.None;
                    Rarity = 0;
                    // Type is stored one lower, so 1 leaves _type at 0.
                    Type = 1;
                    if (m_ribbon)
                        m_ribbon.gameObject.SetActive(false);
                    IsLocked = false;
                    IsNew = false;
                    FaceSprite = null;
                    OverlayText = null;
                    Luck = 0;
                    LimitBreak = 0;
                }
            }
        }

        /// <summary>
        /// Polls each frame until the child is shown. It returns at once when there is no m_child
        /// or it is already active. The three images are read without null checks, so an icon with
        /// m_child set needs all three assigned.
        /// </summary>
        void Update()
        {
            if (m_child == null || m_child.GetActive())
                return;

            if (m_frame.enabled && m_roleIcon.enabled && m_face.enabled)
                m_child.SetActive(true);
        }

        public void SetData(Card card)
        {
            this.card = card;
        }

        public Card Value
        {
            get { return card; }
            set { card = value; }
        }

        /// <summary>
        /// The getter reads the select frame's active state, so it reflects the last value written
        /// here. Writing to the Card keeps the selection when the same card is later shown by
        /// another icon.
        /// </summary>
        public bool Selected
        {
            set
            {
                m_selectFrame.gameObject.SetActive(value);
                m_selectNumberBase.gameObject.SetActive(value);
                if (_card != null)
                {
                    _card.isSelected = value;
                }
            }
            get { return m_selectFrame.gameObject.activeSelf; }
        }

        /// <summary>
        /// Writes the label and the Card together, so a reused icon picks the number back up from
        /// the card setter.
        /// </summary>
        public int SelectNumber
        {
            set
            {
                _selectNumber = value;
                m_selectNumber.text = _selectNumber.ToString();
                if (_card != null)
                {
                    _card.selectNumber = value;
                }
            }
            get
            {
                return _selectNumber;
            }
        }
        public enum StatusType
        {
            Level,
            HP,
            Total,
            Attack,
            Defence,
            Range,
            HitRate,
            Speed,
            Reload,
            Luck,
            Unit,
            Book,
            None
        }
        /// <summary>
        /// Shared by all icons; changed only through SetStatusType.
        /// </summary>
        private static StatusType m_statusType = StatusType.Level;
        public StatusType statusType
        {
            get { return m_statusType; }
            set
            {
                // Every case except Book and None reads _card, directly or through IsUnit, so any
                // other value needs a card assigned first.
                switch (value)
                {
                    case StatusType.HP:
                        m_status.text = GetStatusText(Message.MessageManager.Instance.GetMessage(12876), _card.HP);
                        break;
                    case StatusType.Attack:
                        m_status.text = GetStatusText(Message.MessageManager.Instance.GetMessage(12877), _card.Attack);
                        break;
                    case StatusType.Defence:
                        m_status.text = GetStatusText(Message.MessageManager.Instance.GetMessage(12878), _card.Defence);
                        break;
                    case StatusType.Reload:
                        m_status.text = GetStatusText(Message.MessageManager.Instance.GetMessage(12879), _card.Reload);
                        break;
                    case StatusType.Luck:
                        m_status.text = GetStatusText(Message.MessageManager.Instance.GetMessage(16747), _card.luck);
                        break;
                    case StatusType.Unit:
                        m_status.text = string.Empty;
                        bool arrange = LocalSaveData.Instance.listMode == ListControl.ListMode.CardTeamEdit;
                        // In Unit mode the status line is blanked and the overlay shows a fixed
                        // message for cards in a team. For other cards the overlay is emptied,
                        // which also removes the note.
                        if (IsUnit(arrange))
                            OverlayText = Message.MessageManager.Instance.GetMessage(12880);
                        else
                            OverlayText = string.Empty;
                        break;
                    case StatusType.Book:
                        m_status.text = string.Empty;
                        break;
                    case StatusType.None:
                        m_status.text = string.Empty;
                        break;
                    default:
                        // Level, Total, Range, HitRate and Speed all land here and show the level.
                        // Level 0 shows nothing; level 12 fills 12 into the shared template with
                        // the level label.
                        m_status.text = _card.level == 0 ? string.Empty : GetStatusText(Message.MessageManager.Instance.GetMessage(12882), _card.level);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns empty until the OutGameText message group is ready, so icons filled earlier show
        /// no status until they get a card again. Otherwise it fills the label and value into one
        /// shared message template.
        /// </summary>
        string GetStatusText(string status, int value)
        {
            if (!Message.MessageManager.Instance.IsReadyGroup(DBaccessor.MESSAGEGROUP.Defs.OutGameText))
                return string.Empty;
            return Message.MessageManager.Instance.GetMessage(12875, status, value);
        }

        /// <summary>
        /// Stars are walked in order, and the loop stops at the first null slot. For Rarity 5 with
        /// RarityPlus 2, stars 0 to 4 are active and stars 3 and 4 get the second flag, being at or
        /// above 5 - 2. With no card, the flag is false for every star.
        /// </summary>
        public int Rarity
        {
            get { return _rarity; }
            set
            {
                _rarity = value;
                for (var i = 0; i < m_star.Length; ++i)
                {
                    if (m_star[i] == null)
                        break;
                    m_star[i].SetActiveAndType(i < _rarity, _card != null && i >= _card.Rarity - _card.RarityPlus);
                }
            }
        }

        /// <summary>
        /// Stored one lower than given and restored on read, so setting 3 keeps 2 and reading
        /// returns 3.
        /// </summary>
        public uint Type
        {
            get { return _type + 1; }
            set { _type = value - 1; }
        }

        public bool IsLocked { get { return m_lock.enabled; } set { m_lock.enabled = value; } }

        public bool IsNew { get { return m_new.enabled; } set { m_new.enabled = value; } }

        public Sprite FaceSprite { get { return m_face.sprite; } set { m_face.sprite = value; } }

        public string OverlayText
        {
            get { return m_overlayText.text; }
            set
            {
                m_overlayText.text = value;
                // Hides the text object when the value is null or empty, so clearing the note
                // removes the overlay.
                m_overlayText.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }

        public int Luck
        {
            set
            {
                // Zero or negative luck leaves the label empty.
                if (value > 0)
                    m_luckText.text = value.ToString();
                else
                    m_luckText.text = string.Empty;
            }
        }

        public int LimitBreak
        {
            set
            {
                // A negative value only hides limitUpIcon and leaves the marks as they were.
                if (value < 0)
                {
                    if (limitUpIcon)
                        limitUpIcon.gameObject.SetActive(false);
                    return;
                }

                if (m_luckIcon == null || m_luckIcon.Length == 0)
                    return;

                // Shows the first value slots and hides the rest, skipping empty slots: for value
                // 2 with four slots, slots 0 and 1 show. limitUpIcon is not touched for
                // non-negative values.
                for (int i = 0; i < m_luckIcon.Length; ++i)
                {

                    if (m_luckIcon[i])
                        m_luckIcon[i].gameObject.SetActive(i < value);
                }
            }
        }

        /// <summary>
        /// With arrange true, only the arranged deck counts, and a missing arranged deck gives
        /// false. Otherwise, the first deck in deckList that holds the card's id gives true.
        /// </summary>
        private bool IsUnit(bool arrange)
        {
            if (arrange)
            {

                if (PlayerStatus.current.arrangedDeck != null)
                {
                    Deck deck = PlayerStatus.current.arrangedDeck;
                    Team team;
                    if (deck.ExistsCard(_card.id, out team))
                        return true;
                }
            }
            else
            {
                foreach (Deck deck in PlayerStatus.current.deckList)
                {
                    Team team;
                    if (deck.ExistsCard(_card.id, out team))
                        return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Uses the same deck choice as IsUnit, but is true only when the card leads a team. Null
        /// teams and teams without a leader are skipped.
        /// </summary>
        private bool IsLeader(bool arrange)
        {
            if (arrange)
            {

                if (PlayerStatus.current.arrangedDeck != null)
                {
                    Deck deck = PlayerStatus.current.arrangedDeck;

                    foreach (Team team in deck.team)
                    {
                        if (team == null)
                            continue;
                        if (team.Leader == null)
                            continue;

                        if (team.Leader.id == _card.id)
                            return true;
                    }
                }
            }
            else
            {

                foreach (Deck deck in PlayerStatus.current.deckList)
                {
                    foreach (Team team in deck.team)
                    {
                        if (team == null)
                            continue;
                        if (team.Leader == null)
                            continue;

                        if (team.Leader.id == _card.id)
                            return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Star slots used by Rarity; a null slot ends the row.
        /// </summary>
        public RarityIcon[] m_star;
    }
}
