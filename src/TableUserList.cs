/*
 * Keeps one team's scoreboard in step with the scene. Each frame it finds Player-tagged objects on
 * teamId, updates or creates one row per Photon view (new rows come from the UI/GameUserEntry
 * resource), removes rows whose player is gone or on another team, sums the rows' kill counts into
 * the team score label and repositions the UITable.
 */
using UnityEngine;
using System.Collections.Generic;

class TableUserList : MonoBehaviour {
	public List<EntryUserList> userList = new List<EntryUserList>();
	public UILabel redTeamScore;
	public UILabel blueTeamScore;
	/// <summary>
	/// Team shown; 1 writes redTeamScore and 0 writes blueTeamScore.
	/// </summary>
	public int teamId=-1;
	
	public void Update () {
        UpdateTableList();
	}
	
	public void UpdateTableList () {
		
		GameObject[] playerList = GameObject.FindGameObjectsWithTag("Player");
		
		// Add missing tables
		for(int i=0; i<playerList.Length; i++)
		{	
			PlayerInfo info = playerList[i].GetComponent<PlayerInfo>();
			if(info!=null && info.photonView!=null&&  info.photonView.owner!=null && info.playerInfo.teamId==teamId)
			{
				bool hasRec = false;
				for(int u=0; u<userList.Count; u++)
				{
					if(userList[u]!=null && userList[u].viewID==info.photonView.viewID)
					{
						hasRec=true;
						userList[u].playerName=info.photonView.owner.name;
						userList[u].stat=info.killsInRound.ToString();
						// The row object's name is 900 minus kills, e.g. 3 kills gives "897", so a
						// table sorted by name lists higher kill counts first while the name keeps
						// three digits.
						userList[u].name = (900-info.killsInRound).ToString();
						break;
					}
				}
				if(!hasRec)
				{
                    GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/GameUserEntry"));
					EntryUserList rec = go.GetComponent<EntryUserList>();
					rec.transform.parent=transform;
	                rec.playerName=info.photonView.owner.name;
	                rec.stat=info.killsInRound.ToString();
					rec.viewID=info.photonView.viewID;
					rec.name = (900-info.killsInRound).ToString();
					
					userList.Add(rec);
				}
			}
		}
		
		// Remove removed tables
		List<EntryUserList> removeList = new List<EntryUserList>();
		for(int i=0; i<userList.Count; i++)
		{	
			if(userList[i]!=null)
			{
				bool hasRec=false;
				for(int u=0; u<playerList.Length; u++)
				{
					// A row survives only if a player with the same view ID still exists and is on
					// this team.
					if(playerList[u].GetPhotonView()!=null && playerList[u].GetPhotonView().viewID==userList[i].viewID && playerList[u].GetComponent<PlayerInfo>().playerInfo.teamId==teamId)
					{
						hasRec=true;
					}
				}
				
				if(!hasRec)
				{
					removeList.Add(userList[i]);
				}
			}
		}
		// Remove tables
		for(int i=0; i<removeList.Count; i++)
		{
			userList.Remove(removeList[i]);
			Destroy(removeList[i].gameObject);
		}
		if(redTeamScore!=null && teamId==1)
		{
			int i = 0;
			foreach(EntryUserList b in userList){
				// stat holds the kill count written above, so parsing it gives the team total.
				i+=int.Parse(b.stat);
			}
			redTeamScore.text = i.ToString();
		}
		if(blueTeamScore!=null && teamId==0)
		{
			int i = 0;
			foreach(EntryUserList b in userList){
				i+=int.Parse(b.stat);
			}
			blueTeamScore.text = i.ToString();
		}
		
		GetComponent<UITable>().Reposition();
	}

}
