using UnityEngine;
using System.Collections;

public class AudioManager : MonoBehaviour 
{
	public AudioClip[] clips;

	public static AudioManager instance;
	public string currentClip;
	public float musicVolume=1.0f;

	void Awake()
	{
		if(instance!= null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
	}

	void OnEnable()
	{
		OnDataStorageChanged();
	}

	void OnDataStorageChanged()
	{
	}

	void Start() 
	{
	}
	
	void Update() 
	{
		
	}
	public static AudioManager GetInstance()
	{
		if(instance == null)
			return null;
		
		return instance;
	}

	/// <summary>
	/// Does nothing if clipName is already current or matches no entry in clips.
	/// </summary>
	public void StartPlay(string clipName)
	{
		if (currentClip != clipName)
		{
			foreach(AudioClip ac in clips)
				if (ac.name == clipName)
				{
					StopAllCoroutines();
					StartCoroutine(_StartPlay(ac));
					// Set before the fade finishes, so asking again for the same clip during the
					// fade is ignored.
					currentClip = clipName;
					break;
				}
		}

	}
	IEnumerator _StartPlay(AudioClip clip)
	{		
		
		float t = 0;
		// speed for the tween
		float timemul = 0.5f;
		
		// if the audio source is already playing, lerp down the volume
		if (audio.isPlaying)
		{
			float startVolume = audio.volume;
			while (t < 1.0)
			{
				// lerp the volume
				audio.volume = Mathf.Lerp(startVolume, 0, t);
				
				// timemul 0.5 makes t go from 0 to 1 in about 2 seconds, so each fade takes about
				// 2 seconds.
				t += Time.deltaTime * timemul;
				yield return 0;
			}
			
			// make sure the volume is 0 then stop it
			audio.volume = 0;
			audio.Stop();
		}
		
		// assign the clip
		audio.clip = clip;
		
		// my audio clips all loop so i enable that here
		audio.loop = true;
		
		// start it up
		audio.Play();
		
		// reset the timer
		t = 0;
		
		// lerp it back up to 'volume'
		while (t < 1.0)
		{
			audio.volume = Mathf.Lerp(0, musicVolume, t);
			
			t += Time.deltaTime * timemul;
			yield return 0;
		}
	}
}
