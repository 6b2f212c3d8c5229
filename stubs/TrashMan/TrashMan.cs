// Stand-in for the TrashMan pooling plugin: spawn takes an inactive copy of a prefab from its pool
// (or clones a new one) and activates it; despawn deactivates an object and returns it to its pool.
using System.Collections.Generic;
using UnityEngine;

public static class TrashMan
{
    private static readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

    public static GameObject spawn(GameObject prefab)
    {
        GameObject instance = null;
        if (pools.TryGetValue(prefab, out var pool))
        {
            while (pool.Count > 0 && instance == null)
                instance = pool.Pop();
        }
        if (instance == null)
        {
            instance = Object.Instantiate(prefab);
            prefabOf[instance] = prefab;
        }
        instance.transform.SetParent(null, false);
        instance.SetActive(true);
        return instance;
    }

    public static GameObject spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        var instance = spawn(prefab);
        instance.transform.position = position;
        instance.transform.rotation = rotation;
        return instance;
    }

    public static void despawn(GameObject instance)
    {
        if (instance == null || !prefabOf.TryGetValue(instance, out var prefab))
        {
            Object.Destroy(instance);
            return;
        }
        instance.SetActive(false);
        instance.transform.SetParent(null, false);
        if (!pools.TryGetValue(prefab, out var pool))
            pools[prefab] = pool = new Stack<GameObject>();
        if (!pool.Contains(instance))
            pool.Push(instance);
    }
}
