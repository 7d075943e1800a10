/*
 * Keeps a UI table of room entries in step with a room list. Each room updates the child whose
 * roomName matches, or gets a new entry loaded from the UI/RoomEntry resource. Children whose name
 * no longer appears are then destroyed and the table is repositioned. Entries are matched by name
 * only, and every child is expected to carry a UIRoom.
 */
using UnityEngine;
using System.Collections.Generic;

class RoomListTable : MonoBehaviour
{
    UITable mUiTable;

    public UITable uiTable
    {
        get
        {
            if (mUiTable == null)
            {
                mUiTable = GetComponent<UITable>();
            }
            return mUiTable;
        }
    }

    public void UpdateRooms(RoomInfo[] rooms)
    {
        for (int i = 0; i < rooms.Length; ++i)
        {
            bool found = false;
            // Linear search over existing entries; the first child with the same name wins.
            foreach (Transform child in transform)
            {
                UIRoom room = child.GetComponent<UIRoom>();
                if (room.roomName == rooms[i].name)
                {
                    found = true;
                    room.SetRoom(rooms[i]);
                    break;
                }
            }
            if (!found)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/RoomEntry"));
                go.GetComponent<UIRoom>().SetRoom(rooms[i]);
                go.transform.parent = transform;
                go.transform.localScale = Vector3.one;
                // After reparenting, the new entry gets unit scale and a local z of −1; Reposition
                // below lays out its place in the table.
                go.transform.localPosition = Vector3.back * 1.0f;
            }
        }

        // Stale entries are collected first and destroyed after the loop, so the child list is not
        // changed while it is being enumerated.
        List<Transform> need2Delete = new List<Transform>();
        foreach (Transform child in transform)
        {
            UIRoom room = child.GetComponent<UIRoom>();
            bool present = false;
            for (int i = 0; i < rooms.Length; i++)
            {
                if (rooms[i].name == room.roomName)
                {
                    present = true;
                    break;
                }
            }
            if (!present)
            {
                need2Delete.Add(child);
            }
        }
        for (int i = 0; i < need2Delete.Count; i++)
        {
            Destroy(need2Delete[i].gameObject);
        }

        // Lays the children out again after the additions and removals.
        uiTable.Reposition();
        
    }
}
