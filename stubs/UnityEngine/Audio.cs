// Stand-in for the Unity engine: sound keeps plain state only (what plays, volumes, mixer values);
// clips are blank placeholders.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public float volume = 1f;
		public bool playOnAwake = true;
		public bool mute;
		public float spatialBlend;
		public float time;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		public AudioClip lastOneShot;

		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; time = 0f; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { lastOneShot = c; }
		public void PlayOneShot(AudioClip c, float volumeScale) { lastOneShot = c; }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
		public static bool pause;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> _values = new Dictionary<string, float>();
		public AudioMixerSnapshot currentSnapshot;

		public bool SetFloat(string n, float v) { _values[n] = v; return true; }
		public bool GetFloat(string n, out float v) { return _values.TryGetValue(n, out v); }
		public bool ClearFloat(string n) { return _values.Remove(n); }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer;
		public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.currentSnapshot = this; }
	}
}
