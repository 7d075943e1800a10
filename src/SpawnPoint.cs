/*
 * Draws a half-transparent blue 1x2x1 box gizmo here in the editor.
 */
using UnityEngine;

class SpawnPoint:MonoBehaviour{
	void OnDrawGizmos()
	{
		Gizmos.color=new Color(0,0,1,.5f);
		Gizmos.DrawCube(transform.position, Vector3.one+Vector3.up*1);
	}
}
