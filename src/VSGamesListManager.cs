/*
 * Keeps a per-user cache of games keyed by game uuid, plus a list of matchmaking users, in a
 * single instance that survives scene loads. GetGames attaches a VSGetGamesService component that
 * fetches either the full list or only the changes since latestChangedDate. Its success callback
 * either rebuilds or patches the cache, then raises OnGetGamesSuccess with a copy. When the
 * logged-in user changes, the cache and refresh state are cleared, so the next request is a full
 * one. Matchmaking users are fetched once in Awake and filtered on every read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VSGamesListManager : MonoBehaviour {
    static private VSGamesListManager s_Instance;
    /// <summary>
    /// Compared against Time.realtimeSinceStartup, so the interval is measured in real seconds,
    /// including while paused.
    /// </summary>
    const float FULL_REFRESH_INTERVAL = 900f; // 15 minutes
    Dictionary<string, VSGame> currentGames;
    VSUser currentUser;
    // DateTime param used to refresh game list.
    DateTime? latestChangedDate = null;
    // When did we pull in the list of games.
    float? lastFullUpdate = null;
    /// <summary>
    /// Set when the app resumes. It lets the next user-requested GetGames bypass the incremental
    /// path and fetch the full list, and that request then clears it.
    /// </summary>
    bool userRequestedFullUpdateAvailable;

    #region Public Delegates

    public delegate void GetGamesSuccessDelegate(List<VSGame> games);

    public delegate void GetGamesFailureDelegate(VSError error);

    #endregion

    // Events
    public static GetGamesSuccessDelegate OnGetGamesSuccess = delegate (List<VSGame> games) { };

    public static GetGamesFailureDelegate OnGetGamesFailure = delegate (VSError error) { };

    public static Action OnMatchmakingUsersUpdated = delegate() { };

    #region Service Vars

    VSGetGamesService getGamesService;

    VSCreateGameService createGameService;

    VSGetMatchmakingUsersService getMatchmakingUsersService;

    #endregion

    #region Private Vars

    List<VSUser> matchmakingUsers;

    #endregion

    #region Public Vars

    public static VSGamesListManager Instance
    {
        get { return s_Instance; }
    }

    /// <summary>
    /// A fresh list is built on every read, so callers may modify it without touching the cache.
    /// Before the first full load this is an empty list.
    /// </summary>
    public List<VSGame> CurrentGames
    {
        get
        {
            if (currentGames == null)
            {
                return new List<VSGame>();
            }
            return new List<VSGame>(currentGames.Values);
        }
    }

    public bool IsLoading
    {
        get { return getGamesService != null; }
    }

    /// <summary>
    /// Recomputed on every read. For example, with users A, B and C, current user A, and a cached
    /// game whose OtherUuid is C, the result is just B.
    /// </summary>
    public List<VSUser> MatchmakingUsers
    {
        get
        {
            if (matchmakingUsers == null)
            {
                return new List<VSUser>();
            }
            // Get current user
            string filterUuid = String.Empty;
            if (VSUserManager.Instance.CurrentUser != null)
            {
                filterUuid = VSUserManager.Instance.CurrentUser.Uuid;
            }

            // Get others you are waiting on.
            HashSet<string> waitingOnUuids = new HashSet<string>();
            if (currentGames != null)
            {
                foreach (VSGame game in currentGames.Values)
                {
                    waitingOnUuids.Add(game.OtherUuid);
                }
            }

            // Test for contain.
            List<VSUser> shortList = new List<VSUser>();
            foreach (VSUser user in matchmakingUsers)
            {
                if (user.Uuid == filterUuid)
                {
                    continue;
                } // Filter out self.
                if (waitingOnUuids.Contains(user.Uuid))
                {
                    continue;
                } // Filter out users in your games.
                shortList.Add(user);
            }
            return shortList;
        }
    }

    #endregion

    #region Unity Lifecycle

    /// <summary>
    /// A second instance destroys its own GameObject. The first instance subscribes to user changes
    /// and starts the matchmaking fetch immediately.
    /// </summary>
    protected void Awake()
    {
        if (s_Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            s_Instance = this;

            VSUserManager.OnCurrentUserUpdated += OnCurrentUserUpdated;

            getMatchmakingUsersService = gameObject.AddComponent<VSGetMatchmakingUsersService>();
            getMatchmakingUsersService.OnGetUsersSuccess = GetMatchmakingUsersSuccess;
            getMatchmakingUsersService.GetUsers();
            getMatchmakingUsersService.destroyWhenFinished = true;
        }
    }

    /// <summary>
    /// Detaches all handlers so that a pending service callback or the static user event cannot
    /// reach a destroyed manager.
    /// </summary>
    protected void OnDestroy()
    {
        CancelGetGames();

        if (getMatchmakingUsersService != null)
        {
            getMatchmakingUsersService.OnGetUsersSuccess -= GetMatchmakingUsersSuccess;
        }

        VSUserManager.OnCurrentUserUpdated -= OnCurrentUserUpdated;
    }

    protected void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            userRequestedFullUpdateAvailable = true;
        }
    }
    #endregion

    /// <summary>
    /// An update for the same uuid keeps the cache intact. A logout or a different user resets
    /// everything, and because lastFullUpdate becomes null, the next GetGames is a full fetch.
    /// </summary>
    private void OnCurrentUserUpdated(bool isLoggedIn, VSUser newUser, bool isRefresh)
    {
        if (newUser == null)
        {
            currentGames = null;
            currentUser = null;
            latestChangedDate = null;
            lastFullUpdate = null;
        }
        else if (currentUser == null || currentUser.Uuid != newUser.Uuid)
        {
            currentGames = null;
            currentUser = newUser;
            latestChangedDate = null;
            lastFullUpdate = null;
        }
    }

    public static void GameChanged(string uuid, VSGame updatedGame)
    {
        if (s_Instance != null)
        {
            s_Instance.OnGameChanged(uuid, updatedGame);
        }
    }

    /// <summary>
    /// A null updatedGame removes a known uuid. Changes that arrive before the first full load are
    /// logged as errors and dropped.
    /// </summary>
    public void OnGameChanged(string uuid, VSGame updatedGame)
    {
        if (currentGames == null)
        {
            Debug.LogError("Oops, OnGameChanged -> currentGames == null");
            return;
        }
        if (uuid != null && updatedGame != null)
        {
            currentGames[uuid] = updatedGame;
        }
        else if (uuid != null && currentGames.ContainsKey(uuid))
        {
            currentGames.Remove(uuid);
        }
    }

    /// <summary>
    /// Returns true only when every check passes. For example, if the last full fetch was at 100s
    /// and it is now 1100s, the difference of 1000 exceeds 900 and a full fetch is chosen.
    /// </summary>
    private bool ShouldDoIncrementalUpdate(bool userRequested)
    {
        if (userRequested && userRequestedFullUpdateAvailable)
        {
            // The user has requestion a refresh after resuming the app.
            return false;
        }
        if (lastFullUpdate == null || Mathf.Abs(Time.realtimeSinceStartup - lastFullUpdate.Value) > FULL_REFRESH_INTERVAL)
        {
            // It has been more than 15 minutes.
            return false;
        }
        if (currentGames == null || latestChangedDate == null)
        {
            // We don't have the current game list.
            return false;
        }
        return true;
    }

    #region Service Requests

    /// <summary>
    /// Returns early while a request is in flight or no user is logged in, so requests never stack
    /// up. When lastUpdated stays null, the service is asked for the full list.
    /// </summary>
    public void GetGames(bool userRequested = false)
    {
        if (getGamesService != null || VSUserManager.Instance.CurrentUser == null)
        {
            return;
        }

        DateTime? lastUpdated = null;
        if (ShouldDoIncrementalUpdate(userRequested))
        {
            lastUpdated = latestChangedDate.Value;
        }
        else if (userRequested)
        {
            // The resume flag is consumed only by a full fetch that the user requested; an
            // incremental path never clears it.
            userRequestedFullUpdateAvailable = false;
        }

        getGamesService = gameObject.AddComponent<VSGetGamesService>();
        getGamesService.OnGetGamesSuccess += GetGamesSuccess;
        getGamesService.OnGetGamesFailure += GetGamesFailure;
        getGamesService.GetGames(VSUserManager.Instance.CurrentUser, lastUpdated);

        // Tell the service to delete itself when the request is complete.
        getGamesService.destroyWhenFinished = true;
    }

    /// <summary>
    /// Handlers are removed before Cancel so that a late response cannot update the cache.
    /// </summary>
    private void CancelGetGames()
    {
        if (getGamesService != null)
        {
            getGamesService.OnGetGamesSuccess -= GetGamesSuccess;
            getGamesService.OnGetGamesFailure -= GetGamesFailure;
            getGamesService.Cancel();
        }
    }
    #endregion

    #region Internal Service Response Methods
    /// <summary>
    /// A full result replaces the dictionary and stamps lastFullUpdate. An incremental result is
    /// merged entry by entry through OnGameChanged. A non-null lastUpdated becomes the cursor for
    /// the next incremental request; a null value keeps the previous cursor.
    /// </summary>
    private void GetGamesSuccess(List<VSGame> games, bool isIncremental, DateTime? lastUpdated)
    {
        getGamesService = null;
        if (!isIncremental)
        {
            currentGames = new Dictionary<string, VSGame>(games.Count);
            foreach (VSGame game in games)
            {
                currentGames[game.Uuid] = game;
            }
            lastFullUpdate = Time.realtimeSinceStartup;
        }
        else
        {
            foreach (VSGame game in games)
            {
                OnGameChanged(game.Uuid, game);
            }
        }
        if (lastUpdated != null)
        {
            latestChangedDate = lastUpdated;
        }
        OnGetGamesSuccess(CurrentGames);
        return;
    }

    private void GetGamesFailure(VSError error)
    {
        // A 500 error discards the cache and timestamps, forcing the next GetGames to do a full
        // fetch. Other errors leave the cached state untouched.
        if (error.ErrorCode == 500)
        {
            lastFullUpdate = null;
            latestChangedDate = null;
            currentGames = null;
        }
        getGamesService = null;
        OnGetGamesFailure(error);
    }

    /// <summary>
    /// Only the raw list is stored here. Filtering out self and current opponents happens lazily in
    /// MatchmakingUsers.
    /// </summary>
    private void GetMatchmakingUsersSuccess(List<VSUser> users)
    {
        matchmakingUsers = users;
        OnMatchmakingUsersUpdated();

        for (int i = 0; i < users.Count; ++i)
        {
            Debug.Log("User #" + (i + 1) + ":   " + users[i].Name + "       " + users[i].Uuid + "    " + users[i].Wins + "/" + users[i].Losses);
        }
    }
    #endregion

}
