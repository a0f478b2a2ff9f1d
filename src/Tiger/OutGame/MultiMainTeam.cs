/*
 * Shows the player's selected multiplayer team: the leader character model, tank model, card
 * icons, total power, rarity stars and role. It remembers which deck and team were selected. Setup
 * picks the deck from a static value left by OnBack, or else from local save data. It picks the
 * team from save data, falls back to the first usable team, and then draws it. The team change
 * button copies the deck into PlayerStatus, registers OnBack with the header and opens the
 * UnitEdit scene; OnBack later records the deck index and reloads MultiMain. OnDestroy writes both
 * indices back to local save data.
 */
using Caltenex;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class MultiMainTeam : MonoBehaviour
	{
		[SerializeField]
		private Camera mainCamera = null;
		[SerializeField]
		private CharacterControl charaModel = null;
		[SerializeField]
		private OutGameTankModelControl tankModel = null;
		
		
		[Space]
		[SerializeField]
		private ButtonAdapter teamChangeButton = null;
		
		[Space]
		[SerializeField]
		private TeamStatusTextControl teamStatusText = null;
		[SerializeField]
		private Text totalPower = null;

		[Space]
		[SerializeField]
		private CardIconControl[] card=null;
		[SerializeField]
		private Button deckEditeButton = null;
		
		[Space]
		[SerializeField]
		private Text charaName = null;

		[SerializeField]
		private Text charaLevel = null;
		
		[SerializeField]
		private Image charaAttribute = null;

		[SerializeField]
		private CardRoleControl roleText = null;
		[SerializeField]
		private GameObject roleObj = null;

		[SerializeField]
		private StarSet[] charaStar = null;
		/// <summary>
		/// Pairs a rarity star with its outline object; an entry missing either part is skipped
		/// when stars are cleared.
		/// </summary>
		[System.Serializable]
		private class StarSet
		{
			public RarityIcon star;
			public GameObject outLine;
		}
		
		/// <summary>
		/// Indices into PlayerStatus.current.deckList and that deck's team array. Setup assigns
		/// them from saved values and OnDestroy saves them back.
		/// </summary>
		public int deckIndex { get; protected set; }
		public int teamIndex { get; protected set; }
		/// <summary>
		/// Static, so it survives the trip to UnitEdit and back. -1 means nothing is pending, and
		/// Setup consumes the value by resetting it to -1.
		/// </summary>
		static private int backSetDeckIndex = -1;

		/// <summary>
		/// Static handler that PushCard hands to HeaderControl. It records PlayerStatus's current
		/// deck index for the next Setup, blocks input on GameControl and loads MultiMain.
		/// </summary>
		private static void OnBack()
		{
			MultiMainTeam.backSetDeckIndex = PlayerStatus.current.currentDeckIndex;
            GameControl.SetBlockObject(GameControl.current.gameObject);
			GameControl.GotoScene("MultiMain", true, true, false, HeaderControl.StaminaType.Stamina, 10005, 0, true, 15f, 100f, null);
		}

		public void Init()
		{
			if( this.teamStatusText != null )
			{
				this.teamStatusText.Initialize();
				this.teamStatusText.SetTeam( null );
			}
			if( this.mainCamera != null )
			{
				HeaderControl.SetDistance( this.mainCamera, 0.5f, 100f );
			}
			ClearTeamDisplay();
		}
		/// <summary>
		/// Also saves when Setup never ran; in that case both indices are still their default of 0.
		/// </summary>
		private void OnDestroy()
		{
			// 編成デフォルト位置を保存する
			Tiger.Common.LocalSaveData.Instance.multiDeckIndex = deckIndex;
			Tiger.Common.LocalSaveData.Instance.multiTeamIndex = teamIndex;
			Tiger.Common.LocalSaveData.Save();
		}
		public void Setup()
		{
			// デッキ設定
			// IDの有効性はGetxxx側で判定する方針
			deckIndex = MultiMainTeam.backSetDeckIndex < 0 ? Tiger.Common.LocalSaveData.Instance.multiDeckIndex : MultiMainTeam.backSetDeckIndex;
			MultiMainTeam.backSetDeckIndex = -1;
			// 編成表示設定
			// IDの有効性は GetxxxxFromDisplay 側で判定する方針
			
			teamIndex = Tiger.Common.LocalSaveData.Instance.multiTeamIndex;
			// A saved team index that is out of range or names no usable team falls back to the
			// first existing team; with none, the display stays cleared.
			Team[] teams = ( deckIndex >= 0 && IsExistDeck( deckIndex ) ) ? PlayerStatus.current.deckList[deckIndex].team : null;
			if( teams != null && ( teamIndex < 0 || teamIndex >= teams.Length || !IsExistTeam( teams[teamIndex] ) ) )
			{
				// For example, a saved index of 5 with three teams, where team 0 has no tank,
				// makes GetExistTeamId return 1.
				int existId = this.GetExistTeamId();
				teamIndex = existId < 0 ? 0 : existId;
			}
			if( teams != null && teamIndex < teams.Length && IsExistTeam( teams[teamIndex] ) )
			{
				this.SetTeamData( teams[teamIndex] );
			}
			
			// イベント登録
			if(this.teamChangeButton)
			{
				this.teamChangeButton.onClick.AddListener(this.PushCard);
			}
					
		}
		
		
		/// <summary>
		/// Returns null when the selected deck is missing or the selected team is not usable
		/// according to IsExistTeam.
		/// </summary>
		public Team GetTeam()
		{
			return IsExistTeam() ? PlayerStatus.current.deckList[deckIndex].team[teamIndex] : null;
		}
		
		/// <summary>
		/// The leader is card slot 0; the result is null when there is no team or its card array is
		/// null or empty.
		/// </summary>
		public Card GetLeader()
		{
			Team team = GetTeam();
			if( team==null||team.card.IsNullOrEmpty() )
			{
				return null;
			}
			return team.card[0];
		}
		/// <summary>
		/// Checks that the list exists, checks the upper bound and rejects a null entry; it expects
		/// a non-negative index, which Setup checks before calling.
		/// </summary>
		private bool IsExistDeck(int index)
		{
			return
				(PlayerStatus.current.deckList != null)
					&&
				(PlayerStatus.current.deckList.Count > index)
					&&
				(PlayerStatus.current.deckList[index]!=null);
		}
		
		public bool IsExistTeam()
		{
			return
				IsExistDeck( deckIndex)
				&&
				IsExistTeam(PlayerStatus.current.deckList[ deckIndex ].team[ teamIndex ]);
		}
		/// <summary>
		/// Clears everything first, so icon slots beyond the team's cards stay hidden. It then
		/// shows each non-null card in its matching icon and starts coroutines that load the leader
		/// model and the tank. Setup only calls this after IsExistTeam passes, which guarantees a
		/// tank and a leader in slot 0.
		/// </summary>
		private void SetTeamData(Team setTeam)
		{
			this.ClearTeamDisplay();
			if( this.teamStatusText != null )
			{
				this.teamStatusText.SetTeam( setTeam );
			}
            if( this.totalPower != null )
            {
                this.totalPower.text = setTeam.TotalPower.ToString();
            }
			for( int index = 0; index < setTeam.card.Length; index++ )
			{
				if( this.card.Length <= index || this.card[ index ] == null )
				{
					return;
				}
				bool exist = setTeam.card != null && setTeam.card.Length > index && setTeam.card[ index ] != null;
				this.card[ index ].gameObject.SetActive( exist );
				if( exist )
				{
					this.card[ index ].card = setTeam.card[ index ];
					// Resets the overlay label so no earlier text stays on the icon.
					this.card[ index ].OverlayText = null;
				}
			}
			// リーダー情報
			this.StartCoroutine( this.SetupCharaModel( setTeam.card[0] ) );
			this.StartCoroutine( this.SetupTankModel( setTeam.tank ) );
		}
		/// <summary>
		/// Hides instead of destroying: texts and the attribute image are disabled, and role, star
		/// and card objects are deactivated. The 3D models are left to the loading coroutines.
		/// </summary>
		private void ClearTeamDisplay()
		{
            if (this.totalPower != null)
            {
                this.totalPower.text = null;
            }
			if( this.charaAttribute != null )
			{
				this.charaAttribute.enabled = false;
			}
			if( this.charaName != null )
			{
				this.charaName.enabled = false;
			}
			if( this.charaLevel != null )
			{
				this.charaLevel.enabled = false;
			}
			if (this.roleObj != null)
			{
				this.roleObj.SetActive(false);
			}
			if (this.roleText != null)
			{
				this.roleText.gameObject.SetActive(false);
			}

			if( !charaStar.IsNullOrEmpty() )
			{
				for( int index = 0; index < charaStar.Length; index++ )
				{
					if( charaStar[index] == null || charaStar[index].star == null || charaStar[index].outLine == null )
					{
						continue;
					}
					charaStar[index].star.SetActiveAndType( false, false );
					charaStar[ index ].outLine.SetActive( false );
				}
			}
			for( int index = 0; index < card.Length; index++ )
			{
				if( this.card[ index ] == null )
				{
					continue;
				}
				this.card[ index ].gameObject.SetActive( false );
			}

		}
		/// <summary>
		/// A null card deletes the model. Otherwise it waits one frame at a time until loading
		/// ends, then aims the target at the camera minus the head's offset from the root. This
		/// points the model's forward axis along the line from head to camera.
		/// </summary>
		private IEnumerator SetupCharaModel( Card setCard )
		{
			if( this.charaModel == null )
			{
				yield break;
			}
			if( setCard == null )
			{
				this.charaModel.DeleteChara();
				yield break;
			}
			this.SetChara( setCard );
			while( !this.charaModel.IsLoadEnd() )
			{
				yield return null;
			}
			if (charaModel.headObject == null)
			{
				yield break;
			}
			this.charaModel.transform.LookAt(this.mainCamera.transform.position-(this.charaModel.headObject.transform.position-this.charaModel.transform.position));
        }
        /// <summary>
        /// Fills the name, stars, level, attribute and role. It loads the model only if the card's
        /// character type matches the uid of an entry in PlayerStatus's character list.
        /// </summary>
        private void SetChara( Card setCard )
        {
			if( setCard == null )
			{
				return;
			}
			if( this.charaName != null )
			{
				this.charaName.text = setCard.CharacterName;
				this.charaName.enabled = true;
			}
			if( !charaStar.IsNullOrEmpty() )
			{
				int rarity = setCard.Rarity;
				
				for( int index = 0; index < charaStar.Length; index++ )
				{
					if( charaStar[index] == null || charaStar[index].star == null || charaStar[index].outLine == null )
					{
						return;
					}
					// Example: with Rarity 5 and RarityPlus 2, stars 0 to 4 are shown, stars 3 and
					// 4 (index at least 5 minus 2) use the plus type, and stars from index 5 on
					// are hidden.
					bool isEnable = index < rarity;
					bool isPluse = index >= ( rarity - setCard.RarityPlus );

					charaStar[index].star.SetActiveAndType( isEnable, isPluse );
					charaStar[ index ].outLine.SetActive( isEnable );
				}
			}
			if( this.charaLevel != null )
			{
				// The level message is formatted with the card's level as its only argument.
				this.charaLevel.text = Message.MessageManager.Instance.GetMessage( 10021, new object[] { setCard.level } );
				this.charaLevel.enabled = true;
			}
			if( this.charaAttribute != null )
			{
				ImageCache.SubscribeToImage( this.charaAttribute, setCard.AttributeIcon );
			}
			if( this.roleObj != null )
			{
				this.roleObj.SetActive( true );
			}
			if( this.roleText != null )
			{
				this.roleText.gameObject.SetActive( true );
				this.roleText.Set( setCard.Role );
			}
			// モデル表示設定
			if( this.charaModel != null )
			{
				// 欠損しているものは表示しない
				if( !PlayerStatus.current.characterList.IsNullOrEmpty()
					&& PlayerStatus.current.characterList.Exists( ( Character character ) => character.info.uid == setCard.info.CharacterType
				) )
				{
					this.charaModel.SetCharacter( setCard.info.CharacterType );
				}
			}
        }
        
        /// <summary>
        /// A null tank deletes the model; otherwise it hides the shadow only after IsLoading turns
        /// false.
        /// </summary>
        private IEnumerator SetupTankModel( Tank setTank )
        {
			if( this.tankModel == null )
			{
				yield break;
			}
			if( setTank == null )
			{
				this.tankModel.DeleteModel();
				yield break;
			}
			// 影を消そうかなって
			this.tankModel.SetTank( setTank, false );
			while( this.tankModel.IsLoading() )
			{
				yield return null;
			}
			this.tankModel.SetShadowActive( false );
        }
		/// <summary>
		/// Ignored while GameControl blocks this object. It stores the chosen deck index and a copy
		/// of that deck as currentDeck, copies that again into arrangedDeck, and pushes OnBack onto
		/// the header state before loading UnitEdit.
		/// </summary>
		private void PushCard()
		{
			if( GameControl.IsBlocked( gameObject ) )
			{
				return;
			}

			//今のデッキを保存
			PlayerStatus.current.currentDeckIndex = deckIndex;
			PlayerStatus.current.currentDeck=new Deck(PlayerStatus.current.deckList[deckIndex]);
			// アリーナ情報とコピーサイズを合わせるためにこちらも設定
			PlayerStatus.current.arrangedDeck=new Deck(PlayerStatus.current.currentDeck);
			
			HeaderControl.PushState(OnBack);
			GameControl.GotoScene("UnitEdit", true, true, true, HeaderControl.StaminaType.Stamina, 10005, 10123, true, 15f, 100f, null);
		}
		/// <summary>
		/// Steps to the next team index, wrapping to 0, and returns early when the index would not
		/// change; for example, a deck with one team goes from 0 to 1, wraps back to 0 and stops
		/// there.
		/// </summary>
		private void PushTeamChange()
		{
			if( GameControl.IsBlocked( null ) )
			{
				return;
			}
			int nextTeamIndex = this.GetNextExistTeamId( teamIndex );
			if( teamIndex == nextTeamIndex )
			{
				return;
			}
			teamIndex = nextTeamIndex;
			this.SetTeamData( PlayerStatus.current.deckList[ deckIndex ].team[ teamIndex ] );
		}

		/// <summary>
		/// Scans in order for the first usable team and returns -1 when the array is null or empty
		/// or holds no usable team.
		/// </summary>
		private int GetExistTeamId()
		{
			Team[] team = PlayerStatus.current.deckList[ deckIndex ].team;
			if( !team.IsNullOrEmpty() )
			{
				for( int teamId = 0; teamId < team.Length; teamId++ )
				{
					if( !IsExistTeam( team[teamId] ) )
					{
						continue;
					}
					return teamId;
				}
			}
			return -1;
		}
		/// <summary>
		/// Example: with four teams, 3 wraps to 0 and 1 becomes 2.
		/// </summary>
		private int GetNextExistTeamId(int nextIndex)
		{
			nextIndex++;
			if( PlayerStatus.current.deckList[ deckIndex ].team.Length <= nextIndex )
			{
				nextIndex = 0;
			}
			return nextIndex;
		}
		/// <summary>
		/// A usable team is non-null, has a tank, and has a non-empty card array whose slot 0 is
		/// set; the other slots may be null.
		/// </summary>
		private bool IsExistTeam(Team target)
		{
			return
				target != null
					&&
				target.tank != null
					&&
				!target.card.IsNullOrEmpty()
					&&
				target.card[0] != null;
		}
	}
}
