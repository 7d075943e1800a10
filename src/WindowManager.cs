using UnityEngine;

class WindowManager : MonoBehaviour {

    private UIWindow mCurrentWindow;

    //-----------------------------------------
    public void ShowWindow(string prefabPath, bool immediately) {
        CloseCurrentWindow(immediately);

        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load(prefabPath));
        mCurrentWindow = go.GetComponent<UIWindow>();
        mCurrentWindow.OnWindowShow();
    }

    //-----------------------------------------
    public void HideCurrentWindow() {
        if (mCurrentWindow != null) {
            mCurrentWindow.gameObject.SetActive(false);
        }
    }

    //-----------------------------------------
    public void ShowCurrentWindow() {
        if (mCurrentWindow != null) {
            mCurrentWindow.gameObject.SetActive(true);
        }
    }

    //-----------------------------------------
    public void CloseCurrentWindow(bool immediately) {
        if (mCurrentWindow != null) {
            mCurrentWindow.OnWindowClose();
            Destroy(mCurrentWindow.gameObject);
        }
        mCurrentWindow = null;
    }

    //-----------------------------------------
    public bool IsWindowShowed() {
        return mCurrentWindow != null && mCurrentWindow.gameObject.activeSelf;
    }
}
