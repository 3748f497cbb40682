// One sound channel (an AudioSource on its object) and the named pools of them: a pool is the object "PfSoundChannels/<pool>" and its channels are the SnChannels under it; root, pools and channels are made when first needed.
using System.Collections.Generic;
using UnityEngine;

public class SnChannel : MonoBehaviour, SnIChannel
{
	public const string ROOT_NAME = "PfSoundChannels";
	public const int MAX_POOL_CHANNELS = 8;

	/// <summary>
	/// Every SnChannel that exists registers itself here in Awake and leaves in OnDestroy, so
	/// global volume, StopAll, PauseAll and ResumeAll reach channels in every pool.
	/// </summary>
	private static List<SnChannel> mChannels = new List<SnChannel>();
	private static float mGlobalVolume = 1.0f;
	private static GameObject mRoot = null;
	/// <summary>
	/// Raised before each play, so the first play gets order 1 and a smaller mPlayOrder always
	/// means an older play.
	/// </summary>
	private static int mPlayCount = 0;

	private AudioSource mAudioSource = null;
	/// <summary>
	/// Base volume, read once from the AudioSource when it is first fetched; the source actually
	/// plays at mVolume * mGlobalVolume, so 0.8 with a global 0.5 gives 0.4.
	/// </summary>
	private float mVolume = 1.0f;
	private int mPriority = 0;
	private int mPlayOrder = 0;
	/// <summary>
	/// Set only by PauseAll, so ResumeAll restarts just those channels and GetChannel does not hand
	/// them out as free.
	/// </summary>
	private bool mPausedAll = false;
	private bool mFollowListener = false;
	private AudioListener mListener = null;
	private SnTriggerList mTriggers = null;
	/// <summary>
	/// Index of the first trigger not yet sent during the current play.
	/// </summary>
	private int mNextTrigger = 0;

	public static float pGlobalVolume
	{
		get { return mGlobalVolume; }
		set
		{
			mGlobalVolume = value;
			foreach (SnChannel c in mChannels)
				c.UpdateVolume();
		}
	}

	public bool pLoop
	{
		get { return pAudioSource.loop; }
		set { pAudioSource.loop = value; }
	}

	public bool pIsPlaying
	{
		get { return pAudioSource.isPlaying; }
	}

	public bool pFollowListener
	{
		get { return mFollowListener; }
		set { mFollowListener = value; }
	}

	public GameObject pGameObject
	{
		get { return gameObject; }
	}

	public AudioSource pAudioSource
	{
		get
		{
			// Fetched lazily, adding an AudioSource when the object has none; Awake's UpdateVolume
			// is normally the first call.
			if (mAudioSource == null)
			{
				mAudioSource = GetComponent(typeof(AudioSource)) as AudioSource;
				if (mAudioSource == null)
					mAudioSource = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
				mVolume = mAudioSource.volume;
			}
			return mAudioSource;
		}
	}

	public static SnIChannel Play(AudioClip inClip, string inPool, bool inForce)
	{
		return Play(inClip, inPool, 0, inForce, null, false);
	}

	public static SnIChannel Play(AudioClip inClip, string inPool, int inPriority, bool inForce)
	{
		return Play(inClip, inPool, inPriority, inForce, null, false);
	}

	public static SnIChannel Play(AudioClip inClip, string inPool, bool inForce, SnTriggerList inTriggers)
	{
		return Play(inClip, inPool, 0, inForce, inTriggers, false);
	}

	public static SnIChannel Play(AudioClip inClip, SnSettings inSettings, bool inForce)
	{
		return Play(inClip, inSettings, null, inForce);
	}

	public static SnIChannel Play(AudioClip inClip, SnSettings inSettings, SnTriggerList inTriggers, bool inForce)
	{
		return Play(inClip, inSettings._Pool, inSettings._Priority, inForce, inTriggers, inSettings._FollowListener);
	}

	private static SnIChannel Play(AudioClip inClip, string inPool, int inPriority, bool inForce, SnTriggerList inTriggers, bool inFollowListener)
	{
		SnChannel channel = GetChannel(GetPool(inPool), inForce);
		if (channel == null)
			return null;
		// Stopping first ends whatever a stolen channel was playing, and the position reset undoes
		// any move made while following the listener.
		channel.Stop();
		channel.transform.localPosition = Vector3.zero;
		channel.pAudioSource.clip = inClip;
		channel.pLoop = false;
		channel.mFollowListener = inFollowListener;
		channel.mPriority = inPriority;
		channel.mTriggers = inTriggers;
		channel.Play();
		return channel;
	}

	// A free channel of the pool, a new one while the pool is below its size, else (forced) the least important, oldest one.
	private static SnChannel GetChannel(Transform inPool, bool inForce)
	{
		Component[] channels = inPool.GetComponentsInChildren(typeof(SnChannel));
		SnChannel steal = null;
		foreach (SnChannel c in channels)
		{
			// The first channel that is neither playing nor held by PauseAll is reused at once.
			if (!c.pIsPlaying && !c.mPausedAll)
				return c;
			// The steal candidate has the highest priority number, ties going to the oldest play:
			// of (priority 0, order 5), (2, 7) and (2, 3), it is (2, 3).
			if (steal == null || c.mPriority > steal.mPriority || (c.mPriority == steal.mPriority && c.mPlayOrder < steal.mPlayOrder))
				steal = c;
		}
		// A new channel is made only when none is idle, named like "DEFAULT_POOLChannel3" for the
		// fourth one.
		if (channels.Length < MAX_POOL_CHANNELS)
		{
			GameObject go = new GameObject(inPool.name + "Channel" + channels.Length);
			go.transform.parent = inPool;
			go.transform.localPosition = Vector3.zero;
			return go.AddComponent(typeof(SnChannel)) as SnChannel;
		}
		// Without inForce a full, busy pool yields null, and Play then returns null without
		// sounding.
		return inForce ? steal : null;
	}

	private static Transform GetPool(string inPool)
	{
		if (mRoot == null)
		{
			// An existing root of that name is reused; only a root made here is kept across scene
			// loads.
			mRoot = GameObject.Find(ROOT_NAME);
			if (mRoot == null)
			{
				mRoot = new GameObject(ROOT_NAME);
				DontDestroyOnLoad(mRoot);
			}
		}
		Transform pool = mRoot.transform.Find(inPool);
		if (pool == null)
		{
			pool = new GameObject(inPool).transform;
			pool.parent = mRoot.transform;
			pool.localPosition = Vector3.zero;
		}
		return pool;
	}

	public static void StopPool(string inPool)
	{
		// Asking for a pool that does not exist creates it empty.
		foreach (SnChannel c in GetPool(inPool).GetComponentsInChildren(typeof(SnChannel)))
			c.Stop();
	}

	public static void StopAll()
	{
		foreach (SnChannel c in mChannels)
			c.Stop();
	}

	public static void PauseAll()
	{
		foreach (SnChannel c in mChannels)
		{
			if (c.pIsPlaying)
			{
				c.Pause();
				c.mPausedAll = true;
			}
		}
	}

	public static void ResumeAll()
	{
		foreach (SnChannel c in mChannels)
		{
			if (c.mPausedAll)
			{
				c.mPausedAll = false;
				// Restarts the source directly, so play order, trigger index and volume keep their
				// values from before the pause.
				c.pAudioSource.Play();
			}
		}
	}

	public void Play()
	{
		mPausedAll = false;
		mNextTrigger = 0;
		mPlayOrder = ++mPlayCount;
		UpdateVolume();
		pAudioSource.Play();
	}

	/// <summary>
	/// Unlike PauseAll, this leaves mPausedAll false, so GetChannel can treat the paused channel as
	/// free.
	/// </summary>
	public void Pause()
	{
		pAudioSource.Pause();
	}

	public void Stop()
	{
		// Clearing mPausedAll keeps ResumeAll from restarting a stopped channel.
		mPausedAll = false;
		pAudioSource.Stop();
	}

	public void Release()
	{
		// The channel stays in its pool; only the per-play settings are cleared for its next user.
		Stop();
		pLoop = false;
		mFollowListener = false;
		mTriggers = null;
	}

	private void UpdateVolume()
	{
		pAudioSource.volume = mVolume * mGlobalVolume;
	}

	private void Awake()
	{
		mChannels.Add(this);
		UpdateVolume();
	}

	private void OnDestroy()
	{
		mChannels.Remove(this);
	}

	// Keeps a listener-following sound at the listener and sends each trigger's message once the clip reaches its time.
	private void Update()
	{
		if (mFollowListener)
		{
			// The listener is looked up each frame until one is found, then cached.
			if (mListener == null)
				mListener = FindObjectOfType(typeof(AudioListener)) as AudioListener;
			if (mListener != null)
				transform.position = mListener.transform.position;
		}
		if (mTriggers != null && pAudioSource.isPlaying)
		{
			// Every trigger whose time has passed is sent in the same frame, in list order: with
			// times 0.5 and 1.0 and the clip at 1.2, both go out now; a trigger listed after a
			// later-timed one waits for it.
			while (mNextTrigger < mTriggers.pLength && mTriggers[mNextTrigger]._Time <= pAudioSource.time)
				SendMessageUpwards(mTriggers[mNextTrigger++]._Name, this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
