/*
 * Builds and caches a character list for the out-game screens, grouping character master rows by
 * school and team and tracking which owned characters have new costumes or new episodes. The Setup
 * coroutine must run first. It waits for login, then UpdateTeamList fills sortTeamList with
 * schools, teams and characters, and UpdateDataList flattens that tree into dataList.
 * DataListUpdate then attaches the player's owned Character and their body and hair costume lists
 * from the network data. The static New checks read the network costume and talk lists directly
 * and do not need the cached list.
 */
using DBaccessor;
using Message;
using System.Collections;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using UnityEngine;

namespace Tiger.OutGame{
	/// <summary>
	/// Its single shared instance is created lazily on first access to Instance.
	/// </summary>
	public class CharacterList{
		#region static value
		/// <summary>
		/// キャラクターリスト 学校一覧
		/// </summary>
		public class SchoolData{
			/// <summary>
			/// Position of this school in sortTeamList when it was added.
			/// </summary>
			public int index;
			public uint uid;
			public List<TeamData> teamDataList;
			/// <summary>
			/// Holds only the school's characters whose original_team is 0; characters in a team
			/// sit in that team's list instead.
			/// </summary>
			public List<CharaData> charaDataList;
			public string name;
		}
		/// <summary>
		///キャラクターリスト チーム一覧
		/// </summary>
		public class TeamData{
			public SchoolData school;

			/// <summary>
			/// Position of this team in its school's teamDataList when it was added.
			/// </summary>
			public int index;
			public uint uid;
			public List<CharaData> charaDataList;
			public string name;
		}
		/// <summary>
		/// キャラクターリスト キャラクター一覧
		/// </summary>
		public class CharaData{
			public SchoolData school;
			public TeamData team;

			public uint uid;
			public string name;
			/// <summary>
			/// Null when the player does not own this character, since GetCharacter finds no match
			/// in PlayerStatus.current.characterList.
			/// </summary>
			public Character data;

			public bool newCostumeHave;
			public List<CostumeData> hairCostumeList;
			public List<CostumeData> bodyCostumeList;
		}
		/// <summary>
		/// キャラクターリスト 一人が保有するコスチューム
		/// </summary>
		public class CostumeData{
			public uint id;//コスチュームのID
			public bool newFlag;//画面上のNEWの記号

			public uint sortId;//ソート用
		}
		#endregion

		private static CharacterList _instance;
		//全キャラリスト ソートされた状態の物
		public List<CharaData> dataList;

		/// <summary>
		/// Schools are kept in the order their first character appears in the CharacterInfo table.
		/// </summary>
		public List<SchoolData> sortTeamList;

		public bool isNewCostume;//NEWコスチュームを持つかフラグ

		public static CharacterList Instance{
			get{
				if (_instance == null){
					_instance = new CharacterList();
				}

				return _instance;
			}
		}
        /// <summary>
        /// Spins one frame at a time until login, because the character and costume lookups below
        /// read the logged-in player's status and network data.
        /// </summary>
        public IEnumerator Setup(GameObject whoExecuted)
		{
			while(!PlayerStatus.current.isLogined){
				yield return null;
			}
			
			// Must run before UpdateDataList, which only walks the tree this call builds.
			UpdateTeamList();
			UpdateDataList();
			
			isNewCostume = false;
			DataListUpdate();
        }
		
		/// <summary>
		/// 所持キャラクターリストのコスチューム所持状態を更新
		/// </summary>
		public void DataListUpdate(){
			// Returns without work when Setup has not yet built the list.
			if(dataList.IsNullOrEmpty()){
				return;
			}
			for(int i=0;i<dataList.Count;i++){
				UpdateCharaData(dataList[i]);
			}
		}

		#region 新着判定
		/// <summary>
		/// NEW判定を行うキャラクターのcostume_flagメソッド（重複ロジック回避
		/// </summary>
		private delegate bool CheckCostumeNewFlagFunc(NwoCostumeInfo target,uint charaId);

		/// <summary>
		/// NEW判定を行うキャラクターのエピソードと新しく取得したコスチュームを持っているか
		/// </summary>
		static public bool ExistCharaHaveNew()
		{
			return ExistNewCostume() || ExistNewEpisode();
		}

		/// <summary>
		/// キャラクターの新しいエピソードとコスチュームを持っているか
		/// </summary>
		static public bool IsCharaHaveNew(uint charaId)
		{
			return ExistNewCostume(charaId) || ExistNewEpisode(charaId);
		}

		/// <summary>
		/// キャラクターの新しいコスチュームを持っているか
		/// </summary>
		static public bool ExistNewCostume()
		{
			// Short-circuits to false before login; the lambdas ignore the character id, so any
			// new body or hair costume counts.
			return 
				PlayerStatus.current.isLogined
				&&
				(
					ExistNewCostume(Tiger.Common.Data.Instance.network_data.costume_list_body, (costume, id) => costume.isNew)
					||
					ExistNewCostume(Tiger.Common.Data.Instance.network_data.costume_list_hair, (costume, id) => costume.isNew)
				);
		}

		/// <summary>
		/// キャラクターの新しいコスチュームを持っているか
		/// </summary>
		static public bool ExistNewCostume(uint charaId)
		{
			return 
				PlayerStatus.current.isLogined
				&&
				(
					ExistNewCostume(Tiger.Common.Data.Instance.network_data.costume_list_body, CheckCostumeBodyNew, charaId)
					||
					ExistNewCostume(Tiger.Common.Data.Instance.network_data.costume_list_hair, CheckCostumeHairNew, charaId)
				);
		}

		/// <summary>
		/// なんとかの新しいコスチュームを持っているか
		/// </summary>
		static private bool ExistNewCostume(List<NwoCostumeInfo> list, CheckCostumeNewFlagFunc excludeFunc, uint charaId = 0)
		{
			// Returns true as soon as one non-null entry passes the predicate; charaId defaults to
			// 0 and is handed to the predicate unchanged.
			if (list.IsNullOrEmpty() || excludeFunc == null)
			{
				return false;
			}

			return list.Exists(costume => costume != null && excludeFunc(costume, charaId));
		}
		
		static private bool CheckCostumeBodyNew(NwoCostumeInfo target, uint charaId)
		{
			// A costume uid missing from the body master is treated as not new rather than looked
			// up.
			if (target == null || !DB.Instance.CostumeBody.HasUIDRecord((uint)target.costume_uid))
			{
				return false;
			}
			
			// Both conditions must hold: the master row assigns the costume to this character, and
			// the network entry is flagged new.
			return DB.Instance.CostumeBody.get_charaUid((uint)target.costume_uid) == charaId && target.isNew;
		}

		static private bool CheckCostumeHairNew(NwoCostumeInfo target, uint charaId)
		{
			if (target == null || !DB.Instance.CostumeHair.HasUIDRecord((uint)target.costume_uid))
			{
				return false;
			}

			return DB.Instance.CostumeHair.get_charaUid((uint)target.costume_uid) == charaId && target.isNew;
		}
		
		/// <summary>
		/// キャラクターの新しいエピソードを持っているか
		/// </summary>
		static public bool ExistNewEpisode(uint charaId = 0)
		{
			if (Tiger.Common.Data.Instance.network_data.talk_info_list.IsNullOrEmpty())
			{
				return false;
			}

			// Only entries with is_new set are tested against the character filter.
			return Tiger.Common.Data.Instance.network_data.talk_info_list.Exists(a => a != null && a.is_new && IsEpisodeCharaId(a.talk_id, charaId));
		}

		static private bool IsEpisodeCharaId(uint episodeId, uint charaId)
		{
			// An id with no CharacterInfo record matches every episode, so the call then reports
			// whether any new episode exists at all.
			if (!DB.Instance.CharacterInfo.HasUIDRecord(charaId))
			{
				return true;
			}

			return DB.Instance.TalkInfo.get_Chara(episodeId) == charaId;
		}
		#endregion

		#region データ更新
		/// <summary>
		/// CreateList keeps an existing list, so schools already present are reused on a later call
		/// rather than recreated.
		/// </summary>
		void UpdateTeamList(){
			CreateList(ref sortTeamList);

			uint size = DB.Instance.CharacterInfo.GetSize();
			for(int i=0;i<size;i++){
				SetCharaToSchool(DB.Instance.CharacterInfo.GetData(i));
			}
		}
		void UpdateDataList(){
			// Clear after CreateList makes each call rebuild the flat list from scratch.
			CreateList(ref dataList);
			dataList.Clear();

			// Within each school, team members are appended team by team, then the school's
			// teamless characters; for example, school A with team T (c1, c2) and teamless c3
			// gives c1, c2, c3.
			for(int i=0;i<sortTeamList.Count;i++){
				if(!sortTeamList[i].teamDataList.IsNullOrEmpty()){
					for(int j=0;j<sortTeamList[i].teamDataList.Count;j++){
						AddDataList(sortTeamList[i].teamDataList[j].charaDataList);
					}
				}
				AddDataList(sortTeamList[i].charaDataList);
			}
		}

		void AddDataList(List<CharaData> setList){
			if(setList.IsNullOrEmpty()){
				return;
			}

			for(int i=0;i<setList.Count;i++){
				dataList.Add(setList[i]);
			}
		}
		#endregion

		#region チャーリスト情報取得
		/// <summary>
		/// UIDから CharaData を取得する
		/// </summary>
		public CharaData GetCharaData(uint uid){
			if(dataList.IsNullOrEmpty()){
				return null;
			}
			return dataList.Find(a => a.uid == uid);
		}

		/// <summary>
		/// 存在するキャラかどうか
		/// </summary>
		public bool IsHaveChara(uint uid)
		{
			var chara = GetCharaData(uid);
			return chara != null && chara.data != null;
		}
		#endregion

		void SetCharaToSchool(CHARACTERINFO setChara){
			// Rows with list_display 0 are skipped and never reach any list.
			if(setChara.list_display == 0){
				//リストに表示しない
				return;
			}
			SchoolData school = GetSchoolDataIfDataNonAdd(setChara.school);

			if(setChara.original_team == 0){
				//チームフラグ立ってない場合、
				CreateList(ref school.charaDataList);
				AddCharaData(school.charaDataList,setChara.uid,school);
			}else{
				//チームフラグ立ってる場合
				SetCharaToTeam(school,setChara.original_team,setChara.uid);
			}
		}

		//キャラクターのTEAMUIDを参照して所属させる
		void SetCharaToTeam(SchoolData school,uint teamId,uint charaId){
			// Skips when there is no school or when the team or character id is 0.
			if(school == null || teamId == 0 || charaId == 0){
				return;
			}
			CreateList(ref school.teamDataList);
			TeamData team = GetTeamDataIfDataNonAdd(school,teamId);

			CreateList(ref team.charaDataList);
			AddCharaData(team.charaDataList,charaId,team.school,team);
		}

		/// <summary>
		/// キャラクターのSCHOOLUIDを参照して所属させる
		/// </summary>
		SchoolData GetSchoolDataIfDataNonAdd(uint uid){
			// Finds the school by uid or appends a new one whose name comes from the SchoolDef
			// name message.
			SchoolData data = null;
			if(!GetSchoolData(uid,out data)){
				data = GetAddList<SchoolData>(sortTeamList,new SchoolData());
				data.index = sortTeamList.Count - 1;
				data.uid = uid;
				uint messageIndex = DB.Instance.SchoolDef.get_name((int)uid);
				data.name = MessageManager.Instance.GetMessage(messageIndex);
			}
			return data;
		}

		/// <summary>
		/// キャラクターのTEAMUIDを参照して所属させる
		/// </summary>
		TeamData GetTeamDataIfDataNonAdd(SchoolData school,uint uid){
			TeamData data = null;
			if(!GetTeamData(school.teamDataList,uid,out data)){
				data = GetAddList<TeamData>(school.teamDataList,new TeamData());
				data.index = school.teamDataList.Count - 1;
				data.uid = uid;
				data.school = school;
				uint messageIndex = DB.Instance.TeamDef.get_name((int)uid);
				data.name = MessageManager.Instance.GetMessage(messageIndex);
			}
			return data;
		}

		/// <summary>
		/// Appends and returns the same element, so callers fill in the stored object directly.
		/// </summary>
		T GetAddList<T>(List<T> list,T addData){
			list.Add(addData);
			return list[list.Count - 1];
		}

		public bool GetSchoolData(uint uid,out SchoolData out_data){
			int index=0;
			if(sortTeamList != null){
				if(GetSchoolIndex(uid,out index)){
					out_data = sortTeamList[index];
					return true;
				}
			}
			out_data = null;
			return false;
		}

		/// <summary>
		/// The linear search reports 0 on a miss, which is also a valid index, so callers must
		/// check the returned bool.
		/// </summary>
		public bool GetSchoolIndex(uint uid,out int out_index){
			if(sortTeamList != null){
				for(int i=0;i<sortTeamList.Count;i++){
					if(uid == sortTeamList[i].uid){
						out_index = i;
						return true;
					}
				}
			}
			out_index = 0;
			return false;
		}

		public bool GetTeamData(List<TeamData> teamList,uint uid,out TeamData out_data){
			int index=0;
			if(teamList != null){
				if(GetTeamIndex(teamList,uid,out index)){
					out_data = teamList[index];
					return true;
				}
			}
			out_data = null;
			return false;
		}

		public bool GetTeamIndex(List<TeamData> teamList,uint uid,out int out_index){
			if(teamList != null){
				for(int i=0;i<teamList.Count;i++){
					if(uid == teamList[i].uid){
						out_index = i;
						return true;
					}
				}
			}
			out_index = 0;
			return false;
		}

		void AddCharaData(List<CharaData> target,uint uid,SchoolData school,TeamData team = null){
			if(target != null){
				// The duplicate check searches dataList, not target. While the first build runs,
				// dataList is still null or empty, so the check only skips uids that an earlier
				// build already flattened.
				if(GetCharaData(uid) == null){
					CharaData charaData = new CharaData();

					charaData.uid = uid;
					charaData.name = GetName(uid);
					charaData.data = GetCharacter(uid);
					charaData.school = school;
					charaData.team = team;

					target.Add(charaData);
				}
			}
		}

		void UpdateCharaData(CharaData target){
			if(target == null){
				return;
			}
			
			target.data = GetCharacter(target.uid);
			UpdateCharaCostume(target);	
		}

		void UpdateCharaCostume(CharaData target){
			if(target == null){
				return;
			}
			// Reset before scanning, so the flag reflects only the current network lists.
			target.newCostumeHave = false;
			CreateList(ref target.bodyCostumeList);
			CreateList(ref target.hairCostumeList);
			
			#region ボディ部分コスチューム
			AddCostume(target,target.bodyCostumeList,Common.Data.Instance.network_data.costume_list_body,true);
			#endregion
			
			#region ヘア部分コスチューム
			AddCostume(target,target.hairCostumeList,Common.Data.Instance.network_data.costume_list_hair,false);
			#endregion
			
			// Sorting runs after both lists are filled, so new entries land in display order.
			SortCostumeList(target.bodyCostumeList);
			SortCostumeList(target.hairCostumeList);
		}

		void AddCostume(CharaData targetChara,List<CostumeData> targetList,List<NwoCostumeInfo> setList,bool bodyCostume){
			// Characters the player does not own (data null) get no costume entries.
			if(targetChara == null || targetChara.data == null || targetList == null || setList.IsNullOrEmpty()){
				return;
			}
			for(int i=0;i<setList.Count;i++){
				if(IsTargetCharaCostume(targetChara,targetList,setList[i])){
					// An existing entry with the same id is reused, so repeated updates refresh
					// newFlag without adding duplicates.
					CostumeData data = targetList.Find(a => a.id == setList[i].costume_uid);
					if(data == null){
						data = new CostumeData();
						data.id = (uint)setList[i].costume_uid;

						// sortId is read from the body or the hair master according to
						// bodyCostume.
						data.sortId = bodyCostume ? DB.Instance.CostumeBody.get_sortId(data.id) : DB.Instance.CostumeHair.get_sortId(data.id);
						targetList.Add(data);
					}
					
					data.newFlag = setList[i].isNew;

					if(data.newFlag){
						targetChara.newCostumeHave = true;
					}
				}
			}
		}

		void SortCostumeList(List<CostumeData> targetList){
			// Lists with fewer than two entries are already in order.
			if(targetList == null || targetList.Count < 2){
				return;
			}
			// Ascending by sortId. List.Sort is not stable, so entries with equal sortId may swap
			// order between updates.
			targetList.Sort((target1, target2) => {
				if(target1.sortId > target2.sortId){
					return 1;
				}else if(target1.sortId < target2.sortId){
					return -1;
				}else{
					return 0;
				}
			});
		}

		bool IsTargetCharaCostume(CharaData targetChara,List<CostumeData> targetList,NwoCostumeInfo targetData){

			if(targetChara == null || targetList == null || targetData == null){
				return false;
			}

			// The value read from key 6001 is paired with the body master lookup and the value
			// from key 6000 with the hair master lookup. The costume's type decides which master
			// is checked for the owning character uid.
			return
				(
					targetData.costume_type == DB.Instance.CommonKeyValue.get_value_int(6001u) && 
					targetChara.uid == DB.Instance.CostumeBody.get_charaUid((uint)targetData.costume_uid)
				)
				||
				(
					targetData.costume_type == DB.Instance.CommonKeyValue.get_value_int(6000u) && 
					targetChara.uid == DB.Instance.CostumeHair.get_charaUid((uint)targetData.costume_uid)
				);
		}

		Character GetCharacter(uint uid){
			// Linear search by info.uid through the player's owned characters; returns null when
			// the character is not owned.
			if(PlayerStatus.current.characterList != null && PlayerStatus.current.characterList.Count > 0){
				for(int i=0;i<PlayerStatus.current.characterList.Count;i++){
					if(PlayerStatus.current.characterList[i].info.uid == uid){
						return PlayerStatus.current.characterList[i];
					}
				}
			}
			return null;
		}

		string GetName(uint uid){
			uint index = DB.Instance.CharacterInfo.get_name(uid);
			// A message index of 0 yields a null name instead of a message lookup.
			if(index != 0){
				return MessageManager.Instance.GetMessage(index);
			}else{
				return null;
			}
		}
		
		/// <summary>
		/// Allocates only when null; an existing list keeps its contents.
		/// </summary>
		void CreateList<T>(ref List<T> target){
			if(target != null){
				return;
			}
			target = new List<T>();
		}
	}
}
