/*
 * Copies values received from the server into the game's shared client state:
 * PlayerStatus.current, Data.Instance and its network_data, PvPData, MultiMainControl and a few
 * other static holders. Each NetRef class covers one kind of data. Method names mostly follow one
 * scheme: Replace or Respace overwrites, Insert appends, Update and UpdateSingle swap records
 * matched by id in place, and Delete removes by id. The handlers keep no state of their own except
 * the present receipt time, and they rely on the shared singletons already existing. Several
 * handlers forward to others, such as the tutorial handlers reusing the deck, stage, card and tank
 * handlers.
 */
using System.Collections.Generic;
using DBaccessor;
using Tiger;
using Tiger.Common;
using Tiger.OutGame;
using UniRx;
using UnityEngine;
using System.Linq;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefPlayerStatus
	{
		public static void Level(int level)
		{
			PlayerStatus.current.playerLevel.Value = level;
		}

		public static void Exp(int exp)
		{
			PlayerStatus.current.playerExp.Value = exp;
		}

		public static void Comment(string comment)
		{
			PlayerStatus.current.playerIntro.Value = comment;
		}

		public static void FavoriteCard(long fav_card_id)
		{
			// The card is looked up among cards already held, so the card list should be loaded
			// before this runs. Whatever FindCard returns for an unknown id is stored as is.
			PlayerStatus.current.favoriteCard.Value = PlayerStatus.current.FindCard(fav_card_id);
		}

		public static void CardMaxAvailable(int max_card_available)
		{
			// A zero limit is ignored so the previous cap stays. Any other value, even a negative
			// one, overwrites it.
			if (max_card_available == 0)
			{
				return;
			}
			PlayerStatus.current.cardMax = max_card_available;
		}

		public static void TankMaxAvailable(int max_tank_available)
		{
			if (max_tank_available == 0)
			{
				return;
			}
			PlayerStatus.current.tankMax = max_tank_available;
		}

		public static void UserBirthday(int user_birthday)
		{
			PlayerStatus.current.user_birthday = user_birthday;
		}

		public static void Stamina(int stamina)
		{
			// Stamina and StaminaLastUpdateAt each set one half of the stamina base point.
			// NetRefStamina.Replace sets both together and also refreshes the max and the
			// interval.
			PlayerStatus.current.stamina.lastUpdateValue = stamina;
		}

		public static void StaminaLastUpdateAt(long last_update_at)
		{
			// This time goes through Utility.ToLocalTime, while the PvP league times below go
			// through Utility.FromUnixTime.
			PlayerStatus.current.stamina.lastUpdateTime = Utility.ToLocalTime(last_update_at);
		}
	}

	public class NetRefPresent
	{
		/// <summary>
		/// Success stamps each moved present with the time stored by RespaceLastReceiptTime. That
		/// call should come first, or the presents get the previously stored value, which is 0 at
		/// start.
		/// </summary>
		public class Receipt
		{
			public static void Success(List<long> data)
			{
				// _list is the same object as presentList, so the removals change it directly and
				// the write-back at the end reassigns the same reference.
				List<Present> _list = Tiger.Common.Data.Instance.player.presentList;

				// For each received id, only the first present with that id is moved, and an id
				// with no match is skipped. Example: for data [7, 9] and presents [5, 7, 7], one 7
				// is moved, leaving [5, 7], and 9 finds nothing.
				for (int s_cnt = 0; s_cnt < data.Count; s_cnt++)
				{
					for (int l_cnt = 0; l_cnt < _list.Count; l_cnt++)
					{
						if (data[s_cnt] != _list[l_cnt].data.id)
						{
							continue;
						}
						// 受取成功通知が来たプレゼント
						_list[l_cnt].data.receipt_datetime = receipt_unixtime;
						// Inserting at index 0 puts the latest receipt at the front of the history
						// list.
						Tiger.Common.Data.Instance.player.historyList.Insert(0, _list[l_cnt]);

						// 最初の一件だけを削除しリストを更新
						_list.RemoveAt(l_cnt);
						// Breaking out after RemoveAt is required: the indexes have shifted, and
						// only one present per id may be moved.
						break;
					}
				}
				Tiger.Common.Data.Instance.player.presentList = _list;
			}

			public static void Over(List<long> data)
			{
			}

			public static void Expired(List<long> data)
			{
			}

			/// <summary>
			/// The stored time stays in place for every later Success call until it is replaced
			/// here.
			/// </summary>
			public static void RespaceLastReceiptTime(long data)
			{
				receipt_unixtime = data;
			}
		}

		/// <summary>
		/// The list is cleared before inserting, so it ends up holding exactly the server's
		/// entries; calling Insert alone appends and can leave duplicates.
		/// </summary>
		public static void RespacePresentList(List<NwoPresentInfo> data)
		{
			Tiger.Common.Data.Instance.player.presentList.Clear();

			InsertPresentList(data);
		}

		public static void InsertPresentList(List<NwoPresentInfo> data)
		{
			// 未受取プレゼント
			for (int index = 0; index < data.Count; index++)
			{
				Tiger.Common.Data.Instance.player.presentList.Add(new Tiger.OutGame.Present(data[index]));
			}
		}

		public static void RespacePresentHistoryList(List<NwoPresentInfo> data)
		{
			Tiger.Common.Data.Instance.player.historyList.Clear();

			InsertPresentHistoryList(data);
		}

		public static void InsertPresentHistoryList(List<NwoPresentInfo> data)
		{
			// 受取済プレゼント
			for (int index = 0; index < data.Count; index++)
			{
				Tiger.Common.Data.Instance.player.historyList.Add(new Tiger.OutGame.Present(data[index]));
			}
		}

		/// <summary>
		/// Shared by all receipt handlers; it starts at 0 until the server sends a receipt time.
		/// </summary>
		static long receipt_unixtime = 0;
	}

	public class NetRefProductIdList
	{
		public static void Replace(string[] product_id_list)
		{
		}
	}

	public class NetRefPvpAddPoint
	{
		public static void Update(int add_point)
		{
		}
	}

	public class NetRefPvpInfoUid
	{
		public static void Update(uint uid)
		{
			Tiger.OutGame.PvPData.PvPInfoUid = uid;
		}
	}

	public class NetRefPvpLeagueEndTime
	{
		public static void Update(long time)
		{
			// League start and end times arrive as Unix times and are converted before being
			// stored in PvPData.
			Tiger.OutGame.PvPData.EndTime = Utility.FromUnixTime(time);
		}
	}

	public class NetRefPvpLeagueEntryCount
	{
		public static void Update(int count)
		{
		}
	}

	public class NetRefPvpLeagueStartTime
	{
		public static void Update(long time)
		{
			Tiger.OutGame.PvPData.StartTime = Utility.FromUnixTime(time);
		}
	}

	public class NetRefPvpNextWinBonusPoint
	{
		public static void Update(int point)
		{
		}
	}

	public class NetRefPvpRankResult
	{
		public static void Update(NwoPvpRankResult data)
		{
		}
	}

	public class NetRefPvpTicketNum
	{
		public static void Update(int num)
		{
			PlayerStatus.current.pvpTicketCount.Value = num;
		}
	}

	public class NetRefPvpTopRanking
	{
		public static void Replace(List<NwoLeaguerank> data)
		{
		}
	}

	public class NetRefPvpUpdateTime
	{
		public static void Update(long update_time)
		{
		}
	}

	public class NetRefPvpUserLeague
	{
		public static void Update(NwoUserleague data)
		{
			// A null league leaves every PvP value unchanged.
			if (data == null)
			{
				return;
			}
			PvPData.CurrentLeague = data.league_class;
			PvPData.CurrentPoint = data.league_point_sum;
			// deck_id is treated as 1-based and stored 0-based: deck_id 1 becomes index 0, and
			// deck_id 0 would give -1.
			PvPData.LastDeckIndex = data.deck_id - 1;
			// The ticket count goes through NetRefPvpTicketNum so it is written the same way as
			// when it arrives on its own.
			NetRefPvpTicketNum.Update(data.pvp_ticket_num);
			PlayerStatus.current.pvpTicketMax.Value = data.pvp_ticket_max;
		}
	}

	public class NetRefPvpUserRanking
	{
		public static void Replace(List<NwoLeaguerank> data)
		{
		}
	}

	public class NetRefPvpVsUserFavCardUid
	{
		public static void Replace(uint uid)
		{
		}
	}

	public class NetRefPvpVsUserInfo
	{
		public static void Replace(NwoFriendDeck data)
		{
			if (data == null)
			{
				return;
			}
		}
	}

	public class NetRefPvpVsUserList
	{
		/// <summary>
		/// Wraps each received deck in a PvPRivalData, then drops any rival whose leader card or
		/// leader tank has no record in the local database. pvpRivalList therefore only holds decks
		/// the client can look up. rival_deck_list itself must not be null.
		/// </summary>
		public static void Replace(List<NwoFriendDeck> rival_deck_list)
		{
			// ToListは必須なので、LINQ作用素を後から追加出来ないように即座にリストに変換
			var pvp_rival_list = rival_deck_list.Select(data => new PvPRivalData(data)).ToList();

			// DB参照におけるUIDのゴミ対策
			pvp_rival_list.RemoveAll(rival =>
			{
				if (rival == null || !DBaccessor.DB.Instance.CardInfo.HasUIDRecord(rival.Deck.DeckLeader.Leader.card_id) ||
				    !DBaccessor.DB.Instance.TankInfo.HasUIDRecord(rival.Deck.DeckLeader.tank.tank_id))
				{
					// Each rejected deck is reported through Debug.AssertFormat before being
					// removed.
					Debug.AssertFormat(false, "不正なデッキ情報です: user = " + rival.Player);
					return true;
				}
				return false;
			});
			// The filtered list replaces the previous rival list as a whole.
			PlayerStatus.current.pvpRivalList = pvp_rival_list;
		}
	}

	public class NetRefRaidStart
	{
		public static void Replace(NwoRaidStart data)
		{
			Tiger.Common.Data.Instance.BattleData.Raid = data;
		}
	}

	public class NetRefRestrictingToRegisteClub
	{
		public static void Replace(bool restricting_to_registe_club)
		{
			PlayerStatus.current.club.isRestrictingToRegisteClub = restricting_to_registe_club;
		}
	}

	public class NetRefRoomList
	{
		public static void RespaceEventRoomList(System.Collections.Generic.Dictionary<string, NwoMultieventsearch> data)
		{
			// roomList is reset to null first, so null or empty input leaves it null rather than
			// an empty dictionary, and readers must allow for null.
			MultiMainControl.roomList = null;

			if (null == data || 0 == data.Count) return;

			// 別でデシリアライズすると処理が多くなってしまうため
			MultiMainControl.roomList = new System.Collections.Generic.Dictionary<uint, NwoMultieventsearch>();
			foreach (var key in data.Keys)
			{
				// String keys are parsed to uint. A key that is not a non-negative integer throws,
				// and two keys parsing to the same value, such as "5" and "05", make Add throw.
				MultiMainControl.roomList.Add(uint.Parse(key), data[key]);				
			}
		}
		
		public static void RespaceRoomList(List<NwoRoom> list)
		{
			// The same list object is stored in both network_data and MultiMainControl.
			Tiger.Common.Data.Instance.network_data.room_list = list;
			MultiMainControl.allRoomList = list;
		}

		public static void RespaceClubList(List<NwoRoom> list)
		{
			MultiMainControl.clubRoomList = list;
		}

		public static void RespaceFollowList(List<NwoRoom> list)
		{
			MultiMainControl.friendRoomList = list;
		}
	}

	public class NetRefSchoolship
	{
		public static void Replace(uint schoolship_resource_id)
		{
			Tiger.Common.Data.Instance.network_data.world_map_schoolship_resource_id = schoolship_resource_id;
		}
	}

	public class NetRefServiceMaintenance
	{
		public static void Replace(List<uint> data)
		{
			bool in_gasha = false;
			bool in_club = false;
			bool in_cash_point_shop = false;

			// A null or empty list clears all three flags. Otherwise code 1 sets gasha, 2 sets
			// club and 3 sets cash point shop. Example: [3] turns on only the cash point shop flag
			// and turns off the other two.
			if(!data.IsNullOrEmpty())
			{
				in_gasha = data.Contains(1);
				in_club = data.Contains(2);
				in_cash_point_shop = data.Contains(3);
			}

			SetStatus(PlayerStatus.current.isUnderMaintenance_gasha, in_gasha);
			SetStatus(PlayerStatus.current.isUnderMaintenance_club, in_club);
			SetStatus(PlayerStatus.current.isUnderMaintenance_cashPointShop, in_cash_point_shop);
		}

		private static void SetStatus(UniRx.BoolReactiveProperty property, bool status)
		{
			// A property that was never created is skipped instead of throwing.
			if(property == null) return;

			property.Value = status;
		}
	}

	class NetRefShopList
	{
	}

	public class NetRefSpeedTicketResult
	{
		public static void SetRewardCard(List<NwoCard> data)
		{
			// Reward cards are appended to the existing card list, not swapped in.
			NetRefCardList.Insert(data);
		}
	}

	public class NetRefStageList
	{
		public static void Respace(List<NwoStage> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
		}

		public static void ReplaceSingle(NwoStage data)
		{
			if (data == null)
			{
				return;
			}

			// The stage is found using chapter_id and battle_mode from network_data, which must
			// already match the stage being updated.
			uint chapter_id = Tiger.Common.Data.Instance.network_data.chapter_id;

			switch (Tiger.Common.Data.Instance.network_data.battle_mode)
			{
				// Mode 0 searches a normal chapter's two stage lists, mode 1 searches an event
				// chapter's single list, and any other mode changes nothing.
				case 0:
					Chapter chapter = StageSelectRecord.current.GetChapter(chapter_id);
					if (chapter != null)
					{
						// Both lists are searched without stopping at a hit, so every list holding
						// this stage id gets the new data.
						for (int i = 0; i < 2; i++)
						{
							Stage stage = chapter.GetStageList(i).Find((Stage a) => a.StageId == data.stage_id);
							if (stage != null)
							{
								// Find returns the first match, so only one stage per list is
								// replaced.
								stage.data = data;
							}
						}
					}
					break;
				case 1:
					EventChapter eventChapter = StageSelectRecord.current.GetEventChapter(chapter_id);
					if (eventChapter != null)
					{
						Stage stage = eventChapter.StageList.Find((Stage a) => a.StageId == data.stage_id);
						if (stage != null)
						{
							stage.data = data;
						}
					}
					break;
			}
		}

		public static void Replace(List<NwoStage> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
		}

		public static void Insert(List<NwoStage> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
		}

		public static void Update(List<NwoStage> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
		}

		public static void UpdateSingle(NwoStage data)
		{
			if (data == null)
			{
				return;
			}
		}

		public static void Delete(List<long> ids)
		{
		}
	}

	public class NetRefStageStart
	{
		public static void ReplaceWave(List<NwoStagewave> WaveData)
		{
			Tiger.Common.Data.Instance.BattleData.Waves = WaveData;
		}

		public static void ReplaceRival(List<NwoStagerival> RivalData)
		{
			Tiger.Common.Data.Instance.BattleData.Rivals = RivalData;
		}

		public static void ReplaceDrop(List<NwoStagedrop> DropData)
		{
			Tiger.Common.Data.Instance.BattleData.Drops = DropData;
		}

		public static void ReplaceContinueCost(int ContinueCost)
		{
			Tiger.Common.Data.Instance.BattleData.ContinueCost = ContinueCost;
		}
	}

	public class NetRefStamina
	{
		public static void Replace(int stamina, long last_update_at)
		{
			PlayerStatus.current.stamina.lastUpdateValue = stamina;
			PlayerStatus.current.stamina.lastUpdateTime = Utility.ToLocalTime(last_update_at);
			PlayerStatus.current.stamina.Max = PlayerStatus.current.currentStaminaMax;
			// Max is read from currentStaminaMax at this moment, so the player's max should be
			// current before this runs. The interval comes from the common key-value table.
			PlayerStatus.current.stamina.interval = DBaccessor.DB.Instance.CommonKeyValue.IntValue(5000u);
		}
	}

	public class NetRefSupport
	{
		public static void ReplaceFriendCoin(int friend_coin)
		{
			PlayerStatus.current.support_coin = friend_coin;
		}

		public static void ReplaceCount(int count)
		{
			PlayerStatus.current.support_count = count;
		}
	}

	public class NetRefTalkList
	{
		/// <summary>
		/// The getter never returns null. If network_data has no list, it creates one and stores it
		/// back, so later Add calls land in network_data.
		/// </summary>
		private static List<NwoTalkinfo> talk_info_list
		{
			get
			{
				var network_data = Tiger.Common.Data.Instance.network_data;
				// nullの場合があるため、空のときはリストを作成
				var list = Tiger.Common.Data.Instance.network_data.talk_info_list ?? new List<NwoTalkinfo>();
				network_data.talk_info_list = list;
				return list;
			}
			set
			{
				Tiger.Common.Data.Instance.network_data.talk_info_list = value;
			}
		}

		public static void Insert(List<NwoTalkinfo> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			for (int index = 0; index < data.Count; ++index)
			{
				talk_info_list.Add(data[index]);
			}
		}

		public static void Replace(List<NwoTalkinfo> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			// Only a non-empty input replaces the list; null or empty keeps the old one. The fresh
			// list goes through the setter and is then filled by Insert.
			talk_info_list = new List<NwoTalkinfo>();
			Insert(data);
		}

		public static void UpdateSingle(NwoTalkinfo data)
		{
			if (data == null)
			{
				return;
			}
			for (int i = 0; i < talk_info_list.Count; i++)
			{
				if (talk_info_list[i].talk_id == data.talk_id)
				{
					// Only the first talk with a matching talk_id is replaced, and an unknown
					// talk_id is ignored rather than added.
					talk_info_list[i] = data;
					break;
				}
			}
		}
	}

	public class NetRefTankList
	{
		public static void Respace(List<NwoTank> data)
		{
			// The list is cleared before Insert's empty check, so a null or empty input here still
			// empties the tank list.
			PlayerStatus.current.tankList.Clear();
			Insert(data);
		}

		public static void Insert(List<NwoTank> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			for (int index = 0; index < data.Count; ++index)
			{
				PlayerStatus.current.tankList.Add(new Tank(data[index]));
			}
		}

		public static void Update(List<NwoTank> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			for (int index = 0; index < data.Count; ++index)
			{
				NwoTank tank = data[index];
				// Null entries are skipped, and ids not already held are ignored rather than
				// added.
				if (tank == null) continue;

				for (int i = 0; i < PlayerStatus.current.tankList.Count; i++)
				{
					if (PlayerStatus.current.tankList[i].data.id == tank.id)
					{
						PlayerStatus.current.tankList[i].data = tank;
						break;
					}
				}
			}
		}

		public static void UpdateSingle(NwoTank data)
		{
			if (data == null)
			{
				return;
			}
			for (int i = 0; i < PlayerStatus.current.tankList.Count; i++)
			{
				if (PlayerStatus.current.tankList[i].data.id == data.id)
				{
					PlayerStatus.current.tankList[i].data = data;
					break;
				}
			}
		}

		public static void Delete(List<long> ids)
		{
			if (ids.IsNullOrEmpty())
			{
				return;
			}
			for (int index = 0; index < ids.Count; ++index)
			{
				for (int i = 0; i < PlayerStatus.current.tankList.Count; i++)
				{
					if (PlayerStatus.current.tankList[i].data.id == ids[index])
					{
						// Each id removes at most one tank, the first with that id; the break
						// stops the scan from continuing over shifted indexes.
						PlayerStatus.current.tankList.RemoveAt(i);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses the same replace, insert, update and delete scheme as tanks, matched by team_id. Here
	/// the inputs and their entries must be non-null.
	/// </summary>
	public class NetRefTeamList
	{
		public static void Respace(List<NwoTeam> data)
		{
			PlayerStatus.current.teamList.Clear();
			Insert(data);
		}

		public static void Insert(List<NwoTeam> data)
		{
			for (int index = 0; index < data.Count; ++index)
			{
				PlayerStatus.current.teamList.Add(new Team(data[index]));
			}
		}

		public static void Update(List<NwoTeam> data)
		{
			for (int i = 0; i < data.Count; i++)
			{
				for (int j = 0; j < PlayerStatus.current.teamList.Count; j++)
				{
					if (PlayerStatus.current.teamList[j].data.team_id == data[i].team_id)
					{
						PlayerStatus.current.teamList[j].data = data[i];
						break;
					}
				}
			}
		}

		public static void UpdateSingle(NwoTeam data)
		{
			for (int i = 0; i < PlayerStatus.current.teamList.Count; i++)
			{
				if (PlayerStatus.current.teamList[i].data.team_id == data.team_id)
				{
					PlayerStatus.current.teamList[i].data = data;
					break;
				}
			}
		}

		public static void Delete(List<long> ids)
		{
			for (int i = 0; i < ids.Count; i++)
			{
				for (int j = 0; j < PlayerStatus.current.teamList.Count; j++)
				{
					if (PlayerStatus.current.teamList[j].data.team_id == ids[i])
					{
						PlayerStatus.current.teamList.RemoveAt(j);
						break;
					}
				}
			}
		}
	}

	public class NetRefTransitionUrlList
	{
		[System.Serializable]
		public class TransitionUrl
		{
			public string bookmarkType;
			public string url;
		}

		public static void Replace(List<NwoBookmark> url_list)
		{
			Tiger.Common.BookmarkManager.SetNwoBookmark(url_list);
		}
	}

	public class NetRefTutorial
	{
		/// <summary>
		/// Builds a one-card draw result for the tutorial and marks that card as new. If the card
		/// has a costume, costumeInfoBuff is rebuilt with a body entry and a hair entry, each added
		/// only when its uid exists in the costume tables.
		/// </summary>
		public static void ReplaceGashaDrawResult(uint card_id)
		{
			PlayerStatus.current.resultCardList = new Card[]
			{
				new Card(card_id)
			};
			PlayerStatus.current.targetCard = PlayerStatus.current.resultCardList[0];
			PlayerStatus.current.targetCard.isNew = true;

			// The buffer is only rebuilt on the costume path, so for a card without a costume the
			// earlier buffer contents stay.
			if (!PlayerStatus.current.targetCard.HasCostume) return;

			GashaControl.costumeInfoBuff = new List<NwoCostumeInfo>();

            uint cardUid = PlayerStatus.current.targetCard.info.uid;

			uint bodyUid = DBaccessor.DB.Instance.CardInfo.get_CostumeBodyType(cardUid);
			if(DBaccessor.DB.Instance.CostumeBody.HasUIDRecord(bodyUid))
			{
				var info = new NwoCostumeInfo();
				// The costume type values are read from the common key-value table, and the
				// unsigned uid is cast to int for storage.
				info.costume_type = DBaccessor.DB.Instance.CommonKeyValue.get_value_int(6001u);
				info.costume_uid = (int)bodyUid;
				info.isNew = true;
				GashaControl.costumeInfoBuff.Add(info);
			}

			uint hairUid = DBaccessor.DB.Instance.CardInfo.get_CostumeHairType(cardUid);
			if(DBaccessor.DB.Instance.CostumeHair.HasUIDRecord(hairUid))
			{
				var info = new NwoCostumeInfo();
				info.costume_type = DBaccessor.DB.Instance.CommonKeyValue.get_value_int(6000u);
				info.costume_uid = (int)hairUid;
				info.isNew = true;
				GashaControl.costumeInfoBuff.Add(info);
			}
		}

		public static void ReplaceGashaInfo(NwoGasha gasha_info)
		{
			// A null gasha sets gashaList to null rather than to an empty list.
			if (gasha_info != null)
			{
				PlayerStatus.current.gashaList = new List<Gasha>();
				PlayerStatus.current.gashaList.Add(new Gasha(gasha_info));
			}
			else
			{
				PlayerStatus.current.gashaList = null;
			}
		}

		/// <summary>
		/// The tutorial handlers from here on forward to the regular deck, stage, card and tank
		/// handlers, so tutorial data lands in the same shared state.
		/// </summary>
		public static void ReplaceDeckList(List<NwoDeck> deck_list)
		{
			NetRefDeckList.Replace(deck_list);
		}

		public static void ReplaceStageInfo(NwoStage stage_info)
		{
			StageSelectRecord.current.SetTutorial(stage_info);
		}

		public static void ReplaceStageWaveList(List<NwoStagewave> wave_list)
		{
			NetRefStageStart.ReplaceWave(wave_list);
		}

		public static void ReplaceStageRivalList(List<NwoStagerival> rival_list)
		{
			NetRefStageStart.ReplaceRival(rival_list);
		}

		public static void ReplaceCardList(List<NwoCard> card_list)
		{
			NetRefCardList.Respace(card_list);
		}

		public static void ReplaceTankList(List<NwoTank> tank_list)
		{
			NetRefTankList.Respace(tank_list);
		}

		public static void ReplaceFunctionList(List<uint> function_list)
		{
			// Null input becomes an empty list, so featuresTutorial is never null after this runs.
			PlayerStatus.current.featuresTutorial =
				function_list != null ? function_list : new List<uint>();
		}
	}

	public class NetRefUser
	{
		public static void ReplaceUserName(string user_name)
		{
			PlayerStatus.current.playerName.Value = user_name;
		}

		public static void ReplaceUserProfileId(long user_profile_id)
		{
			PlayerStatus.current.playerIdValue = user_profile_id;
			// The id is logged at warning level each time it is set.
			Debug.LogWarning($"user_profile_id: {PlayerStatus.current.playerId}");
		}

		public static void ReplaceTokenKey(string token_key, long user_profile_id, string uuid)
		{
			Tiger.Common.Data.Instance.network_data.token_key = token_key;
			Tiger.Common.Data.Instance.local_save.token_key = token_key;
			Tiger.Common.Data.Instance.local_save.uuid = uuid;
			Tiger.Common.Data.Instance.local_save.user_profile_id = user_profile_id;
			// Persists the token key, uuid and profile id to local storage. ReplaceSessionKey
			// derives auth_key from this saved token key, so this call must come before it.
			Tiger.Common.LocalSaveData.Save();
			ReplaceUserProfileId(user_profile_id);
		}

		public static void ReplaceSessionKey(string session_key)
		{
			Tiger.Common.Data.Instance.network_data.session_key = session_key;
			// auth_key combines the new session key with the token key held in local save, so it
			// depends on ReplaceTokenKey or an earlier save.
			Tiger.Common.Data.Instance.network_data.auth_key = Utility.GetAuthKey(session_key, Tiger.Common.Data.Instance.local_save.token_key);
		}

		public static void ReplaceUsertimesynchronization(long server_time)
		{
		}
	}
}
