using UnityEngine;

// Sets one component of a transform's position or rotation, keeping the others; callable as
// TBtransform.SetRotationZ(t, z) or t.SetRotationZ(z).
public static class TBtransform {
	public static void SetLocalPositionX(this Transform t, float x) {
		Vector3 p = t.localPosition;
		p.x = x;
		t.localPosition = p;
	}

	public static void SetPositionXYZ(this Transform t, float x, float y, float z) {
		t.position = new Vector3(x, y, z);
	}

	public static void SetLocalPositionXYZ(this Transform t, float x, float y, float z) {
		t.localPosition = new Vector3(x, y, z);
	}

	public static void SetRotationY(this Transform t, float y) {
		Vector3 e = t.eulerAngles;
		e.y = y;
		t.eulerAngles = e;
	}

	public static void SetRotationZ(this Transform t, float z) {
		Vector3 e = t.eulerAngles;
		e.z = z;
		t.eulerAngles = e;
	}

	public static void SetRotationXYZ(this Transform t, float x, float y, float z) {
		t.eulerAngles = new Vector3(x, y, z);
	}

	// Every object below this one, as GameObjectExtensions.GetChildren gives them for a GameObject.
	public static GameObject[] GetChildren(this Transform t, bool includeInactive = false) {
		return t.gameObject.GetChildren(includeInactive);
	}

	public static bool GetActive(this GameObject go) {
		return go.activeSelf;
	}
}
