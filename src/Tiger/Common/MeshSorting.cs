/*
 * Every frame, this sets the sortingOrder of the renderers found under this object from its depth
 * in the camera's view space. The renderers in the two offset arrays are drawn one step above the
 * rest. The camera is chosen once, in Start.
 */
using UnityEngine;

namespace Tiger.Common
{
	/// <summary>
	/// メッシュの自動ソート
	/// </summary>
	public class MeshSorting : MonoBehaviour
	{
		[SerializeField]
		public MeshRenderer[] _offsetMeshs;
		[SerializeField]
		public SkinnedMeshRenderer[] _offsetSkinMeshs;
		MeshRenderer[] _meshs;
		SkinnedMeshRenderer[] _skinMeshs;
		[SerializeField]
		int _order;
		Camera _camera;

		void Start()
		{
			// These are collected once, so renderers added later are never sorted.
			_meshs = GetComponentsInChildren<MeshRenderer>();
			_skinMeshs = GetComponentsInChildren<SkinnedMeshRenderer>();
			// Fallback order: the main camera, then the current camera, then the first active
			// camera. If none is found, Update does nothing.
			if (_camera == null) _camera = Camera.main;
			if (_camera == null) _camera = Camera.current;
			if (_camera == null) _camera = Camera.allCamerasCount > 0 ? Camera.allCameras[0] : null;
		}

		void Update()
		{
			if (_camera == null) return;

			// View space looks down negative z, so objects farther away get a lower order. For
			// example, z = -2.5 gives 100000 + (int)(-25000) = 75000, and the offset meshes get
			// 75001. Offset renderers that are also children get overwritten by the later loops,
			// so the loop order matters.
			_order = 100000 + (int) (_camera.worldToCameraMatrix.MultiplyPoint(transform.position).z * 10000);

			foreach (var m in _meshs) {
				m.sortingOrder = _order;
			}

			foreach (var m in _skinMeshs) {
				m.sortingOrder = _order;
			}

			foreach (var m in _offsetMeshs) {
				m.sortingOrder = _order + 1;
			}

			foreach (var m in _offsetSkinMeshs) {
				m.sortingOrder = _order + 1;
			}
		}
	}
}
