/*
 * Collects the stage backdrop for a wave. SetLoadTargetFromWaveParam follows the wave parameter to
 * its background parameter, which supplies the scroll maps and sky dome. It also reads the common
 * background entry for the given team, which supplies the camera locator, camera animator, tank
 * locator and sky dome locator. Each resource is queued once, and the number of scroll maps in use
 * is recorded. CreateEntity then returns the loaded prefabs and the camera animator controller,
 * using null for any uid without a request. scrollMapNum links the two calls, so CreateEntity
 * reflects the most recent SetLoadTargetFromWaveParam.
 */
using UnityEngine;
using DBaccessor;

namespace Tiger.InGame
{
public class FieldResourceLoader : ResourceLoader<FieldResourceEntity> {

	private struct FieldResourceReference {

		//来るスクロール用のマップの始まりを示すエントリインデックス
		public uint[] scrollMapUID;

		//カメラをセットするロケータのPrefabのUID
		public uint cameraLocatorUID;
		
		//カメラのアニメーションのUID
		public uint cameraAnimatorUID;
		
		//戦車をセットするロケータのPrefabのUID
		public uint tankLocatorUID;
		
		//スカイドームをセットするロケータのPrefabのUID
		public uint skyDomeLocatorUID;
		
		//スカイドームのPrefabのUID
		public uint skyDomeUID;
	}
	FieldResourceReference reference;

	/// <summary>
	/// Number of leading scroll map entries before the first Nil; it is set by
	/// SetLoadTargetFromWaveParam and used as the length of entity.scrollMapPrefabs.
	/// </summary>
	private int scrollMapNum;

	public FieldResourceLoader() {
	}

	//---------------------------------------------------------------------
	public void SetLoadTargetFromWaveParam( uint backGroundCommonUid, uint waveParamUID, TeamID teamID)
	{
		// Reset first, so a wave whose background parameter uid is 0 produces an empty scroll map
		// array.
		scrollMapNum = 0;

		//-------------------------------------------
		//ウェーブパラメーターから背景性能を取得
		BattleWaveParam_accessor	bwpa = DB.Instance.BattleWaveParam;
		uint backgroundParamUid = bwpa.backGround(waveParamUID);

		//バックグラウンドパラメータ（スクロールマップ・スカイドーム）を獲得
		BATTLEBACKGROUNDPARAM		bbpr = DB.Instance.BattleBackGroundParam[backgroundParamUid];

		//カメラ・戦車ロケーター情報を獲得
		BattleBackGroundCommon_accessor bbc = DB.Instance.BattleBackGroundCommon;

		//まずは自軍、敵軍ごとにまとめた情報を取得
		BATTLEBACKGROUNDCOMMON_RESOURCES	bbcr = bbc[backGroundCommonUid].resources[(int)teamID];

		//構造体にまとめ直して分かりやすく
		reference.scrollMapUID		= bbpr.overviewFieldPrefabs;

		// bbcr was picked by using the TeamID value as an index into resources, so each team gets
		// its own camera, tank and sky dome locators from the same common entry.
		reference.cameraLocatorUID	= bbcr.cameraLocator;
		reference.cameraAnimatorUID	= bbcr.cameraAnimator;
		reference.tankLocatorUID	= bbcr.tankLocator;

		reference.skyDomeLocatorUID	= bbcr.skyDomeLocator;
		reference.skyDomeUID		= bbpr.skyDome;

		//-------------------------------------------
		//要求
		if( 0 == backgroundParamUid ) {
			// The reference fields are already filled at this point, but nothing is queued and
			// scrollMapNum stays 0.
			return;
		}
		
		for( int i = 0; i < reference.scrollMapUID.Length; i++ ) {
			// The list ends at the first Nil. For example, [a, b, a, Nil, c] queues a and b,
			// ignores c, and sets scrollMapNum to 3, because duplicates are counted but requested
			// only once.
			if( ResourceLoader<FieldResourceEntity>.Nil == reference.scrollMapUID[i]) {
				//リソースが余っていたら（バグって同じリソースをロード
				//しない様に arrayの場合は終わりが暗黙の了解でわかるようにNilを入れておく）
				break;
			}
			if( !requests.ContainsKey( reference.scrollMapUID[i])) {
				requests.Add( reference.scrollMapUID[i], new ResourceOperation( typeof(GameObject)));
			}
			scrollMapNum = scrollMapNum + 1;
		}
		
		if( !requests.ContainsKey( reference.cameraLocatorUID)) {
			requests.Add( reference.cameraLocatorUID, new ResourceOperation( typeof( GameObject)));
		}
		
		if( !requests.ContainsKey( reference.cameraAnimatorUID)) {
			requests.Add( reference.cameraAnimatorUID, new ResourceOperation( typeof( RuntimeAnimatorController)));
		}
		
		if( !requests.ContainsKey( reference.tankLocatorUID)) {
			requests.Add( reference.tankLocatorUID, new ResourceOperation( typeof( GameObject)));
		}
		
		if( !requests.ContainsKey( reference.skyDomeLocatorUID)) {
			requests.Add( reference.skyDomeLocatorUID, new ResourceOperation( typeof( GameObject)));
		}
		
		if( !requests.ContainsKey( reference.skyDomeUID)) {
			requests.Add( reference.skyDomeUID, new ResourceOperation( typeof( GameObject)));
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// リソースの実体を渡します。
	/// 何かしら参照できる値ののインスタンスを作る必要がある場合はここに書く。
	/// </summary>
	/// <returns>リソース格納情報.</returns>
	public override FieldResourceEntity CreateEntity()
	{	//------------------------------------------------------------
		//要求したリソースをインスタンスする為のルーチン
		
	    // base.CreateEntityでやれることが今だとないのでスルー.
		
		// リソースの実体を渡す
		FieldResourceEntity entity = default(FieldResourceEntity);

        // ここで作ったものはBattleObjectListにretainされ、ライフスパンに寄って管理される
        ResourceOperation request = null;

		entity.scrollMapPrefabs = new GameObject[scrollMapNum];		//ウェーブ用スクロールマップ
		for( int i = 0; i < entity.scrollMapPrefabs.Length; i++) {
			// Index i lines up with scrollMapUID[i], so duplicated entries give the same prefab in
			// several slots. This reads reference.scrollMapUID, which Clear sets to null, so with
			// a nonzero count CreateEntity must run before Clear.
			entity.scrollMapPrefabs[i] = requests.TryGetValue( reference.scrollMapUID[i], out request)? request.GetEntity<GameObject>() : null;
		}

		entity.cameraLocatorPrefab			= requests.TryGetValue( reference.cameraLocatorUID, out request)?			request.GetEntity<GameObject>() : null;
		entity.cameraAnimatorController		= requests.TryGetValue( reference.cameraAnimatorUID, out request)?			request.GetEntity<RuntimeAnimatorController>() : null;
		entity.tankLocatorPrefab			= requests.TryGetValue( reference.tankLocatorUID, out request)?				request.GetEntity<GameObject>() : null;

		entity.skyDomeLocatorPrefab			= requests.TryGetValue( reference.skyDomeLocatorUID, out request)?			request.GetEntity<GameObject>() : null;
		entity.skyDomePrefab				= requests.TryGetValue( reference.skyDomeUID, out request)?					request.GetEntity<GameObject>() : null;
		
		return entity;
	}
	
	//------------------------------------------------------------
	/// <summary>
	/// 内部情報をクリアします
	/// </summary>
	protected override void Clear() {
		reference.scrollMapUID = null;
		reference.cameraLocatorUID = Nil;
		reference.cameraAnimatorUID = Nil;
		reference.tankLocatorUID = Nil;
		reference.skyDomeLocatorUID = Nil;
		reference.skyDomeUID = Nil;
	}
}
}
