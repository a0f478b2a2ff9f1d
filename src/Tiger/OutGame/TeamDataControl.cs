/*
 * Draws one team panel (leader bust shot, tank, five member icons, rarity, level, role and names)
 * and forwards its button presses. Work runs through a small state machine: ChangeState looks up
 * the action for a state, Update calls it each frame, and states with no action leave the panel
 * idle. Initialize must run first, since it builds the state and leader tables. SetTeamData then
 * enters ApplyData, which redraws on the next frame and steps through WaitFinishApplyData to
 * WaitUserInput. A click records its ButtonState and enters InvokeEditButtonEvent, so the
 * OnClickEvent callback fires on a later Update.
 */
using System;
using System.Collections.Generic;
using DBaccessor;
using Message;
using Tiger.Photon;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class TeamDataControl : MonoBehaviour
	{
		/// <summary>
		/// _frontColor tints the image of the active leader state, _backColor the inactive one.
		/// </summary>
		[SerializeField]
		private Color _frontColor = Color.white;
		[SerializeField]
		private Color _backColor = Color.white;

		public Team Team
		{
			get;
			private set;
		}

		public LobbyPlayer LobbyPlayer
		{
			get;
			private set;
		}

		public bool IsUnitEditMode
		{
			get
			{
				return _mode == Mode.UnitEdit;
			}
		}

		public bool IsMultiMode
		{
			get
			{
				return _mode == Mode.MultiMatching;
			}
		}

		/// <summary>
		/// Stored in PlayerStatus.current so the card or tank choice made in UnitEdit outlives this
		/// panel; SetLeaderState writes it only in UnitEdit mode.
		/// </summary>
		public LeaderState LastLeaderState
		{
			get
			{
				return PlayerStatus.current.currentLeaderState;
			}
			private set
			{
				PlayerStatus.current.currentLeaderState = value;
			}
		}

		/// <summary>
		/// The lookup tables are built only on the first call. Edit buttons are shown only in
		/// UnitEdit, the name button only in MultiMatching, and the call button starts hidden.
		/// </summary>
		public void Initialize(Mode mode)
		{
			_mode = mode;
			if (_stateActionTable == null)
			{
				_stateActionTable = new Dictionary<State, Action>();
				RegisterStateMethod(State.ApplyData, ApplyData);
				RegisterStateMethod(State.WaitFinishApplyData, WaitFinishApplyData);
				RegisterStateMethod(State.WaitUserInput, Main);
				RegisterStateMethod(State.InvokeEditButtonEvent, InvokeEditButtonEvent);
			}
			if (_leaderStateTable == null)
			{
				_leaderStateTable = new Dictionary<LeaderState, KeyValuePair<Image, ButtonAdapter>>();
				// None and Tank share the tank entry, so the first SetLeaderState, run while
				// _leaderState is still None, dims the tank view before highlighting the new
				// state.
				RegisterLeaderImage(LeaderState.None, _tankImage, _tankButton);
				RegisterLeaderImage(LeaderState.Card, _leaderImage, _leaderButton);
				RegisterLeaderImage(LeaderState.Tank, _tankImage, _tankButton);
			}
			if (_statusText != null)
			{
				_statusText.Initialize();
			}
			if (_leaderButton != null)
			{
				_leaderButton.gameObject.SetActive(IsUnitEditMode);
				_leaderButton.onClick.AddListener(delegate
				{
					OnClickButton(ButtonState.LeaderEdit);
				});
				if (IsUnitEditMode && _leaderButton.targetButton != null)
				{
					// Holding the leader button raises LeaderDetail only when a leader is set; the
					// subscription is tied to this component's lifetime by AddTo.
					_leaderButton.targetButton.OnPointerHoldAsObservable().Subscribe(delegate
					{
						if (Team.Leader != null)
						{
							OnClickButton(ButtonState.LeaderDetail);
						}
						else
						{
							_leaderButton.animatorGroup.FadeIn(false);
						}
					}).AddTo(this);
				}
			}
			if (_tankButton != null)
			{
				_tankButton.gameObject.SetActive(IsUnitEditMode);
				_tankButton.onClick.AddListener(delegate
				{
					OnClickButton(ButtonState.TankEdit);
				});
			}
			if (_teamButton != null)
			{
				_teamButton.gameObject.SetActive(IsUnitEditMode);
				_teamButton.onClick.AddListener(delegate
				{
					OnClickButton(ButtonState.TeamEdit);
				});
			}
			if (_nameButton != null)
			{
				_nameButton.gameObject.SetActive(IsMultiMode);
				_nameButton.onClick.AddListener(OnSwitchName);
			}
			if (_callClubButton != null)
			{
				SetActiveCallButton(false);
				_callClubButton.onClick.AddListener(delegate
				{
					OnClickButton(ButtonState.CallClubMember);
				});
			}
			bool isActive = mode == Mode.MultiMatching;
			SetTeamFrame(isActive);
			// WaitReceiveData has no registered action, so Update idles until SetTeamData is
			// called.
			ChangeState(State.WaitReceiveData);
		}

		private void Update()
		{
			if (_stateMethod != null)
			{
				_stateMethod();
			}
		}

		/// <summary>
		/// Runs every frame while waiting for input; _buttonAction is cleared after its call so it
		/// runs once.
		/// </summary>
		private void Main()
		{
			if (_buttonAction != null)
			{
				_buttonAction();
				_buttonAction = null;
			}
		}

		/// <summary>
		/// Fires the callback with the current Team, which is null for an empty lobby slot, then
		/// returns to WaitUserInput right away.
		/// </summary>
		private void InvokeEditButtonEvent()
		{
			if (_buttonEvent != null)
			{
				_buttonEvent(_buttonState, Team);
			}
			ChangeState(State.WaitUserInput);
		}

		/// <summary>
		/// Refreshes every widget from Team. A null Team, an empty slot, is drawn as a team with no
		/// leader, tank or cards, so nothing of the previous team stays.
		/// </summary>
		private void ApplyData()
		{
			// safeCard builds a fresh list on each access, but the Card objects in it are the
			// team's own, so clearing note changes them.
			if (Team != null && !Team.safeCard.IsNullOrEmpty())
			{
				for (int i = 0; i < Team.safeCard.Count; i++)
				{
					if (Team.safeCard[i] != null)
					{
						Team.safeCard[i].note = string.Empty;
					}
				}
			}
			Card leader = (Team == null) ? null : Team.Leader;
			bool hasLeader = leader != null;
			if (_baseImage != null)
			{
				if (hasLeader)
				{
					ImageCache.SubscribeToImage(_baseImage, Team.DeckBackground, false);
				}
				_baseImage.gameObject.SetActive(hasLeader);
			}
			if (_attributeImage != null)
			{
				if (hasLeader)
				{
					ImageCache.SubscribeToImage(_attributeImage, Team.AttributeIcon, false);
				}
				_attributeImage.gameObject.SetActive(hasLeader);
			}
			if (_leaderImage != null)
			{
				// Empty leader and tank slots use fixed file ids in place of a card or tank image.
				uint fileId = (!hasLeader) ? 135050u : DB.Instance.CardInfo.get_BustshotGraphicId(leader.card_id);
				ImageCache.SubscribeToImage(_leaderImage, fileId, false);
			}
			if (_leaderLevelText != null)
			{
				if (hasLeader)
				{
					string message = MessageManager.Instance.GetMessage(10021u, leader.level);
					_leaderLevelText.text = message;
				}
				_leaderLevelText.gameObject.SetActive(hasLeader);
			}
			if (_cardRole != null)
			{
				if (hasLeader)
				{
					_cardRole.Set(leader.Role);
				}
				_cardRole.gameObject.SetActive(hasLeader);
			}
			if (!_rarityIcon.IsNullOrEmpty())
			{
				// Icon i is lit when i < rarity and golden when i >= rarity - rarityPlus. With
				// rarity 5 and rarityPlus 2, icons 0 to 4 are lit and icons 3 and 4 are golden.
				// With no leader both are 0, so every icon is unlit.
				int rarity = (!hasLeader) ? 0 : leader.Rarity;
				int rarityPlus = (!hasLeader) ? 0 : leader.RarityPlus;
				for (int i = 0; i < _rarityIcon.Length; i++)
				{
					if (!(_rarityIcon[i] == null))
					{
						bool isActive = i < rarity;
						bool isGolden = i >= rarity - rarityPlus;
						_rarityIcon[i].SetActiveAndType(isActive, isGolden);
					}
				}
			}
			if (_luckImage != null && _luckNumText != null)
			{
				// An empty leader slot shows no luck value.
				_luckNumText.text = (!hasLeader) ? string.Empty : leader.luck.ToString();
			}
			bool hasTank = Team != null && Team.tank != null;
			if (_tankImage != null)
			{
				uint fileId = (!hasTank) ? 135051u : Team.tank.imageId;
				ImageCache.SubscribeToImage(_tankImage, fileId, false);
			}
			if (_statusText != null)
			{
				_statusText.SetTeam(Team);
			}
			// Member icons show card slots 1 to 5, slot 0 being the leader. _blankIcons is read
			// with the same index, so it needs at least as many entries as _memberCardIcon.
			if (_memberCardIcon != null && _blankIcons != null)
			{
				for (int i = 0; i < _memberCardIcon.Length; i++)
				{
					if (!(_memberCardIcon[i] == null))
					{
						int slot = i + 1;
						Card card = (Team == null) ? null : Team.card[slot];
						bool hasCard = card != null;
						if (hasCard)
						{
							_memberCardIcon[i].card = card;
						}
						_memberCardIcon[i].gameObject.SetActive(hasCard);
						if (_blankIcons[i] != null)
						{
							// The file id comes from comparing the tank's seat with the slot. With
							// seat 3, slots 1 and 2 get 135053 and slots 3 to 5 get 135054. With
							// no tank, seat is 0, so every slot gets 135054.
							int seat = (!hasTank) ? 0 : Team.tank.seat;
							uint fileId = (seat <= slot) ? 135054u : 135053u;
							ImageCache.SubscribeToImage(_blankIcons[i], fileId, false);
						}
					}
				}
			}
			if (_mainTeamImage != null)
			{
				_mainTeamImage.gameObject.SetActive(IsUnitEditMode && Team != null && Team.isMain);
			}
			if (_luckImage != null)
			{
				_luckImage.gameObject.SetActive(IsMultiMode);
			}
			// Host, own-guest, club and friend marks use flags set by SetTeamData and
			// SetTeamStatus, and appear only in MultiMatching.
			if (_hostImage != null)
			{
				_hostImage.gameObject.SetActive(IsMultiMode && _isHost);
			}
			if (_guestOwnImage != null)
			{
				_guestOwnImage.gameObject.SetActive(IsMultiMode && !_isHost && _isMine);
			}
			if (_clubImage != null)
			{
				_clubImage.gameObject.SetActive(IsMultiMode && _isClub);
			}
			if (_friendImage != null)
			{
				_friendImage.gameObject.SetActive(IsMultiMode && _isFriend);
			}
			// Leaving ApplyData here keeps the panel from being redrawn on every frame.
			ChangeState(State.WaitFinishApplyData);
		}

		private void WaitFinishApplyData()
		{
			ChangeState(State.WaitUserInput);
		}

		public void SetTeamData(Team data)
		{
			Team = data;
			// Outside UnitEdit the leader view is always the card and the name is the player's; in
			// UnitEdit the last card or tank choice and the leader's name are restored.
			LeaderState state = (!IsUnitEditMode) ? LeaderState.Card : LastLeaderState;
			SetLeaderState(state);
			NameState nameState = (!IsUnitEditMode) ? NameState.UserName : NameState.LeaderName;
			SetNameState(nameState);
			ChangeState(State.ApplyData);
		}

		/// <summary>
		/// A null player or isJoin false gives a null Team, which ApplyData draws as empty and
		/// which clears the host, club and friend flags. The team frame is shown for an unjoined
		/// slot. SetReadyImage runs after SetTeamData so it sees the new Team.
		/// </summary>
		public void SetTeamData(LobbyPlayer lobbyPlayer, bool isJoin = true, bool isClub = false, bool isFriend = false)
		{
			LobbyPlayer = lobbyPlayer;
			bool hasJoined = LobbyPlayer != null && isJoin;
			Team data = (!hasJoined) ? null : new Team(lobbyPlayer);
			_isHost = (hasJoined && LobbyPlayer.IsHost);
			_isClub = (hasJoined && isClub);
			_isFriend = (hasJoined && isFriend);
			SetTeamFrame(!isJoin);
			SetTeamData(data);
			SetReadyImage(false);
		}

		/// <summary>
		/// Only stores the flags and enters WaitReceiveData, so nothing is redrawn until the next
		/// SetTeamData.
		/// </summary>
		public void SetTeamStatus(bool isHost = false, bool isMine = false)
		{
			_isHost = isHost;
			_isMine = isMine;
			ChangeState(State.WaitReceiveData);
		}

		/// <summary>
		/// Ignored for an empty slot; switches the ready marks without a full redraw.
		/// </summary>
		public void SetReady(bool isReady)
		{
			if (Team == null)
			{
				return;
			}
			SetReadyImage(isReady);
			ChangeState(State.WaitFinishApplyData);
		}

		/// <summary>
		/// Requires _teamFrame to be assigned, although only the lock image changes; the panel is
		/// not redrawn.
		/// </summary>
		public void SetTeamFrameMode(bool isOpen, bool isHost)
		{
			if (_teamFrame == null)
			{
				return;
			}
			SetOpenImage(isOpen);
			ChangeState(State.WaitFinishApplyData);
		}

		private void RegisterStateMethod(State state, Action action)
		{
			if (!_stateActionTable.ContainsKey(state))
			{
				_stateActionTable.Add(state, action);
			}
		}

		/// <summary>
		/// TryGetValue leaves _stateMethod null for states without an action, which is how
		/// WaitReceiveData and None idle.
		/// </summary>
		private void ChangeState(State state)
		{
			_currentState = state;
			_stateActionTable.TryGetValue(state, out _stateMethod);
		}

		/// <summary>
		/// True when no redraw is pending, either while waiting for data or while waiting for
		/// input.
		/// </summary>
		public bool IsFinishApplyData()
		{
			return _currentState == State.WaitReceiveData || _currentState == State.WaitUserInput;
		}

		public void SetButtonEvent(OnClickEvent ev)
		{
			_buttonEvent = ev;
		}

		private void OnClickButton(ButtonState state)
		{
			_buttonState = state;
			ChangeState(State.InvokeEditButtonEvent);
		}

		/// <summary>
		/// Entries missing an image or a button are skipped, so their state has nothing to
		/// highlight; registered entries start dimmed with their button hidden.
		/// </summary>
		private void RegisterLeaderImage(LeaderState state, Image image, ButtonAdapter button)
		{
			if (image == null || button == null)
			{
				return;
			}
			image.color = _backColor;
			button.gameObject.SetActive(false);
			if (!_leaderStateTable.ContainsKey(state))
			{
				_leaderStateTable.Add(state, new KeyValuePair<Image, ButtonAdapter>(image, button));
			}
		}

		/// <summary>
		/// Toggles between Card and Tank; does nothing until a state other than None has been set.
		/// </summary>
		public void ChangeLeaderState()
		{
			if (_leaderState == LeaderState.None)
			{
				return;
			}
			LeaderState state = (_leaderState != LeaderState.Card) ? LeaderState.Card : LeaderState.Tank;
			SetLeaderState(state);
		}

		/// <summary>
		/// Dims the image and hides the button of the current state. It then brightens the new one
		/// and moves it last among its siblings so it draws on top. That button shows only in
		/// UnitEdit.
		/// </summary>
		private void SetLeaderState(LeaderState state)
		{
			if (state == LeaderState.None)
			{
				return;
			}
			KeyValuePair<Image, ButtonAdapter> value;
			if (_leaderStateTable.TryGetValue(_leaderState, out value))
			{
				if (value.Key != null)
				{
					value.Key.color = _backColor;
				}
				if (value.Value != null)
				{
					value.Value.gameObject.SetActive(false);
				}
			}
			if (_leaderStateTable.TryGetValue(state, out value))
			{
				if (value.Key != null)
				{
					value.Key.color = _frontColor;
					value.Key.transform.SetAsLastSibling();
				}
				if (value.Value != null)
				{
					value.Value.gameObject.SetActive(IsUnitEditMode);
				}
			}
			_leaderState = state;
			if (IsUnitEditMode)
			{
				LastLeaderState = state;
			}
		}

		private void OnSwitchName()
		{
			if (!(_nameButton == null))
			{
				ChangeNameState();
			}
		}

		/// <summary>
		/// Toggles between leader name and player name; only panels given a LobbyPlayer can switch.
		/// </summary>
		private void ChangeNameState()
		{
			if (_currentNameState == NameState.None || LobbyPlayer == null)
			{
				return;
			}
			NameState next = (_currentNameState != NameState.LeaderName) ? NameState.LeaderName : NameState.UserName;
			SetNameState(next);
		}

		/// <summary>
		/// Only LeaderName and UserName change the text; UserName stays empty for an empty slot
		/// even when a LobbyPlayer is set.
		/// </summary>
		private void SetNameState(NameState next)
		{
			string text = null;
			switch (next)
			{
			case NameState.LeaderName:
				text = ((Team == null || Team.Leader == null) ? string.Empty : Team.Leader.CharacterName);
				break;
			case NameState.UserName:
				text = (LobbyPlayer == null || Team == null) ? string.Empty : LobbyPlayer.PlayerName;
				break;
			default:
				return;
			}
			if (_leaderNameText != null)
			{
				_leaderNameText.text = text;
			}
			_currentNameState = next;
		}

		private void SetTeamFrame(bool isActive)
		{
			if (_teamFrame != null)
			{
				_teamFrame.gameObject.SetActive(isActive);
			}
		}

		private void SetOpenImage(bool isOpen)
		{
			if (_lockImage != null)
			{
				_lockImage.gameObject.SetActive(!isOpen);
			}
		}

		public void SetActiveCallButton(bool isActive)
		{
			if (_callClubButton != null)
			{
				_callClubButton.gameObject.SetActive(isActive);
			}
		}

		public void SetInteractableCallButton(bool isActive)
		{
			if (_callClubButton != null)
			{
				_callClubButton.interactable = isActive;
			}
		}

		/// <summary>
		/// With no Team both marks are hidden; otherwise exactly one of them shows.
		/// </summary>
		private void SetReadyImage(bool isReady)
		{
			if (_prepareImage != null)
			{
				_prepareImage.gameObject.SetActive(Team != null && !isReady);
			}
			if (_readyImage != null)
			{
				_readyImage.gameObject.SetActive(Team != null && isReady);
			}
		}

		[SerializeField]
		private Mode _mode;
		[SerializeField]
		private State _currentState;
		/// <summary>
		/// The action Update calls each frame; only ChangeState assigns it, from _stateActionTable.
		/// </summary>
		private Action _stateMethod;
		private Dictionary<State, Action> _stateActionTable;
		[SerializeField]
		private LeaderState _leaderState;
		private Dictionary<LeaderState, KeyValuePair<Image, ButtonAdapter>> _leaderStateTable;
		[SerializeField]
		private NameState _currentNameState;
		[Space]
		[SerializeField]
		private Image _baseImage;
		[SerializeField]
		private Image _leaderImage;
		[SerializeField]
		private Image _tankImage;
		[Space]
		[SerializeField]
		private ButtonAdapter _leaderButton;
		[SerializeField]
		private ButtonAdapter _tankButton;
		[SerializeField]
		private ButtonAdapter _teamButton;
		[SerializeField]
		private Button _nameButton;
		private Action _buttonAction;
		[Space]
		[SerializeField]
		private Image _attributeImage;
		[SerializeField]
		private CardRoleControl _cardRole;
		[Space]
		[SerializeField]
		private Text _leaderLevelText;
		[SerializeField]
		private Text _leaderNameText;
		[SerializeField]
		private RarityIcon[] _rarityIcon;
		[SerializeField]
		private Image _luckImage;
		[SerializeField]
		private Text _luckNumText;
		[SerializeField]
		private TeamStatusTextControl _statusText;
		[SerializeField]
		[NamedArray(new string[] { "Member1", "Member2", "Member3", "Member4", "Member5" })]
		private CardIconControl[] _memberCardIcon;
		[SerializeField]
		[NamedArray(new string[] { "01", "02", "03", "04", "05" })]
		private Image[] _blankIcons;
		[Header("UnitEdit")]
		[SerializeField]
		private Image _mainTeamImage;
		[Header("MultiMatching")]
		[SerializeField]
		private Image _hostImage;
		[SerializeField]
		private Image _guestOwnImage;
		[SerializeField]
		private Image _clubImage;
		[SerializeField]
		private Image _friendImage;
		[SerializeField]
		private Image _prepareImage;
		[SerializeField]
		private Image _readyImage;
		[Header("TeamFrame")]
		[SerializeField]
		private Image _teamFrame;
		[SerializeField]
		private Image _lockImage;
		[SerializeField]
		private ButtonAdapter _callClubButton;
		private ButtonState _buttonState;
		private OnClickEvent _buttonEvent;
		private bool _isHost;
		private bool _isMine;
		private bool _isClub;
		private bool _isFriend;

		public enum Mode
		{
			None,
			UnitEdit,
			MultiMatching
		}

		public enum LeaderState
		{
			None,
			Card,
			Tank
		}

		private enum State
		{
			None,
			WaitReceiveData,
			ApplyData,
			WaitFinishApplyData,
			WaitUserInput,
			InvokeEditButtonEvent
		}

		private enum NameState
		{
			None,
			LeaderName,
			UserName
		}

		public enum ButtonState
		{
			None,
			LeaderEdit,
			LeaderDetail,
			TankEdit,
			TeamEdit,
			CallClubMember
		}

		/// <summary>
		/// Receives the pressed button and the panel's Team, which is null for an empty slot.
		/// </summary>
		public delegate void OnClickEvent(ButtonState state, Team team);
	}
}
