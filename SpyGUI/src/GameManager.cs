/*
 * Drives the mission flow as a singleton that lives across scenes. StartGame, EndGame, StopGame
 * and EndMissionAndLoadNextMission each set a load state and a scene name, and Update advances
 * that state machine every frame using real time. After each scene load, Awake hands control to
 * OnMissionLoad on the kept instance. OnMissionLoad adds the mission component by name, replaces
 * the scene's cameras with the player camera prefab, spawns the player and restores the saved
 * stats. Time.timeScale stays at zero through fades and intros and returns to one only when the
 * Starting fade completes.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static string NextMissionName { get; private set; }
    public static CharacterData LastPlayerData { get; set; }
    public static Mission CurrentMission { get; private set; }
    public static PrefabManager PrefabManager { get; private set; }
    public static GameObject PlayerObject { get; private set; }
    public static GameObject PlayerCamera { get; private set; }

    /// <summary>
    /// True only during normal play: the game has started and no fade, intro or load is in
    /// progress.
    /// </summary>
    public static bool MissionStarted
    {
        get { return _gameStartMode == GameState.Started && 
				MissionLoadingState == MissionLoadState.None; }
    }

    public static bool AlarmTriggered { get; set; }

    public static bool PlayerDied
    {
        // A missing player object also counts as dead.
        get { return PlayerObject == null || !PlayerObject.GetComponent<Character>().IsLiving; }
    }

    public static MissionLoadState MissionLoadingState { get; private set; }

    /// <summary>
    /// Default for StartGame; it serves as both the scene name and the mission component's type
    /// name.
    /// </summary>
    private const string _gameStartingMission = "Chapter1Scene1";

    private static GameManager _instance;
    /// <summary>
    /// Real-time stamp for the current one-second fade or transition, reset on each state change.
    /// </summary>
    private static float _missionStartTimer = 0.0f;
    private static GameState _gameStartMode = GameState.NotStarted;
    /// <summary>
    /// Is 1 during play and 0 while loading, and ramps between the two over one second in the
    /// Ending and Starting states.
    /// </summary>
    private static float _cameraDarkenerRatio = 1.0f;

    static GameManager()
    {
        MissionLoadingState = MissionLoadState.None;
    }

    private void Awake()
    {
        AlarmTriggered = false;
        // Every scene load freezes game time; only the end of the Starting state sets timeScale
        // back to 1.
        Time.timeScale = 0.0f;
        // The first instance survives scene loads; copies in later scenes destroy themselves but
        // still trigger OnMissionLoad on the kept instance.
        if (_instance == null)
        {
            DontDestroyOnLoad(gameObject);

            // PrefabManager must sit on this same GameObject, because its static accessors read
            // through this property.
            PrefabManager = GetComponent<PrefabManager>();
            NextMissionName = string.Empty;

            _instance = this;

            // Starting stats for the first mission. Later missions receive the stats saved when
            // the previous mission was left.
            LastPlayerData = new CharacterData();
            LastPlayerData.Stamina = 20.0f;
            LastPlayerData.HealthPoint = 50.0f;
        }
        else
        {
            Destroy(gameObject);
        }

        if (_gameStartMode != GameState.NotStarted)
        {
            _instance.OnMissionLoad();
        }
    }

    private void Update()
    {
        // Editor-only shortcut: L reruns OnMissionLoad on the scene already loaded, without a
        // fade-out.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.L))
        {
            _cameraDarkenerRatio = 0.0f;    
            NextMissionName = Application.loadedLevelName;
            OnMissionLoad();
        }

        // After the player dies, Space runs RestartCurrentMission. That starts the Ending fade
        // with NextMissionName unchanged, so the scene last loaded through it loads again.
        if (_gameStartMode == GameState.Started &&
            PlayerDied &&
            Input.GetKeyDown(KeyCode.Space))
        {
            RestartCurrentMission();
        }

        if (MissionLoadingState == MissionLoadState.Ending)
        {
            // Fade-out: at 0.25 s into Ending the ratio is 0.75, and the darkener receives 0.5625.
            _cameraDarkenerRatio = 1.0f - (Time.realtimeSinceStartup - _missionStartTimer);

            if (Time.realtimeSinceStartup - _missionStartTimer >= 1.0f)            
            {
                _cameraDarkenerRatio = 0.0f;
                // Once the fade ends, the branch depends on how Ending was entered. StopGame leads
                // to MainMenu and EndGame to EndScreen. A mission with MissionEnd set waits on the
                // end screen; otherwise the next mission loads.
                if (_gameStartMode == GameState.NotStarted)
                {
                    MissionLoadingState = MissionLoadState.None;
                    Application.LoadLevel("MainMenu");
                }
                else if(_gameStartMode == GameState.Ending)
                {
                    _gameStartMode = GameState.NotStarted;
                    MissionLoadingState = MissionLoadState.None;
                    Application.LoadLevel("EndScreen");
                }
				else if(CurrentMission.MissionEnd == true)
				{
					MissionLoadingState = MissionLoadState.EndScreen;
				}
                else
                {
                    _missionStartTimer = Time.realtimeSinceStartup;
                    MissionLoadingState = MissionLoadState.Waiting;
                    Application.LoadLevel(NextMissionName);
                }
                
                // Restamped for whichever state follows.
                _missionStartTimer = Time.realtimeSinceStartup;
            }
        }
        else if (MissionLoadingState == MissionLoadState.EndScreen)
        {
			// Space leaves the end screen and loads NextMissionName.
			if(Input.GetKeyDown(KeyCode.Space))
            {
				_missionStartTimer = Time.realtimeSinceStartup;
				MissionLoadingState = MissionLoadState.Waiting;
				Application.LoadLevel(NextMissionName);
			}
		}
        else if (MissionLoadingState == MissionLoadState.Waiting)
        {
            // Holds the ratio at 0 until the new scene's GameManager Awake calls OnMissionLoad.
            _cameraDarkenerRatio = 0.0f;
        }
        else if (MissionLoadingState == MissionLoadState.Intro)
        {
            // The mission's intro runs until UpdateIntro returns false, and then the Starting fade
            // begins.
            if (CurrentMission.UpdateIntro() == false)
            {
                MissionLoadingState = MissionLoadState.Starting;
                _missionStartTimer = Time.realtimeSinceStartup;
            }
        }
        else if (MissionLoadingState == MissionLoadState.Starting)
        {
            // Fade-in: the ratio rises from 0 to 1 over one second, after which play resumes at
            // normal time scale.
            _cameraDarkenerRatio = Time.realtimeSinceStartup - _missionStartTimer;
            if (Time.realtimeSinceStartup - _missionStartTimer >= 1.0f)
            {
                _cameraDarkenerRatio = 1.0f;
                MissionLoadingState = MissionLoadState.None;
                Time.timeScale = 1.0f;
            }
        }

        if (Camera.main != null)
        {
            CameraDarkener darkener = Camera.main.GetComponent<CameraDarkener>();
            if (darkener != null)
            {
                // Squaring shapes the fade; a ratio of 0.5 gives the darkener 0.25.
                darkener.Ratio = _cameraDarkenerRatio * _cameraDarkenerRatio;
            }
        }
    }

    private void OnDestroy()
    {
        // Only the kept instance clears the reference, so destroyed extra instances leave it in
        // place.
        if(_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Loads the first mission scene. Because the mode is no longer NotStarted, that scene's
    /// GameManager Awake then runs OnMissionLoad.
    /// </summary>
    public static void StartGame(string missionName = _gameStartingMission)
    {
        NextMissionName = missionName;
        _gameStartMode = GameState.Starting;
        MissionLoadingState = MissionLoadState.Waiting;
        Time.timeScale = 0.0f;
        _cameraDarkenerRatio = 0.0f;
        Application.LoadLevel(missionName);
    }

    /// <summary>
    /// Fades out, after which Update loads EndScreen and resets the mode to NotStarted.
    /// </summary>
    public static void EndGame()
    {
        _missionStartTimer = Time.realtimeSinceStartup;
        Time.timeScale = 0.0f;
        MissionLoadingState = MissionLoadState.Ending;
        _gameStartMode = GameState.Ending;
        // Null next mission makes OnMissionLoad fall back to NoMission.
        NextMissionName = null;
    }

	/// <summary>
	/// Uses the same fade as EndGame, but with the NotStarted mode Update loads MainMenu
	/// afterwards.
	/// </summary>
	public static void StopGame()
	{
		_missionStartTimer = Time.realtimeSinceStartup;
		Time.timeScale = 0.0f;
		MissionLoadingState = MissionLoadState.Ending;
		_gameStartMode = GameState.NotStarted;
		NextMissionName = null;
	}

	public static void EndMissionAndLoadNextMission(string nextMissionName)
    {
        // Saves the player's stats before the fade so that the next OnMissionLoad can restore
        // them.
        CurrentMission.EndMission();
        NextMissionName = nextMissionName;
        if (PlayerObject != null)
        {
            Character character = PlayerObject.GetComponent<Character>();
            Debug.Log ( "assigning stamina of " + character.CurrentStamina);
            LastPlayerData = character.Save();
        }

        _missionStartTimer = Time.realtimeSinceStartup;
        Time.timeScale = 0.0f;
        MissionLoadingState = MissionLoadState.Ending;
    }

    /// <summary>
    /// Must run after the new scene has loaded, because it searches that scene for cameras and
    /// spawn points.
    /// </summary>
    private void OnMissionLoad()
    {
        Debug.Log(NextMissionName);
        if (CurrentMission != null)
        {
            // Removes the previous mission component so this object carries at most one mission at
            // a time.
            Destroy(CurrentMission);
            CurrentMission = null;
        }
        
        if (NextMissionName != null && NextMissionName != string.Empty)
        {
            // Adds a component by type name, so the scene name doubles as the Mission subclass
            // name. A null result falls through to NoMission below.
            CurrentMission = gameObject.AddComponent(NextMissionName) as Mission;
        }

        if (CurrentMission == null)
        {
            CurrentMission = gameObject.AddComponent<NoMission>();
        }

        _gameStartMode = GameState.Started;

        // Destroys every camera in the scene so that the instantiated player camera is the only
        // one left.
        Object[] cameras = FindObjectsOfType(typeof (Camera));
        for (int i = 0; i < cameras.Length; ++i)
        {
            Camera camera = cameras[i] as Camera;
            Destroy(camera.gameObject);
        }

        PlayerCamera = Instantiate(global::PrefabManager.PlayerCamera) as GameObject;

        PlayerObject = null;
        // Only the first spawn point found is used. With none, PlayerObject stays null and
        // PlayerDied reports true.
        foreach (Object playerSpawnObject in FindObjectsOfType(typeof(PlayerSpawnPoint)))
        {
            PlayerSpawnPoint playerSpawnPoint = playerSpawnObject as PlayerSpawnPoint;
            PlayerObject = Instantiate(global::PrefabManager.Player, 
                                      playerSpawnPoint.transform.position, 
                                      playerSpawnPoint.transform.rotation) as GameObject;
            break;
        }

        if (CurrentMission.HasIntro)
        {
            MissionLoadingState = MissionLoadState.Intro;
        }
        else
        {
            MissionLoadingState = MissionLoadState.Starting;
        }

        // Runs after the load state is set and before the stats load; for Chapter1Scene1 it stamps
        // the intro start time.
        CurrentMission.PrepareMission();
        if (PlayerObject != null)
        {
            Character character = PlayerObject.GetComponent<Character>();
            character.Load(LastPlayerData);
        }
    }

    private void RestartCurrentMission()
    {
        _missionStartTimer = Time.realtimeSinceStartup;
        MissionLoadingState = MissionLoadState.Ending;
    }
}
