/*
 * Shows a short networked chat log and an input field in the bottom-left corner. Messages arrive
 * through the two RPC handlers, go through AddMessage into the static SP instance's list, and are
 * drawn newest first. The first Enter press focuses the field, and the next press while it is
 * focused sends the text to everyone and unfocuses it. The component enables itself on joining or
 * creating a room and disables itself on leaving.
 */
using UnityEngine;
using System.Collections.Generic;


    public class MagicChat : Photon.MonoBehaviour
    {
        private float lastUnfocusTime;

        private bool inFocus;

        /// <summary>
        /// Holds at most eight entries; the oldest is dropped first.
        /// </summary>
        public List<string> messages = new List<string>();
        private int chatHeight = 100;

        public static MagicChat SP;

        private Vector2 scrollPos = Vector2.zero;

        private string chatInput = string.Empty;


        void Awake()
        {
            SP = this; // named Singleton Pattern / SP
        }

        void OnGUI()
        {
            GUI.SetNextControlName(string.Empty);
            GUILayout.BeginArea(new Rect(0, Screen.height - 130, 280, 200));
            
            GUI.color = Color.white;
            int n;
            // Iterates backwards so the newest message is drawn at the top.
            for (n = messages.Count - 1; n >=0; n--)
            {
                GUILayout.Label(messages[n]);
            }
            GUI.color = Color.white;

            GUILayout.FlexibleSpace();
            GUILayout.EndArea();

            GUILayout.BeginArea(new Rect(0, Screen.height-30, 280, 30));
            if (inFocus)
            {
                GUI.SetNextControlName("ChatField");
                // Input is limited to 1000 characters, and focus is forced every frame while
                // inFocus is set.
                chatInput = GUILayout.TextField(chatInput, 1000, GUILayout.MinWidth(270));

                GUI.FocusControl("ChatField");
            }
            if (Event.current.type == EventType.KeyDown && Event.current.character == '\n')
            {
                if (GUI.GetNameOfFocusedControl() == "ChatField")
                {
                    // User pressed enter whilst textField has focus - it will be unfocused right after this
                    // so we want to remeber that and prevent further unfocussing

                    SendChat(PhotonTargets.All);
                    lastUnfocusTime = Time.time;
                    GUI.FocusControl(string.Empty);
                    GUI.UnfocusWindow();
                    inFocus = false;
                }
                else
                {
                    inFocus = true;
                    if (lastUnfocusTime < Time.time - 0.1f)
                    {
                    }
                }
                
                
                
            }
            GUILayout.EndArea();
        }

        public void AddMessage(string text)
        {
            // Writes to SP's list rather than this instance's, so all messages collect in the last
            // awakened chat.
            SP.messages.Add(text);
            if (SP.messages.Count>8)
            {
                SP.messages.RemoveAt(0);
            }
        }

        [RPC]
        void SendChatMessage(string text, PhotonMessageInfo info)
        {
            // Puts the sender from the message info in brackets before the text.
            AddMessage("[" + info.sender + "] " + text);
        }

        [RPC]
        void SendServiceMessage(string text)
        {
            AddMessage(text);
        }

        public void SendService(PhotonTargets target, string text)
        {
            photonView.RPC("SendServiceMessage", target, text);
        }


        void SendChat(PhotonTargets target)
        {
            // Empty input sends nothing; the field is cleared after sending.
            if(chatInput != string.Empty)
            {
                photonView.RPC("SendChatMessage", target, chatInput);
                chatInput = string.Empty;
            }
        }

        void SendChat(PhotonPlayer target)
        {
            if (chatInput != string.Empty)
            {
                // Marked as private and sent only to the given player.
                chatInput = "[PM] " + chatInput;
                photonView.RPC("SendChatMessage", target, chatInput);
                chatInput = string.Empty;
            }
        }




        /// <summary>
        /// Chat stays active only while the client is in a room.
        /// </summary>
        void OnLeftRoom()
        {
            this.enabled = false;
        }


        void OnJoinedRoom()
        {
            this.enabled = true;
        }


        void OnCreatedRoom()
        {
            this.enabled = true;
        }
    }
