/*
 * Plays a configured sound once for each of six event types: Awake maps each type to its sound
 * name and subscribes to all of them.
 */
using UnityEngine;
using System.Collections;

class SoundsController : Photon.MonoBehaviour, IEventListener
{
	public string damageSound;
	public string deathSound;
	public string explodeSound;
	public string switchWeaponSound;
	public string respawnSound;
	public string jumpSound = "jump";

	Hashtable evHash = new Hashtable();

	public void Awake()
	{
		evHash.Add(eEventType.EVENT_USER_GET_DAMAGE_GUI, damageSound);
		evHash.Add(eEventType.EVENT_USER_DEATH_GUI, deathSound);
		evHash.Add(eEventType.EVENT_EXPLODE, explodeSound);
		evHash.Add(eEventType.EVENT_PLAYER_SWITCH_WEAPON, switchWeaponSound);
		evHash.Add(eEventType.EVENT_PLAYER_RESPAWN, respawnSound);
		evHash.Add(eEventType.EVENT_PLAYER_JUMP, jumpSound);
		
		Subscribe();
	}

	public void Subscribe()
	{
		foreach (DictionaryEntry e in evHash)
		{
			GameFacade.eventController.Subscribe((eEventType)e.Key, this);
		}
	}

	public void OnEvent(eEvent e)
	{
		// Events with a zero position are ignored, as are unmapped types, so an event must carry a
		// position to make a sound.
		if (e.mPos != Vector3.zero && evHash.ContainsKey(e.mType))
		{
			SoundObject so = GameFacade.soundPlayer.GetSoundObject((string)evHash[e.mType]);
			if (so != null)
			{
				so.PlayOnce();
			}
		}
	}
}
