/*
 * Extension helpers that walk a GameObject's hierarchy through its Transforms. They collect
 * descendants, or objects with a given name, destroy a whole subtree, and build a name plus
 * instance ID label for logs.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public static class GameObjectExtensions
{
	public static GameObject[] GetChildren(this GameObject self, bool includeInactive = false)
	{
		// GetComponentsInChildren returns the object itself along with descendants at every depth,
		// so this filter leaves only the descendants.
		return self.GetComponentsInChildren<Transform>(includeInactive).Where( c => c != self.transform)
							   .Select( c => c.gameObject ).ToArray();
	}
	public static void DestroyObjectTree( GameObject root )
	{
		for( int i = 0 ; i < root.gameObject.transform.childCount; ++i )
		{
			DestroyObjectTree( root.gameObject.transform.GetChild( i ).gameObject );
		}
		UnityEngine.GameObject.Destroy( root);
	}
	public static GameObject[] FindDeep(this GameObject self, string name, bool includeInactive = false)
	{
		return self.GetComponentsInChildren<Transform>(includeInactive).Where( c => c.name == name)
							   .Select( c => c.gameObject ).ToArray();
	}
	public static string GetTemplateIdentifierStringForLog(this GameObject self)
	{
		return string.Format("GameObject:{0}(InstanceID:{1})", self.name, self.GetInstanceID());
	}
}
