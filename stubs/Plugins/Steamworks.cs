// Stand-in for Steamworks.NET (the Steam platform API). Not running unless a caller starts it through
// SteamPlatform.Start; started, it keeps the user, friends, stats, achievements, remote files and
// callbacks in memory. No key, no ownership check. Every call answers its empty value while it is off.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	/// <summary>Drives the stand-in platform: the Steam client a test starts, and what it holds.</summary>
	public static class SteamPlatform
	{
		public static bool running { get; private set; }
		public static string userName = "";
		public static ulong userId;
		public static string language = "";
		public static EPersonaState userState;
		public static int currentPlayers;
		public static readonly List<EPersonaState> friends = new List<EPersonaState>();
		public static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
		public static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		public static int storedStats;

		/// <summary>Starts the client with an empty memory; SteamAPI.Init succeeds from now on.</summary>
		public static void Start(string aUserName = "Player", string aLanguage = "english")
		{
			Stop();
			userName = aUserName;
			userId = 76561190000000001UL;
			language = aLanguage;
			userState = EPersonaState.k_EPersonaStateOnline;
			currentPlayers = 0;
			friends.Clear();
			achievements.Clear();
			files.Clear();
			storedStats = 0;
			running = true;
		}

		public static void Stop()
		{
			SteamAPI.Shutdown();
			running = false;
		}

		/// <summary>Posts a callback, as the client does when something happens (e.g. the overlay opens).</summary>
		public static void Post<T>(T aData) where T : struct
		{
			if (SteamAPI.initialized)
				SteamAPI.Queue(() => Callback<T>.Dispatch(aData));
		}
	}

	public static class SteamAPI
	{
		static readonly List<Action> _queue = new List<Action>();
		internal static bool initialized;
		internal static event Action onShutdown;

		public static bool Init()
		{
			initialized = SteamPlatform.running;
			return initialized;
		}

		public static void Shutdown()
		{
			initialized = false;
			_queue.Clear();
			if (onShutdown != null)
				onShutdown();
		}

		/// <summary>Runs the callbacks and call results posted since the last call.</summary>
		public static void RunCallbacks()
		{
			Action[] pending = _queue.ToArray();
			_queue.Clear();
			foreach (Action a in pending)
				a();
		}

		internal static void Queue(Action aAction) { _queue.Add(aAction); }
	}

	public class SteamManager : MonoBehaviour
	{
		static SteamManager _instance;
		bool _initialized;

		public static bool Initialized { get { return _instance != null && _instance._initialized && SteamAPI.initialized; } }

		void Awake()
		{
			// A later SteamManager simply takes over the instance here; the Steamworks.NET
			// SteamManager instead destroys any second copy of itself and is kept alive across
			// scene loads.
			_instance = this;
			_initialized = SteamAPI.Init();
		}

		void OnDestroy()
		{
			if (_instance != this)
				return;
			_instance = null;
			if (_initialized)
				SteamAPI.Shutdown();
		}

		void Update()
		{
			if (Initialized)
				SteamAPI.RunCallbacks();
		}
	}

	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T param);

		static readonly List<Callback<T>> _registered = new List<Callback<T>>();
		readonly DispatchDelegate _func;

		static Callback() { SteamAPI.onShutdown += () => _registered.Clear(); }

		Callback(DispatchDelegate aFunc) { _func = aFunc; }

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> c = new Callback<T>(func);
			_registered.Add(c);
			return c;
		}

		internal static void Dispatch(T aData)
		{
			foreach (Callback<T> c in _registered.ToArray())
				c._func(aData);
		}
	}

	public sealed class CallResult<T> where T : struct
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		APIDispatchDelegate _func;

		public static CallResult<T> Create(APIDispatchDelegate func = null) { return new CallResult<T> { _func = func }; }

		/// <summary>Waits for the result of that call; the result runs the delegate once.</summary>
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null)
				_func = func;
			CallResults.Wait(hAPICall, (data, failure) =>
			{
				if (_func != null)
					_func((T)data, failure);
			});
		}
	}

	/// <summary>The results of asynchronous calls, delivered by the next RunCallbacks.</summary>
	static class CallResults
	{
		static readonly Dictionary<ulong, object> _results = new Dictionary<ulong, object>();
		static ulong _next;

		internal static SteamAPICall_t Complete(object aResult)
		{
			SteamAPICall_t handle = new SteamAPICall_t(++_next);
			_results[handle.m_SteamAPICall] = aResult;
			return handle;
		}

		internal static void Wait(SteamAPICall_t aHandle, Action<object, bool> aOnResult)
		{
			object result;
			if (!_results.TryGetValue(aHandle.m_SteamAPICall, out result))
				return;
			_results.Remove(aHandle.m_SteamAPICall);
			// The result is queued with the failure flag always false; in Steamworks.NET the
			// delegate is told when the call failed on I/O.
			SteamAPI.Queue(() => aOnResult(result, false));
		}
	}

	public struct SteamAPICall_t
	{
		/// <summary>
		/// Steamworks.NET marks an invalid call handle with 0, unlike this stub, which uses all
		/// bits set.
		/// </summary>
		public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0xffffffffffffffffUL);
		public ulong m_SteamAPICall;
		public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
	}

	public struct CSteamID
	{
		public ulong m_SteamID;
		public CSteamID(ulong id) { m_SteamID = id; }
		public override string ToString() { return m_SteamID.ToString(); }
	}

	public enum EPersonaState
	{
		k_EPersonaStateOffline = 0,
		k_EPersonaStateOnline = 1,
		k_EPersonaStateBusy = 2,
		k_EPersonaStateAway = 3,
		k_EPersonaStateSnooze = 4,
		k_EPersonaStateLookingToTrade = 5,
		k_EPersonaStateLookingToPlay = 6,
		k_EPersonaStateMax,
	}

	[Flags]
	public enum EFriendFlags
	{
		k_EFriendFlagImmediate = 0x04,
	}

	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}

	public struct UserStatsReceived_t
	{
		public int m_eResult;
		public CSteamID m_steamIDUser;
	}

	public struct NumberOfCurrentPlayers_t
	{
		public byte m_bSuccess;
		public int m_cPlayers;
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() { return SteamAPI.initialized ? SteamPlatform.userName : ""; }

		public static EPersonaState GetPersonaState() { return SteamAPI.initialized ? SteamPlatform.userState : EPersonaState.k_EPersonaStateOffline; }

		/// <summary>
		/// The flags are ignored here, so every friend in SteamPlatform.friends counts; Steam
		/// counts only friends that match the flags.
		/// </summary>
		public static int GetFriendCount(EFriendFlags iFriendFlags) { return SteamAPI.initialized ? SteamPlatform.friends.Count : 0; }

		/// <summary>A friend's id is its index in SteamPlatform.friends.</summary>
		public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
		{
			return SteamAPI.initialized && iFriend >= 0 && iFriend < SteamPlatform.friends.Count ? new CSteamID((ulong)iFriend) : new CSteamID(0);
		}

		public static EPersonaState GetFriendPersonaState(CSteamID steamIDFriend)
		{
			int i = (int)steamIDFriend.m_SteamID;
			return SteamAPI.initialized && i < SteamPlatform.friends.Count ? SteamPlatform.friends[i] : EPersonaState.k_EPersonaStateOffline;
		}
	}

	public static class SteamUser
	{
		public static CSteamID GetSteamID() { return new CSteamID(SteamAPI.initialized ? SteamPlatform.userId : 0); }
	}

	public static class SteamApps
	{
		public static string GetCurrentGameLanguage() { return SteamAPI.initialized ? SteamPlatform.language : ""; }
	}

	public static class SteamUserStats
	{
		/// <summary>Posts UserStatsReceived_t for the user.</summary>
		public static bool RequestCurrentStats()
		{
			if (!SteamAPI.initialized)
				return false;
			SteamPlatform.Post(new UserStatsReceived_t { m_eResult = 1, m_steamIDUser = SteamUser.GetSteamID() });
			return true;
		}

		public static SteamAPICall_t GetNumberOfCurrentPlayers()
		{
			if (!SteamAPI.initialized)
				return SteamAPICall_t.Invalid;
			return CallResults.Complete(new NumberOfCurrentPlayers_t { m_bSuccess = 1, m_cPlayers = SteamPlatform.currentPlayers });
		}

		public static bool SetAchievement(string pchName)
		{
			if (!SteamAPI.initialized || string.IsNullOrEmpty(pchName))
				return false;
			// Any non-empty name is accepted and unlocked at once; Steam fails for a name that is
			// not an achievement of the app.
			SteamPlatform.achievements[pchName] = true;
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = false;
			return SteamAPI.initialized && pchName != null && SteamPlatform.achievements.TryGetValue(pchName, out pbAchieved);
		}

		public static bool StoreStats()
		{
			if (!SteamAPI.initialized)
				return false;
			// Only a counter goes up; Steam stores the stats asynchronously and posts a callback
			// when done, which this stub never does.
			SteamPlatform.storedStats++;
			return true;
		}
	}

	public static class SteamRemoteStorage
	{
		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			if (!SteamAPI.initialized || cubData < 0 || cubData > pvData.Length)
				return false;
			byte[] copy = new byte[cubData];
			Array.Copy(pvData, copy, cubData);
			SteamPlatform.files[pchFile] = copy;
			return true;
		}

		public static int GetFileSize(string pchFile)
		{
			byte[] data;
			return SteamAPI.initialized && SteamPlatform.files.TryGetValue(pchFile, out data) ? data.Length : 0;
		}

		/// <summary>Whether the file was read (the game's caller takes the answer as a bool).</summary>
		public static bool FileRead(string pchFile, byte[] pvData, int cubDataToRead)
		{
			byte[] data;
			if (!SteamAPI.initialized || !SteamPlatform.files.TryGetValue(pchFile, out data))
				return false;
			Array.Copy(data, pvData, Math.Min(Math.Min(cubDataToRead, pvData.Length), data.Length));
			return true;
		}
	}
}
