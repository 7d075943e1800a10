/*
 * Projects runtime decals onto level geometry through the Edelweiss decal system. Start
 * instantiates the decal prefab and prepares the mesh and cutter. AddDecal builds a projector at a
 * hit point, adds the hit collider's mesh, cuts and offsets the decal geometry and pushes it to
 * the DS_Decals renderer. At most 20 projectors are kept, and the oldest is removed first.
 */
using UnityEngine;
using System.Collections.Generic;
using Edelweiss.DecalSystem;

public class RuntimeDecalSystem : MonoBehaviour {
	public GameObject decalSystemPrefab;
	/// <summary>
	/// Layer name compared with the hit collider's layer in AddDecal; hits on any other layer are
	/// ignored.
	/// </summary>
	public string affectLayer = "Map";
	
	private DS_Decals m_Decals;
	private Edelweiss.DecalSystem.DecalsMesh m_DecalsMesh;
	private Matrix4x4 m_WorldToDecalsMatrix;
	private Edelweiss.DecalSystem.DecalsMeshCutter m_DecalsMeshCutter;
	/// <summary>
	/// Ordered oldest first, which lets AddDecal drop index 0 once the cap is reached.
	/// </summary>
	private List <Edelweiss.DecalSystem.DecalProjector> m_DecalProjectors = new List<Edelweiss.DecalSystem.DecalProjector>();
	
	/// <summary>
	/// UV rectangle passed to new projectors; NextUVRectangleIndex cycles it, wrapping after the
	/// last rectangle (with 4 rectangles, 3 becomes 0).
	/// </summary>
	public int m_UvRectangleIndex;

	public float decalProjectorOffset = 0.5f;
    public Vector3 decalScale = new Vector3(0.2f, 2f, 0.2f);
    public float cullingAngle = 90.0f;
    public float meshOffset = 0.001f;
    
	//-------------------------------------
	void NextUVRectangleIndex()
    {
        m_UvRectangleIndex++;
        if (m_UvRectangleIndex >= m_Decals.uvRectangles.Length)
        {
            m_UvRectangleIndex = 0;
        }
	}

    //----------------------------------
	public void Start () {
        GameObject decalObj = (GameObject)Instantiate(decalSystemPrefab);
        m_Decals = decalObj.GetComponentInChildren<DS_Decals>();
        // If the prefab lacks DS_Decals the mesh and cutter stay unset.
        if (m_Decals == null)
        {
            Debug.LogError("Wrong decals prefab, doesn't containt DS_Decals");
        }
        else
        {
            m_DecalsMesh = new DecalsMesh(m_Decals);
            m_DecalsMeshCutter = new DecalsMeshCutter();
            m_WorldToDecalsMatrix = m_Decals.CachedTransform.worldToLocalMatrix;
        }
	}

    //---------------------------------------------
    public void AddDecal(Collider collider, Vector3 position, Vector3 forwardDirection, Vector3 upDirection)
    {
        if (collider.gameObject.layer != LayerMask.NameToLayer(affectLayer))
        {
            return;
        }

        // At 20 projectors the oldest is taken out of both the list and the decal mesh before the
        // new one is added.
        if (m_DecalProjectors.Count >= 20)
        {
            DecalProjector p = m_DecalProjectors[0];
            m_DecalProjectors.RemoveAt(0);
            m_DecalsMesh.RemoveProjector(p);
        }

        // The projector starts decalProjectorOffset units back from the hit point, against the
        // forward direction.
        Vector3 projectorPosition = position - decalProjectorOffset * forwardDirection;
        // The projector looks along upDirection with -forwardDirection as its up vector, then gets
        // a random yaw so repeated decals vary.
        Quaternion projectorRotation = Quaternion.LookRotation(upDirection, -forwardDirection);

        Quaternion randomRotation = Quaternion.Euler(0.0f, UnityEngine.Random.Range(0.0f, 360.0f), 0.0f);
        projectorRotation *= randomRotation;

        MeshCollider meshCollider = collider.transform.GetComponent<MeshCollider>();
        MeshFilter meshFilter = collider.transform.GetComponent<MeshFilter>();
        if (meshCollider != null || meshFilter != null)
        {
            Mesh decalMesh = null;
            // A MeshCollider's mesh is preferred; the MeshFilter's mesh is used only when no
            // MeshCollider is present.
            if (meshCollider != null)
            {
                decalMesh = meshCollider.sharedMesh;
            }
            else if (meshFilter != null)
            {
                decalMesh = meshFilter.sharedMesh;
            }

            if (decalMesh != null)
            {
                // The offset is randomised between meshOffset and twice meshOffset, so overlapping
                // decals sit at slightly different depths.
                DecalProjector projector = new DecalProjector(projectorPosition, projectorRotation, decalScale, cullingAngle, meshOffset + UnityEngine.Random.Range(0.0f, meshOffset), m_UvRectangleIndex, m_UvRectangleIndex);
                m_DecalProjectors.Add(projector);
                m_DecalsMesh.AddProjector(projector);

                Matrix4x4 worldToLocal = collider.transform.worldToLocalMatrix;

                Matrix4x4 localToWorld = collider.transform.localToWorldMatrix;

                // The collider's matrices map the mesh between its local space and world space for
                // projection.
                m_DecalsMesh.Add(decalMesh, worldToLocal, localToWorld);

                // Cutting must come before the vertex offset and the renderer update, which work
                // on the cut result.
                m_DecalsMeshCutter.CutDecalsPlanes(m_DecalsMesh);
                m_DecalsMesh.OffsetActiveProjectorVertices();
                m_Decals.UpdateDecalsMeshes(m_DecalsMesh);
            }
        }
    }
}
