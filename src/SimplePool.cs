using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps despawned clones inactive and hands them out again instead of instantiating new ones.
/// </summary>
public static class SimplePool
{
    static Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
    static Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

    public static void Preload(GameObject prefab, int qty)
    {
        GameObject[] clones = new GameObject[qty];
        for (int i = 0; i < qty; i++)
        {
            clones[i] = Spawn(prefab, Vector3.zero, Quaternion.identity);
        }
        foreach (GameObject go in clones)
        {
            Despawn(go);
        }
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        Stack<GameObject> pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new Stack<GameObject>();
            pools[prefab] = pool;
        }
        while (pool.Count > 0)
        {
            GameObject go = pool.Pop();
            // Clones destroyed with their scene are dropped.
            if (go != null)
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
                go.SetActive(true);
                return go;
            }
        }
        GameObject clone = Object.Instantiate(prefab, position, rotation);
        prefabOf[clone] = prefab;
        return clone;
    }

    /// <summary>
    /// An object that did not come from the pool is destroyed.
    /// </summary>
    public static void Despawn(GameObject go)
    {
        GameObject prefab;
        if (prefabOf.TryGetValue(go, out prefab))
        {
            go.SetActive(false);
            pools[prefab].Push(go);
        }
        else
        {
            Object.Destroy(go);
        }
    }
}
