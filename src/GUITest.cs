/*
 * Draws a fixed 160x25 box labelled "Leading player: " at the centre of the screen, in edit mode
 * too.
 */
using System.Runtime;
using UnityEngine;

[ExecuteInEditMode]
class GUITest : MonoBehaviour
{
	public GUISkin skin;

	public void Awake()
	{
		
	}


	public void OnGUI()
	{
		GUI.skin = skin;

		var rect = new Rect(Screen.width / 2 - 80, Screen.height / 2 - 10, 160, 25);
		GUI.Box(rect, "Leading player: ");
	}
}
