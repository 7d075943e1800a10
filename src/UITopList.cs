/*
 * Leaderboard panel that stays hidden until a Player.IO client exists. It then requests the
 * statistics once and fills its child rows from the returned database objects.
 */
using UnityEngine;

using PlayerIOClient;

class UITopList : MonoBehaviour {

    public UILabel label;

    public void Awake() {
        label.gameObject.SetActive(false);
        foreach (Transform t in this.transform) {
            t.gameObject.SetActive(false);
        }
    }

    private bool mLoaded = false;
    public void Update() {
        if (!mLoaded && GameFacade.pioClient != null) {
            GameFacade.playerIOManager.GetStatistic(OnGetStatistic, OnError);
            // The flag is set right after the request, so an error is only logged and never
            // retried.
            mLoaded = true;
        }
    }

    public void OnGetStatistic(DatabaseObject[] objects) {
        label.gameObject.SetActive(true);
        // Row i shows objects[i]'s key with "simple" removed and its kills count. Rows beyond the
        // result count are hidden, and a row with fewer than two labels is shown but left
        // unfilled.
        for (int i=0; i<this.transform.childCount; i++) {
            if (i < objects.Length) {
                this.transform.GetChild(i).gameObject.SetActive(true);

                UILabel[] labels = this.transform.GetChild(i).GetComponentsInChildren<UILabel>();
                if (labels.Length > 1) {
                    labels[0].text = objects[i].Key.Replace("simple", string.Empty);
                    labels[1].text = objects[i].GetInt("kills").ToString();
                }
            } else {
                this.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public void OnError(PlayerIOError er) {
        Debug.Log(er.Message);
    }

}
