/*
 * Loads two GameObject prefabs for an extra attack: the effect UI prefab and a field prefab.
 * SetLoadTargetsFromUid records both uids and queues them directly in requests. CreateEntity
 * returns them once loaded, with null for any uid that has no request entry.
 */
using UnityEngine;
using DBaccessor;

namespace Tiger.InGame
{
public class ExtraAttackResourceLoader : ResourceLoader<ExtraAttackResourceEntity> {

	private struct ExtraResourceReference {
		//演出ＵＩのprefabのUID.
		public uint				prefabUID;
		public uint				prefabFieldeUID;
	}
	ExtraResourceReference reference;

	public ExtraAttackResourceLoader() {
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// 仕様するリソースのUIDをセットします.
	/// </summary>
	/// <param name="prefabUID"> PrefabUID.</param>
	/// <param name="fieldeUID"> Fieldsrite Uid.</param>
	public void SetLoadTargetsFromUid(uint prefabUID, uint fieldeUID)
	{
		reference.prefabUID			= prefabUID;
		reference.prefabFieldeUID	= fieldeUID;

		// The ContainsKey checks keep Dictionary.Add from throwing when both uids are equal or the
		// call is repeated; in that case one shared request fills both entity fields.
		if( !requests.ContainsKey( reference.prefabUID))
		{
			requests.Add( reference.prefabUID, new ResourceOperation( typeof(GameObject)));
		}
		if( !requests.ContainsKey( reference.prefabFieldeUID)){
			requests.Add( reference.prefabFieldeUID, new ResourceOperation( typeof( GameObject)));
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// リソースの実体を渡します。
	/// 何かしら参照できる値ののインスタンスを作る必要がある場合はここに書く。
	/// </summary>
	/// <returns>リソース格納情報.</returns>
	public override ExtraAttackResourceEntity CreateEntity()
	{	//------------------------------------------------------------
		//要求したリソースをインスタンスする為のルーチン

	    // base.CreateEntityでやれることが今だとないのでスルー.

		// リソースの実体を渡す
		ExtraAttackResourceEntity entity;

        // ここで作ったものはBattleObjectListにretainされ、ライフスパンに寄って管理される
        ResourceOperation request = null;

		entity.prefabExtraAttack
			= requests.TryGetValue( reference.prefabUID, out request)?
				request.GetEntity<GameObject>() : null;

		entity.prefabFielde
			= requests.TryGetValue( reference.prefabFieldeUID, out request)?
				request.GetEntity<GameObject>() : null;

		return entity;
	}

	//------------------------------------------------------------
	/// <summary>
	/// 内部情報をクリアします
	/// </summary>
	protected override void Clear() {
		reference.prefabUID 		= Nil;
	}
}
}
