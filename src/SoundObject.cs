/*
 * Wraps an AudioSource that the component adds to itself in Awake. A countdown can stop playback,
 * and the object can follow a transform every frame. SoundPlayer pools these objects and treats
 * any one that is not playing as free.
 */
using UnityEngine;

public class SoundObject : MonoBehaviour
{
	private AudioSource source;
	
	private Transform mFollowTransform;
	
	/// <summary>
	/// This is the number of seconds before Update stops the source; zero or less means there is no
	/// limit.
	/// </summary>
	private float mPlayTimeout;
	
	void Awake()
	{
		source = gameObject.AddComponent<AudioSource>();
	}
	
	public void SetClip(AudioClip clip)
	{
		source.clip = clip;
	}
	
	public void SetPos(Vector3 pos)
	{
		source.transform.position = pos;
	}
	
	public void SetTransform(Transform transform)
	{
		mFollowTransform=transform;
	}
	
	/// <summary>
	/// This turns on looping, so the clip repeats until the timeout runs out.
	/// </summary>
	public void SetPlayTimeout(float timeout)
	{
		source.loop=true;
		mPlayTimeout=timeout;
	}

	/// <summary>
	/// The timeout is set to the clip length, so a clip must be set before this is called.
	/// </summary>
	public void PlayOnce()
	{
		source.loop = false;
		mPlayTimeout = source.clip.length;
		Start();
	}
	
	
	/// <summary>
	/// Unity also calls this as the Start message, so a new object plays whatever clip it has once
	/// on its first frame.
	/// </summary>
	public void Start()
	{
		source.loop = false;
		source.Play();
	}
	
	public void StartLoop()
	{
		source.loop = true;
		source.Play();
	}
	public void Stop()
	{
		source.Stop();
	}       

    public void Update()
    {
        if (mPlayTimeout > 0)
        {
            mPlayTimeout -= Time.deltaTime;
            if (mPlayTimeout <= 0)
            {
                source.Stop();
            }
        }
        if (mFollowTransform != null)
        {
            transform.position = mFollowTransform.position;
        }
    }
	
	public void Reset()
	{
		mPlayTimeout=0;
		source.Stop();
		source.clip = null;
	}
	
	/// <summary>
	/// Any source that is not playing counts as free, whether it finished, was stopped or never
	/// started.
	/// </summary>
	public bool IsFree()
	{
		return !source.isPlaying;
	}
}
