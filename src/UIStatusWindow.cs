/*
 * Status text that appends one to three dots to the message, cycling every mMaxTimeout seconds.
 */
using UnityEngine;

class UIStatusWindow : UIWindow {

    public const string PREFAB_PATH = "UI/UIStatusWindow";

    public UILabel statusLabel;
    public string message = string.Empty;
    public float mTimeout = 1f;
    public float mMaxTimeout = 1f;

    public void Update() {
        mTimeout -= Time.deltaTime;
        if (mTimeout <= 0) {
            mTimeout = mMaxTimeout;
        } else {
            // With both timeouts at 1, after 0.4 s ratio is 0.4 and 0.4/0.3 rounds to 1, giving
            // "..". A ratio of 0.1 gives "." and 0.45 or more gives "...". The reset frame leaves
            // the label unchanged.
            float ratio = 1f - (mTimeout / mMaxTimeout);
            int frame = (int)Mathf.Round(ratio / 0.3f);
            string status = string.Empty;
            if (frame == 0) {
                status = ".";
            } else if (frame == 1) {
                status = "..";
            } else {
                status = "...";
            }

            statusLabel.text = message + status;
        }
    }
}
