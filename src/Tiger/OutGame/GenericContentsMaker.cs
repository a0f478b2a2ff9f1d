/*
 * Builds a pool of content instances under one parent and shows one per non-null data item, hiding
 * the rest. It clones the template only to cover a shortfall. Instances are found again by
 * searching the parent's children, inactive ones included, so hidden instances are reused rather
 * than recreated.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Tiger.OutGame {

/// <summary>
/// 複数のコンテンツを生成する.
/// </summary>
public class GenericContentsMaker< CONTENT, DATA > : MonoBehaviour where CONTENT: DuplicatableContent
{
	[SerializeField] private RectTransform _contentsParent; //!< コンテンツ配置場所
	[SerializeField] private CONTENT _contentTemp;

	public CONTENT[] GetContents( bool includeInactive = false )
	{
		return _contentsParent.GetComponentsInChildren< CONTENT >(includeInactive);
	}

	/// <summary>
	/// 必要なコンテンツを作成して設定に応じて activeに.
	/// </summary>
	/// <param name="dataList"></param>
	public void MakeAndSetActiveContents( DATA[] dataList )
	{
		// The pool never shrinks. With 5 existing contents and 3 data items, all 5 come back and
		// the last 2 are hidden.
		var _contents = MakeShortageContents(dataList.Length);
		SetActiveContents(ref _contents, dataList);
	}

	/// <summary>
	/// コンテンツを設定に応じて activeに.
	/// </summary>
	/// <param name="contents"></param>
	/// <param name="dataList"></param>
	private void SetActiveContents( ref CONTENT[] contents, DATA[] dataList )
	{
		int dataCount = dataList.Length;

		for ( int i = 0; i < contents.Length; ++i )
		{
			var content = contents[ i ];

			// A null data entry hides its own slot, but later entries keep their index, so slot i
			// always shows dataList[i] or nothing.
			if ( i < dataCount && content != null && dataList[ i ] != null )
			{
				content.SetActive( true, dataList[ i ] );
			}
			else
			{
				content.SetActive( false, "None" );
			}
		}
	}

	/// <summary>
	/// 足りないコンテンツを作成.
	/// </summary>
	/// <param name="count"></param>
	/// <returns></returns>
	private CONTENT[] MakeShortageContents( int count )
	{
		// Inactive children are included so contents hidden by an earlier call count toward the
		// total instead of being cloned again.
		List< CONTENT > allContentList = new List< CONTENT >(GetContents(true));

		if ( allContentList.Count >= count )
		{
			return allContentList.ToArray();
		}

		var shortage = count - allContentList.Count;

		for ( int i = 0; i < shortage; ++i )
		{
			var newContent = ( CONTENT )Object.Instantiate( _contentTemp, _contentsParent );

			allContentList.Add( newContent );
		}

		return allContentList.ToArray();
	}
}

} // namespace Tiger.OutGame
