/*
 * Recycles GameObjects made from one prefab so effects need not be instantiated and destroyed each
 * time. Indices 0..nextItem of the list hold the objects in use and the rest are free. Fetch takes
 * the next free slot and grows the list by one when none is left. Release swaps the returned
 * object into the last used slot and shrinks the range. Objects get OnReserveInPool when parked
 * and OnFetchFromPool when handed out.
 */
using UnityEngine;
using System.Collections.Generic;

public class FastPool{

    /// <summary>
    /// Index of the last object in use; -1 means nothing is fetched.
    /// </summary>
    private int nextItem = -1;
    private List<GameObject> pool;
    private GameObject prefab;
    private Transform mParentTransform;

    //-----------------------------------
    public FastPool(int capacity, GameObject prefab, Transform parentTransform){
        pool = new List<GameObject>();
        mParentTransform = parentTransform;

        for(int i = 0; i < capacity; i ++){
            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            go.transform.parent = mParentTransform;

            pool.Add(go);
        }

        // The message goes out only after all instances exist and are parented; capacity 0 leaves
        // the pool empty until the first Fetch.
        for (int i = 0; i < capacity; i ++) {
            pool[i].SendMessage("OnReserveInPool", SendMessageOptions.DontRequireReceiver);
        }

        this.prefab = prefab;
    }

    //------------------------------------
    public GameObject Fetch(){
        nextItem ++;
        // Growth happens only when every slot is in use; for example, with capacity 10 the
        // eleventh Fetch creates the eleventh instance.
        if(nextItem == pool.Count){
            pool.Add(GameObject.Instantiate(prefab) as GameObject);
            pool[pool.Count-1].transform.parent = mParentTransform;
            pool[pool.Count-1].SendMessage("OnReserveInPool", SendMessageOptions.DontRequireReceiver);
        }
        pool[nextItem].SetActive(true);
        pool[nextItem].SendMessage("OnFetchFromPool", SendMessageOptions.DontRequireReceiver);
        return pool[nextItem];
    }

    //-----------------------------------------------
    public void Release(GameObject instance){
        // Swapping keeps in-use objects contiguous: with A and B fetched (nextItem 1), releasing A
        // puts B at 0 and A at 1, and nextItem becomes 0, so A is the next one fetched.
        int index = pool.IndexOf(instance);
        if (index >= 0 && nextItem >= 0) {
            pool[index] = pool[nextItem];
        }
        pool[nextItem] = instance;
        nextItem --;
        instance.transform.parent = mParentTransform;
		instance.SendMessage("OnReserveInPool", SendMessageOptions.DontRequireReceiver);
    }
}
