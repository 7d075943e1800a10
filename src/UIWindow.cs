/*
 * Base for windows, derived from Photon.MonoBehaviour, with empty show and close hooks that
 * subclasses override and call through base.
 */
using UnityEngine;

class UIWindow : Photon.MonoBehaviour {
    public virtual void OnWindowShow() { }
    public virtual void OnWindowClose() { }
}
