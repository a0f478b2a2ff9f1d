/*
 * Base for repeated UI content: toggles its GameObject and renames it after the given object's
 * text.
 */
using UnityEngine;

namespace Tiger.OutGame {

/// <summary>
/// 複数作るコンテンツの基底クラス.
/// </summary>
public abstract class DuplicatableContent : MonoBehaviour
{
	public void SetActive(bool isActive, object obj)
	{
		gameObject.SetActive(isActive);
		gameObject.name = obj.ToString();
	}
}

} // namespace Tiger.OutGame
