/*
 * Keeps a list of prefab clones, built inactive in Start, and hands out the first clone that is
 * not active in the hierarchy. The returned object is not activated here. Awake stores the
 * instance in the static field so other scripts can reach the pool; that field holds whichever
 * instance woke last.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{

    public static ObjectPool current;
    public GameObject prefab;
    public List<GameObject> pooledObjects;
    public int pooledAmount = 50;
    public bool willGrow = true;
   
    void Awake()
    {
	current=this;
    }

    // Use this for initialization
    void Start ()
    {
        pooledObjects = new List<GameObject>();

        for (int i=0; i <pooledAmount; i++)
        {
            GameObject clone = Instantiate(prefab);
            clone.SetActive(false);
            pooledObjects.Add(clone);
        }
    }

    public GameObject GetObject()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            // A destroyed entry compares equal to null; a new clone takes its slot and is returned,
            // even when willGrow is false.
            if (pooledObjects[i] == null)
            {
                GameObject clone = Instantiate(prefab);
                pooledObjects[i] = clone;
                return clone;
            }
            // An entry counts as free until something activates it, so two calls made before
            // activation return the same object.
            if (!pooledObjects[i].activeInHierarchy)
                return pooledObjects[i];
            else
                continue;
        }
        if (willGrow)
        {
            GameObject clone = Instantiate(prefab);
            pooledObjects.Add(clone);
            return clone;
        }
        // Null is returned only when willGrow is false and every entry is active.
        return null;
    }
}
