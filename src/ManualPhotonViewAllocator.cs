using UnityEngine;

/// <summary>
/// This utility allows you to allocate new ViewIDs on your own and instantiate objects with that ViewID.
/// </summary>
/// <remarks>
/// The ViewID must be sent to other players as it needs to exist on all clients!
/// </remarks>
[RequireComponent(typeof(PhotonView))]
public class ManualPhotonViewAllocator : MonoBehaviour
{
    public GameObject Prefab;

    public void AllocateManualPhotonView()
    {
        PhotonView photonView = this.gameObject.GetPhotonView();
        if (photonView == null)
        {
            Debug.LogError("Can't do manual instantiation without PhotonView component.");
            return;
        }

        // The new ID travels as the RPC argument, so every client gives its own copy of the prefab
        // the same viewID.
        int manualId = PhotonNetwork.AllocateViewID();
        // AllBuffered also replays the call for players who join later, so they create the object
        // too.
        photonView.RPC("InstantiateRpc", PhotonTargets.AllBuffered, manualId);
    }

    [RPC]
    public void InstantiateRpc(int viewID)
    {
        // Each client spawns its copy 5 units above the last input hit position.
        GameObject go = GameObject.Instantiate(this.Prefab, InputToEvent.inputHitPos + new Vector3(0, 5f, 0), Quaternion.identity) as GameObject;

        PhotonView view = go.GetPhotonView();
        view.viewID = viewID; // this sets the manual view id

        OnClickDestroy instComp = go.GetComponent<OnClickDestroy>();
        instComp.DestroyByRpc = true;       // since this instance was created manual, it also needs to be destroyed manual
    }
}
