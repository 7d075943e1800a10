/*
 * Creates the shared effect pools when the component wakes, each keyed by a string name and
 * holding 10 instances of a prefab loaded from Resources under Players. Every pooled object is
 * parented to this component's transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour {

    public Dictionary<string, FastPool> pools = new Dictionary<string, FastPool>();

    //-----------------------------------------
    private void Awake(){
        // Dictionary.Add throws on a repeated key, so a second Awake on the same component would
        // fail.
        pools.Add("EXPLOSION", new FastPool(10, Resources.Load("Players/Explosion") as GameObject, transform));
        pools.Add("PICKUP_YELLOW", new FastPool(10, Resources.Load("Players/PickupEffect") as GameObject, transform));
        pools.Add("SHOOT_SPARKLES", new FastPool(10, Resources.Load("Players/ShootSparkles") as GameObject, transform));
        pools.Add("BLOOD_SPARKLES", new FastPool(10, Resources.Load("Players/BloodSparkles") as GameObject, transform));
        pools.Add("BODY_SPLASH", new FastPool(10, Resources.Load("Players/BodySplash") as GameObject, transform));
    }
}
