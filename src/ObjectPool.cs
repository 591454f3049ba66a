using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clones of a prefab made once and reused; an inactive clone is free.
/// </summary>
public static class ObjectPool
{
    static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    /// <summary>
    /// Makes count clones of the prefab beside it.
    /// </summary>
    public static void CreatePool(GameObject prefab, int count)
    {
        List<GameObject> pool = new List<GameObject>();
        for (int i = 0; i < count; i++)
            pool.Add(Object.Instantiate(prefab, prefab.transform.parent));
        pools[prefab] = pool;
    }

    /// <summary>
    /// Activates and returns a free clone, or null when all are in use.
    /// </summary>
    public static GameObject Spawn(GameObject prefab)
    {
        GameObject obj = pools[prefab].Find(clone => !clone.activeSelf);
        if (obj != null)
            obj.SetActive(true);
        return obj;
    }

    public static void RecycleAll(GameObject prefab)
    {
        foreach (GameObject obj in pools[prefab])
            obj.SetActive(false);
    }
}
