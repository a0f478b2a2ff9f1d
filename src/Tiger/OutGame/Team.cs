/*
 * Holds one team: a tank and an array of card slots, CARD_MAX (6) by default, with slot 0 as the
 * leader and a number where 1 marks the main team. Most constructors chain to Team(), whose Clear
 * empties every slot. Server team records are resolved by matching ids against the cards and tanks
 * in PlayerStatus.current. Friend and lobby data are wrapped in new Card and Tank objects instead.
 * HP, Attack and the other totals are recomputed by CoreParameterCalculator on every read, and the
 * attribute icon and deck background follow the leader card.
 */
using DBaccessor;
using System;
using System.Linq;
using Caltenex.WebNetwork;
using Tiger.InGame;
using Tiger.Photon;

namespace Tiger.OutGame
{
	public class Team
	{
		public NwoTeam data;
		public bool dirty;
		public int number;
		public int deck_number;
		public Tank tank;
		public Card[] card = new Card[CARD_MAX];
		public const int CARD_MAX = 6;

		/// <summary>
		/// Chaining to Team() runs Clear while number is still 0, so every slot starts empty. A
		/// member id of 0, or an id not found in PlayerStatus.current.cardList, leaves its slot
		/// null. A tank_id with no match leaves tank null.
		/// </summary>
		public Team(NwoTeam data) : this()
		{
			this.data = data;
			number = data.team_id;
			for (int i = 0; i < PlayerStatus.current.tankList.Count; i++)
			{
				if (PlayerStatus.current.tankList[i].id == data.tank_id)
				{
					tank = PlayerStatus.current.tankList[i];
					break;
				}
			}
			for (int i = 0; i < data.members.Length; i++)
			{
				for (int j = 0; j < PlayerStatus.current.cardList.Count; j++)
				{
					// The zero check sits inside the card loop, so with an empty cardList no slot
					// is touched and all stay null from Clear.
					if (data.members[i] == 0L)
					{
						card[i] = null;
						break;
					}
					if (PlayerStatus.current.cardList[j].id == data.members[i])
					{
						card[i] = PlayerStatus.current.cardList[j];
						break;
					}
				}
			}
		}

		public Team(NwoFriendTeamData data) : this()
		{
			// Any missing part leaves the team empty as Clear made it; otherwise team_card_list is
			// read at indexes 0 to 5, so it needs at least CARD_MAX entries.
			if (data == null || data.team_card_list.IsNullOrEmpty() || data.team_tank == null)
			{
				return;
			}
			for (int i = 0; i < CARD_MAX; i++)
			{
				NwoCard nwoCard = data.team_card_list[i];
				card[i] = ((nwoCard == null) ? null : new Card(nwoCard));
			}
			tank = ((data.team_tank == null) ? null : new Tank(data.team_tank));
		}

		public Team()
		{
			Clear();
		}

		/// <summary>
		/// Neither Clear nor data and dirty are carried over. The card array is a new array holding
		/// the same Card objects, so changing a slot on the copy leaves the source's slots alone
		/// while the cards and tank stay shared.
		/// </summary>
		public Team(Team other)
		{
			number = other.number;
			deck_number = other.deck_number;
			tank = other.tank;
			card = other.card.ToArray();
		}

		/// <summary>
		/// The card array takes its length from player.members rather than CARD_MAX; a member whose
		/// card_id is 0 becomes a null slot.
		/// </summary>
		public Team(LobbyPlayer player)
		{
			tank = new Tank(player.Tank);
			card = player.members.Select((member) => (member.card.card_id != 0) ? new Card(member.card) : null).ToArray();
		}

		/// <summary>
		/// Unlike the NwoFriendTeamData constructor, a list shorter than the slots is allowed:
		/// missing or null entries give null slots.
		/// </summary>
		public Team(NwoFriendTeam data) : this()
		{
			tank = new Tank(data.team_tank);
			for (int i = 0; i < card.Length; i++)
			{
				if (data.team_card_list.Count <= i || data.team_card_list[i] == null)
				{
					card[i] = null;
				}
				else
				{
					card[i] = new Card(data.team_card_list[i]);
				}
			}
		}

		public long tank_id
		{
			get
			{
				return (tank != null) ? tank.id : 0;
			}
		}

		/// <summary>
		/// Works like the copy constructor but returns null for a null source; data and dirty are
		/// not carried over.
		/// </summary>
		public static Team Clone(Team source)
		{
			if (source == null)
			{
				return null;
			}
			Team team = new Team();
			team.number = source.number;
			team.deck_number = source.deck_number;
			team.tank = source.tank;
			for (int i = 0; i < source.card.Length; i++)
			{
				if (source.card[i] != null)
				{
					team.card[i] = source.card[i];
				}
			}
			return team;
		}

		public override string ToString()
		{
			return $"Team[{number}, {dirty}, {safeCard.Count()}人]";
		}

		/// <summary>
		/// For the main team (number 1) the leader slot and the tank are kept; other teams lose all
		/// cards and the tank.
		/// </summary>
		public void Clear()
		{
			for (int i = 0; i < card.Length; i++)
			{
				if (isMain && i == 0)
				{
					continue;
				}
				card[i] = null;
			}
			if (!isMain)
			{
				tank = null;
			}
		}

		/// <summary>
		/// Reads the slot chosen by PlayerStatus.current.targetPos; an index outside the array
		/// gives null instead of throwing.
		/// </summary>
		public Card targetCard
		{
			get
			{
				int index = (int)PlayerStatus.current.targetPos;
				return (index >= 0 && index < card.Length) ? card[index] : null;
			}
		}

		/// <summary>
		/// Builds a new list on every read, so each access in a loop pays for a fresh copy.
		/// </summary>
		public System.Collections.Generic.List<Card> safeCard
		{
			get
			{
				return card.Where((c) => c != null).ToList();
			}
		}

		public int IndexOf(Card card)
		{
			return this.card.ToList().IndexOf(card);
		}

		/// <summary>
		/// Id 0 is treated as no card and gives -1.
		/// </summary>
		public int IndexOfCard(long id)
		{
			if (id == 0)
			{
				return -1;
			}
			Card card = this.card.Find((Card c) => c != null && c.id == id);
			return (card == null) ? (-1) : IndexOf(card);
		}

		/// <summary>
		/// Throws for an index outside the array; a card with id 0 counts as absent.
		/// </summary>
		public bool Exists(int index)
		{
			Card card = this.card[index];
			return card != null && card.id != 0;
		}

		public bool ExistsCard(long id)
		{
			if (id == 0 || this.card == null)
			{
				return false;
			}
			Card card = this.card.Find((Card c) => c != null && c.id == id);
			return card != null;
		}

		/// <summary>
		/// cardIndex is -1 whenever false is returned.
		/// </summary>
		public bool ExistsCard(long id, out int cardIndex)
		{
			cardIndex = -1;
			if (id == 0 || card == null)
			{
				return false;
			}
			if (ExistsCard(id))
			{
				cardIndex = card.FindIndex((Card c) => c != null && c.id == id);
			}
			return cardIndex != -1;
		}

		public bool ExistsTank(long id)
		{
			if (id == 0)
			{
				return false;
			}
			return tank != null && tank.id == id;
		}

		public bool Exists(Tank tank)
		{
			return this.tank != null && this.tank.id == tank.id;
		}

		public bool IsEmpty()
		{
			return tank == null && safeCard.Count == 0;
		}

		/// <summary>
		/// Every slot whose card id equals before.id is replaced, not only the first.
		/// </summary>
		public void ReplaceCard(Card before, Card after)
		{
			for (int i = 0; i < card.Length; i++)
			{
				Card card = this.card[i];
				if (card != null && card.id == before.id)
				{
					UnityEngine.Debug.Log("ReplaceCard: " + card);
					this.card[i] = after;
				}
			}
		}

		/// <summary>
		/// 0 when the leader slot is empty; AttributeIcon and DeckBackground look up this id.
		/// </summary>
		public uint AttributeTypeId
		{
			get
			{
				return (Leader != null) ? Leader.AttributeTypeId : 0u;
			}
		}

		public uint AttributeIcon
		{
			get
			{
				return DB.Instance.AttributeType.get_icon(AttributeTypeId);
			}
		}

		public uint DeckBackground
		{
			get
			{
				return DB.Instance.AttributeType.get_deckBackground(AttributeTypeId);
			}
		}

		public int HP
		{
			get
			{
				return CoreParameterCalculator.GetTeamHp(this);
			}
		}

		public int Attack
		{
			get
			{
				return CoreParameterCalculator.GetTeamAttack(this);
			}
		}

		public int Defense
		{
			get
			{
				return CoreParameterCalculator.GetTeamDefense(this);
			}
		}

		public int Reload
		{
			get
			{
				return CoreParameterCalculator.GetTeamReload(this);
			}
		}

		public int CriticalRate
		{
			get
			{
				return CoreParameterCalculator.GetTeamCriticalRate(this);
			}
		}

		/// <summary>
		/// Sum of the five stats, each computed again by CoreParameterCalculator on this read.
		/// </summary>
		public int TotalPower
		{
			get
			{
				return HP + Attack + Defense + Reload + CriticalRate;
			}
		}

		public Card Leader
		{
			get
			{
				return card[0];
			}
		}

		/// <summary>
		/// The leader is removed on a copy; because the copy has its own array, this team keeps its
		/// leader.
		/// </summary>
		public Team ToExceptLeader()
		{
			Team team = new Team(this);
			team.card[0] = null;
			return team;
		}

		public enum EditPosision
		{
			None = -1,
			Leader,
			Member1,
			Member2,
			Member3,
			Member4,
			Member5,
			Tank,
			Max
		}

		/// <summary>
		/// Leader through Member5 equal card slot indexes 0 to 5. CardIndexToPosition maps 3 to
		/// Member3 and 6 or -1 to None, so Tank is never returned.
		/// </summary>
		public static class EditPositionExtention
		{
			public static int PositionToInt(EditPosision pos)
			{
				return (int)pos;
			}

			public static EditPosision CardIndexToPosition(int cardIndex)
			{
				return (cardIndex >= PositionToInt(EditPosision.Leader) && cardIndex <= PositionToInt(EditPosision.Member5)) ? (EditPosision)Enum.ToObject(typeof(EditPosision), cardIndex) : EditPosision.None;
			}
		}

		public bool isMain
		{
			get
			{
				return number == 1;
			}
		}

		/// <summary>
		/// Team numbers start at 1, so team 1 maps to deck index 0.
		/// </summary>
		public int IndexOfDeck
		{
			get
			{
				return number - 1;
			}
		}
	}
}
