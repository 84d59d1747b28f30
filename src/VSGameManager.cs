using UnityEngine;

/// <summary>
/// Single instance that survives scene loads; any later copy destroys its own GameObject in Awake.
/// </summary>
public class VSGameManager : MonoBehaviour {
	
	static private VSGameManager s_Instance = null;
	
	#region Public Delegates

	public delegate void CreateGameSuccessDelegate(VSGame game);
	public delegate void CreateGameFailureDelegate(VSError error);
	
	#endregion
	
	/// <summary>
	/// Each event starts with an empty handler, so it can be invoked without a null check even when
	/// nobody has subscribed.
	/// </summary>
	public static CreateGameSuccessDelegate OnCreateGameSuccess = delegate(VSGame game) {};
	public static CreateGameFailureDelegate OnCreateGameFailure = delegate(VSError error) {};
	
	public delegate void WorkingStatusChanged(bool isWorking);
	
	public static WorkingStatusChanged OnWorkingStatusChanged = delegate(bool isWorking) {};	
	
	#region Private Vars
	private VSGame _CurrentGame;
	private VSCreateGameService _CreateGameService;
	private VSUpdateGameService	_UpdateGameService;
	#endregion
	
	#region Public Vars
	public static VSGameManager Instance
	{
		get { return s_Instance; } 
	}
	
	public VSGame CurrentGame
	{
		get { return _CurrentGame; }
		set { _CurrentGame = value; }
	}
	
	public bool InGame
	{
		get { return (_CurrentGame != null); }
	}
	
	public bool IsWorking
	{
		// This stays true from the moment a service is assigned until its result callback clears
		// the reference.
		get { return _CreateGameService != null || _UpdateGameService != null; }
	}
	#endregion
	
	private VSGameManager()
	{
		
	}
	
	#region Unity Lifecycle
	private void Awake()
	{
		if (s_Instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			s_Instance = this;
		}
	}
	#endregion
	
	/// <summary>
	/// Submit the completed game.
	/// </summary>
	/// <param name='user'>
	/// The current user.
	/// </param>
	/// <param name='opponent'>
	/// The current opponent.
	/// </param>
	/// <param name='game'>
	/// The game model.
	/// </param>
	/// <param name='gameData'>
	/// Byte array of game data to be saved.
	/// </param>
	/// <param name='shortGameData'>
	/// Optional extra data that should be saved on the server in the game model.
	/// </param>
	public void SubmitGame(VSUser user, VSUser opponent, VSGame game, byte[] gameData, string shortGameData = null)
	{
		_CreateGameService = CreateService<VSCreateGameService>();
		_CreateGameService.OnCreateGameSuccess += CreateGameSuccessInternal;
		_CreateGameService.OnCreateGameFailure += CreateGameFailureInternal;
		_CreateGameService.destroyWhenFinished = true;

		_CreateGameService.CreateGame(user, opponent, game, gameData, shortGameData);

		// IsWorking is read when listeners are notified, so this has to run after
		// _CreateGameService is assigned.
		NotifyWorkingStatusChange();
	}
	
	private void NotifyWorkingStatusChange()
	{
		OnWorkingStatusChanged(IsWorking);
	}
	
	#region Utility Methods
	
	/// <summary>
	/// This will cancel any existing instance of a VSBaseService component, then create and attach a new one
	/// </summary>
	/// <returns>
	/// A service request instance
	/// </returns>
	private T CreateService<T>() where T : VSBaseService
	{
		// An existing component of the same type is only cancelled here; a new component is added
		// beside it rather than reused.
		T svc = GetComponent<T>();
		if (svc != null)
		{
			// Cancel any in-progress web request
			svc.Cancel();
		}
		return gameObject.AddComponent<T>();
	}
	#endregion
	
	#region Internal Service Response Methods
	private void CreateGameSuccessInternal(VSGame game)
	{
		// The reference is cleared first so that listeners of both events see IsWorking as false.
		_CreateGameService = null;
		Debug.Log("VSGameManager - Game creation success: " + game.Uuid);
		OnCreateGameSuccess(game);
		
		NotifyWorkingStatusChange();
	}
	
	private void CreateGameFailureInternal(VSError error)
	{
		_CreateGameService = null;
		Debug.LogError("VSGameManager - Failed to create game: " + error);
		OnCreateGameFailure(error);
		
		NotifyWorkingStatusChange();
	}
	#endregion
}
