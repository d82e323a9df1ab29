/*
 * Keeps one persistent audio manager that plays pooled sound effects, music with crossfades, mixer
 * snapshots and volume settings. Effects take a CAudioSource from _availableFx and move it to
 * _activeFx. Update ticks each active source and returns it to the pool once it reports dead,
 * while _sfxAmount counts copies per clip and caps them at _maxSfx. Music uses two lazily created
 * sources that TransitionMusicTo crossfades and then swaps. Pitch can follow Time.timeScale
 * through _pitchCurve, and SetPitch runs one timed glide at a time through shared fields that
 * Update advances.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

/// <summary>
/// Inspector entry pairing a mixer snapshot with the hash of its name, which Awake fills in.
/// </summary>
[System.Serializable]
public class AudioSnapshotSerial
{
    public AudioMixerSnapshot	snapshot;
	[ReadOnly]
	public int				hash;
}

public class CAudioManager : MonoBehaviour
{
	private static CAudioManager _inst;

	/// <summary>
	/// Pool size created in Awake; when the pool is empty, GetAudioSource adds _increaseAmount
	/// more.
	/// </summary>
	[SerializeField]
	private int					_preloadAmount = 40;
	[SerializeField]
	private int					_increaseAmount = 10;

	[SerializeField]
	private AudioMixer			_masterMixer;
	[SerializeField]
	private AudioMixerGroup		_musicGroup;
	[SerializeField]
	private AudioMixerGroup		_SFXGroup;
	[SerializeField]
	private string				_musicVolParam = "musicVol";
	[SerializeField]
	private string				_sfxVolParam = "fxVol";

    /// <summary>
    /// Looked up by name hash through _snapshotsDict; Awake reads the snapshot name of each entry.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private AudioSnapshotSerial[] _snapshots;

	/// <summary>
	/// Mixer parameter values that SetMusicVolume and SetFxVolume interpolate between, after
	/// _volumeCurve has shaped the 0 to 1 input.
	/// </summary>
	[SerializeField]
	private float				_maxVol;
	[SerializeField]
	private float				_silentVol = -80f;
	[SerializeField]
	private AnimationCurve		_volumeCurve;

	/// <summary>
	/// Most simultaneous copies of one clip that PlayFX will start.
	/// </summary>
	[SerializeField]
	private int					_maxSfx = 4;

	[SerializeField]
	private bool					_adjustPitchToTimescale;
	/// <summary>
	/// Maps Time.timeScale to pitch; the default goes from 0.5 at scale 0 to 1 at scale 1.
	/// </summary>
	[SerializeField]
	private AnimationCurve			_pitchCurve = AnimationCurve.Linear(0, 0.5f, 1, 1.0f);
	private float					_initialPitch = 1f;
	private Transform				_audioTransform;

	/// <summary>
	/// Idle pooled sources and playing ones; a pooled source moves between the two lists and is
	/// never in both.
	/// </summary>
	private List<CAudioSource>		_availableFx;
	private List<CAudioSource>		_activeFx;

	private CAudioSource			_musicSource;
	/// <summary>
	/// Incoming track during a crossfade; after the swap it holds the stopped previous track for
	/// reuse.
	/// </summary>
	private CAudioSource			_transitionMusic;
	private bool					_inTransition;
	private float					_transitionTime;
	private float					_transitionTimer;

	/// <summary>
	/// Maps a snapshot name hash to its index in _snapshots.
	/// </summary>
	private Dictionary<int, int>	_snapshotsDict;
	public static CAudioManager	Inst		{	get{return _inst;}}

	/// <summary>
	/// Clip instance ID to the number of active sources started for that clip.
	/// </summary>
	private Dictionary<int, int>	_sfxAmount;

	private bool					_pitchChangingFlag;
	private float					_pitchTimer;

	/// <summary>
	/// State of the single timed pitch glide: source, duration and target pitch.
	/// </summary>
	private CAudioSource			_tempSource;
	private float					_tempPitchTime;
	private float					_finalPitch;

	private void Awake()
	{
		// A second instance destroys its whole GameObject, so only the first one survives.
		if(_inst != null && _inst != this)
		{
			Destroy(gameObject);
			return;
		}

		_inst = this;

		//INIT LIST OF CLIPS
		_audioTransform = new GameObject("Audio").transform;
		// Every pooled source and music source is parented under this child.
		_audioTransform.SetParent(this.transform);

		_availableFx = new List<CAudioSource>();
		_activeFx = new List<CAudioSource>();
		_sfxAmount = new Dictionary<int, int>();
		for(int i = 0; i < _preloadAmount; i++)
		{
			CAudioSource source = InstanciateAudioSource();
			_availableFx.Add(source);
		}

		_snapshotsDict = new Dictionary<int, int>();
		for(int i = 0; i < _snapshots.Length; i ++)
		{
			AudioSnapshotSerial snapshot = _snapshots[i];
			// The hash is recomputed on each Awake from the snapshot name, so renaming a snapshot
			// changes its key.
			snapshot.hash = snapshot.snapshot.name.GetHashCode();

			// On a collision the first index keeps the key, and the later snapshot cannot be found
			// by hash or by name.
			if(_snapshotsDict.ContainsKey(snapshot.hash))
			{
				Debug.LogWarning("CAudioManager: Snapshot hash repeated for " + snapshot.snapshot.name + " (" +i+") and " +_snapshots[_snapshotsDict[snapshot.hash]].snapshot.name+ " ("+_snapshotsDict[snapshot.hash]+")");
			}
			else
			{
				_snapshotsDict.Add(snapshot.hash, i);
			}
		}
		_pitchTimer = 0;
	}

	private void Update()
	{
		//UPDATE EFFECTS, REMOVE TO POOL IF FINISHED PLAYING
		for(int i = _activeFx.Count-1; i >= 0 ; i--)
		{
			// Walking backwards lets SetAvailable remove index i without skipping the next source.
			CAudioSource curSource = _activeFx[i];
			curSource.APIUpdate();
			if(curSource.IsDead())
			{
				SetAvailable(curSource, i);
				// The clip is read after pooling. The source keeps its clip until it is reused, so
				// the right count is decremented.
				int clipHash = curSource.GetClip().GetInstanceID();
				if(_sfxAmount.ContainsKey(clipHash))
				{
					_sfxAmount[clipHash]--;
				}
			}
		}

		//MUSIC TRANSITION
		if(_inTransition)
		{
			// Linear crossfade: with _transitionTime 2 and timer 0.5, the old track plays at 0.75
			// and the new one at 0.25.
			if(_transitionTimer < _transitionTime)
			{
				_musicSource.SetVolume(Mathf.Lerp(1, 0, (_transitionTimer/_transitionTime)));
				_transitionMusic.SetVolume((_transitionTimer/_transitionTime));
			}
			else
			{
				// Once the timer reaches the duration the roles swap. With aTime 0 this happens on
				// the first frame, because 0 < 0 is false.
				_inTransition = false;
				//SWITCH SOURCES
				CAudioSource temp = _musicSource;
				_musicSource = _transitionMusic;
				_transitionMusic = temp;

				_transitionMusic.Stop();

				_musicSource.SetVolume(1);
				_transitionMusic.SetVolume(0);
			}
			_transitionTimer += Time.deltaTime;
		}

		if(_pitchChangingFlag)
		{
			// The frame the timer reaches _tempPitchTime sets _finalPitch and ends the change, so
			// the source, back in the pool, is not held at that pitch.
			_pitchChangingFlag = _pitchTimer < _tempPitchTime;
			_tempSource.SetPitch(Mathf.Lerp(_initialPitch, _finalPitch, _pitchTimer/_tempPitchTime), 0);
			_pitchTimer += Time.deltaTime;
		}

	}

	//CREATES THE SINGLE MUSIC SOURCE
	private void MakeMusicSource()
	{
		//CREATE MUSIC SOURCE
		_musicSource = new GameObject("MusicSource").AddComponent<CAudioSource>();
		_musicSource.transform.SetParent(_audioTransform);
		_musicSource.SetGroup(_musicGroup);
	}

	//CREATES THE TRANSITION MUSIC SOURCE
	private void MakeTransitionMusicSource()
	{
		_transitionMusic = new GameObject("TransitionMusicSource").AddComponent<CAudioSource>();
		_transitionMusic.transform.SetParent(_audioTransform);
		_transitionMusic.SetGroup(_musicGroup);
	}

	public CAudioSource	InstanciateAudioSource()
	{
		CAudioSource source = new GameObject("AudioSource").AddComponent<CAudioSource>();
		source.transform.SetParent(_audioTransform);
		source.SetGroup(_SFXGroup);

		return source;
	}

	private void SetAvailable(CAudioSource aSource, int aIndex)
	{
		_activeFx.RemoveAt(aIndex);
		_availableFx.Add(aSource);
	}

	private void SetAvailable(int aIndex)
	{
		CAudioSource source = _activeFx[aIndex];
		_activeFx.RemoveAt(aIndex);
		_availableFx.Add(source);
	}

	private void IncreasePrealoadedSources()
	{
		//GET MORE IF CASE NONE ARE AVAILBLE
		Debug.Log("Loaded "+_increaseAmount+ " more audio sources");

		for(int i = 0; i < _increaseAmount; i++)
		{
			CAudioSource source = InstanciateAudioSource();
			_availableFx.Add(source);
		}
	}

	private CAudioSource GetAudioSource()
	{
		// Takes the last available source so removal from the list is cheap; an empty pool first
		// grows by _increaseAmount.
		int availableCount = _availableFx.Count-1;
		if(availableCount < 0)
		{
			IncreasePrealoadedSources();
			availableCount = _availableFx.Count-1;
		}

		CAudioSource source = _availableFx[availableCount];
		_availableFx.RemoveAt(availableCount);
		_activeFx.Add(source);
		// APIInit runs on every reuse, not only when the source is created.
		source.APIInit();

		return source;
	}

    public AudioSnapshotSerial GetSnapshot(int aHash)
	{
		// The dictionary indexer throws KeyNotFoundException for a hash that Awake did not
		// register.
		return _snapshots[_snapshotsDict[aHash]];
    }

    public AudioSnapshotSerial GetSnapshot(string aName)
	{
        // Hashes the name the same way Awake did.
        return _snapshots[_snapshotsDict[aName.GetHashCode()]];
    }

    public void TransitionTo(int aSnapshot, float aTime)
	{
        AudioMixerSnapshot snapshot = GetSnapshot(aSnapshot).snapshot;
        snapshot.TransitionTo(aTime);
    }

    public void TransitionTo(AudioMixerSnapshot aSnapshot, float aTime)
	{
        aSnapshot.TransitionTo(aTime);
    }

	public CAudioSource PlayFX(AudioClip aClip, bool aLoops = false, Vector3 aPos = default(Vector3))
	{
		int clipHash = aClip.GetInstanceID();
		if(_sfxAmount.ContainsKey(clipHash))
		{
			// At the cap no new source starts. The caller gets an active source already holding
			// this clip, or null if none is found. With _maxSfx 4, a fifth overlapping call
			// returns an existing source.
			if(_sfxAmount[clipHash] >= _maxSfx)
			{
				return GetSourceOf(aClip);
			}
			else
			{
				_sfxAmount[clipHash]++;
			}
		}
		else
		{
			_sfxAmount.Add(clipHash, 1);
		}

		// The count is raised before a source is taken; Update lowers it when the source dies.
		CAudioSource source = GetAudioSource();
		source.SetPos(aPos);
		// The pitch is set before Play, which takes the clip's length from it. A timescale of 0
		// falls back to pitch 1 rather than evaluating the curve; by default 0.5 scale gives
		// pitch 0.75.
		if(_adjustPitchToTimescale && Time.timeScale > 0)
		{
			source.SetPitch(_pitchCurve.Evaluate(Time.timeScale), 0);
		}
		else
		{
			source.SetPitch(1, 0);
		}
		source.Play(aClip, aLoops);
		return source;
	}

	private CAudioSource GetSourceOf(AudioClip aClip)
	{
		// Searching from the end returns the most recently started source for the clip, since
		// sources are appended to _activeFx.
		for(int i = _activeFx.Count-1; i >= 0 ; i--)
		{
			CAudioSource curSource = _activeFx[i];
			if(curSource.GetClip() == aClip)
			{
				return curSource;
			}
		}
		return null;
	}

	public CAudioSource GetMusicSource()
	{
		if(_musicSource == null)
		{
			MakeMusicSource();
		}
		return _musicSource;
	}

	public CAudioSource PlayRandomFX(AudioClip[] aClipList, bool aLoops = false, Vector3 aPos = default(Vector3))
	{
		// The int overload of Random.Range excludes the upper bound, so the index stays inside a
		// non-empty array.
		return PlayFX(aClipList[Random.Range(0,aClipList.Length)], aLoops, aPos);
	}

	public CAudioSource PlayMusic(AudioClip aClip, bool aLoops = true, Vector3 aPos = default(Vector3))
	{
		//INIT MUSIC SOURCE IF THERE ISN'T ONE ALREADY
		if(_musicSource == null)
		{
			// GetMusicSource uses the same lazy creation, so both share one music source.
			MakeMusicSource();
		}

		//PLAY AUDIO
		_musicSource.SetPos(aPos);
		// Same timescale pitch rule as PlayFX, applied before Play.
		if(_adjustPitchToTimescale && Time.timeScale > 0)
		{
			_musicSource.SetPitch(_pitchCurve.Evaluate(Time.timeScale), 0);
		}
		else
		{
			_musicSource.SetPitch(1, 0);
		}
		_musicSource.Play(aClip, aLoops);

		return _musicSource;
	}

	public void	SetPitch(CAudioSource aSource, float aFinalPitch, float aTime = 0)
	{
		// Resetting the timer and flag cancels any glide in progress, even on another source,
		// because one set of fields tracks it.
		_pitchTimer = 0;
		_pitchChangingFlag = false;
		if(aTime > 0)
		{
			_pitchChangingFlag = true;
		
			_tempSource = aSource;
			// The glide starts from whatever pitch the source has now.
			_initialPitch = aSource.GetPitch();
			if(_adjustPitchToTimescale && Time.timeScale > 0)
			{
				// The target is scaled by the timescale curve: aFinalPitch 2 at timeScale 0.5 with
				// the default curve gives 1.5.
				_finalPitch = aFinalPitch * _pitchCurve.Evaluate(Time.timeScale);
			}
			else
			{
				_finalPitch = aFinalPitch;
			}
			_tempPitchTime = aTime;
		}
		else
		{
			if(_adjustPitchToTimescale && Time.timeScale > 0)
			{
				aSource.SetPitch(aFinalPitch * _pitchCurve.Evaluate(Time.timeScale),0);
			}
			else
			{
				aSource.SetPitch(aFinalPitch,0);
			}
		}
	}

	public void StopMusic()
	{
		if(_musicSource != null)
		{
			_musicSource.Stop();
		}
	}

	public void TransitionMusicTo(AudioClip aClip, float aTime)
	{
		// Update's crossfade also fades _musicSource, so PlayMusic or GetMusicSource must have
		// created it before this call.
		if(_transitionMusic == null)
		{
			MakeTransitionMusicSource();
		}

		_inTransition = true;
		_transitionTime = aTime;
		_transitionTimer = 0;
		_transitionMusic.SetVolume(0);
		// The new clip always loops and starts silent, and Update raises its volume.
		_transitionMusic.Play(aClip, true);
	}

	public void SetMasterVolume(float aVolume)
	{
		// Sets Unity's global listener volume, separate from the mixer parameters used below.
		AudioListener.volume = aVolume;
	}

	public void StopAllFX()
	{
		// Stopped sources stay in _activeFx until Update finds them dead and returns them to the
		// pool.
		for(int i = 0; i < _activeFx.Count; i++)
		{
			_activeFx[i].Stop();
		}
	}

	public void SetMusicVolume(float aVol)
	{
		// Mathf.Lerp clamps its fraction. A curve value of 0.5 with _maxVol 0 writes -40, and
		// values outside 0 to 1 pin to the ends.
		_masterMixer.SetFloat(_musicVolParam, Mathf.Lerp(_silentVol, _maxVol, _volumeCurve.Evaluate(aVol)));
	}

	public void SetFxVolume(float aVol)
	{
		_masterMixer.SetFloat(_sfxVolParam, Mathf.Lerp(_silentVol, _maxVol, _volumeCurve.Evaluate(aVol)));
	}

}
