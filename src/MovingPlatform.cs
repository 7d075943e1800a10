/*
 * Platform that the owning client moves along WayPoints in a loop, pausing at each point, while
 * other clients ease toward the streamed position. Players entering the trigger are collected in
 * mCharacters. Every displacement applied to the platform is applied to them too, so riders are
 * carried on the owner and on remote clients. Trigger events can also arrive from child
 * MovingPlatformTrigger objects, which forward them here.
 */
using UnityEngine;
using System.Collections.Generic;

class MovingPlatform : Photon.MonoBehaviour
{
    public Vector3[] WayPoints;
    public int currentWayPoint;
    public float speed = 10.0f;
    /// <summary>
    /// Wait before the first move and after reaching each waypoint, refilled from mMaxTimeout.
    /// </summary>
    private float mTimeout = 2.0f;
    private float mMaxTimeout = 2.0f;
    /// <summary>
    /// Riders currently inside the trigger; destroyed ones are pruned at the start of each
    /// FixedUpdate.
    /// </summary>
    private List<CharacterController> mCharacters = new List<CharacterController>();

    // Values that will be synchronized across the network.
    Vector3 correctPos = Vector3.zero;
    Quaternion correctRot = Quaternion.identity;

    public void OnTriggerEnter(Collider collider)
    {
        if (collider.transform.GetComponent<PhotonView>() != null && collider.transform.GetComponent<PhotonView>().isMine)
        {
            Debug.Log("OnTriggerEnter in platform");
        }
        if (collider.transform.tag == "Player" && collider.transform.GetComponent<CharacterController>() != null)
        {
            mCharacters.Add(collider.transform.GetComponent<CharacterController>());
        }
    }

    public void OnTriggerExit(Collider collider)
    {
        if (collider.transform.GetComponent<PhotonView>() != null && collider.transform.GetComponent<PhotonView>().isMine)
        {
            Debug.Log("OnTriggerExit in platform");
        }
        if (collider.transform.tag == "Player" && collider.transform.GetComponent<CharacterController>() != null)
        {
            mCharacters.Remove(collider.transform.GetComponent<CharacterController>());
        }
    }

    public void Awake()
    {
        // Starts on the configured waypoint, so currentWayPoint must be a valid index into
        // WayPoints.
        transform.position = WayPoints[currentWayPoint];
    }

    public void Update()
    {
        
    }

    public void FixedUpdate()
    {
        // Unity's overloaded == treats destroyed components as null, so riders destroyed while
        // aboard are dropped before anything moves them.
        mCharacters.RemoveAll(c => c == null);
        if (photonView.isMine)
        {
            if (mTimeout > 0)
            {
                mTimeout -= Time.deltaTime;
            }
            else
            {
                Move();
            }
        }


        if (!photonView.isMine)
        {

            // Only the position step is computed here, so the identical delta can be applied to
            // riders and platform alike.
            Vector3 newPos = Vector3.Lerp(transform.position, this.correctPos, Time.deltaTime * 5);
            Vector3 delta = newPos - transform.position;
            foreach (CharacterController controller in mCharacters)
            {
                controller.transform.position += delta;
            }
            // Riders and platform move by the same delta and keep their relative placement: a 0.2
            // step up lifts each rider by 0.2 as well.
            transform.position += delta;
            transform.rotation = Quaternion.Lerp(transform.rotation, this.correctRot, Time.deltaTime * 5);
        }
    }
   
    public void Move()
    {
        Vector3 delta = WayPoints[currentWayPoint] - transform.position;

        // Being within 1 unit counts as arrival. The platform then pauses and targets the next
        // waypoint, wrapping from the last back to index 0.
        if(delta.magnitude < 1.0f)
        {
            mTimeout = mMaxTimeout;
            ++currentWayPoint;
            if(currentWayPoint >= WayPoints.Length)
            {
                currentWayPoint = 0;
            }
        }
        else
        {
            // The step is speed × deltaTime toward the current waypoint: 10 × 0.02 gives 0.2 units
            // per fixed step.
            Vector3 direction = delta.normalized * speed * Time.deltaTime;
            transform.position += direction;
            foreach (CharacterController controller in mCharacters)
            {
                controller.transform.position += direction;
            }
        }
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        for (int i = 0; i < WayPoints.Length; ++i)
        {
            // Each waypoint gets a sphere and a line to its predecessor; the closing segment from
            // the last point back to the first is not drawn.
            Gizmos.DrawSphere(WayPoints[i], 1.0f);
            if (i > 0)
            {
                Gizmos.DrawLine(WayPoints[i-1], WayPoints[i]);
            }
        }
    }

    /// <summary>
    /// The owner writes position then rotation; other clients read them in the same order into
    /// correctPos and correctRot, which FixedUpdate consumes.
    /// </summary>
    public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // MasterClient
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }
        else
        {
            // not MasterClient
            correctPos = (Vector3)stream.ReceiveNext();
            correctRot = (Quaternion)stream.ReceiveNext();
        }
    }
}
