/*
 * Sliding gate run by a four-state machine that only the owning client advances in FixedUpdate.
 * Other clients ease toward the position, rotation and state streamed through
 * OnPhotonSerializeView. RPC_Open starts or reverses the opening. The gate then rests open for
 * timeout seconds and slides back over time seconds.
 */
using UnityEngine;

class Gate : Photon.MonoBehaviour
{

    public enum eState
    {
        state_closed,
        state_opening,
        state_opened,
        state_closing
    }

    public Vector3 openPosition;

    public float time = 2.0f;
    public float timeout = 10.0f;

    private Vector3 mOriginalPosition;
    float mTime;
    float mTimeout;
    
    public eState state;



    // Values that will be synchronized across the network.
    Vector3 correctPos = Vector3.zero;
    Quaternion correctRot = Quaternion.identity;

    public void Awake()
    {
        mOriginalPosition = transform.position;
        // openPosition is entered as an offset and becomes an absolute world position here: an
        // origin of (10,0,0) plus (0,5,0) gives a target of (10,5,0).
        openPosition = mOriginalPosition + openPosition;
    }

    public void Update()
    {
        if (!photonView.isMine)
        {
            // Moving about 5×deltaTime of the remaining gap each frame smooths remote gates
            // between network updates instead of snapping them.
            transform.position = Vector3.Lerp(transform.position, this.correctPos, Time.deltaTime * 5);
            transform.rotation = Quaternion.Lerp(transform.rotation, this.correctRot, Time.deltaTime * 5);
        }
    }

    public void FixedUpdate()
    {
        if (photonView.isMine)
        {
            switch(state)
            {
                case eState.state_opening:
                    mTime += Time.deltaTime;
                    if(mTime < time)
                    {
                        // mTime/time runs from 0 to 1: with time 2 and mTime 0.5 the gate is a
                        // quarter of the way open.
                        transform.position = Vector3.Lerp(mOriginalPosition, openPosition, mTime/time);
                    }
                    else
                    {
                        transform.position = openPosition;
                        state = eState.state_opened;
                        // Starts the dwell countdown that the state_opened case consumes.
                        mTimeout = timeout;
                    }
                break;
                case eState.state_closing:
                    mTime += Time.deltaTime;
                    if(mTime < time)
                    {
                        transform.position = Vector3.Lerp(openPosition, mOriginalPosition, mTime/time);
                    }
                    else
                    {
                        transform.position= mOriginalPosition;
                        state = eState.state_closed;
                    }
                break;
                case eState.state_opened:
                    mTimeout -= Time.deltaTime;
                    if(mTimeout <= 0)
                    {
                        state = eState.state_closing;
                        // Resets the progress clock so the closing lerp starts from openPosition.
                        mTime = 0;
                    }
                break;
            }
        }
    }

    public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // MasterClient
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
            stream.SendNext(state);
        }
        else
        {
            // not MasterClient
            correctPos = (Vector3)stream.ReceiveNext();
            // Reads follow the same order as the writes above: position, rotation, then state.
            correctRot = (Quaternion)stream.ReceiveNext();
            state = (eState)(int)stream.ReceiveNext();
        }
    }

    [RPC]
    public void RPC_Open()
    {
        // Only the owner changes state; other clients receive the RPC too but get the result
        // through the stream.
        if (photonView.isMine)
        {
            if(state == eState.state_closed || state == eState.state_closing)
            {
                // Reversing a closing gate mirrors its progress so it reopens from where it is.
                // With time 2 and 0.5 s of closing elapsed, mTime becomes 1.5, which is the same
                // three-quarters-open point on the opening lerp.
                mTime = state == eState.state_closing ? time - mTime : 0;
                state = eState.state_opening;
            }
        }
    }
}
