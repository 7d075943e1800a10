/*
 * Builds a fixed pool of SoundObject game objects in Awake and reads the sound volume from
 * GameFacade.dataStorage, defaulting to 1. GetSoundObject takes the first idle pool entry, resets
 * it, gives it the named clip and sets its volume.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
	public AudioClip[] sounds;
	
	/// <summary>
	/// The pool size is the length of this array, 20 unless the inspector changes it.
	/// </summary>
	public SoundObject[] soundPool = new SoundObject[20];
	
	public float soundVolume=1.0f;
	
	void Awake()
	{
		OnDataStorageChanged();

		for (int i=0; i<soundPool.Length; i++)
		{
			GameObject go = new GameObject("SoundObject"+i);
			soundPool[i] = go.AddComponent<SoundObject>();
		}
	}
	
	void OnEnable()
	{
		OnDataStorageChanged();
	}
	
	void OnDataStorageChanged()
	{
		soundVolume = GameFacade.dataStorage.GetFloat("soundVolume",1f);
	}
	
	/// <summary>
	/// This returns the first non-playing entry after resetting it, or null when all of them are
	/// busy.
	/// </summary>
	public SoundObject GetFreeSoundObject()
	{
		for (int i=0; i<soundPool.Length; i++)
		{
			if (soundPool[i].IsFree())
			{
				soundPool[i].Reset();
				return soundPool[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// This is a linear search that returns the first clip with a matching name, or null.
	/// </summary>
	public AudioClip GetClipByName(string soundName)
	{
		for (int i=0; i<sounds.Length; i++)
		{
			if (sounds[i].name == soundName)
				return sounds[i];
		}
		return null;
	}
	
	public SoundObject GetSoundObject(string name)
	{
		// Callers must check for null, which is returned when the pool is fully in use.
		SoundObject so = GetFreeSoundObject();
		
		if (so != null)
		{
			AudioClip clip = GetClipByName(name);
			so.SetClip(clip);
			so.audio.volume = soundVolume;
		}
		
		return so;
	}
	
}
