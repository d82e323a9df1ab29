// Stand-in for the Unity engine: the Animator records triggers, bools, floats, ints and the state
// played; normalizedTime advances with time (one state length per second unless a length is set).
// Animation events do not run by themselves: the start or a test calls the method the event names.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public class RuntimeAnimatorController : Object
	{
		/// <summary>Length in seconds of named states (a state not listed lasts one second).</summary>
		public Dictionary<string, float> stateLengths = new Dictionary<string, float>();
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		public RuntimeAnimatorController runtimeAnimatorController;
	}

	public struct AnimatorStateInfo
	{
		internal int _hash;
		internal float _normalizedTime;
		internal float _length;

		public float normalizedTime { get { return _normalizedTime; } }
		public float length { get { return _length; } }
		public int shortNameHash { get { return _hash; } }
		public int fullPathHash { get { return _hash; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == _hash; }
	}

	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

		readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
		readonly HashSet<int> _triggers = new HashSet<int>();
		readonly List<int> _triggerLog = new List<int>();
		int _state;
		float _stateTime;

		public RuntimeAnimatorController runtimeAnimatorController;
		public AnimatorUpdateMode updateMode;
		public float speed = 1f;
		public bool applyRootMotion;

		public static int StringToHash(string name)
		{
			int h = 0;
			foreach (char c in name ?? "") h = unchecked(h * 31 + c);
			_names[h] = name;
			return h;
		}

		public void SetTrigger(int id) { _triggers.Add(id); _triggerLog.Add(id); }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { _triggers.Remove(id); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void SetBool(int id, bool v) { _bools[id] = v; }
		public void SetBool(string name, bool v) { SetBool(StringToHash(name), v); }
		public bool GetBool(int id) { bool v; return _bools.TryGetValue(id, out v) && v; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public void SetFloat(int id, float v) { _floats[id] = v; }
		public void SetFloat(string name, float v) { SetFloat(StringToHash(name), v); }
		public float GetFloat(int id) { float v; return _floats.TryGetValue(id, out v) ? v : 0f; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public void SetInteger(int id, int v) { _ints[id] = v; }
		public void SetInteger(string name, int v) { SetInteger(StringToHash(name), v); }
		public int GetInteger(int id) { int v; return _ints.TryGetValue(id, out v) ? v : 0; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
		{
			_state = stateNameHash;
			_stateTime = Mathf.Max(0f, normalizedTime) * StateLength();
		}
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Rebind() { _stateTime = 0f; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			float len = StateLength();
			return new AnimatorStateInfo { _hash = _state, _length = len, _normalizedTime = _stateTime / len };
		}

		/// <summary>Whether the trigger was set since the animator was made (the stand-in's record).</summary>
		public bool WasTriggered(string name) { return _triggerLog.Contains(StringToHash(name)); }
		/// <summary>Whether the trigger is set and not yet reset.</summary>
		public bool IsTriggerSet(string name) { return _triggers.Contains(StringToHash(name)); }
		/// <summary>The name of the state played last ("" when none).</summary>
		public string currentStateName { get { string n; return _names.TryGetValue(_state, out n) ? n : ""; } }

		float StateLength()
		{
			string n;
			float len;
			if (runtimeAnimatorController != null && _names.TryGetValue(_state, out n) && runtimeAnimatorController.stateLengths.TryGetValue(n, out len) && len > 0f)
				return len;
			return 1f;
		}

		internal void Advance()
		{
			_stateTime += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
		}
	}

	public static partial class Engine
	{
		static partial void StepAfterUpdate()
		{
			foreach (Object o in LiveObjects(typeof(Animator), false))
			{
				Animator a = (Animator)o;
				if (a.enabled) a.Advance();
			}
		}
	}
}
