using UnityEngine;
using System.Collections;

public enum eEventType
{
    EVENT_PLAYER_CONTROLLER_INPUT_RELEASED,
    EVENT_PLAYER_CONTROLLER_INPUT_PUSHED,
    EVENT_PLAYER_CONTROLLER_USE,
    EVENT_PLAYER_CONTROLLER_RELOAD,
    EVENT_PLAYER_CONTROLLER_DROP_WEAPON,
    EVENT_PLAYER_INPUT_SECONDARY,
    EVENT_PLAYER_CONTROLLER_WEAPON_SWITCH,

    EVENT_PLAYER_CONTROLLER_INPUT_RELEASED_CROUCH,
    EVENT_PLAYER_CONTROLLER_INPUT_RELEASED_ZOOM,
    EVENT_PLAYER_CONTROLLER_INPUT_RELEASED_CHANGE_CAMERA,

    EVENT_PLAYER_CONTROLLER_LAND,
    EVENT_PLAYER_CONTROLLER_JUMP,
    EVENT_PLAYER_CONTROLLER_CROUCH,
    EVENT_PLAYER_CONTROLLER_CROUCH_RELEASE,
    EVENT_PLAYER_CONTROLLER_DUCK,
    EVENT_PLAYER_CONTROLLER_INPUT_TOUCHED,

    EVENT_PLAYER_CONTROLLER_GRAB,

    EVENT_BUTTON_RESTART,
    EVENT_BUTTON_NEXT,

    EVENT_PICKUP_ADAPTIVE_ARMOR,
    EVENT_PICKUP_HEALTH,
    EVENT_PICKUP_ROCKET_RIFLE,
    EVENT_PICKUP_MACHINE_GUN,
    EVENT_PICKUP_GRENADE_LAUNCHER,
    EVENT_PICKUP_RAILGUN,

    EVENT_PICKUP_GRENADE,
    EVENT_PICKUP_ROCKETS,
    EVENT_PICKUP_MACHINE_GUN_BULLETS,
    EVENT_PICKUP_GRENADE_LAUNCHER_GRANADES,

    EVENT_ROUND_WARMUP,
    EVENT_ROUND_START,
    EVENT_ROUND_PREPAREFINISH,
    EVENT_ROUND_FINISH,
    EVENT_ROUND_PREPARESTART,

    EVENT_NETWORK_PLAYER_MASTER_CLIENT_SWITCHED,
    EVENT_NETWORK_LEAVE_ROOM,
    EVENT_NETWORK_FAILED_TO_CONNECT,
    EVENT_NETWORK_DISCONNECTED,
    EVENT_NETWORK_PLAYER_JOIN_ROOM,
    EVENT_NETWORK_PLAYER_LEFT_ROOM,
}


public class EventController {
    private System.Collections.Hashtable mSubscribeHash = new System.Collections.Hashtable();

    //------------------------------------------------
    public EventController() {

    }

    //------------------------------------------------
    public void Subscribe(eEventType eventType, IEventListener obj) {
        if (!mSubscribeHash.ContainsKey(eventType)) {
            mSubscribeHash.Add(eventType, new System.Collections.Generic.List<IEventListener>());
        }
        System.Collections.Generic.List<IEventListener> list = mSubscribeHash[eventType] as System.Collections.Generic.List<IEventListener>;
        if (list.IndexOf(obj) < 0) {
            list.Add(obj);
        }
    }

    //------------------------------------------------
    public void UnsubscribeAll(IEventListener obj) {
        foreach (System.Collections.DictionaryEntry pair in mSubscribeHash) {
            Unsubscribe((eEventType)pair.Key, obj);
        }
    }

    //------------------------------------------------
    public void Unsubscribe(eEventType eventType, IEventListener obj) {
        if (!mSubscribeHash.ContainsKey(eventType)) {
            mSubscribeHash.Add(eventType, new System.Collections.Generic.List<IEventListener>());
        }
        System.Collections.Generic.List<IEventListener> list = mSubscribeHash[eventType] as System.Collections.Generic.List<IEventListener>;
        if (list.IndexOf(obj) > -1) {
            list.Remove(obj);
        }
    }

    //------------------------------------------------
    public void DispatchEvent(eEvent e) {
        if (!mSubscribeHash.ContainsKey(e.mType)) {
            mSubscribeHash.Add(e.mType, new System.Collections.Generic.List<IEventListener>());
        }
        System.Collections.Generic.List<IEventListener> list = mSubscribeHash[e.mType] as System.Collections.Generic.List<IEventListener>;
        for (int i = 0; i < list.Count; i++) {
            bool flag = true;
            bool isMono = list[i] is MonoBehaviour;
            flag = flag && list[i] != null; 
            flag = flag && (!isMono || (list[i] as MonoBehaviour) != null);
            if (flag) {
                if (!e.canPropagation) {
                    break;
                }
                list[i].OnEvent(e);
            }
        }
    }
}
