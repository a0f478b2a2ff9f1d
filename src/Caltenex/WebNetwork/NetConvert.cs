/*
 * Converts between the game's own card, tank, team, deck, friend, mission and item objects and the
 * Nwo-prefixed objects exchanged with the server. Server-to-game conversions treat a null object
 * or an id of zero as "no data" and return null. Those nulls can then sit inside arrays: a friend
 * team's card array may hold null slots, and team conversion back to the server writes them as
 * zero. Deck conversion builds on team conversion, and friend team conversion builds on the card
 * and tank conversions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Tiger.OutGame;
using UnityEngine;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// ネットワーククラスを他プロジェクト向けに変換
	/// </summary>
	public static class NetConvert
	{
		/// <summary>
		/// カードをサーバー向けのカードフラグに変換
		/// </summary>
		public static NwoCardflag ConvertFlag(this Card card) {
			return new NwoCardflag() {
				id = card.id,
				isLock = card.isLock,
				isNew = card.isNew
			};
		}

		/// <summary>
		/// 戦車をサーバー向けの戦車フラグに変換
		/// </summary>
		public static NwoTankflag ConvertFlag(this Tank tank) {
			return new NwoTankflag() {
				id = tank.id,
				isLock = tank.isLock,
				isNew = tank.isNew
			};
		}

		/// <summary>
		/// ネットワーククラスのカードをNativeクラスに変換
		/// </summary>
		public static Card Convert(this NwoCard card) {
			// A zero card_id means an empty slot, so null is returned instead of a card, just as
			// for a null input.
			return (card != null && card.card_id != 0) ? new Card(card) : null;
		}

		/// <summary>
		/// ネットワーククラスの戦車をNativeクラスに変換
		/// </summary>
		public static Tank Convert(this NwoTank tank) {
			// Same rule as for cards: a null input or a tank_id of 0 gives null.
			return (tank != null && tank.tank_id != 0) ? new Tank(tank) : null;
		}

		/// <summary>
		/// NativeクラスのチームをNetworkクラスに変換
		/// </summary>
		public static NwoTeam Convert(this Team team) {
			// Card slots keep their positions, and an empty (null) slot is sent as id 0, so three
			// cards with the middle one missing become members [a, 0, c].
			return new NwoTeam() {
				team_id = team.number,
				tank_id = team.tank_id,
				members = team.card.Select(a => a != null ? a.id : 0).ToArray()
			};
		}

		public static Friend Convert(this NwoFriend data, bool isNew = false)
		{
			// A missing friend gives null quietly, while a zero friend_id is logged before null is
			// returned.
			if(data == null) return null;
			if(data.friend_id == 0) {
				Debug.LogWarning("無効なフレンドです: " + data.friend_id);
				return null;
			}

			var result = new Friend();
			result.friendId = data.friend_id;
			result.titleId = data.degree_id;
			result.playerRank = data.player_rank;
			result.playerName = data.player_name;
			result.playerComment = data.player_comment;
			// last_login is Unix seconds; a value of 0 becomes the default DateTime rather than
			// the epoch.
			result.lastLogin = data.last_login.ToLocalTime();
			result.isFriend = data.follow;
			result.isNew = isNew;
			// The leader card is built only when a uid is present, so card stays null for a friend
			// without a leader.
			if(data.leader_card_uid != 0) {
				result.card = new Card(data.leader_card_uid);
				result.card.level = data.leader_card_level;
				result.card.luck = data.leader_card_luck_level;
			}
			return result;
		}

		/// <summary>
		/// ネットワーククラスのミッションをネイティブクラスに変換
		/// </summary>
		public static Mission Convert(this NwoMission data)
		{
			return new Mission(data.mission_id) {
				progress = data.progress,
				count = data.count,
				endTime = data.end_time.ToLocalTime()
			};
		}		

		/// <summary>
		/// Network系クラスをNative系クラスに変換
		/// </summary>
		public static Item Convert(this NwoItem data)
		{
			return new Item(data);
		}

		public static List<Item> Convert(this List<NwoItem> data)
		{
			var items = new List<Item>();
			for (var i = 0; i < data.Count; i++) {
				// Null entries are dropped, so the result can be shorter than the input.
				if (data[i] == null) continue;
				items.Add(Convert(data[i]));
			}
			return items;
		}

		/// <summary>
		/// ネイティブのアイテムクラスをNetworkクラスに変換
		/// </summary>
		public static NwoItem[] Convert(this Item[] data)
		{
			// Each item is sent as item_id and its step as value; ToDictionary throws
			// ArgumentException if two items share an item_id.
			return data.ToDictionary(a => a.item_id, a => a.step)
				.Select(x => new NwoItem() {
					item_id = x.Key, value = x.Value
				}).ToArray();
		}

		/// <summary>
		/// フレンドのチームデータを変換
		/// </summary>
		public static Team Convert(this NwoFriendTeam data)
		{
			var team = new Team();
			team.tank = data.team_tank.Convert();
			Debug.LogWarningFormat("team.tank: {0}, {1}", data.team_tank.tank_id, team.tank);
			Debug.LogWarning("data.team_card_list: " + data.team_card_list.Count);
			// The explicit type arguments pick the NwoCard overload among the many Convert
			// methods, and slots whose card_id is 0 turn into null cards.
			team.card = data.team_card_list.Select<NwoCard, Card>(Convert).ToArray();
			return team;
		}

		/// <summary>
		/// デッキデータを変換
		/// </summary>
		public static NwoDeck Convert(this Deck data)
		{
			var deck = new NwoDeck();
			deck.deck_id = data.number;
			var teamList = new List<NwoTeam>();
			for (var i = 0; i < data.team.Length;i++){
				// Teams are sent in the deck's own order, one NwoTeam per entry.
				teamList.Add(data.team[i].Convert());
			}
			deck.team_list = teamList.ToArray();
			return deck;
		}
	}
}
