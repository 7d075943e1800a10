using UnityEngine;

/// <summary>
/// Shows some network related info for the GameObject that's pointed at. Extend at will.
/// </summary>
/// <remarks>This component must be on the same GameObject as InputToEvent.</remarks>
[RequireComponent(typeof(InputToEvent))]
public class PointedAtGameObjectInfo : MonoBehaviour
{

    void OnGUI()
    {
        // Nothing is drawn while the pointer hits no object.
        if (InputToEvent.goPointedAt == null)
        {
            return;
        }

        PhotonView photonView = InputToEvent.goPointedAt.GetPhotonView();
        if (photonView != null)
        {
            // GUI y runs downward and mouse y upward, so y is flipped; the label sits 5 right of
            // and 15 above the cursor.
            GUI.Label(new Rect(Input.mousePosition.x + 5, Screen.height - Input.mousePosition.y - 15, 300, 30), string.Format("ViewID {0} InstID {1} Lvl {2} {3}", photonView.viewID, photonView.instantiationId, photonView.prefix, photonView.isSceneView ? "scene" : photonView.isMine ? "mine" : "remote"));
        }
    }
}
