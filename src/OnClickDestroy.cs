using UnityEngine;

/// <summary>
/// Destroys the GameObject.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class OnClickDestroy : Photon.MonoBehaviour
{
    /// <summary>
    /// Optional flag which allows Rpc to be used for destruction
    /// </summary>
    public bool DestroyByRpc;

    /// <summary>
    /// Sent to the client, when a GameObject gets picked (e.g. pointer hits collider) by a player
    /// </summary>
    void OnClick()
    {
        // destroy and inform others (optional) about this by RPC
        if (!this.DestroyByRpc)
        {
            // Objects created through PhotonNetwork.Instantiate are removed on all clients by this
            // call.
            PhotonNetwork.Destroy(this.gameObject);
        }
        else
        {
            // Buffered, so players joining later also run DestroyRpc.
            this.photonView.RPC("DestroyRpc", PhotonTargets.AllBuffered);
        }
    }


    [RPC]
    public void DestroyRpc()
    {
        GameObject.Destroy(this.gameObject);
        // Runs on every client and releases the manually allocated ID.
        PhotonNetwork.UnAllocateViewID(this.photonView.viewID);     // manual viewIDs have to be freed
    }
}
