/*
 * Loads the resources for an extra-attack cut-in: one GameObject prefab plus card, card front and
 * card frame sprites. SetLoadTargetsFromUid records the four uids and queues each as a request
 * keyed by uid. CreateEntity reads the loaded assets back into an ExtraCutinResourceEntity,
 * leaving null where a uid has no request.
 */
using UnityEngine;
using DBaccessor;

namespace Tiger.InGame
{
public class ExtraCutinResourceLoader : ResourceLoader<ExtraCutinResourceEntity> {

	private struct ExtraCutinResourceReference {
		//演出ＵＩのprefabのUID.
		public uint				prefabUID;
		public uint				cardUID;
		public uint				cardFrontUID;
		public uint				cardFrameUID;
	}
	ExtraCutinResourceReference reference;

	public ExtraCutinResourceLoader() {
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// 仕様するリソースのUIDをセットします.
	/// </summary>
	/// <param name="uid"> PrefabUID.</param>
	/// <param name="cardUid"> Card sprite Uid.</param>
	/// <param name="cardFrontUid"> Card front sprite Uid.</param>
	/// <param name="frameUid"> Card frame sprite Uid.</param>
	public void SetLoadTargetsFromUid(uint uid, uint cardUid, uint cardFrontUid, uint frameUid)
	{
		reference.prefabUID		= uid;
		reference.cardUID		= cardUid;
		reference.cardFrontUID	= cardFrontUid;
		reference.cardFrameUID	= frameUid;

		// Each uid is queued only if absent, so equal uids share one request and repeated calls do
		// not make Dictionary.Add throw.
		if( !requests.ContainsKey( reference.prefabUID))
		{
			requests.Add( reference.prefabUID, new ResourceOperation( typeof(GameObject)));
		}
		if( !requests.ContainsKey( reference.cardUID)) {
			requests.Add( reference.cardUID, new ResourceOperation( typeof( Sprite)));
		}
		// The card front is optional and is queued only when ResourceFiles holds a record for its
		// uid.
		if( true == DB.Instance.ResourceFiles.HasUIDRecord(cardFrontUid) &&
		    !requests.ContainsKey( reference.cardFrontUID)) {
			requests.Add( reference.cardFrontUID, new ResourceOperation( typeof( Sprite)));
		}
		if( !requests.ContainsKey( reference.cardFrameUID)) {
			requests.Add( reference.cardFrameUID, new ResourceOperation( typeof( Sprite)));
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// リソースの実体を渡します。
	/// 何かしら参照できる値ののインスタンスを作る必要がある場合はここに書く。
	/// </summary>
	/// <returns>リソース格納情報.</returns>
	public override ExtraCutinResourceEntity CreateEntity()
	{	//------------------------------------------------------------
		//要求したリソースをインスタンスする為のルーチン

	    // base.CreateEntityでやれることが今だとないのでスルー.

		// リソースの実体を渡す
		ExtraCutinResourceEntity entity;

        // ここで作ったものはBattleObjectListにretainされ、ライフスパンに寄って管理される
        ResourceOperation request = null;

		entity.prefabExtraAttack
			= requests.TryGetValue( reference.prefabUID, out request)?
				request.GetEntity<GameObject>() : null;

		entity.card
			= requests.TryGetValue( reference.cardUID, out request)?
				request.GetEntity<Sprite>() : null;

		// The same ResourceFiles check is repeated here, so a card front without a record yields
		// null even if another field queued the same uid.
		entity.cardFront
			= ( true == DB.Instance.ResourceFiles.HasUIDRecord(reference.cardFrontUID) && 
				requests.TryGetValue( reference.cardFrontUID, out request))?
				request.GetEntity<Sprite>() : null;

		entity.cardFrame
			= requests.TryGetValue( reference.cardFrameUID, out request)?
				request.GetEntity<Sprite>() : null;

		return entity;
	}

	//------------------------------------------------------------
	/// <summary>
	/// 内部情報をクリアします
	/// </summary>
	protected override void Clear() {
		reference.prefabUID = Nil;
		reference.cardUID = Nil;
		reference.cardFrameUID = Nil;
	}
}
}
