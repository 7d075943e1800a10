/*
 * Moves a networked projectile. It starts at the shooter's PhotonView position and flies straight.
 * Once a hit player or hit point is assigned, it homes on that target and destroys itself within
 * one unit of it, or when lifeTime runs out. Only the owning client checks collisions, and it
 * reports the first valid one through an RPC on the shooter's view.
 */
using UnityEngine;

class FreezeBullet : MonoBehaviour
{
    public int fromPlayer;
    public Vector3 direction;
    public bool isMine;
    public GameObject hitPlayer;
    public Vector3 hitPoint;
    public bool hitted;
    public float lifeTime = 5f;
    public int speed = 190;
    public float mHitTimeout = 0.5f;
    
    public void Start()
    {
        transform.position = PhotonView.Find(fromPlayer).transform.position;
        direction.Normalize();
    }

    public void Update()
    {
        lifeTime -= Time.deltaTime;
        // A hitPoint exactly at the origin counts as no hit point, so the bullet keeps flying
        // straight.
        if (hitPlayer==null && hitPoint==Vector3.zero)
        {
            transform.position+=direction*speed*Time.deltaTime;        
        }
        else
        {
            Vector3 targetPoint = hitPlayer==null
                ? hitPoint
                : hitPlayer.transform.position;
            transform.position += 
                (targetPoint-transform.position).normalized*speed*Time.deltaTime;
            if ((targetPoint-transform.position).magnitude < 1f)
                Destroy(gameObject);
        }
        if (lifeTime < 0)
            Destroy(gameObject);
    }

    public void OnTriggerEnter(Collider otherCollider)
    {
        // Only the owner reports, and only once. Touching the shooter's own player neither reports
        // nor sets hitted.
        if (isMine && !hitted)
        {
            if (otherCollider.gameObject.tag=="Player")
            {
                if (otherCollider.gameObject.GetPhotonView().viewID!=fromPlayer)
                {   
                    PhotonView.Find(fromPlayer).RPC("OnAlternateHitPlayer", PhotonTargets.All, otherCollider.gameObject.GetPhotonView().viewID, name);
                    hitted = true;
                }
            }
            else
            {
                hitted = true;
                PhotonView.Find(fromPlayer).RPC("OnAlternateHitPoint", PhotonTargets.All, transform.position, name);
            }
        }
    }
    
    public void HitPlayer(GameObject player)
    {
        hitPlayer = player;
    }
    
    public void HitPoint(Vector3 point)
    {
        hitPoint = point;
    }
}
