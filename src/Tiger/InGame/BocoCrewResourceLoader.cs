/*
 * Builds the Boco crew mount for a tank. The chained setters record the lifespan and the Boco,
 * accessory and tank info uids. LoadAsync then runs LoadReady, which turns those uids into body
 * prefab, accessory prefab and animator resource uids and queues them. After loading, CreateEntity
 * instantiates the body, parents the accessory under its backpack locator and assigns the
 * animator. Everything depends on the tank's Boco attach locator name: without it all three
 * resource uids are zeroed and nothing is queued. The setters must run before LoadAsync, because
 * the uids are resolved only there.
 */
using UnityEngine;
using DBaccessor;

namespace Tiger.InGame
{
/// <summary>
/// Boco ( 搭乗用NPC) の リソースロード クラス
/// *  ＡＳＰ でロードしているものをさらにこっちでロードしている。
/// </summary>
public class BocoCrewResourceLoader : ResourceLoader<CrewResourceEntity> {
	//---------------------------------------------------------------------
	private struct CharacterCrewResourceReference {
		public BattleObjectLife lifespan;

		public uint		bocoInfoUid;
		public uint		accessoryUid;	//!< アクセサリーUID.
		public uint		tankInfoUid;	//!< 車体情報.

		public uint		bocoResourceUid;
		public uint		accessoryResourceUid;
		public uint		animatorResourceUid;
	}	

	/// <summary>
	/// Holds both the caller's input uids and the resource uids that LoadReady derives from them;
	/// CreateEntity later uses the derived uids as keys into requests.
	/// </summary>
	CharacterCrewResourceReference	reference;

	//---------------------------------------------------------------------
	public BocoCrewResourceLoader() {
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// カード作成物のライフスパンを設定します。
	/// </summary>
	/// <param name="lifespan">ライフスパン.</param>
	public BocoCrewResourceLoader SetLifeSpan( BattleObjectLife lifespan) {
		reference.lifespan = lifespan;
		return this;
	}

	/// <summary>
	/// Bocoモデルの情報UIDを設定します.
	/// </summary>
	/// <returns>The boco info UID.</returns>
	/// <param name="uid">UID.</param>
	public BocoCrewResourceLoader SetBocoInfoUid( uint uid) {
		reference.bocoInfoUid = uid;
		return this;
	}

	/// <summary>
	/// Bocoアクセサリーの情報UIDを設定します.
	/// </summary>
	/// <returns>The accessory UID.</returns>
	/// <param name="uid">UID.</param>
	public BocoCrewResourceLoader SetAccessoryUid( uint uid) {
		reference.accessoryUid = uid;
		return this;
	}

	/// <summary>
	/// 戦車情報UID を 設定します。
	/// </summary>
	/// <returns>The tank info uid.</returns>
	/// <param name="uid">UID.</param>
	public BocoCrewResourceLoader SetTankInfoUid(uint uid) {
		reference.tankInfoUid = uid;
		return this;
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// リソースロードを開始します。
	/// </summary>
	public override void LoadAsync()
	{
		// Only an unloaded loader resolves and queues resources; once loading has begun, further
		// calls return without touching the reference or requests.
		if(!IsUnload) {
			return;
		}

		// Must run before base.LoadAsync, since the requests it queues are what the base class
		// loads.
		LoadReady(); 	//ロード要求が必要なリソースのUIDを確定する.
		base.LoadAsync();
	}

	/// <summary>
	/// 要求するリソース情報を整理します。
	/// </summary>
	private void LoadReady()
	{
		string	tibName = DBaccessor.DB.Instance.TankInfo.bocoAttachLocatorName(reference.tankInfoUid);
		if( tibName.IsNullOrEmpty())
		{	
			//ＢＯＣＯロケータが無いので、そもそも構成できない
			reference.bocoResourceUid		= 0;
			reference.accessoryResourceUid	= 0;
			reference.animatorResourceUid	= 0;
			return;
		}

		//------------------------
		//Boco本体
		if( 0 != reference.bocoInfoUid)
		{
			reference.bocoResourceUid	= DBaccessor.DB.Instance.BocoInfo.bodyResource(reference.bocoInfoUid);
			// A Boco info with no body resource ends the method here, so neither the accessory nor
			// the animator is requested.
			if( 0 == reference.bocoResourceUid){
				return;
			}
			MightRequest<GameObject>(reference.bocoResourceUid);

			//------------------------
			//Bocoアクセサリ
			string	baiName = DBaccessor.DB.Instance.BocoInfo.backPackLocatorName(reference.bocoInfoUid);
			if( baiName.IsNullOrEmpty())
			{	//ＢＯＣＯアクセサリ情報に存在しないので、次へ．
				// Without a backpack locator on this Boco, the accessory given to SetAccessoryUid
				// is ignored.
				reference.accessoryResourceUid	= 0;
			}
			else if( 0 != reference.accessoryUid)
			{
				reference.accessoryResourceUid	= DBaccessor.DB.Instance.BocoAccessory.accessoryResource(reference.accessoryUid);
			}
			MightRequest<GameObject>(reference.accessoryResourceUid);
		}

		//------------------------
		//Boco Animator
		if( 0 != reference.tankInfoUid )
		{
			// The animator comes from the tank rather than the Boco info, and is requested
			// whenever a tank uid is set and the attach locator exists, even if no Boco info uid
			// was given.
			reference.animatorResourceUid	= DBaccessor.DB.Instance.TankInfo.bodyAnimation_forBoco( reference.tankInfoUid);
			MightRequest<RuntimeAnimatorController>(reference.animatorResourceUid);
		}
	}
	/// <summary>
	/// リソースの実体を渡します。
	/// 何かしら参照できる値ののインスタンスを作る必要がある場合はここに書く。
	/// </summary>
	/// <returns>リソース格納情報.</returns>
	public override CrewResourceEntity CreateEntity()
	{	//------------------------------------------------------------
		//要求したリソースをインスタンスする為のルーチン

	    // base.CreateEntityでやれることが今だとないのでスルー.

		// ここで作ったものはBattleObjectListにretainされ、ライフスパンに寄って管理される
        ResourceOperation request = null;

		//------------------------------------------------------------
		// Bocoアニメーションのインスタンス
		RuntimeAnimatorController	animator = requests.TryGetValue( reference.animatorResourceUid, out request) ? request.GetEntity<RuntimeAnimatorController>() : null;

		//------------------------------------------------------------
		//画面にインスタンスさせるためのもととなるプレファブ
		GameObject pfBoco = null;
		if( requests.TryGetValue( reference.bocoResourceUid, out request)) {
			pfBoco = request.GetEntity<GameObject>();
		}

		//アクセサリのプレファブ
		GameObject pfAcce = null;
		if( requests.TryGetValue( reference.accessoryResourceUid, out request)) {
			pfAcce = request.GetEntity<GameObject>();
		}

		// リソースの実体を渡す
		CrewResourceEntity entity;

		//------------------------------------------------------------
		if( null != pfBoco) {
			//------------------------------------------------------------
			//Boco本体
			GameObject goBoco;
			// The instance is created through BattleObjectList with the configured lifespan, so
			// its destruction follows that lifespan rather than this loader.
			goBoco = BattleObjectList.Instantiate(pfBoco, reference.lifespan);
			
			//------------------------------------------------------------
			//BOCOアクセサリ
			if( null != pfAcce) {
				string name = DBaccessor.DB.Instance.BocoInfo.backPackLocatorName(reference.bocoInfoUid);
				// Only the first object found under the locator name receives the accessory; with
				// no match the accessory prefab is never instantiated.
				GameObject[]	baiarray = goBoco.FindDeep(name);
				if( !baiarray.IsNullOrEmpty<GameObject>()) {	//カゴがあったら
					GameObject goAcce = BattleObjectList.Instantiate(pfAcce, reference.lifespan);
					// Passing false keeps the accessory prefab's local position, rotation and
					// scale relative to the locator instead of preserving its world placement.
					goAcce.transform.SetParent(baiarray[0].transform, false);
				}
			}
			
			//------------------------------------------------------------
			if( null != animator) {	//BOCOのＡＮＩＭＥファイルがないと簡易アニメーションしない
				//ちゃんと描画可能なものが用意されているかな？
				Animator anim = goBoco.GetComponent<Animator>();
				// If the Boco prefab has no Animator component, the loaded controller is not
				// applied anywhere.
				if( null != anim) {
					anim.runtimeAnimatorController = animator;
				}
			}

			entity.mountCharacter = new MountBoco( goBoco);

		}
		else {
			// When no body prefab is available, the entity carries no mount character, and the
			// accessory and animator are not used either.
			entity.mountCharacter = null;
		}
		return entity;
	}

	//------------------------------------------------------------
	/// <summary>
	/// 内部情報をクリアします
	/// </summary>
	protected override void Clear() {
		reference.lifespan			= BattleObjectLife.BattleEnd;
		reference.bocoInfoUid		= 0;
		reference.accessoryUid		= 0;
		reference.animatorResourceUid	= 0;

		//--
		reference.bocoResourceUid			= 0;
		reference.accessoryResourceUid		= 0;
		reference.animatorResourceUid		= 0;
	}
}

}
