using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses inactive copies of a prefab before instantiating new ones.
/// </summary>
public class Pool : MonoBehaviour
{
    public static Pool pool;

    Dictionary<GameObject, List<GameObject>> instances = new Dictionary<GameObject, List<GameObject>>();

    void Awake()
    {
        pool = this;
    }

    // The object comes back active.
    public GameObject GetGameObject(GameObject prefab)
    {
        List<GameObject> list;
        if (!instances.TryGetValue(prefab, out list))
        {
            list = new List<GameObject>();
            instances.Add(prefab, list);
        }
        GameObject obj = list.Find(o => !o.activeSelf);
        if (obj == null)
        {
            obj = Instantiate(prefab);
            list.Add(obj);
        }
        obj.SetActive(true);
        return obj;
    }
}
