/*
 * Pool interface that creates a GameObject from a string id, position and rotation, and destroys
 * one.
 */
using UnityEngine;

public interface IPunPrefabPool
{
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

    void Destroy(GameObject gameObject);
}
