using UnityEngine;

// Sets one component of a transform's position or rotation, keeping the others.
public static class TBtransform {
	public static void SetLocalPositionX(Transform t, float x) {
		Vector3 p = t.localPosition;
		p.x = x;
		t.localPosition = p;
	}

	public static void SetRotationY(Transform t, float y) {
		Vector3 e = t.eulerAngles;
		e.y = y;
		t.eulerAngles = e;
	}

	public static void SetRotationZ(Transform t, float z) {
		Vector3 e = t.eulerAngles;
		e.z = z;
		t.eulerAngles = e;
	}

	public static void SetRotationXYZ(Transform t, float x, float y, float z) {
		t.eulerAngles = new Vector3(x, y, z);
	}
}
