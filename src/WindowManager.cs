/*
 * Keeps at most one window, made from a prefab path, open at a time: showing a new one closes the
 * old one first. The current window can be hidden and shown again without being destroyed, and
 * hiding records which children were active so that showing restores exactly those.
 */
using UnityEngine;
using System.Collections.Generic;

class WindowManager : MonoBehaviour {

    private UIWindow mCurrentWindow;
    // Hiding deactivates the window's shown children, not the window: it still gets the Photon callbacks it waits for.
    private List<GameObject> mHiddenChildren = new List<GameObject>();
    private bool mHidden;

    //-----------------------------------------
    public void ShowWindow(string prefabPath, bool immediately) {
        CloseCurrentWindow(immediately);

        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load(prefabPath));
        mCurrentWindow = go.GetComponent<UIWindow>();
        mCurrentWindow.OnWindowShow();
    }

    //-----------------------------------------
    public void HideCurrentWindow() {
        // Only children that are active right now are recorded, so any the window had switched off
        // itself stay off when it is shown again.
        if (mCurrentWindow != null && !mHidden) {
            foreach (Transform child in mCurrentWindow.transform) {
                if (child.gameObject.activeSelf) {
                    mHiddenChildren.Add(child.gameObject);
                    child.gameObject.SetActive(false);
                }
            }
            mHidden = true;
        }
    }

    //-----------------------------------------
    public void ShowCurrentWindow() {
        foreach (GameObject child in mHiddenChildren) {
            // A recorded child that was destroyed in the meantime compares equal to null and is
            // skipped.
            if (child != null) {
                child.SetActive(true);
            }
        }
        mHiddenChildren.Clear();
        mHidden = false;
    }

    //-----------------------------------------
    public void CloseCurrentWindow(bool immediately) {
        if (mCurrentWindow != null) {
            mCurrentWindow.OnWindowClose();
            Destroy(mCurrentWindow.gameObject);
        }
        // The state is reset even when no window was open, so a later ShowCurrentWindow has
        // nothing to restore.
        mCurrentWindow = null;
        mHiddenChildren.Clear();
        mHidden = false;
    }

    //-----------------------------------------
    public bool IsWindowShowed() {
        // A window that is hidden counts as not shown.
        return mCurrentWindow != null && !mHidden;
    }
}
