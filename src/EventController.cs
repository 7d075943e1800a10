/*
 * Routes eEvent objects to listeners registered per eEventType, keeping one List of IEventListener
 * per type in a Hashtable. Subscribe, Unsubscribe and DispatchEvent each create an empty list for
 * a type they have not seen, so later casts of the stored value never yield null. DispatchEvent
 * works on a copy of the list, so listeners may subscribe or unsubscribe while an event is being
 * delivered.
 */
using UnityEngine;
using System.Collections;

public class EventController {
    /// <summary>
    /// Keys are eEventType values and values are List&lt;IEventListener&gt;; each list holds a
    /// listener at most once.
    /// </summary>
    private System.Collections.Hashtable mSubscribeHash = new System.Collections.Hashtable();

    //------------------------------------------------
    public EventController() {

    }

    //------------------------------------------------
    public void Subscribe(eEventType eventType, IEventListener obj) {
        // Creating the list on first use lets the lookup below always find a list for the key.
        if (!mSubscribeHash.ContainsKey(eventType)) {
            mSubscribeHash.Add(eventType, new System.Collections.Generic.List<IEventListener>());
        }
        System.Collections.Generic.List<IEventListener> list = mSubscribeHash[eventType] as System.Collections.Generic.List<IEventListener>;
        // The IndexOf check keeps a second Subscribe of the same listener from adding a duplicate,
        // so it is never called twice per event.
        if (list.IndexOf(obj) < 0) {
            list.Add(obj);
        }
    }

    //------------------------------------------------
    public void UnsubscribeAll(IEventListener obj) {
        // The keys already exist, so Unsubscribe never adds to the Hashtable during this loop.
        foreach (System.Collections.DictionaryEntry pair in mSubscribeHash) {
            Unsubscribe((eEventType)pair.Key, obj);
        }
    }

    //------------------------------------------------
    public void Unsubscribe(eEventType eventType, IEventListener obj) {
        // An unknown type gets an empty list, so removing from it does nothing and does not throw.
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
        // Iterating a copy lets a listener unsubscribe itself or others inside OnEvent without
        // changing the loop; listeners added during dispatch get only later events.
        System.Collections.Generic.List<IEventListener> list = new System.Collections.Generic.List<IEventListener>(mSubscribeHash[e.mType] as System.Collections.Generic.List<IEventListener>);
        for (int i = 0; i < list.Count; i++) {
            bool isAlive = true;
            bool isMono = list[i] is MonoBehaviour;
            // This is a plain reference check through the interface, so it does not detect
            // destroyed Unity objects.
            isAlive = isAlive && list[i] != null; 
            // Casting to MonoBehaviour uses Unity's overloaded equality, which reports destroyed
            // components as null; such listeners are skipped but stay in the list.
            isAlive = isAlive && (!isMono || (list[i] as MonoBehaviour) != null);
            if (isAlive) {
                // Checked before each call, so a listener that clears canPropagation stops
                // delivery to every later listener, and an event created with it false reaches
                // none.
                if (!e.canPropagation) {
                    break;
                }
                list[i].OnEvent(e);
            }
        }
    }
}
