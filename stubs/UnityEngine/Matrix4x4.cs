// Stand-in for UnityEngine.Matrix4x4: an affine transform of points, as the camera's view matrix.
namespace UnityEngine
{
	public struct Matrix4x4
	{
		// Columns: the images of the x, y and z axes, and the translation.
		Vector3 c0, c1, c2, c3;

		internal Matrix4x4(Vector3 c0, Vector3 c1, Vector3 c2, Vector3 c3)
		{
			this.c0 = c0; this.c1 = c1; this.c2 = c2; this.c3 = c3;
		}

		public Vector3 MultiplyPoint(Vector3 p)
		{
			return c0 * p.x + c1 * p.y + c2 * p.z + c3;
		}
	}
}
