/*
 * Declares a pool that creates objects from a prefab id at a position and rotation, and takes them
 * back to destroy.
 */
using UnityEngine;

public interface IPunPrefabPool
{
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    void Destroy(GameObject gameObject);
}
