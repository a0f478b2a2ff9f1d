// Stand-in for the DynamicBone asset (DynamicBone, DynamicBoneCollider, DynamicBoneColliderBase):
// holders that keep their settings; no bone is moved.
using System.Collections.Generic;
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
	public float m_UpdateRate = 60f;
	public List<DynamicBoneColliderBase> m_Colliders;
}

public class DynamicBoneColliderBase : MonoBehaviour
{
}

public class DynamicBoneCollider : DynamicBoneColliderBase
{
}
