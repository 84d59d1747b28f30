/*
 * Keeps one instance alive across scene loads and tracks total play time. Each pause adds the time
 * since the last resume to "totalSessionTime" and saves, and each resume restarts the clock.
 */
using UnityEngine;

public class KeychainPrefsAutoSave : MonoBehaviour
{
    public const string TOTAL_SESSION_TIME = "totalSessionTime";

    public static KeychainPrefsAutoSave Instance { get; private set; }

    private bool playing = false;
    public static float totalSessionTime = 0;
    private float sessionStart;

    /// <summary>
    /// Stored total plus the time since the last resume, e.g. a stored 100, a resume at 10 and a
    /// current time of 70 give 160 seconds.
    /// </summary>
    public float CurrentTotalRunningTime {
        get
        {
            float currentSession = Time.time - sessionStart;
            float totalRunning = KeychainPrefs.GetFloat(TOTAL_SESSION_TIME);
            return currentSession + totalRunning;
        }
    }

    void Awake() {
        // A second copy, such as one in a reloaded scene, destroys itself so Instance stays the
        // first one.
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start () {
        Instance = this;
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            float currentSessionDuration = Time.time - sessionStart;
            float previousSessionTime = KeychainPrefs.GetFloat(TOTAL_SESSION_TIME);
            KeychainPrefs.SetFloat(TOTAL_SESSION_TIME, previousSessionTime + currentSessionDuration);
            KeychainPrefs.Save(true);
        }
        else
        {
            // Resuming restarts the session clock so the time spent paused isn't counted.
            sessionStart = Time.time;
        }
    }
}
