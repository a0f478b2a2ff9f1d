/*
 * Fills a tank detail dialog from a Tank: assigning tank pushes names, icons, level, stats and
 * attribute into whichever UI references are set, skipping any left empty. A lock/new snapshot
 * taken at assignment lets IsStateChanged report edits made through the lock toggle, which writes
 * straight back to the tank. The three status slots show HP, attack and defence by default, and
 * the switch button alternates them with a single reload slot. Start wires the toggle and the
 * button, so neither reacts before it runs.
 */
using Message;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Tiger.OutGame
{
#pragma warning disable 0649
	public class TankDetailControl : MonoBehaviour
	{
		public DialogControl baseDialog;

		[Space]
		public TankIconControl tankIcon;
		public Image schoolIcon;
		public Text schoolName;
		public Text tankName;

		public Toggle lockToggle;

		[Space]
		public Text tankLevel;
		public Text seatNumber;

		public Text HPNumber;
		public Text attackNumber;
		public Text defenceNumber;
		public Text reloadNumber;

		[Space]
		public TankLevelUpStatusControl statusBarControl;

		[Space]
		public Text countryName;
		public Text weightName;
		public Text armorName;
		public Text weaponName;

		[Space]
		public RectTransform levelUpPanel;
		public Text HPNumberPlus;
		public Text attackNumberPlus;
		public Text defenceNumberPlus;
		public Text rangeNumberPlus;
		public Text hitRateNumberPlus;
		public Text speedNumberPlus;
		public Text reloadNumberPlus;

		[Space]
		public Image attributeIcon;
		public Text attributeText;

		[Space]
		[SerializeField] private Tiger.OutGame.CardDetail.StatusUI statusText1;
		[SerializeField] private Tiger.OutGame.CardDetail.StatusUI statusText2;
		[SerializeField] private Tiger.OutGame.CardDetail.StatusUI statusText3;
		[SerializeField] private ButtonAdapter statusChangeButton;

		private Tank _tank;

		private UniRx.Tuple<bool, bool> tankState;

		void Start()
		{
			// Icon lists show level-sorted status; Deck.ClearAll runs on every start of this
			// component.
			CardIconControl.SetStatusType("LevelSort");
			TankIconControl.SetStatusType("LevelSort");

			Deck.ClearAll();

			if (levelUpPanel)
			{
				levelUpPanel.gameObject.SetActive(false);
			}

			if (lockToggle)
			{
				lockToggle.onValueChanged.AddListener(OnLocked);
			}

			if(statusChangeButton){
				statusChangeButton.onClick.AddListener(SwitchStatusText);
			}
		}

		public Tank tank
		{
			get
			{
				return _tank;
			}
			// Assigning null keeps whatever the UI showed before and leaves tankState untouched.
			set
			{
				_tank = value;
				if (_tank != null)
				{
					// The snapshot is taken before lockToggle is set: setting isOn can fire
					// OnLocked, which writes the same value back, so the snapshot still matches.
					tankState = _tank.state;
					if (lockToggle)
					{
						lockToggle.isOn = _tank.isLock;
					}

					if(tankIcon)
					{tankIcon.tank = _tank;}

					if(schoolIcon)
					{
						ImageCache.SubscribeToImage(schoolIcon, _tank.schoolIcon);
					}

					if (schoolName)
					{
						schoolName.text = _tank.schoolName;
					}
					if (tankName)
					{
						tankName.text = _tank.fullName;
					}
					if (tankLevel)
					{
						// Level is inserted into a formatted message rather than shown as a bare
						// number.
						tankLevel.text = GetMessage(12973, _tank.level);
					}
					if (HPNumber)
					{
						HPNumber.text = _tank.hp.ToString();
					}
					if (attackNumber)
					{
						attackNumber.text = _tank.attack.ToString();
					}
					if (defenceNumber)
					{
						defenceNumber.text = _tank.defence.ToString();
					}
					if (reloadNumber)
					{
						reloadNumber.text = _tank.reload.ToString();
					}
					if (seatNumber)
					{
						seatNumber.text = GetMessage(10082, _tank.seat);
					}

					if (countryName)
					{
						countryName.text = _tank.countryName;
					}
					if (weightName)
					{
						weightName.text = _tank.weightName;
					}
					if (armorName)
					{
						armorName.text = _tank.armorName;
					}
					if (weaponName)
					{
						weaponName.text = _tank.weaponName;
					}
					if (statusBarControl)
					{
						statusBarControl.SetData(_tank);
					}

					if (attributeIcon)
					{
						ImageCache.SubscribeToImage(attributeIcon, _tank.AttributeIcon);
					}
					if (attributeText)
					{
						attributeText.text = _tank.AttributeName;
					}

					Debug.LogWarningFormat("weightTypeName: {0}, {1}", _tank, _tank.className);

					// Titles are fetched once per component and reused for later tanks; they must
					// be filled before SetBaseStatus, which writes them into the slots.
					if(StatusHpTitle.IsNullOrEmpty())
					{StatusHpTitle = GetMessage(10015);}

					if(StatusAttackTitle.IsNullOrEmpty())
					{StatusAttackTitle = GetMessage(10016);}

					if(StatusDefenceTitle.IsNullOrEmpty())
					{StatusDefenceTitle = GetMessage(10017);}

					if(StatusReloadTitle.IsNullOrEmpty())
					{StatusReloadTitle = GetMessage(10018);}

					SetBaseStatus();
				}
			}
		}

		void OnLocked(bool isLock)
		{
			Debug.Log("OnLocked: " + isLock);
			// Edits the shown Tank in place; callers detect this through IsStateChanged.
			tank.isLock = isLock;
		}

		public bool IsStateChanged
		{
			get
			{
				// False when no tank is set; otherwise compares the assignment-time snapshot with
				// the current flags.
				return _tank != null && !tankState.Equals(_tank.state);
			}
		}

		public DialogControl ShowDialog()
		{
			baseDialog.Show();
			return baseDialog;
		}

		string GetMessage(uint id, int num)
		{
			// Id 0 yields null without a lookup.
			if(id == 0) return null;
			return MessageManager.Instance.GetMessage(id, num);
		}

		string GetMessage(uint id)
		{
			if(id == 0) return null;
			return MessageManager.Instance.GetMessage(id);
		}

		bool changeStatus;

		string StatusHpTitle;
		string StatusAttackTitle;
		string StatusDefenceTitle;
		string StatusReloadTitle;

		/// <summary>
		/// カード詳細ステータス切り替えボタンのコールバック
		/// </summary>
		void SwitchStatusText(){
			if(_tank == null) return;

			// Alternates between the three-slot base view and the one-slot reload view.
			changeStatus = !changeStatus;

			if(changeStatus){
				SetStatusText(statusText1, StatusReloadTitle, _tank.reload);

				if(statusText2 != null){
					statusText2.gameObject.SetActive(false);
				}

				if(statusText3 != null){
					statusText3.gameObject.SetActive(false);
				}
			}
			else{
				SetBaseStatus();
			}
		}

		void SetBaseStatus(){
			if(_tank == null) return;
			// Resetting the flag here means the next button press always moves to the reload view,
			// even when a new tank was assigned while the reload view was showing.
			changeStatus = false;

			SetStatusText(statusText1, StatusHpTitle, _tank.hp);
			SetStatusText(statusText2, StatusAttackTitle, _tank.attack);
			SetStatusText(statusText3, StatusDefenceTitle, _tank.defence);
		}

		void SetStatusText(Tiger.OutGame.CardDetail.StatusUI target, string title, int num){
			if(target == null) return;
			// Reactivates the slot, undoing the hide done by the reload view.
			target.gameObject.SetActive(true);
			target.title.text = title;
			target.number.text = num.ToString();
		}
	}

#pragma warning restore 0649
}
