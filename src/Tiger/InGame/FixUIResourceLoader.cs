/*
 * Preloads the sprites the battle UI needs and serves them by resource uid. SetLoadTargetsFromUid
 * builds a duplicate-free uid list from three sources: a fixed set, each own-team commander's bust
 * shot and extra attack background and word images, and the character ids in the stage's rival
 * talk. It then queues one Sprite request per list entry. After loading, the first
 * GetSpriteFromResourceUid call builds the entity through CreateEntity and caches it. Each lookup
 * maps a uid to its list position, which is also its slot in the cached sprite array.
 */
using System.Collections.Generic;
using UnityEngine;
using DBaccessor;

namespace Tiger.InGame
{

public class FixUiResourceLoader : ResourceLoader<FixUIResourceEntity> {

    //UIで使うリソース
	private struct FixUIResourceReference {
        public List<uint>               resourceUid;
    }
    FixUIResourceReference reference;

    //負荷が重く何度もは読み込めない.
    int _loadSpriteNum = 0;
    /// <summary>
    /// Built once, on the first sprite lookup after IsLoaded; later lookups reuse it without
    /// calling CreateEntity again.
    /// </summary>
    FixUIResourceEntity _cache;
    bool _isCached = false;

    //初期化.
	public FixUiResourceLoader() {
        this.reference.resourceUid = new List<uint>();
	}

    //キャッシュする際のリソースを格納する.
    //そのためのリソースのidを取得する.
    public void SetLoadTargetsFromUid(){

        //=========================================
        //リソースのキャッシュを作る前にクリア.
        this.reference.resourceUid.Clear();

        // Requests are cleared as well, so a second call starts a fresh set; _loadSpriteNum is
        // reset too.
        this.requests.Clear();
        _loadSpriteNum = 0;

        //=========================================
        TeamInfo team = BattleManager.Instance.Info.Team;

        //検索を行うためのデータ
        Actor[] actors = team.GetAllMembers(TeamID.Own);
        uint    actorNum    = (uint)actors.Length;
        Actor   actor;
        uint    uid     = 0;

        // お手伝い短冊のキャッシュ.
        this.reference.resourceUid.Add(270209);
        this.reference.resourceUid.Add(270210);
        this.reference.resourceUid.Add(270211);
        this.reference.resourceUid.Add(270212);
        this.reference.resourceUid.Add(270213);
        this.reference.resourceUid.Add(270214);
        this.reference.resourceUid.Add(270215);
        this.reference.resourceUid.Add(270216);
        this.reference.resourceUid.Add(270217);
        this.reference.resourceUid.Add(270218);
        this.reference.resourceUid.Add(270219);

        //味方オーダー引き当て.
        for(uint i = 0; i < actorNum; i++){
            actor = actors[i];

            //使わないですから.
            if(actor == null || actor.CommanderUid == 0){
                continue;
            }

            //バストショット.
            uid = (uint)DB.Instance.CardInfo.BustshotGraphicId(actor.CommanderCardUid);
            // Every uid is checked against the list before adding, because each list entry later
            // becomes a Dictionary key and a repeat would make requests.Add throw.
            if(uid != 0 && !this.reference.resourceUid.Contains(uid))
            {
                this.reference.resourceUid.Add(uid);
            }

            BATTLEEXTRAATTACKRESOURCE extraResource
                = DB.Instance.BattleExtraAttackResource[actor.ActionSettings.lethalActionUid];

            //ＵＩで使う背景.
            uid = extraResource.uiBgResUid;
            if(uid != 0 && !this.reference.resourceUid.Contains(uid))
            {
                this.reference.resourceUid.Add(uid);
            }

            //word= 「遠出発見！」などの文字.
            uid = extraResource.uiWordResUid;
            if(uid != 0 && !this.reference.resourceUid.Contains(uid))
            {
                this.reference.resourceUid.Add(uid);
            }
        }

        //会話文で必要なものを探す.
        List<uint> list = new List<uint>();
        uint stageInfoUid = BattleManager.Instance.FixedDataBase.Stage.GetStageInfoUid();
        uint talkUid = DB.Instance.StageInfo[stageInfoUid].rivalTalkUid;
        if(talkUid != 0){

            BATTLERIVALTALK talk = DB.Instance.BattleRivalTalk[talkUid];
            // A lookup whose uid differs from talkUid is treated as a missing record and skipped;
            // the same test is applied to each talk data entry below.
            if(talk.uid == talkUid){
                uint[] uids = talk.dataUID;
                BattleRivalTalkData_accessor battleDTA = DB.Instance.BattleRivalTalkData;

                //こんにちわ「◯◯」
                for(int i = 0; i < uids.Length; i++){
                    if(uids[i] == 0 || battleDTA[uids[i]].uid != uids[i]){
                        continue;
                    }
                    // The speaker's chraID is itself used as a sprite resource uid, and list keeps
                    // each speaker only once.
                    uint charaUis = battleDTA[uids[i]].chraID;
                    if(list.FindIndex( d => d == charaUis) < 0){
                        list.Add(charaUis);
                    }
                }
            }
        }

        if(list != null && list.Count > 0){
            for(uint i = 0; i < list.Count; i++){
                uid = list[(int)i];     //ひでえ書き方.
                if(uid != 0 && !this.reference.resourceUid.Contains(uid))
                {
                    this.reference.resourceUid.Add(uid);
                }
            }
        }

        //待機中の処理.
        for(int i = 0; i < this.reference.resourceUid.Count; i++){
            // List position i later becomes sprite[i] in CreateEntity, which is what lets
            // GetSpriteFromResourceUid index the cache with IndexOf.
            requests.Add( this.reference.resourceUid[i], new ResourceOperation( typeof(Sprite)));
            _loadSpriteNum++;
        }
    }

    //キャッシュを作成する.
	public override FixUIResourceEntity CreateEntity()
	{

        //キャッシュ作成.
		FixUIResourceEntity entity;
        entity.sprite = new Sprite[_loadSpriteNum];
        for( int i = 0; i < entity.sprite.Length; i++) {
            // Reads through the base GetEntity by uid, so the array follows resourceUid order;
            // _loadSpriteNum matches the list length built in SetLoadTargetsFromUid.
            entity.sprite[i] = this.GetEntity<Sprite>(this.reference.resourceUid[i]);
        }

		return entity;
	}

    //スプライトを取得する.
    public Sprite GetSpriteFromResourceUid(uint uid){
        // Null is returned for uid 0, before any targets are set, while loading is unfinished, and
        // for uids that were never queued.
        if(uid == 0 || this.reference.resourceUid.Count == 0){
            return null;
        }
        //キャッシュを作成.
        this.CacheEntity();
        if(this._isCached == false){
            return null;
        }
        if(this.reference.resourceUid.Contains(uid) == false){
            return null;
        }

        int arrayId = this.reference.resourceUid.IndexOf(uid);
        return this._cache.sprite[arrayId];
    }

	//------------------------------------------------------------
	/// <summary>
	/// 内部情報をクリアします
	/// </summary>
	protected override void Clear() {
		this.reference.resourceUid = null;
	}

    private void CacheEntity(){
        if(this._isCached == false && this.IsLoaded == true){
            this._cache = this.CreateEntity();
            this._isCached = true;
        }
    }
}
}
