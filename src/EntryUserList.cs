/*
 * One row of the player score table: viewID ties the row to a player's Photon view, and playerName
 * and stat read and write the text of the child labels "Player" and "Stat".
 */
using UnityEngine;

class EntryUserList : MonoBehaviour {
	public int viewID;

	private UILabel mStatLabel;
	public UILabel statLabel{
		get{
            // The label is found on first use and cached for later reads.
            if (mStatLabel == null)
            {
                mStatLabel = transform.FindChild("Stat").GetComponent<UILabel>();
            }
			return mStatLabel;
		}
	}
	
	private UILabel mPlayerNameLabel;
	public UILabel playerNameLabel{
		get{
            if (mPlayerNameLabel == null)
            {
                mPlayerNameLabel = transform.FindChild("Player").GetComponent<UILabel>();
            }
			return mPlayerNameLabel;
		}
	}

    public string playerName
    {
        get
        {
            return playerNameLabel.text;
        }
        set
        {
            playerNameLabel.text = value;
        }
    }

    public string stat
    {
        get
        {
            return statLabel.text;
        }
        set
        {
            statLabel.text = value;
        }
    }
}
