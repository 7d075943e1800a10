/*
 * Runs an in-game text console drawn with Unity's immediate-mode GUI. The backtick key toggles it,
 * and Enter submits the typed line. Each submission adds an echo of the line and a reply to the
 * message log, which is shown in a scroll view. The reply comes from looking up a scene object
 * named by the first word of the command.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class ConsoleService : MonoBehaviour {

	bool isFocus = false;

	Vector2 scrollPos = new Vector2();
	List<string> messages = new List<string>();
	string input = string.Empty;

	public void OnGUI(){
		// This branch is tested before the focus check, so Enter submits even while the console is
		// hidden. Setting the scroll to int.MaxValue lets the scroll view clamp it to the bottom,
		// so the newest reply stays visible.
		if ((KeyDown("[enter]") || KeyDown("return")) && input.Trim().Length > 0) {
			messages.Add (">" + input);
			messages.Add (ProcessCommand(input.Trim()));
			input = string.Empty;				
			Event.current.Use();
			scrollPos.y = int.MaxValue;
		} else if (KeyDown("`")) {
			isFocus = !isFocus;
			Event.current.Use();
			input = string.Empty;
		} else if (isFocus) {
			Rect pos = new Rect(0, 0, Screen.width, Mathf.Min(300, Screen.height));
			GUILayout.BeginArea(pos);
				scrollPos = GUILayout.BeginScrollView(scrollPos);			
					for (int i=0; i<messages.Count; i++){
						GUILayout.Label(messages[i]);
					}					
				GUILayout.EndScrollView();
				GUI.SetNextControlName("input");
				input = GUILayout.TextField(input);
				// Strips every character except '>', letters, digits, hyphen and space, which also
				// removes a backtick that reached the field.
				input = Regex.Replace(input, @"[^>a-zA-Z0-9\-\ ]", string.Empty);
				GUI.FocusControl("input");			
			GUILayout.EndArea();
		}
	}

	bool KeyDown(string key) {
		return Event.current.type == EventType.keyDown && Event.current.Equals(Event.KeyboardEvent(key));
	}
	
	bool KeyUp(string key) {
		return Event.current.type == EventType.keyUp && Event.current.Equals(Event.KeyboardEvent(key));
	}

	/// <summary>
	/// Only the first space-separated token is used. When no object has that name, reading name on
	/// the null result throws, and the exception text becomes the reply.
	/// </summary>
	string ProcessCommand(string cmd) {
		try {
			string[] tokens = cmd.Split(' ');
			GameObject go = GameObject.Find(tokens[0]);
			return go.name;
		} catch (Exception e) {
			return e.ToString() + e.Message;
		}
	}

}
