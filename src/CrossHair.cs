/*
 * Draws a texture at the centre of the screen on each GUI pass, and works out its rectangle again
 * every frame.
 */
using UnityEngine;

public class CrossHair : MonoBehaviour 
{
	public Rect position;
	
	public Texture2D crossHairTexture;
	
	void Update () 
	{
		// Integer division centres the texture: a 1920x1080 screen and a 32x32 texture put the
		// corner at (944, 524).
		position = new Rect((Screen.width - crossHairTexture.width)/2,
			(Screen.height - crossHairTexture.height)/2,
			crossHairTexture.width,
			crossHairTexture.height);

	}

	void OnGUI()
	{
		GUI.DrawTexture(position, crossHairTexture);
	}

}
