/*
 * Holds the player's out-game state in one serializable object that callers reach through the
 * static current property, which returns the instance stored on Data.Instance. UniRx reactive
 * properties carry values the UI can observe, such as badges, level, experience and currencies,
 * while plain lists hold cards, tanks, items, friends, missions, teams and decks. The constructor
 * derives the experience-table row, next-level experience and current degree from playerLevel and
 * degreeId, and builds the shared team and deck structures. LoadData is a coroutine that logs in
 * when needed, loads message groups, and loads asset bundles and the database once before calling
 * UpdatePlayerRank. In editor builds, CreateDummyData can fill the lists with generated data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tiger;
using Tiger.Common;
using DBaccessor;
using Caltenex.WebNetwork;
using Message;
using UnityEngine;
using UniRx;
using CommonKeyValue = DBaccessor.CommonKeyValue_accessor;

namespace Tiger.OutGame
{
  /////////////////////////////////////////////////////////////////////////////
  // プレイヤー情報
  // 参照はこのクラスに対して行う
  // 書き換え可能という記述がないものは、直接値を変更してはならない
  // それは、内部で一定の定義が必要であり、意図しない値にするとエラーになることがあるため、
  // プロパティやメソッドを使い設定を行うこと
  // 書き換え可能な記述があるものはUIの表示内容により可能なものがあるのでそのために行っている
  // その場合でも可能な値を常に保証して設定を行うこと
  //
  // 外部から参照できるのはインスタンスからのみとした
  // PlayerStatus status = PlayerStatus.current;
  // 基礎情報
  /////////////////////////////////////////////////////////////////////////////
  [System.Serializable]
  public class PlayerStatus
  {
    /// <summary>
    /// Flags the UI can subscribe to. In this class only UpdateBadge and UpdateClubBadgeIcon write
    /// any of them, and only garage, friend, album, mission, quest, room, walk and guild; no method
    /// here writes the rest or the two counts below.
    /// </summary>
    [Header("Badge")]
    /// <summary>ミッションの新着バッジ</summary>
    public BoolReactiveProperty missionBadge = new BoolReactiveProperty();
    /// <summary> qiestの新着バッジ </summary>
    public BoolReactiveProperty questNewBadge = new BoolReactiveProperty();
    /// <summary> multiのバッジ </summary>
    public BoolReactiveProperty multiBadge = new BoolReactiveProperty();
    /// <summary> matchのバッジ </summary>
    public BoolReactiveProperty matchBadge = new BoolReactiveProperty();
    /// <summary> deckのバッジ </summary>
    public BoolReactiveProperty deckBadge = new BoolReactiveProperty();
    /// <summary> 車庫のバッジ </summary>
    public BoolReactiveProperty garageBadge = new BoolReactiveProperty();
    /// <summary> 寮のバッジ </summary>
    public BoolReactiveProperty roomBadge = new BoolReactiveProperty();
    /// <summary> 散歩バッジ </summary>
    public BoolReactiveProperty walkBadge = new BoolReactiveProperty();
    /// <summary> クランバッジ </summary>
    public BoolReactiveProperty guildBadge = new BoolReactiveProperty();
    /// <summary> 抽選バッジ </summary>
    public BoolReactiveProperty gashaNewBadge = new BoolReactiveProperty();
    /// <summary> イベントバッジ </summary>
    public BoolReactiveProperty gashaEventBadge = new BoolReactiveProperty();
    /// <summary> インフォバッジ </summary>
    public BoolReactiveProperty infoBadge = new BoolReactiveProperty();
    /// <summary> プレゼントバッジ </summary>
    public BoolReactiveProperty presentBadge = new BoolReactiveProperty();
    /// <summary> ショップバッジ </summary>
    public BoolReactiveProperty shopBadge = new BoolReactiveProperty();
    /// <summary> オプションバッジ </summary>
    public BoolReactiveProperty optionBadge = new BoolReactiveProperty();
    /// <summary> ワールドマップバッジ </summary>
    public BoolReactiveProperty worldMapBadge = new BoolReactiveProperty();
    /// <summary> フレンドバッジ </summary>
    public BoolReactiveProperty friendBadge = new BoolReactiveProperty();
    /// <summary> 図鑑バッジ </summary>
    public BoolReactiveProperty albumBadge = new BoolReactiveProperty();
    /// <summary> プレゼントカウント </summary>
    public IntReactiveProperty presentCount = new IntReactiveProperty();
    /// <summary> ミッションカウント。プレゼントで受け取れるのがあるかどうか </summary>
    public IntReactiveProperty missionCount = new IntReactiveProperty();

    public int user_birthday;
    [Header("Player")]
    public StringReactiveProperty playerName = new StringReactiveProperty();
    /// <summary>
    /// Set up in the constructor from degreeId by searching degreeList. It is recomputed only when
    /// degreeId emits, so replacing degreeList later has no effect until the id changes, and it is
    /// null when no Degree has that id.
    /// </summary>
    public ReadOnlyReactiveProperty<Degree> currentDegree;
    public UintReactiveProperty degreeId = new UintReactiveProperty();
    public StringReactiveProperty guildName = new StringReactiveProperty();
    public UintReactiveProperty guildIcon = new UintReactiveProperty();
    public StringReactiveProperty playerId = new StringReactiveProperty();
    public StringReactiveProperty playerIntro = new StringReactiveProperty();
    public IntReactiveProperty playerLevel = new IntReactiveProperty();
    public IntReactiveProperty playerExp = new IntReactiveProperty();
    public IntReactiveProperty coin = new IntReactiveProperty();
    public IntReactiveProperty tankCoin = new IntReactiveProperty();
    public IntReactiveProperty token = new IntReactiveProperty();
    /// <summary>
    /// Starts with a maximum of 0; UpdatePlayerRank and CreateDummyData set Max from the
    /// experience-table row for the current level.
    /// </summary>
    public StaminaTimer stamina = new StaminaTimer(0);
    public IntReactiveProperty pvpTicketCount = new IntReactiveProperty(0);
    public IntReactiveProperty pvpTicketMax = new IntReactiveProperty(0);
    /// <summary>
    /// Field initializers run before the constructor body, so the constructor sees 5 here and
    /// builds 5 decks of 5 teams each.
    /// </summary>
    public int deckMax = 5;
    public ReactiveProperty<CardDetail.CardDetailControl.Mode> cardDetailMode = new ReactiveProperty<CardDetail.CardDetailControl.Mode>();
    public uint itemMode = 1001; //チェインスキップは1001
    /// <summary>
    /// Both are derived in the constructor, so they follow every change of playerLevel without
    /// manual updates.
    /// </summary>
    public ReadOnlyReactiveProperty<PLAYEREXPTABLE> currentExpTable;
    public ReadOnlyReactiveProperty<int> currentNextExp;
    public BoolReactiveProperty isUnderMaintenance_gasha = new BoolReactiveProperty();
    public BoolReactiveProperty isUnderMaintenance_club = new BoolReactiveProperty();
    public BoolReactiveProperty isUnderMaintenance_cashPointShop = new BoolReactiveProperty();

    // List関連。一覧表示用にリストモードごとにフィルタしている時があるので、FindAllCardを使ってください
    public List<Card> cardList = new List<Card>();
    /// <summary>
    /// Entries with isNew drive albumBadge, and membership decides isUnknown and isNew for the
    /// album list built in FindAllCard.
    /// </summary>
    public List<Album> cardAlbum = new List<Album>();
    public List<Character> characterList = new List<Character>();
    public List<Item> itemList = new List<Item>();
    public List<Tank> tankList = new List<Tank>();
    /// <summary>
    /// When true, LoadData skips the whole login sequence; nothing in this class sets it.
    /// </summary>
    public bool isLogined;
    public bool isNewsUpdated;
    public bool isPolicyUpdated;
    public bool isHomeUpdated;
    public bool isMissionOnce;
    public LoginBonus currentBonus;
    /// <summary>
    /// Rebuilt by the constructor; deck i owns slots i*5 through i*5+4, which GetDeckTeam and
    /// SetDeckTeam read and write.
    /// </summary>
    public List<Team> teamList = new List<Team>();
    public List<Deck> deckList = new List<Deck>();
    /// <summary>
    /// IsTankSetToDeck also treats the tank of this team as in use.
    /// </summary>
    public Team multiTeam = new Team();
    public TeamDataControl.LeaderState currentLeaderState = TeamDataControl.LeaderState.Card;
    public List<Present> presentList = new List<Present>();
    public List<LoginBonus> loginBonus = new List<LoginBonus>();
    public List<Present> historyList = new List<Present>();
    public List<Gasha> gashaList = new List<Gasha>();
    public int support_coin;
    public int support_count;
    public uint gashaCategoryId;
    public List<Friend> friendList = new List<Friend>();
    public List<FriendTeam> expandFriendList = new List<FriendTeam>();
    public List<Friend> followerList = new List<Friend>();
    public List<Friend> blockListFriend = new List<Friend>();
    public List<PvPRivalData> pvpRivalList = new List<PvPRivalData>();
    public List<FriendTeam> battleFriendList = new List<FriendTeam>();
    public FriendTeam currentBattleFriend;
    public List<Degree> degreeList = new List<Degree>();
    public List<Mission> missionList = new List<Mission>();
    public List<Mission> clearedMissionList = new List<Mission>();
    public List<NwoGooutslot> travleList = new List<NwoGooutslot>();
    public List<HomeBanner> homeBannerList = new List<HomeBanner>();
    public string homeSceneName = "Home";

    /// <summary>
    /// The getter creates nothing; it returns whatever Data.Instance holds, so every caller sees
    /// the same instance.
    /// </summary>
    public static PlayerStatus current
    {
      get { return Data.Instance.player; }
    }

    public Team currentMultiTeam;
    // カード操作用
    public Team.EditPosision targetPos = Team.EditPosision.None;
    /// <summary>
    /// When not null, FindAllCard in team-edit mode puts a null entry first in the returned list.
    /// </summary>
    public Card switchedCard;
    public Card targetCard;
    public Card.Skill targetSkill;
    public Team currentTeam = new Team();
    public int teamMax = 5;
    /// <summary>
    /// Searched by FindNewCard; it has no initializer, so it must be assigned before that call.
    /// </summary>
    public Card[] resultCardList;

    // タンク操作用
    public Tank switchedTank;
    public Tank targetTank;

    // チーム操作用
    public Team arrangedTeam;
    /// <summary>
    /// currentDeckIndex picks which deckList entry DiscardDeckAndTeamArrange clones back into
    /// currentDeck.
    /// </summary>
    public Deck currentDeck;
    public int currentDeckIndex;
    public Deck arrangedDeck;

    // クラブ
    public ClubStatus club = new ClubStatus();

    public ChatInfo chatInfo = new ChatInfo();
    public ChatUserInfo chatUserInfo = new ChatUserInfo();

    //ソート用クラス
    public CardSortRule cardSort = new CardSortRule("IdSort", false);
    /// <summary>
    /// Each list has its own sort rule object, so follow and follower lists can be sorted
    /// independently even though both start as LoginSort.
    /// </summary>
    public TankSortRule tankSort = new TankSortRule("IdSort", false);
    public ItemSortRule itemSort = new ItemSortRule("IdSort", true);
    public PresentSortRule presentSort = new PresentSortRule("FindSort", true);
    public FriendSortRule followSort = new FriendSortRule("LoginSort", true);
    public FriendSortRule followerSort = new FriendSortRule("LoginSort", true);
    public DegreeSortRule degreeSort = new DegreeSortRule("AllSort", false);

    public Gasha.Button currentGashaButton;

    [Header("Other")]
    public int freeCashPoint = 0;
    public int paidCashPoint = 0;
    public int cardMax;
    public int tankMax;
    public int raid_status;

    public float fadeSpeed = 2f;

    //Featuresの見たか見てないかステータス
    public List<uint> featuresTutorial = new List<uint>();
    /// <summary>
    /// Entry i is the minimum player level for team i+1. UpdatePlayerRank overwrites entries 1 to 3
    /// from CommonKeyValue, while entries 0 and 4 keep 0, so the first and fifth teams are always
    /// open.
    /// </summary>
    private int[] teamUnlockRank = new int[] { 0, 0, 0, 20, 0 };

    public ReactiveProperty<Card> favoriteCard = new ReactiveProperty<Card>();

    /// <summary>
    /// Builds derived reactive values first, then the teams, then decks that hold those same Team
    /// objects, and finally the current and arranged selections.
    /// </summary>
    public PlayerStatus()
    {

      // The level is clamped into 1..table size before indexing, so the initial level 0 reads row
      // 1 and, with a 100-row table, level 150 reads row 100. Because the property subscribes at
      // once, the table is read during construction.
      currentExpTable = playerLevel
        .Select(level => DB.Instance.PlayerExpTable[(uint)Mathf.Clamp(level, 1f, DB.Instance.PlayerExpTable.GetSize())])
        .ToReadOnlyReactiveProperty();
      currentNextExp = currentExpTable.Select(a => a.NextExp).ToReadOnlyReactiveProperty();
      currentDegree = degreeId.Select(id => degreeList.Find(a => a.degreeId == id)).ToReadOnlyReactiveProperty();

      //デッキ各種初期化
      teamList = new List<Team>();
      // Creates 25 teams numbered 1 to 25; numbers are 1-based while list slots are 0-based.
      for (int i = 0; i < 5 * deckMax; ++i)
      {
        Team team = new Team();
        team.number = i + 1;
        teamList.Add(team);
      }
      deckList = new List<Deck>();
      // Each deck gets an array built by GetDeckTeam, holding the same Team objects as teamList;
      // deck 3 (i = 2) gets teams numbered 11 to 15.
      for (int i = 0; i < deckMax; i++)
      {
        Deck deck = new Deck();
        deck.number = i + 1;
        deck.team = GetDeckTeam(i);
        deckList.Add(deck);
      }
      // currentDeck is the first deck object itself, and the arranged copies are made with Clone
      // so editing state exists before any screen opens.
      currentDeck = deckList[0];
      arrangedDeck = Deck.Clone(currentDeck);
      currentTeam = currentDeck.team[0];
      arrangedTeam = Team.Clone(currentTeam);
    }

    // バッジの更新
    public void UpdateBadge()
    {
      // Recomputes badges from the current lists; it must be called again after those lists
      // change, because nothing here calls it automatically.
      garageBadge.Value = hasNewCard || hasNewTank;
      friendBadge.Value = hasNewFollower;
      albumBadge.Value = hasNewAlbum;
      missionBadge.Value = hasEventMission;
      questNewBadge.Value = StageSelectRecord.current.HasNew;

      // These two come from static checks on other classes rather than from data held here.
      roomBadge.Value = CharacterList.ExistCharaHaveNew();
      walkBadge.Value = GooutListControl.ExistEndGoout();
    }

    public bool hasNewCard
    {
      // Null entries are skipped, so a list holding nulls still answers correctly.
      get { return cardList.Any(a => a != null && a.isNew); }
    }

    public bool hasNewTank
    {
      get { return tankList.Any(a => a != null && a.isNew); }
    }

    public bool hasNewAlbum
    {
      get { return cardAlbum.Any(a => a != null && a.isNew); }
    }

    public bool hasEventMission
    {
      // Only missions whose tab is the event tab count; other new missions do not raise
      // missionBadge.
      get { return missionList.Any(a => a != null && a.tabType == (uint)Const.MissionRule.EVENT); }
    }

    /// <summary>
    /// The getter reads the local save while the setter only writes the formatted string into
    /// playerId and leaves the save untouched. D10 pads to ten digits, so 12345 becomes 0000012345.
    /// </summary>
    public long playerIdValue
    {
      get { return Data.Instance.local_save.user_profile_id; }
      set
      {
        playerId.Value = value.ToString("D10");
      }
    }

    public Card FindCard(long id)
    {
      // Returns null when no card has that id.
      return cardList.Find(a => a.id == id);
    }

    /// <summary>
    /// The result depends on the list mode. FindAll returns a new list of the same Card objects, so
    /// selection resets done here change the cards in cardList too.
    /// </summary>
    public List<Card> FindAllCard(ListControl.ListMode listMode)
    {
      List<Card> result;
      switch (listMode)
      {
        case ListControl.ListMode.CardLevelUp:
        case ListControl.ListMode.CardLock:
        case ListControl.ListMode.CardFavorite:
          // Commits all decks before filtering so deck state is up to date when the list is built.
          Deck.CommitAll();
          // Clover-role cards are left out of these three modes; their note and selection fields
          // are cleared on every call.
          result = cardList.FindAll(a => a.Role != (uint)Card.CardRole.Clover);
          result.ForEach(a =>
            {
              a.note = null;
              a.isSelected = false;
              a.selectNumber = 0;
            });
          break;

        // Only cards whose canSale is true are listed; selection is cleared but note is kept.
        case ListControl.ListMode.CardSale:
          Deck.CommitAll();
          result = cardList.FindAll(a => a.canSale);
          result.ForEach(a =>
            {
              a.isSelected = false;
              a.selectNumber = 0;
            });
          break;

        // Only the arranged deck is committed here, not all decks.
        case ListControl.ListMode.CardTeamEdit:
          arrangedDeck.Commit();
          result = new List<Card>();
          if (current.switchedCard != null)
          {
            result.Add(null);
          }
          result.AddRange(cardList.FindAll(a => a.Role != (uint)Card.CardRole.Clover));
          break;

        // Builds fresh Card objects from every CardInfo row from row 1 on that has a nonzero
        // BookID; they are not in cardList. Row 7 gets id 1007, and isUnknown is true when no
        // album entry has its uid.
        case ListControl.ListMode.CardAlbum:
          result = new List<Card>();
          var cardInfo = DB.Instance.CardInfo;
          for (int i = 1; i < cardInfo.Length; ++i)
          {
            var cardRow = cardInfo.GetData(i);
            if (cardRow.BookID == 0)
            {
              continue;
            }

            Card card = new Card(cardRow);
            card.id = i + 1000; // 適当に一意のIDにして、nullでないようにする
            card.level = 0;
            card.isUnknown = !cardAlbum.Where(a => a.card_id == card.info.uid).Any();
            card.isNew = cardAlbum.Where(a => a.card_id == card.info.uid && a.isNew).Any();
            card.luck = 0;
            card.limit_level = -1;
            result.Add(card);
          }
          break;
        default:
          // Returns cardList itself, not a copy, so changes to the result change the player's
          // list.
          result = cardList;
          break;
      }
      Debug.LogFormat("FindAllCard: {0}, {1}", listMode, result.Count);
      return result;
    }

    public Card FindNewCard(int startIndex)
    {
      // A card matches when it is not a clover and is either new with rarity above 1 or of rarity
      // 4 or more; a new rarity-1 card is skipped while an old rarity-4 card matches. A negative
      // index yields null.
      int idx = resultCardList.FindIndex(startIndex, a => !a.isClover && ((a.isNew && a.Rarity > 1) || a.Rarity >= 4));
      if (idx >= 0)
      {
        return resultCardList[idx];
      }
      return null;
    }

    //アイテムの取得は特殊で、手持ちのアイテムなら持っているわけだが、
    //なければ0でもつ必要がある。
    public Item FindItem(uint itemId)
    {
      // When the player lacks the item, a new Item is returned but not added to itemList, so
      // writes through the count setters below are kept only for items already in the list.
      Item item = itemList.Find(a => a.item_id == itemId);
      return item ?? new Item(itemId);
    }

    public Friend FindFriend(long friendId)
    {
      // Returns null when no friend has that id; FindPossessionCharacter works the same way for
      // characters.
      return friendList.Find(a => a.friendId == friendId);
    }

    public Character FindPossessionCharacter(uint characterInfoUid)
    {
      return characterList.Find(x => x.info.uid == characterInfoUid);
    }

    public int currentFriendLimit
    {
      // Read from the experience-table row for the current level, so the limit rises as the level
      // rises.
      get
      {
        return currentExpTable.Value.FollowLimit;
      }
    }

    public int currentFollowerLimit
    {
      get
      {
        return currentExpTable.Value.FollowerLimit;
      }
    }

    public bool hasNewFollower
    {
      get { return followerList.Any(follower => follower != null && follower.isNew); }
    }

    // スタミナの現在の最大値
    public int currentStaminaMax
    {
      // UpdatePlayerRank copies this into stamina.Max; changing the level alone does not update
      // the timer.
      get { return currentExpTable.Value.Stamina; }
    }

    public int totalCashPoint
    {
      // Sum of free and paid points; CreateDummyData also copies it into token.
      get { return freeCashPoint + paidCashPoint; }
    }

    public int coinCount
    {
      // Reads the coin item's count, which is separate from the coin reactive property above.
      get { return FindItem((uint)ItemInfo.Def.Coin).count; }
      set { FindItem((uint)ItemInfo.Def.Coin).count = value; }
    }

    public int staminaRecoveryCount
    {
      get { return FindItem((uint)ItemInfo.Def.Stamina).count; }
      set { FindItem((uint)ItemInfo.Def.Stamina).count = value; }
    }

    public int staminaRecoveryTicketCost
    {
      // Each getter reads CommonKeyValue on every access, so values follow the loaded table and
      // nothing is cached.
      get { return DB.Instance.CommonKeyValue.IntValue((uint)CommonKeyValue.Def.StaminaRecoverTicketCost); }
    }


    public int staminaRecoveryMoneyCost
    {
      get { return DB.Instance.CommonKeyValue.IntValue((uint)CommonKeyValue.Def.StaminaRecoverMoneyCost); }
    }



    public int pvpTicketRecoveryCount
    {
      get { return FindItem((uint)ItemInfo.Def.PvPTicket).count; }
      set { FindItem((uint)ItemInfo.Def.PvPTicket).count = value; }
    }

    public int pvpTicketEnableRecoveryMin
    {
      get { return DB.Instance.CommonKeyValue.IntValue((uint)CommonKeyValue.Def.PvPTicketRevocable); }
    }


    public int pvpTicketRecoveryTicketCost
    {
      get { return DB.Instance.CommonKeyValue.IntValue((uint)CommonKeyValue.Def.PvPTicketRecoverTicketCost); }
    }


    public int pvpTicketRecoveryMoneyCost
    {
      get { return DB.Instance.CommonKeyValue.IntValue((uint)CommonKeyValue.Def.PvPTicketRecoverMoneyCost); }
    }


    public bool NotReady()
    {
      // True while cardList is empty; CreateDummyData uses it to tell whether real data is already
      // present.
      return cardList.Count == 0;
    }

    /// <summary>
    /// Runs in a fixed order: login if needed, message groups, then a one-time load of assets and
    /// the database followed by rank and degree setup, and last the isLoadData flag.
    /// </summary>
    public IEnumerator LoadData()
    {
      // Login runs only when not logged in and not in the tutorial; the save is loaded first so
      // the profile id can be copied into playerId before the API calls, which run in turn.
      if (!isLogined && !LocalSaveData.Instance.IsTutorial())
      {
        Debug.LogWarning("ログインします");
        LocalSaveData.Load(); // プレイヤー情報のセーブ復帰が取れなかったら一応呼ぶ
        LocalSaveData ls = Data.Instance.local_save;
        playerIdValue = ls.user_profile_id;
        yield return ApiControl.ApiInit();
        yield return ApiControl.Prelogin();
        yield return ApiControl.Login();
      }

      var groups = new MESSAGEGROUP.Defs[]
      {
        MESSAGEGROUP.Defs.CharacterName,
        MESSAGEGROUP.Defs.CharacterSchool,
        MESSAGEGROUP.Defs.CharacterTeam,
        MESSAGEGROUP.Defs.BuildUpItemName,
        MESSAGEGROUP.Defs.TankName,
        MESSAGEGROUP.Defs.CountryName,
        MESSAGEGROUP.Defs.OutGameText,
        MESSAGEGROUP.Defs.SkillName,
        MESSAGEGROUP.Defs.PresentMessage,
        MESSAGEGROUP.Defs.SystemMessage,
        MESSAGEGROUP.Defs.MissionMessage,
      };
      // Only groups that are not ready are loaded, so repeated calls skip groups loaded earlier.
      for (int i = 0; i < groups.Length; ++i)
      {
        if (!MessageManager.Instance.IsReadyGroup(groups[i]))
        {
          yield return MessageManager.Instance.LoadGroup(groups[i]);
        }
      }

      // Guarded by isLoadData so the heavy loading runs once. The DB must be ready and loaded
      // before UpdatePlayerRank, because that method reads CommonKeyValue and the experience
      // table.
      if (!isLoadData)
      {
        yield return GameControl.current.LoadAssetBundleManager();
        yield return new WaitUntil(() => DB.IsReady);
        yield return DB.Instance.Load(2); // アウトゲームで使うのでアウトゲーム全体
        UpdatePlayerRank();
        //DBに上がり順のテーブルなかったので固定で生成
        if (degreeList.IsNullOrEmpty())
        {
          degreeList = new List<Degree>();
          // Creates GetSize() - 1 degrees with ids starting at 1, and only the first gets true as
          // its second argument; a size of 6 gives ids 1 to 5.
          for (int i = 0; i < DB.Instance.DegreeInfo.GetSize() - 1; ++i)
          {
            var degreeInfo = (uint)(i + 1);
            Degree degree = new Degree(degreeInfo, i < 1);
            degreeList.Add(degree);
          }
        }
        StageSelectRecord.current.Initialize();
      }
      // Set even when loading was skipped, so later calls go straight past the block above.
      isLoadData = true;
    }

    bool _isLoadData = false;

    public bool isLoadData
    {
      get { return _isLoadData; }
      set { _isLoadData = value; }
    }

    /// <summary>
    /// i is a zero-based team index and must lie in 0..4, the bounds of teamUnlockRank.
    /// </summary>
    public bool IsUnlockTeam(int i)
    {
      return playerLevel.Value >= teamUnlockRank[i];
    }

    /// <summary>
    /// Sets the stamina maximum for the current level, refreshes unlock levels, then sets teamMax
    /// to one more than the index of the first locked team, or leaves it at 5 if none is locked. At
    /// level 15 with unlock levels {0, 10, 20, 30, 0}, index 2 is the first locked one, so teamMax
    /// becomes 3.
    /// </summary>
    public void UpdatePlayerRank()
    {
      stamina.Max = currentStaminaMax;
      teamMax = 5;
      {
        teamUnlockRank[1] = DB.Instance.CommonKeyValue.IntValue((uint)CommonKeyValue.Def.TeamCount2LevelLimit);
        teamUnlockRank[2] = DB.Instance.CommonKeyValue.IntValue((uint)CommonKeyValue.Def.TeamCount3LevelLimit);
        teamUnlockRank[3] = DB.Instance.CommonKeyValue.IntValue((uint)CommonKeyValue.Def.TeamCount4LevelLimit);
      }
      for (int i = 0; i < teamUnlockRank.Length; ++i)
      {
        if (!IsUnlockTeam(i))
        {
          teamMax = i + 1;
          break;
        }
      }
      Debug.LogWarningFormat("UpdatePlayerRank: {0}, {1}, {2}, {3}", playerLevel, stamina.Max, teamUnlockRank.Dump(), teamMax);
    }

    public Character GetCardCharacter(Card card)
    {
      // Returns null for a null card or an empty or null character list; otherwise it matches on
      // the card's CharacterType.
      if (characterList == null || characterList.Count == 0 || card == null)
      {
        return null;
      }
      return characterList.Find(a => a.info.uid == card.info.CharacterType);
    }

    public Team[] GetDeckTeam(int index)
    {
      // Skip and Take give the five teams for deck index, so index 1 returns teamList slots 5 to
      // 9; an index past the end gives a shorter or empty array.
      var result = teamList.Skip(index * 5).Take(5).ToArray();

      return result;
    }

    public void SetDeckTeam(int index, Team[] team)
    {
      // Writes five entries into teamList only; team needs at least five elements and index must
      // address an existing block of five. Arrays earlier taken by GetDeckTeam keep their own
      // references.
      for (int i = 0; i < 5; ++i)
      {
        teamList[index * 5 + i] = team[i];
      }
    }

    public void UpdateClubBadgeIcon()
    {
      // True only when the notification list is neither null nor empty.
      guildBadge.Value = !ArrayExtentions.IsNullOrEmpty(club.clubnotificationList) && club.clubnotificationList.Any();
    }

    public void DiscardDeckAndTeamArrange()
    {
      // Unlike the constructor, currentDeck becomes a clone rather than the deckList object, and
      // currentTeam becomes a new empty Team, so edits in progress are dropped.
      currentDeck = Deck.Clone(deckList[currentDeckIndex]);
      arrangedDeck = Deck.Clone(currentDeck);
      currentTeam = new Team();
      arrangedTeam = Team.Clone(currentTeam);
    }

    /// <summary>
    /// 指定されたTANKIDがどこかのデッキに含まれているかどうか確認します
    /// </summary>
    public bool IsTankSetToDeck(long tankId)
    {
      // Checks every team of every deck, then the multi team; null decks lists, team arrays and
      // teams are passed over.
      if (!deckList.IsNullOrEmpty())
      {
        for (int i = 0; i < deckList.Count; i++)
        {
          if (ExistTankInTeam(deckList[i].team, tankId))
          {
            return true;
          }
        }
      }

      if (multiTeam != null && multiTeam.tank_id == tankId)
      {
        return true;
      }

      return false;
    }

    private bool ExistTankInTeam(Team[] targetTeam, long tankId)
    {
      if (!targetTeam.IsNullOrEmpty())
      {
        for (int i = 0; i < targetTeam.Length; i++)
        {
          if (targetTeam[i] != null && targetTeam[i].tank_id == tankId)
          {
            return true;
          }
        }
      }
      return false;
    }

    // ダミーデータの生成
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void CreateDummyData(bool force = false)
    {
      // Skips when real data is already loaded unless force is set, and always skips during the
      // tutorial. The Conditional attribute removes calls to this method outside editor builds.
      if (!force && !NotReady())
      {
        // 既にロードされている場合は何もしない
        return;
      }

      if (LocalSaveData.Instance.IsTutorial())
      {
        return;
      }

      Debug.LogWarning("ダミーデータを設定します");

      playerLevel.Value = 20;
      this.coin.Value = 1000000;
      freeCashPoint = 1000;
      paidCashPoint = 1000;
      token.Value = totalCashPoint;//今は無料+有料がtokenということにしています
      // The maximum is taken from the level set just above, and the last value is five below it,
      // so the timer starts short of full.
      stamina.interval = 10;
      stamina.Max = currentStaminaMax;
      stamina.lastUpdateValue = stamina.Max - 5;
      stamina.lastUpdateTime = Utility.NowServerDateTime();
      Debug.LogWarning("staminaNow: " + stamina.staminaNow);

      cardMax = DB.Instance.CommonKeyValue.IntValue((uint)CommonKeyValue.Def.MaxCardCount);
      tankMax = DB.Instance.CommonKeyValue.IntValue((uint)CommonKeyValue.Def.MaxTankCount);

      // カード
      var cardInfo = DB.Instance.CardInfo;
      // One card per CardInfo row from row 1 on; level equals the row index and cards of rarity 3
      // or more start locked.
      cardList = new List<Card>();
      for (int i = 1; i < cardInfo.Length; ++i)
      {
        var cardRow = cardInfo.GetData(i);
        Card card = new Card(cardRow);
        card.id = i + 1000; // 適当に一意のIDにして、nullでないようにする
        card.level = i;
        card.isLock = (card.Rarity >= 3);
        card.isNew = true;
        card.luck = UnityEngine.Random.Range(1, 100);
        card.limit_level = UnityEngine.Random.Range(0, 5);
        card.AddExp(card.ExpMin);
        cardList.Add(card);
      }

      // 進化可能なのをレアリティトップにしておく
      var list = cardList.FindAll(a => a.Rarity == 4);
      // Needs at least five rarity-4 cards, or indexing throws; they get limit levels 0 to 4 and
      // their maximum level.
      list[0].limit_level = 0;
      list[1].limit_level = 1;
      list[2].limit_level = 2;
      list[3].limit_level = 3;
      list[4].limit_level = 4;
      list[0].level = list[0].LevelMax;
      list[1].level = list[1].LevelMax;
      list[2].level = list[2].LevelMax;
      list[3].level = list[3].LevelMax;
      list[4].level = list[4].LevelMax;
      Debug.LogWarning("進化可能カード: " + list[4]);

      // 進化カード
      var uids = new uint[]
      {
        40260062,
        40160061,
        40080144,
        40080060,
        40030059,
        40010058,
        40010001,
      };
      // Listed cards that are present get limit level 4 and maximum level; absent ones are skipped
      // but still logged, as null.
      foreach (var evo_id in uids)
      {
        Card card = cardList.Find(a => a.card_id == evo_id);
        if (card != null)
        {
          card.limit_level = 4;
          card.level = card.LevelMax;
        }
        Debug.LogWarning("進化可能カード: " + card);
      }


      // マックススキルカード
      var spmax = cardList[0];
      // The first generated card gets fixed skill levels.
      spmax.skill_level = new int[] { 10, 10, 9, 1, 1, 1 };
      Debug.LogWarning("スキルMAX: " + spmax);

      //同じカードをいっぱい (スキル上げ用に最大レベルの無凸カード12枚を作る)
      for (int i = 0; i < 12; i++)
      {
        // The twelve copies are built without ids; the pass below numbers them.
        var evo = new Card(40080144);
        evo.level = evo.LevelMax;
        evo.luck = 10; //運はすごい
        cardList.Add(evo);
      }


      // idを再度設定
      for (int i = 0; i < cardList.Count; ++i)
      {
        // Renumbers every card from 1000 so the copies get unique ids; index 0 becomes 1000 and
        // index 5 becomes 1005.
        cardList[i].id = i + 1000;
      }

      // 適当に図鑑も埋めておく
      cardAlbum = cardList.OrderBy(a => a.info.BookID).Take(5).Select(a => new Album(a)).ToList();

      // アイテム
      itemList = new List<Item>();
      // Every item starts at 200 and coins at ten million, but the coin count is then overwritten
      // with coin.Value, so coinCount matches the coin property.
      var list2 = DB.Instance.ItemInfo;
      for (int i = 0; i < list2.GetSize(); ++i)
      {
        Item item = new Item(list2.GetData(i));
        item.count = 200;
        if (item.item_id == (uint)ItemInfo.Def.Coin)
        {
          item.count = 10000000;
        }
        itemList.Add(item);
      }
      Item coin = FindItem((uint)ItemInfo.Def.Coin);
      coin.count = this.coin.Value;

      //戦車
      tankList = new List<Tank>();
      // Tanks are built from row 1 on with id and tank_id equal to the row; tanks with seat 6
      // start locked.
      var tankInfo = DB.Instance.TankInfo;

      for (int i = 1; i < tankInfo.GetSize(); ++i)
      {
        Tank tank = new Tank(tankInfo[(uint)i]);
        tank.id = i;
        tank.tank_id = (uint)i;
        tank.level = UnityEngine.Random.Range(1, 100);
        tank.isLock = tank.seat == 6;
        tank.isNew = true;
        tankList.Add(tank);
      }

      // チームを6枚、初期設定しておく
      currentDeck = deckList[0];
      currentTeam = currentDeck.team[0];
      currentTeam.tank = tankList[0];
      currentTeam.card = cardList.Take(6).ToArray();

      // フレンド
      var now = Utility.NowServerDateTime();
      // now is reassigned inside the lambda, so offsets add up: friend 1 logs in now, friend 2
      // 1500 minutes earlier, and friend 3 a further 3000 minutes earlier, 4500 in all.
      friendList = cardList.Take(30).Select((card, idx) =>
      {
        // 現在ログイン中は作らない
        now = now.Subtract(TimeSpan.FromMinutes(idx * 1500));
        // These are the same Card objects as in cardList, so the first thirty cards lose their new
        // flag.
        card.isNew = false;
        return new Friend()
        {
          friendId = idx + 1,
          titleId = 1,
          card = card,
          playerRank = UnityEngine.Random.Range(1, 100),
          playerName = "テストプレイヤー" + (idx + 1),
          playerComment = "よろしくおねがいしまああああす",
          lastLogin = now,
          isFriend = true,
          isNew = true,
        };
      }).ToList();

      presentList = new List<Present>();
      historyList = new List<Present>();


      // ミッションリスト生成
      uint[] missionIdList = new uint[] { 10001, 10002, 20001, 20002, 30002 };
      // The end time adds 0, 1, 7, 30 or 366 days by tab type, so tabType must be 0 to 4;
      // Random.Range with int bounds excludes the upper one, so count falls in 0..max.
      missionList = missionIdList.Select((id) =>
      {
        var mission = new Mission(id);
        int[] repetiItionDay = new int[] { 0, 1, 7, 30, 366 };
        int add_day = repetiItionDay[mission.tabType];
        mission.endTime = DateTime.Now + TimeSpan.FromDays(add_day);
        mission.count = UnityEngine.Random.Range(0, mission.max + 1);
        return mission;
      }).ToList();
    }
  }
}
