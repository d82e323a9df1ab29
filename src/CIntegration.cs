/*
 * Wraps Steamworks calls behind static methods for user identity, friends, achievements, player
 * counts, overlay state, cloud files and language, and returns fallback values when Steam is not
 * initialized. A single MonoBehaviour instance, found or created through Inst and kept across
 * scene loads, holds the Steam callback objects, the cached friend list and the pending delegates.
 * Asynchronous requests store the caller's delegate and start a Steam call. The matching handler,
 * OnNumberOfCurrentPlayers or OnRequestStats, then invokes the stored delegates once and clears
 * them. Awake adds SteamManager before OnEnable runs, and OnEnable creates its callbacks only
 * while Online is true.
 */
using UnityEngine;
using System.Collections.Generic;
using Steamworks;


public class CIntegration : MonoBehaviour
{

	#region Enums

	/// <summary>
	/// Mirrors EPersonaState value for value, so that SteamState can translate each case directly.
	/// </summary>
	public enum UserState
	{
		Away,
		Busy,
		LookingToPlay,
		LookingToTrade,
		Max,
		Offline,
		Online,
		Snooze,
	}

	public enum Lang
	{
		EN,
		ES,
		DE,
		FR,
		PT,
		OTHER,
		NONE,
	}

	#endregion Enums




	#region Const/Static

	public const Lang DEFAULT_LANG				= Lang.EN;

	/// <summary>
	/// Maps the name from SteamApps.GetCurrentGameLanguage to Lang, with "brazilian" and
	/// "portuguese" both giving PT; GetLanguage returns NONE for unlisted names, not DEFAULT_LANG.
	/// </summary>
	private static readonly Dictionary<string, Lang> STEAM_LANG = new Dictionary<string, Lang>()
	{
		{ "", Lang.NONE },
		{ "spanish", Lang.ES },
		{ "brazilian", Lang.PT },
		{ "portuguese", Lang.PT },
		{ "german", Lang.DE },
		{ "french", Lang.FR },
		{ "english", Lang.EN },
	};

	#endregion Const/Static

	#region Variables

	private static CIntegration _inst			= null;
	[SerializeField] private GameObject _gamejoltPrefab	= null;

	private CAchievements _achievements		= null;

	private System.Action<bool, int> _onNumberOfPlayers = null;
	private System.Action<CAchievement[]> _onGetAchievementsCallback = null;

	#endregion Variables

	/// <summary>
	/// A new IntegrationManager object is created only when no component exists in the scene;
	/// AddComponent runs Awake at once, which sets _inst, so the return sees the new instance.
	/// </summary>
	public static CIntegration Inst
	{
		get
		{
			if (_inst == null)
			{
				_inst = FindObjectOfType<CIntegration>();
			}

			if (_inst == null)
			{
				GameObject mng = new GameObject("IntegrationManager");
				mng.AddComponent<CIntegration>();
			}

			return _inst;
		}
	}
	
	public static bool integrationEnabled { get; private set; }

	public static int numberOfCurrentPlayers { get; private set; }
	/// <summary>
	/// Every wrapper checks this, so all Steam calls are skipped until SteamManager reports
	/// initialization.
	/// </summary>
	public static bool Online
	{
		get
		{
			if (SteamManager.Initialized)
			{
				return true;
			}
			return false;
		}
	}

	private Callback<GameOverlayActivated_t>	_gameOverlayActivated	= null;
	private Callback<UserStatsReceived_t>		_userStatsReceived		= null;
	/// <summary>
	/// Created in OnEnable; GetNumberOfPlayers binds it to each new API call handle.
	/// </summary>
	private CallResult<NumberOfCurrentPlayers_t> _numberOfCurrentPlayers = null;

	/// <summary>
	/// Filled by UpdateFriendsList; GetFriendState indexes into it, so an index refers to the
	/// friend order at the last refresh.
	/// </summary>
	private CSteamID[]	_steamFriendsList		= null;

	/// <summary>
	/// Any state not listed keeps the Offline default.
	/// </summary>
	public static CIntegration.UserState SteamState(EPersonaState aState)
	{
		UserState ret = UserState.Offline;
		switch (aState)
		{
			case EPersonaState.k_EPersonaStateAway:
				ret = UserState.Away;
				break;
			case EPersonaState.k_EPersonaStateBusy:
				ret = UserState.Busy;
				break;
			case EPersonaState.k_EPersonaStateLookingToPlay:
				ret = UserState.LookingToPlay;
				break;
			case EPersonaState.k_EPersonaStateLookingToTrade:
				ret = UserState.LookingToTrade;
				break;
			case EPersonaState.k_EPersonaStateMax:
				ret = UserState.Max;
				break;
			case EPersonaState.k_EPersonaStateOffline:
				ret = UserState.Offline;
				break;
			case EPersonaState.k_EPersonaStateOnline:
				ret = UserState.Online;
				break;
			case EPersonaState.k_EPersonaStateSnooze:
				ret = UserState.Snooze;
				break;
		}

		return ret;
	}


	#region Main

	protected virtual void Awake()
	{
		// A second instance destroys its own GameObject, so only the first one survives.
		if (_inst != null && _inst != this)
		{
			Destroy(this.gameObject);
			return;
		}

		_inst	= this;

		// DontDestroyOnLoad applies only to root objects, so an instance placed under a parent
		// follows that parent's lifetime.
		if (this.transform.parent == null)
		{
			DontDestroyOnLoad(this.gameObject);
		}

		integrationEnabled = false;
		_achievements = this.GetComponent<CAchievements>();
		if (_achievements == null)
		{
			this.gameObject.AddComponent<CAchievements>();
		}
		this.gameObject.AddComponent<Steamworks.SteamManager>();

		integrationEnabled = true;

		// The reply goes to OnRequestStats; with no pending delegate, that handler only builds the
		// list and drops it.
		SteamUserStats.RequestCurrentStats ();
	}

	private void OnEnable()
	{
		if (Online)
		{
			_numberOfCurrentPlayers	= CallResult<NumberOfCurrentPlayers_t>.Create(OnNumberOfCurrentPlayers);
			_userStatsReceived		= Callback<UserStatsReceived_t>.Create(OnRequestStats);
		}
	}

	private void OnDestroy()
	{
		// A destroyed duplicate must not clear the reference held by the surviving instance.
		if (_inst != this)
		{
			return;
		}

		_inst	= null;
	}

	protected virtual void Start()
	{
		CPlatformData.Load();
	} 

	#endregion Main

	#region Basic Methods

	//WrappedFunction
	public static string GetUserName()
	{
		if (Online)
		{
			return SteamFriends.GetPersonaName();
		}
		return string.Empty;
	}

	//WrappedFunction
	public static int GetFriendCount()
	{
		if (Online)
		{
			return SteamFriends.GetFriendCount (EFriendFlags.k_EFriendFlagImmediate);
		}
		// Returns -1 when offline, which sets it apart from a real count of zero; GetFriendsCount
		// returns 0 in that case instead.
		return -1;
	}

	//WrappedFunction
	public static CIntegration.UserState GetUserState()
	{
		if (Online)
		{
			return CIntegration.SteamState(SteamFriends.GetPersonaState() );
		}
		return CIntegration.UserState.Offline;
	}

	//WrappedFunction
	public static UnityEngine.Analytics.Gender GetUserGender()
	{
		return UnityEngine.Analytics.Gender.Unknown;
	}

	//WrappedFunction
	public static string GetUserID()
	{
		if (Online)
		{
			return SteamUser.GetSteamID().ToString();
		}
		return string.Empty;
	}


	//WrappedFunction
	public static void GetNumberOfPlayers( System.Action<bool, int> aCallback )
	{
		if ( CIntegration.integrationEnabled == false || Online == false )
		{
			return ;
		}

		// Removing the delegate before adding it keeps one subscription per delegate when calls
		// repeat before a reply; every subscribed delegate receives the next reply.
		Inst._onNumberOfPlayers -= aCallback;
		Inst._onNumberOfPlayers += aCallback;

		SteamAPICall_t handle = SteamUserStats.GetNumberOfCurrentPlayers();
		// Binding the handle routes the result to OnNumberOfCurrentPlayers when Steam delivers it.
		Inst._numberOfCurrentPlayers.Set( handle, null );
	}

	//WrappedFunction
	public static void UpdateFriendsList()
	{
		if (CIntegration.integrationEnabled == false || Online == false)
		{
			return ;
		}
		
		int friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
		// The array is sized to the friend count at call time, so friends added later are missing
		// until the next refresh.
		Inst._steamFriendsList	= new CSteamID[friendCount];
		for (int i = 0; i < friendCount; i++)
		{
			Inst._steamFriendsList[i] = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
		}
	}

	//WrappedFunction
	public static int GetFriendsCount()
	{
		if (CIntegration.integrationEnabled == false || Online == false)
		{
			return 0;
		}

		return SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
	}

	//WrappedFunction
	public static CIntegration.UserState GetFriendState(int aIndex)
	{
		if (CIntegration.integrationEnabled == false || Online == false)
		{
			return UserState.Offline;
		}

		// The list is filled lazily on first use; aIndex must lie in 0 to count-1 of that refresh,
		// or the array access throws.
		if (Inst._steamFriendsList == null)
		{
			UpdateFriendsList();
		}

		return SteamState(SteamFriends.GetFriendPersonaState(Inst._steamFriendsList[aIndex]));
	}

	#endregion Basic Methods
	
	#region Achievements Methods

	//WrappedFunction
	public static void UnlockAchievement(CAchievement aAchievement, System.Action<bool> aCallback = null)
	{
		if (CIntegration.integrationEnabled == false || Online == false)
		{
			return ;
		}

		// The && short-circuits, so StoreStats runs only after SetAchievement succeeds; lOk is
		// false if either call fails.
		bool lOk = SteamUserStats.SetAchievement(aAchievement.idSteam) && SteamUserStats.StoreStats();
		if (aCallback != null)
		{
			aCallback(lOk);
		}
	}

	//WrappedFunction
	public static void GetAchievement(CAchievement aAchievement, System.Action<CAchievement> aCallback = null)
	{
		if (CIntegration.integrationEnabled == false || Online == false)
		{
			return ;
		}

		Debug.Log("Getting achievement: " + aAchievement.idSteam);
		bool achieved;
		SteamUserStats.GetAchievement(aAchievement.idSteam, out achieved);

		// Working on a copy leaves the caller's object unchanged; only the copy gets the unlocked
		// flag.
		CAchievement achievement = new CAchievement();
		achievement.CopyFrom(aAchievement);

		achievement.unlocked = achieved;

		if (aCallback != null)
		{
			aCallback(achievement);
		}
	}

	//NotWrapped
	public static void GetAchievement(CAchievement[] aAchievements, System.Action<CAchievement[]> aCallback = null)
	{
		if (CIntegration.integrationEnabled == false || Online == false)
		{
			return ;
		}

		return;
	}

	//NotWrapped
	public static void GetAllAchievements(System.Action<CAchievement[]> aCallback)
	{
		if (CIntegration.integrationEnabled == false || Online == false)
		{
			return ;
		}

		// Uses the same remove-then-add deduplication; OnRequestStats invokes the stored delegates
		// once stats arrive.
		Inst._onGetAchievementsCallback -= aCallback;
		Inst._onGetAchievementsCallback += aCallback;

		SteamUserStats.RequestCurrentStats ();
	}

	#endregion Achievements Methods

	#region Special Actions Methods

	public Callback<GameOverlayActivated_t> GetSteamOverlayHandler()
	{
		return _gameOverlayActivated;
	}

	public Callback<UserStatsReceived_t> GetSteamUserStatsHandler()
	{
		return _userStatsReceived;
	}
	
	public static bool SaveFile<T>(T aData, string aFilename)
	{
		// SaveFile and LoadFile both append ".pgd", so "save" is stored and read as "save.pgd".
		string fileName = aFilename + ".pgd";
		byte[] bytes = CSaveLoad.Serialize(aData);
		return SteamRemoteStorage.FileWrite( fileName, bytes, bytes.Length );
	}

	public static void LoadFile<T>(ref T aData, string aFilename)
	{
		string fileName = aFilename + ".pgd";
		// The buffer is sized from the stored file size before the read.
		int size = SteamRemoteStorage.GetFileSize (fileName);
		byte[] buf = new byte[size];

		bool read = SteamRemoteStorage.FileRead( fileName, buf, buf.Length );
		// A failed read leaves aData as it was.
		if (read)
		{
			aData = CSaveLoad.Deserialize<T>( buf );
		}
	}

	//WrappedFunction
	/// <summary>
	/// Return current language
	/// </summary>
	public static CIntegration.Lang GetLanguage()
	{
		//STEAM
		string lang			= SteamApps.GetCurrentGameLanguage();
		
		// Any name not in STEAM_LANG reaches the NONE return below.
		if (STEAM_LANG.ContainsKey(lang))
		{
			return STEAM_LANG[lang];
		}



		//Default	
		return CIntegration.Lang.NONE;
	}


	#endregion Special Actions Methods

	#region Private Methods

	private static int[] GetAchievementIDs( CAchievement[] aAchievements )
	{
		int[] ids			= new int[aAchievements.Length];
		for (int i = 0; i < ids.Length; i++)
		{
		}
		return ids;
	}

	#endregion Private Methods

	public static void	SetOnOverlay( System.Action<bool> aCallback )
	{
		if (SteamManager.Initialized)
		{
			// Each call replaces the previous Callback, so only the latest delegate receives
			// overlay events.
			Inst._gameOverlayActivated = Callback< GameOverlayActivated_t >.Create( GetOnOverlayCallbackSteam( aCallback ) );
		}
	}

	private void		CallNumberOfPlayers( bool aSuccess, int aNum )
	{
		if ( _onNumberOfPlayers != null )
		{
			_onNumberOfPlayers( aSuccess, aNum );
			// Clearing after the call makes each subscription one-shot, so a caller must request
			// again for another count.
			_onNumberOfPlayers = null;
		}
	}

	private static Callback<GameOverlayActivated_t>.DispatchDelegate GetOnOverlayCallbackSteam( System.Action<bool> aCallback )
	{
		return (aState) =>
		{
			// m_bActive is a numeric flag, so any nonzero value means the overlay is open.
			aCallback( aState.m_bActive != 0 );
		};
	}

	private void OnNumberOfCurrentPlayers( NumberOfCurrentPlayers_t aCallback, bool aIOFailure )
	{
		// Callers are notified even on failure, with success false; the cached
		// numberOfCurrentPlayers changes only when the flag is set and there is no IO failure.
		CallNumberOfPlayers( aCallback.m_bSuccess != 0 && !aIOFailure, aCallback.m_cPlayers);
		if ( aCallback.m_bSuccess != 0 && !aIOFailure )
		{
			numberOfCurrentPlayers = aCallback.m_cPlayers;
		}
	}

	private void	OnRequestStats( UserStatsReceived_t aData )
	{
		// Builds one new CAchievement per entry in CAchievements, filled through CopyFrom, so
		// callers get objects separate from the stored entries, unlocked as the platform has them.
		CAchievement[] achievementsList = new CAchievement[CAchievements.Inst.GetAchievementsLength()] ;
		for( int i = 0; i < achievementsList.Length; ++i )
		{
			CAchievement achievement		= new CAchievement();
			achievement.CopyFrom(CAchievements.Inst.GetAchievementData(i));
			SteamUserStats.GetAchievement(achievement.idSteam, out achievement.unlocked);

			achievementsList[i]		= achievement;
		
		}

		if (	_onGetAchievementsCallback != null )
		{
			_onGetAchievementsCallback.Invoke( achievementsList );
			// Cleared so that each delegate registered through GetAllAchievements fires only once.
			_onGetAchievementsCallback = null;
		}
	}

}
