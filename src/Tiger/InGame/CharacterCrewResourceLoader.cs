/*
 * Prepares a humanoid crew member for a tank. The chained setters record lifespan, character, hair
 * and body costume and tank uids. LoadAsync runs LoadReady to build a BattleCharacter and queue
 * the crew animator. CreateEntity then wraps the character in a MountCharacter and hands it the
 * loaded animator. Because the BattleCharacter loads through its own path, RequestCount and
 * LoadedCount each add one for it on top of the base counts. The animator variant is chosen from
 * the character's battle body size, which is read from the owned or default body costume rather
 * than from the costume set here.
 */
using UnityEngine;
using DBaccessor;
using Tiger.OutGame;

namespace Tiger.InGame
{

/// <summary>
/// 補充乗員（人型キャラクター）のリソースの情報を取得する為のスクリプト.
/// </summary>
public class CharacterCrewResourceLoader : ResourceLoader<CrewResourceEntity>
{
	/// <summary>
	/// バトル時体型サイズ。
	/// 設定値を参照しているので、数値を変更したり増やすと元の話と食い違うので注意。
	/// </summary>
	private enum BattleBodySize : uint{
		/// <summary>
		/// Members start at 0 in the order SS, S, M, L, matching the raw battleBodySize values that
		/// are cast to this type.
		/// </summary>
		SS = 0
	,	S
	,	M
	,	L
	}

	private struct CharacterCrewResourceReference{
		public BattleObjectLife	lifespan;

		public uint				characterInfoUid;
		public uint				costumeHairUid;
		public uint				costumeBodyUid;
		public uint				tankInfoUid;

		public uint				animatorResourceUid;
	}

	CharacterCrewResourceReference	reference;

	// リクエスト数
	public override int RequestCount { get { return base.RequestCount + BattleCharacterRequestCount; } }
	// ロード済みの数
	public override int LoadedCount { get { return loadedCount + BattleCharacterLoadedCount; } }

	/// <summary>
	/// Created in LoadReady. It stays null when the character or either costume uid is missing,
	/// which drops it from both counts and leaves the entity without a mount.
	/// </summary>
	private BattleCharacter	character = null;

    // 戦闘キャラクタ・インスタンス数
   	protected int BattleCharacterRequestCount { get { return null != character ? 1 : 0; } }
    // ロード済みの戦闘キャラクタ．
	protected int BattleCharacterLoadedCount
	{
		get
		{
			// The character contributes 1 to LoadedCount only after it reports IsLoadEnd, so it
			// counts as requested well before it counts as loaded.
			if( null != character && character.IsLoadEnd() ){
				return 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// カード作成物のライフスパンを設定。
	/// </summary>
	/// <param name="lifespan">ライフスパン.</param>
	public CharacterCrewResourceLoader SetLifeSpan( BattleObjectLife lifespan) {
		reference.lifespan = lifespan;
		return this;
	}

	/// <summary>
	/// キャラクタ情報UID
	/// </summary>
	/// <returns>Selection.</returns>
	/// <param name="uid">UID.</param>
	public CharacterCrewResourceLoader SetCharacterInfoUid( uint uid) {
		reference.characterInfoUid = uid;
		return this;
	}

	/// <summary>
	/// 髪装備情報UID
	/// </summary>
	/// <returns>Selection.</returns>
	/// <param name="uid">UID.</param>
	public CharacterCrewResourceLoader SetCostumeHairUid( uint uid) {
		reference.costumeHairUid = uid;
		return this;
	}

	/// <summary>
	/// 身装備情報UID
	/// </summary>
	/// <returns>Selection.</returns>
	/// <param name="uid">UID.</param>
	public CharacterCrewResourceLoader SetCostumeBodyUid( uint uid) {
		reference.costumeBodyUid = uid;
		return this;
	}

	/// <summary>
	/// 乗物(車体）のUIDを設定します.
	/// </summary>
	/// <returns>The tank info uid.</returns>
	/// <param name="uid">UID.</param>
	public CharacterCrewResourceLoader SetTankInfoUid(uint uid) {
		reference.tankInfoUid = uid;
		return this;
	}

	/// <summary>
	/// リソースロードを開始します。
	/// </summary>
	public override void LoadAsync()
	{
		if(!IsUnload) {
			return;
		}

		LoadReady(); 	//ロード要求が必要なリソースのUIDを確定する.
		base.LoadAsync();
	}

	/// <summary>
	/// 要求するリソース情報を整理します。
	/// </summary>
	private void LoadReady()
	{
		//キャラは別物
		character = MightRequestBuildCharacter();

		//------------------------
		//乗員アニメーション
		if( reference.tankInfoUid != 0  && reference.characterInfoUid != 0 )
		{
			// Both tank and character uids are required; with either at 0 no crew animator is
			// requested and the character's controller is never set here.
			reference.animatorResourceUid = GetCrewAnimatorResourceUid( reference.tankInfoUid, reference.characterInfoUid);
			MightRequest<RuntimeAnimatorController>( reference.animatorResourceUid);
		}
	}

	/// <summary>
	/// リソースの実体を渡します。
	/// </summary>
	/// <returns>リソース格納情報.</returns>
	public override CrewResourceEntity CreateEntity()
	{
		// ここで作ったものはBattleObjectListにretainされ、ライフスパンに寄って管理される
        ResourceOperation request = null;

		//------------------------------------------------------------
		// キャラクタアニメーションのインスタンス
		RuntimeAnimatorController	animator = requests.TryGetValue( reference.animatorResourceUid, out request) ? request.GetEntity<RuntimeAnimatorController>() : null;

		//--------------------------
		// 戦闘キャラクタを取得
		CrewResourceEntity entity = new CrewResourceEntity();

		entity.mountCharacter = null == character ? null : new MountCharacter( character);

		//------------------------------------------------------------
		//アニメーションをセットする
		if( null != character && null != animator) {
			// The controller is set only when both the character and the animator exist; a missing
			// animator leaves whatever controller the character already has.
			character.SetRuntimeAnimatorController( animator);
		}

		return entity;
	}

	//------------------------------------------------------------
	/// <summary>
	/// 内部情報をクリアします
	/// </summary>
	protected override void Clear() {
		reference.lifespan		= BattleObjectLife.BattleEnd;
		reference.characterInfoUid		= 0;
		reference.costumeHairUid		= 0;
		reference.costumeBodyUid		= 0;
		reference.animatorResourceUid	= 0;
	}

	//------------------------------------------------------------
	/// <summary>
	/// 人型キャラクタを生成する。
	/// </summary>
	/// <returns>キャラクタインスタンス。</returns>
	private BattleCharacter MightRequestBuildCharacter() {
		// キャラクターを戦力として使用しない場合はnullを返す
		if ( reference.characterInfoUid == 0 ) {
			// All three of character, body and hair uids must be nonzero; for example, body 12
			// with hair 0 yields no character.
			return ( null );
		}
		if ( reference.costumeBodyUid == 0 || reference.costumeHairUid == 0 ) {
			return ( null );
		}

		// ここで作ったものはBattleObjectListにretainされ、ライフスパンに寄って管理される
        GameObject bcgobj = BattleObjectList.CreateEmpty( reference.lifespan);
        // The component lives on an empty object from BattleObjectList.CreateEmpty, so the
        // character's lifetime follows reference.lifespan rather than this loader.
        BattleCharacter bc = bcgobj.AddComponent<BattleCharacter>();
		// 初期化完了前に使わないだろうから決め打ちで。
		bc.SetCharacter(reference.characterInfoUid, reference.costumeBodyUid, reference.costumeHairUid);		
	
		return bc;
	}

	/// <summary>
	/// 乗員のアニメーション情報UIDを獲得します.
	/// </summary>
	/// <returns>アニメーション情報UID</returns>
	/// <param name="tankInfoUid">車体情報UID.</param>
	/// <param name="characterInfoUid">キャラクター情報UID.</param>
	private uint GetCrewAnimatorResourceUid( uint tankInfoUid, uint characterInfoUid) {
		//体型を獲得.
		BattleBodySize bb = GetBattleBodySize( characterInfoUid);

		//アニメーション情報を取得します.
		uint rid;

		// Only body size M selects the size-M animation; SS, S and L all use the size-SS one, so a
		// battleBodySize of 3 (L) still reads bodyAnimation_sizeSS.
		if( BattleBodySize.M == bb) {
			rid = DBaccessor.DB.Instance.TankInfo.bodyAnimation_sizeM(tankInfoUid);
		}
		else {
			rid = DBaccessor.DB.Instance.TankInfo.bodyAnimation_sizeSS(tankInfoUid);
		}

		return rid;
	}

	/// <summary>
	/// 戦闘で使用する体型サイズを獲得します.
	/// </summary>
	/// <returns>体型サイズ.</returns>
	/// <param name="characterInfoUid">キャラクター情報UID.</param>
	private BattleBodySize GetBattleBodySize( uint characterInfoUid) {
		//カード用の bodyUIDを獲得.
		uint bodyUid = GetCostumeBodyUid( characterInfoUid);
		if( 0 == bodyUid) {
			// With no owned or default body costume, the size defaults to M, which then selects
			// the size-M animation.
			return BattleBodySize.M;
		}
	
		BattleBodySize r = (BattleBodySize)DBaccessor.DB.Instance.CostumeBody.battleBodySize(bodyUid);
		
		return r;
	}
	
	/// <summary>
	/// 所持している装備を獲得。
	/// </summary>
	/// <returns>コスチュームボディUID。0の場合は所持していない。</returns>
	/// <param name="characterInfoUid">キャラクタ情報UID。</param>
	private uint GetCostumeBodyUid( uint characterInfoUid) {
		uint bodyUid = 0;
		
		//PlayerStatusにあるかどうか
		Tiger.OutGame.Character characterPossessin = PlayerStatus.current.FindPossessionCharacter(characterInfoUid);
		if( null != characterPossessin ) {
			// The owned character's costume comes first. If the player does not own the character
			// or its body costume is 0, the database default is used, and 0 is returned when that
			// is also 0.
			bodyUid = characterPossessin.bodyCostume;
		}
		if( 0 == bodyUid ) {
			bodyUid = DBaccessor.DB.Instance.CharacterInfo.default_costume_body( characterInfoUid);
		}
		
		return bodyUid;
	}
}

}
