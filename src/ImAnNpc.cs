/*
 * Boots the app. It caps the frame rate and checks connectivity, Firebase auth, maintenance and
 * version, then starts ads. Next it either loads an existing user and joins the match server, or
 * opens sign-up for a new one. It also holds the custom-property keys that the round code reads
 * and writes. Errors and exceptions logged on any thread are queued under a lock and turned into
 * one generic error screen on the next Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ImAnNpc : MonoBehaviour
{
    public const float ASTEROIDS_MIN_SPAWN_TIME = 5f;
    public const float ASTEROIDS_MAX_SPAWN_TIME = 10f;

    public const float PLAYER_RESPAWN_TIME = 4f;
    public const int PLAYER_MAX_LIVES = 3;

    // Custom player properties key.
    public const string PLAYER_LIVES = "playerLives";
    public const string PLAYER_READY = "isPlayerReady";
    public const string PLAYER_CURRENT_CHARACTER = "currentCharacter";
    public const string PLAYER_NAME = "playerName";
    public const string PLAYER_ALIVE = "playerAlive";
    public const string PLAYER_LOADED_LEVEL = "playerLoadedLevel";
    public const string PLAYER_CHARACTER_INDEX = "playerCharacterIndex";

    private const float GAME_VERSION = 1.0f;

    [SerializeField] FirebaseController firebaseController;
    [SerializeField] GameManager gameManager;
    [SerializeField] Camera mainCamera;

    /// <summary>
    /// The values follow UnityEngine.LogType numbering, so the cast in CaptureLogThread keeps each
    /// kind.
    /// </summary>
    public enum _LogType
    {
        Assert = 1,
        Error = 0,
        Exception = 4,
        Log = 3,
        Warning = 2,
    }

    public class Log
    {
        public _LogType logType;
        public string condition;
        public string stacktrace;
        public int sampleId;
        public int count = 1;

        public Log CreateCopy()
        {
            return (Log)MemberwiseClone();
        }

        public float GetMemoryUsage()
        {
            // Estimated bytes: 8, plus 2 per character of each string, plus 4. For example, 10 and
            // 20 characters give 8 + 20 + 40 + 4 = 72.
            return 8 + condition.Length * 2 + stacktrace.Length * 2 + 4;
        }
    }

    private List<Log> threadedLogs = new List<Log>();

    void Start()
    {
        Application.targetFrameRate = 30;
        // This callback can run off the main thread, which is why threadedLogs is locked.
        Application.logMessageReceivedThreaded += CaptureLogThread;

        FindObjectOfType<GameInterfaceController>().ShowInit();

        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            FindObjectOfType<GameInterfaceController>().ShowError("Not connected to internet.");
            yield break;
        }

        yield return firebaseController.Auth(); // login-in to firebase

        yield return CheckApplicationState(); // check if app has some problems
        // An error screen raised by either state check stops startup here.
        if (FindObjectOfType<GameInterfaceController>().GetCurrentInterface() == "Error") yield break;

        FindObjectOfType<AdmobManager>().AdmobStart(); // initialize Google mobile ad

        bool exist = false;
        // check if the user is new
        yield return firebaseController.ExistUser(result =>
        {
            if (result) { exist = true; }
            else { exist = false; }
        });

        if (!mainCamera.gameObject.activeSelf)
        {
            mainCamera.gameObject.SetActive(true);
        }

        // A known user is stored in PlayerInfo before the match-server connection starts; a new
        // user is sent to sign-up instead.
        if (exist)
        {
            yield return firebaseController.LoadUserInfo((User user) =>
            {
                FindObjectOfType<PlayerInfo>().user = user;
                gameManager.ConnectToMatchServer();
            });
        }
        else // not exist?
        {
            FindObjectOfType<GameInterfaceController>().ShowLobby();
            FindObjectOfType<LobbyInterfaceController>().ShowSignUp();
        }
    }

    public IEnumerator CheckApplicationState()
    {
        // Shows an error screen when the maintenance callback reports false, or when the reported
        // version is not exactly equal to GAME_VERSION as a float.
        yield return firebaseController.IsMaintenance((bool result) =>
        {
            if (result)
            {
                // nothing
            }
            else
            {
                FindObjectOfType<GameInterfaceController>().ShowError("maintance Notice");
            }
        });
        yield return firebaseController.IsLatestVersion((float latestVersion) =>
        {
            if (latestVersion == GAME_VERSION)
            {
                // nothing
            }
            else
            {
                FindObjectOfType<GameInterfaceController>().ShowError("not latest version");
            }
        });
    }

    // errors from any thread show on the main thread
    void Update()
    {
        // Only the presence of queued errors matters: the list is cleared under the lock, and the
        // UI call is made outside it.
        lock (threadedLogs)
        {
            if (threadedLogs.Count == 0)
            {
                return;
            }
            threadedLogs.Clear();
        }
        FindObjectOfType<GameInterfaceController>().ShowError("Sorry, An unexpected error occurred.");
    }

    void CaptureLogThread(string condition, string stacktrace, LogType type)
    {
        Log captureLog = new Log() { condition = condition, stacktrace = stacktrace, logType = (_LogType)type };

        // Only errors and exceptions are queued; every other log type is dropped.
        if (type == LogType.Error || type == LogType.Exception)
        {
            lock (threadedLogs)
            {
                threadedLogs.Add(captureLog);
            }
        }
    }

}
