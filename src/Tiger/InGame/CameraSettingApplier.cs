using UnityEngine;

namespace Tiger.InGame
{
	// The field's camera locator: the team camera is hung under it.
	public class CameraSettingApplier : MonoBehaviour
	{
		public void Attach(Camera camera, bool isFixTranform)
		{
			if (null == camera)
			{
				return;
			}
			camera.transform.SetParent(transform);
			if (isFixTranform)
			{
				camera.transform.localPosition = Vector3.zero;
				camera.transform.localRotation = Quaternion.identity;
			}
		}
	}
}
