/*
 * Drives each scene from load to exit: it sets which physics layers ignore each other, builds or
 * picks the rooms, scatters coins, and then runs a small state machine that fades the lights in,
 * plays, optionally puts the player to sleep, fades out and loads the next scene. Awake records
 * every light's intensity and the target ambient colour and blacks the lights out, and the fade
 * states later scale back from those stored values. The Play state advances the three SyncValue
 * fields from its own timer and the music beat. TrackComplete, FadeOut, the end of a transition
 * video, the sleep coroutine and the Ctrl debug keys all leave play through FadeOut. The GameOver
 * state's entry then reads _levelToLoad and the static LevelToLoadName to choose what to load.
 */
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// State ids cast to int for the StateMachine; Invalid is never registered, and Start enters
    /// FadeIn first.
    /// </summary>
    private enum State { Invalid = -1, Play = 0, FadeIn, GameOver, FadeOut, PlayerSleep }
    public GameObject CoinPrefab;
    public bool AutoPlaceCoins = true;
    public int CoinCount = 10;
    [HideInInspector]
    public Room[] RoomPrefabs;
    public Room SceneRoom;
    public GUIText DebugText;
    public GUITexture VideoGuiTexture;
    private StateMachine _stateMachine;
    private float _fadeInTimer;
    private float _fadeOutTimer;
    private float _playTimer;
    private float _gameOverTimer;
    /// <summary>
    /// Parallel to _storedLightIntensities: both are filled in the same order in Awake, so index i
    /// of one matches index i of the other during the fades.
    /// </summary>
    private List<Light> _lights;
    private List<float> _storedLightIntensities;
    private Color _storedAmbientColor;
    /// <summary>
    /// When true, UpdatePlayState fades out as soon as the scene's movie stops playing, and
    /// EnterGameOverState loads the real next level instead of routing through the "Transition"
    /// scene.
    /// </summary>
    public bool TransitionScene;
    /// <summary>
    /// Chosen before entering FadeOut; EnterGameOverState switches on it. Awake defaults it to
    /// NextLevel, and only the Ctrl+R and Ctrl+digit keys change it.
    /// </summary>
    private LevelToLoad _levelToLoad;
    /// <summary>
    /// Static, so it survives the scene load: a normal scene stores its next level here before
    /// loading "Transition", and the transition scene reads it back when its own SceneInfo names no
    /// next level.
    /// </summary>
    public static string LevelToLoadName = string.Empty;
    /// <summary>
    /// Build index used with LevelByIndex; Ctrl+1 through Ctrl+9 set it to 0 through 8.
    /// </summary>
    private int _levelIndexToLoad;
    private bool _debugKeysUnlocked;
    private bool _showDebugText;

    /// <summary>
    /// Rooms that are live in this scene: the scene room, or the random start room plus the rooms
    /// attached to its doors.
    /// </summary>
    private List<Room> _roomList = new List<Room>();

    /// <summary>
    /// Both tile map properties read through SceneRoom, so they need a scene room to be assigned;
    /// rooms built from RoomPrefabs leave SceneRoom null.
    /// </summary>
    public TileMap GroundTileMap { get { return SceneRoom.GroundTileMap; } }
    public TileMap PlaceableTileMap { get { return SceneRoom.PlaceableTileMap; } }

    public int CoinCollectedCount { get; set; }

    /// <summary>
    /// Each SyncValue is advanced only while in the Play state, at half, normal and double speed of
    /// the play timer and the beat count.
    /// </summary>
    [HideInInspector]
    public SyncValue HalfTimeSyncValue = new SyncValue();
    [HideInInspector]
    public SyncValue DoubleTimeSyncValue = new SyncValue();
    [HideInInspector]
    public SyncValue SyncValue = new SyncValue();
    /// <summary>
    /// Pool that ReserveRandomAvailablePickup draws from and shrinks.
    /// </summary>
    public List<GameObject> AvailableDronePickups = new List<GameObject>();

    private void Awake()
    {
        // These calls change the global collision matrix, so the pairs stay ignored for the rest
        // of the run, not just this scene. WaterNPC is cut off from every layer listed below,
        // except that WaterNPC against WaterNPC is left as it was.
        Physics.IgnoreLayerCollision(Const.Layer.Player, Const.Layer.PlayerFriend);
        Physics.IgnoreLayerCollision(Const.Layer.PlayerFriend, Const.Layer.PlayerFriend);
        Physics.IgnoreLayerCollision(Const.Layer.PlayerFriend, Const.Layer.Border);
        Physics.IgnoreLayerCollision(Const.Layer.PlayerFriend, Const.Layer.Ground);

        Physics.IgnoreLayerCollision(Const.Layer.Ground, Const.Layer.Ground);
        Physics.IgnoreLayerCollision(Const.Layer.Tile, Const.Layer.Tile);

        Physics.IgnoreLayerCollision(Const.Layer.Tile, Const.Layer.NPC);
        Physics.IgnoreLayerCollision(Const.Layer.Tile, Const.Layer.Player);

        Physics.IgnoreLayerCollision(Const.Layer.Water, Const.Layer.NPC);
        Physics.IgnoreLayerCollision(Const.Layer.Water, Const.Layer.Prop);
        Physics.IgnoreLayerCollision(Const.Layer.Prop, Const.Layer.Water);
        Physics.IgnoreLayerCollision(Const.Layer.Prop, Const.Layer.Ground);

        Physics.IgnoreLayerCollision(Const.Layer.Player, Const.Layer.Offscreen);
        Physics.IgnoreLayerCollision(Const.Layer.Prop, Const.Layer.Offscreen);
        Physics.IgnoreLayerCollision(Const.Layer.NPC, Const.Layer.Offscreen);
        Physics.IgnoreLayerCollision(Const.Layer.PlayerFriend, Const.Layer.Offscreen);

        Physics.IgnoreLayerCollision(Const.Layer.DroneNPC, Const.Layer.NPC);

        Physics.IgnoreLayerCollision(Const.Layer.Water, Const.Layer.WaterNPC);
        Physics.IgnoreLayerCollision(Const.Layer.Border, Const.Layer.WaterNPC);
        Physics.IgnoreLayerCollision(Const.Layer.Ground, Const.Layer.WaterNPC);
        Physics.IgnoreLayerCollision(Const.Layer.Offscreen, Const.Layer.WaterNPC);
        Physics.IgnoreLayerCollision(Const.Layer.DroneNPC, Const.Layer.WaterNPC);
        Physics.IgnoreLayerCollision(Const.Layer.NPC, Const.Layer.WaterNPC);
        Physics.IgnoreLayerCollision(Const.Layer.PlayerFriend, Const.Layer.WaterNPC);
        Physics.IgnoreLayerCollision(Const.Layer.Tile, Const.Layer.WaterNPC);
        Physics.IgnoreLayerCollision(Const.Layer.Player, Const.Layer.WaterNPC);

        // Remember level brightness.
        _lights = FindObjectsOfType<Light>().ToList();
        _storedLightIntensities = new List<float>();
        // Store each intensity before zeroing it, so the fade-in can ramp back to it. Only lights
        // that exist at Awake are in the list, so lights spawned later are not faded.
        foreach (var light in _lights)
        {
            _storedLightIntensities.Add(light.intensity);
            light.intensity = 0f;
        }

        // Target ambient for the fade-in: the scene's render setting, unless SceneInfo overrides
        // it. Start sets the real ambient to black after this has been read.
        _storedAmbientColor = RenderSettings.ambientLight;
        if (Singleton<SceneInfo>.Instance.OverrideBaseAmbient)
        {
            _storedAmbientColor = Singleton<SceneInfo>.Instance.BaseAmbient;
        }

        // default
        _levelToLoad = LevelToLoad.NextLevel;
    }

    private void Start()
    {
        // In fullscreen, the cursor is locked and hidden from the start. In a window it stays free
        // until the first left click in Update.
        if (Screen.fullScreen)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        RenderSettings.ambientLight = Color.black;
        Debug.Log("GameManager::Start scene: " + Application.loadedLevelName);

        // A scene room comes with its player already placed, so only the camera and the optional
        // sleeping start need wiring. Otherwise a start room is chosen at random from the prefabs.
        if (SceneRoom != null)
        {
            var player = GameObject.FindGameObjectWithTag(Const.Tag.Player);
            var playerCameraObject = GameObject.FindGameObjectWithTag(Const.Tag.MainCamera);
            if (playerCameraObject != null)
            {
                var playerCamera = playerCameraObject.GetComponent<PlayerCamera>();
                if (playerCamera != null)
                {
                    playerCamera.Target = player;
                    if (Singleton<SceneInfo>.Instance.PlayerStartSleeping)
                    {
                        // A transition time of 0 puts the camera at the zoomed-in distance at
                        // once; WakeUpPlayerIn later zooms it back out.
                        playerCamera.SetCurrDistance(playerCamera.ZoomInDistance, 0f);

                        if (player != null)
                        {
                            var playerController = player.GetComponent<PlayerController>();
                            if (playerController != null)
                            {
                                playerController.SetSleeping(true);
                            }
                        }

                        StartCoroutine(WakeUpPlayerIn(Singleton<SceneInfo>.Instance.PlayerTimeToWakeup));
                    }
                }
            }
            _roomList.Add(SceneRoom);
        }
        else if (RoomPrefabs != null)
        {
            // Random start room.
            var validRooms = RoomPrefabs.Where(room => room.PlayerSpawn != null).ToList();
            // Only prefabs that have a PlayerSpawn can start a run. If none has one, no room is
            // built, but coins and the state machine are still set up.
            if (validRooms.Count() > 0)
            {
                Room startRoomPrefab = validRooms[Random.Range(0, validRooms.Count)];
                if (startRoomPrefab != null)
                {
                    GameObject startRoomObject = (GameObject)GameObject.Instantiate(startRoomPrefab.gameObject);

                    Room startRoom = startRoomObject.GetComponent<Room>();
                    if (startRoom != null)
                    {
                        // Setup new room.
                        GameObject.DestroyImmediate(startRoom.PlayerSpawn);

                        // Only the start room's own doors get rooms attached. The rooms attached
                        // to them are not expanded further.
                        _roomList.Add(startRoom);
                        CreateConnectingRooms(startRoom);
                    }
                }
            }
        }

        // Coins are placed one at a time. Each new spot must be at least wantedDistance from the
        // player and from every coin already placed.
        if(AutoPlaceCoins && CoinPrefab != null)
        {
            // Try to keep list unique
            List<Vector3> positionList = new List<Vector3>();

            // Add player's position to the list.
            GameObject player = GameObject.FindGameObjectWithTag(Const.Tag.Player);
            if (player != null)
            {
                positionList.Add(player.transform.position);
            }
            // Each coin's search tries up to 1001 candidate positions. The spacing rule relaxes by
            // 0.01 after every rejected try, so after 500 rejections the minimum distance has
            // dropped from 10 to 5.
            for (int i = 0; i < CoinCount; ++i)
            {
                Vector3 wantedPosition = Vector3.zero;
                bool invalidPosition;
                float wantedDistance = 10.0f;
                const int MaxPlaceIterations = 1000;
                int placeIterations = 0;
                do
                {
                    wantedPosition = Vector3.zero;
                    // Try to find a good position.
                    if (Pathfinder.Instance != null)
                    {
                        wantedPosition = Pathfinder.Instance.GetRandomValidNodePosition();
                    }
                    // Find random position.
                    if (wantedPosition == Vector3.zero)
                    {
                        // Fallback when there is no pathfinder, or when it returns the zero
                        // vector: integer x and z in [-50, 50) on the ground plane.
                        wantedPosition = new Vector3(Random.Range(-50, 50), 0.0f, Random.Range(-50, 50));
                    }

                    // Make sure the coin isn't too close to another coin.
                    invalidPosition = false;
                    // One close neighbour is enough to reject the spot. The loop keeps scanning,
                    // but the result stays true.
                    foreach (var pos in positionList)
                    {
                        if (Vector3.Distance(pos, wantedPosition) < wantedDistance)
                        {
                            invalidPosition = true;
                        }
                    }
                    // Dec distance.
                    wantedDistance -= 0.01f;

                    if (!invalidPosition)
                    {
                        break;
                    }
                } while (placeIterations++ < MaxPlaceIterations);

                // A spot accepted on the first try logs 0 iterations. The last candidate is kept
                // and a coin placed there even when the warning fires.
                if (placeIterations < MaxPlaceIterations)
                {
                    Debug.Log("Found a good pos in " + placeIterations + " iterations");
                }
                else
                {
                    Debug.LogWarning("Couldn't find a good pos! random");
                }

                // If we're here we can assume we found a position.
                positionList.Add(wantedPosition);

                // Add coin to position.
                GameObject coinObject = (GameObject)Instantiate(CoinPrefab, wantedPosition, Quaternion.identity);
                // Random yaw only: the direction is flat in y, and LookAt keeps the coin upright
                // with Vector3.up.
                var lookDirection = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f)).normalized;
                coinObject.transform.LookAt(coinObject.transform.position + lookDirection, Vector3.up);
            }
        }

        // Built in Start rather than Awake, so TrackComplete, FadeOut and Update rely on Start
        // having run. PlayerSleep has no update; its coroutine moves it on.
        _stateMachine = new StateMachine();
        _stateMachine.AddState((int)State.FadeIn, EnterFadeIn, UpdateFadeIn, ExitFadeIn);
        _stateMachine.AddState((int)State.Play, EnterPlayState, UpdatePlayState, null);
        _stateMachine.AddState((int)State.PlayerSleep, EnterPlayerSleep, null, null);
        _stateMachine.AddState((int)State.FadeOut, EnterFadeOut, UpdateFadeOut, ExitFadeOut);
        _stateMachine.AddState((int)State.GameOver, EnterGameOverState, UpdateGameOverState, null);
        _stateMachine.ChangeState((int)State.FadeIn);
    }

    /// <summary>
    /// WaitForSeconds runs on scaled time, so the debug time-scale keys stretch or shorten this
    /// delay. The camera zooms out over PlayerWakeupZoomOutTime while control returns to the
    /// player.
    /// </summary>
    private IEnumerator WakeUpPlayerIn(float playerTimeToWakeup )
    {
        yield return new WaitForSeconds(playerTimeToWakeup);

        var playerCameraObject = GameObject.FindGameObjectWithTag(Const.Tag.MainCamera);
        if (playerCameraObject != null)
        {
            var playerCamera = playerCameraObject.GetComponent<PlayerCamera>();
            if (playerCamera != null)
            {
                playerCamera.SetCurrDistance(playerCamera.GameplayDistance, Singleton<SceneInfo>.Instance.PlayerWakeupZoomOutTime);

                var player = GameObject.FindGameObjectWithTag(Const.Tag.Player);
                if (player != null)
                {
                    var playerController = player.GetComponent<PlayerController>();
                    if (playerController != null)
                    {
                        playerController.SetSleeping(false);
                    }
                }
            }
        }
}

    /// <summary>
    /// Called when the scene track ends. If SceneInfo asks for neither leaving nor sleeping, the
    /// state does not change and play continues.
    /// </summary>
    public void TrackComplete()
    {
        if (Singleton<SceneInfo>.Instance.LeaveSceneOnSceneTrackComplete)
        {
            _stateMachine.ChangeState((int)State.FadeOut);
        }
        else if (Singleton<SceneInfo>.Instance.PlayerEndSleeping)
        {
            _stateMachine.ChangeState((int)State.PlayerSleep);
        }
    }

    /// <summary>
    /// The state update runs before input, so a debug key pressed this frame changes state after
    /// this frame's update has run.
    /// </summary>
    private void Update()
    {
        _stateMachine.UpdateCurrentState();

        if(Input.GetMouseButtonDown(0))
        {
            // Hide cursor.
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        _debugKeysUnlocked = true;
        if (_debugKeysUnlocked)
        {
            // Every debug action requires a Control key to be held, including the Shift+D toggle
            // below. Each level-changing key fades out first and leaves the actual load to
            // EnterGameOverState.
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                if (Input.GetKeyDown(KeyCode.N))
                {
                    _levelToLoad = LevelToLoad.NextLevel;
                    _stateMachine.ChangeState((int)State.FadeOut);
                }
                if (Input.GetKeyDown(KeyCode.R))
                {
                    _levelToLoad = LevelToLoad.ThisLevel;
                    _stateMachine.ChangeState((int)State.FadeOut);
                }

                // Digit keys map to build indices one lower, e.g. Ctrl+3 sets index 2.
                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    _levelIndexToLoad = 0;
                    _levelToLoad = LevelToLoad.LevelByIndex;
                    _stateMachine.ChangeState((int)State.FadeOut);
                }
                if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    _levelIndexToLoad = 1;
                    _levelToLoad = LevelToLoad.LevelByIndex;
                    _stateMachine.ChangeState((int)State.FadeOut);
                }
                if (Input.GetKeyDown(KeyCode.Alpha3))
                {
                    _levelIndexToLoad = 2;
                    _levelToLoad = LevelToLoad.LevelByIndex;
                    _stateMachine.ChangeState((int)State.FadeOut);
                }
                if (Input.GetKeyDown(KeyCode.Alpha4))
                {
                    _levelIndexToLoad = 3;
                    _levelToLoad = LevelToLoad.LevelByIndex;
                    _stateMachine.ChangeState((int)State.FadeOut);
                }
                if (Input.GetKeyDown(KeyCode.Alpha5))
                {
                    _levelIndexToLoad = 4;
                    _levelToLoad = LevelToLoad.LevelByIndex;
                    _stateMachine.ChangeState((int)State.FadeOut);
                }
                if (Input.GetKeyDown(KeyCode.Alpha6))
                {
                    _levelIndexToLoad = 5;
                    _levelToLoad = LevelToLoad.LevelByIndex;
                    _stateMachine.ChangeState((int)State.FadeOut);
                }
                if (Input.GetKeyDown(KeyCode.Alpha7))
                {
                    _levelIndexToLoad = 6;
                    _levelToLoad = LevelToLoad.LevelByIndex;
                    _stateMachine.ChangeState((int)State.FadeOut);
                }
                if (Input.GetKeyDown(KeyCode.Alpha8))
                {
                    _levelIndexToLoad = 7;
                    _levelToLoad = LevelToLoad.LevelByIndex;
                    _stateMachine.ChangeState((int)State.FadeOut);
                }
                if (Input.GetKeyDown(KeyCode.Alpha9))
                {
                    _levelIndexToLoad = 8;
                    _levelToLoad = LevelToLoad.LevelByIndex;
                    _stateMachine.ChangeState((int)State.FadeOut);
                }

                // The name comparison ignores case. The teleport key works only in the scene with
                // this name.
                if (string.Compare(Application.loadedLevelName, "Seedbank", true) == 0)
                {
                    if (Input.GetKeyDown(KeyCode.Alpha0))
                    {
                        var player = GameObject.FindGameObjectWithTag(Const.Tag.Player);
                        if (player != null)
                        {
                            player.transform.position = new Vector3(118f, 0f, -90f);
                        }
                    }
                }

                // Halving stops once the scale is 0.1 or less: 1, 0.5, 0.25, 0.125, 0.0625. Music
                // pitch follows the scale either way.
                if (Input.GetKeyDown(KeyCode.LeftBracket))
                {
                    if (Time.timeScale > 0.1f)
                    {
                        Time.timeScale /= 2f;
                        // Music is audible only at normal speed. Approximately guards against
                        // float drift when stepping back to 1, and the scale is then reset to
                        // exactly 1.
                        if (Mathf.Approximately(Time.timeScale, 1f))
                        {
                            Time.timeScale = 1f;
                            if (MusicManager.Instance.SceneTrack != null)
                            {
                                MusicManager.Instance.SceneTrack.volume = 1f;
                            }
                        }
                        else 
                        {
                            if (MusicManager.Instance.SceneTrack != null)
                            {
                                MusicManager.Instance.SceneTrack.volume = 0f;
                            }
                        }
                    }
                    MusicManager.Instance.SetPitch(Time.timeScale);
                }
                // Any volume not approximately 1, including 0, becomes 1; only a volume of about 1
                // becomes 0.
                if (Input.GetKeyDown(KeyCode.M))
                {
                    if (MusicManager.Instance.SceneTrack != null)
                    {
                        MusicManager.Instance.SceneTrack.volume = 
                            Mathf.Approximately(MusicManager.Instance.SceneTrack.volume, 1f) ? 
                                0f : 
                                1f;
                    }
                }
                // Doubling stops once the scale reaches 5 or more: 1, 2, 4, 8. From 0.0625, four
                // presses land exactly back on 1 and restore the volume.
                if (Input.GetKeyDown(KeyCode.RightBracket))
                {
                    if (Time.timeScale < 5f)
                    {
                        Time.timeScale *= 2f;
                        if (Mathf.Approximately(Time.timeScale, 1f))
                        {
                            Time.timeScale = 1f;
                            if (MusicManager.Instance.SceneTrack != null)
                            {
                                MusicManager.Instance.SceneTrack.volume = 1f;
                            }
                        }
                        else
                        {
                            if (MusicManager.Instance.SceneTrack != null)
                            {
                                MusicManager.Instance.SceneTrack.volume = 0f;
                            }
                        }
                    }
                    MusicManager.Instance.SetPitch(Time.timeScale);
                }

                if (Input.GetKeyDown(KeyCode.D))
                {
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        _showDebugText = !_showDebugText;
                        if (DebugText != null)
                        {
                            DebugText.gameObject.SetActive(_showDebugText);
                        }
                    }
                }
            }
        }
        // Refreshed every frame while shown, with beat time and song percent to two decimals.
        if (_showDebugText && DebugText != null)
        {
            DebugText.text =
                string.Format("beat timer: {0}\nsong percent: {1}\ntime scale: {2}",
                    MusicManager.Instance.TimeInBeats.ToString("0.00"),
                    MusicManager.Instance.PercentThroughSong.ToString("0.00"),
                    Time.timeScale);
        }
    }

    /// <summary>
    /// Resetting here lets the fade restart from black whenever FadeIn is entered.
    /// </summary>
    private void EnterFadeIn()
    {
        _fadeInTimer = 0f;
    }

    /// <summary>
    /// The fade takes one second. At 0.25 s, percent is 0.25, so each light sits at a quarter of
    /// its stored intensity and the ambient is a quarter of the way from black.
    /// </summary>
    private void UpdateFadeIn()
    {
        _fadeInTimer += Time.deltaTime;

        float fadeinInSeconds = 1f;
        float percent = Mathf.Clamp( _fadeInTimer / fadeinInSeconds, 0f, 1f );
        // Adjust brightness.
        int lightIndex = 0;
        // Relies on _lights and _storedLightIntensities having the same length and order, as built
        // in Awake.
        foreach (var light in _lights)
        {
            light.intensity = percent * _storedLightIntensities[lightIndex++];
        }
        RenderSettings.ambientLight = Color.Lerp( Color.black, _storedAmbientColor, percent );

        // The optional video overlay fades in with the lights through its alpha.
        if (VideoGuiTexture != null)
        {
            var color = VideoGuiTexture.color;
            color.a = percent;
            VideoGuiTexture.color = color;
        }

        // The last frame already applied full brightness, so Play starts with the scene fully lit.
        if (percent >= 1f)
        {
            _stateMachine.ChangeState((int)State.Play);
        }
    }

    private void ExitFadeIn()
    {
    }

    /// <summary>
    /// Public entry for other objects to end the scene. It leaves _levelToLoad as it is, so by
    /// default the next level follows.
    /// </summary>
    public void FadeOut()
    {
        _stateMachine.ChangeState((int)State.FadeOut);
    }

    private void EnterPlayerSleep()
    {
        StartCoroutine(PlayerSleepCoroutine());
    }

    /// <summary>
    /// The camera zooms in over PlayerSleepZoomInTime, and the wait matches it, so the player falls
    /// asleep once the zoom has finished. The fade-out starts PlayerTimeToWatchSleeping seconds
    /// later, e.g. 2 + 3 = 5 seconds after entering this state.
    /// </summary>
    private IEnumerator PlayerSleepCoroutine()
    {
        // Check for scene camera position.
        var playerCameraObject = GameObject.FindGameObjectWithTag(Const.Tag.MainCamera);
        if (playerCameraObject != null)
        {
            var playerCamera = playerCameraObject.GetComponent<PlayerCamera>();
            if (playerCamera != null)
            {
                playerCamera.SetCurrDistance(playerCamera.ZoomInDistance, Singleton<SceneInfo>.Instance.PlayerSleepZoomInTime);
            }
        }

        yield return new WaitForSeconds(Singleton<SceneInfo>.Instance.PlayerSleepZoomInTime);

        var player = GameObject.FindGameObjectWithTag(Const.Tag.Player);
        if (player != null)
        {
            var playerController = player.GetComponent<PlayerController>();
            if (playerController != null)
            {
                playerController.SetSleeping(true);
            }
        }

        yield return new WaitForSeconds(Singleton<SceneInfo>.Instance.PlayerTimeToWatchSleeping);

        _stateMachine.ChangeState((int)State.FadeOut);
    }

    /// <summary>
    /// Captures the ambient as it is now, so the fade goes down from the current colour. Lights
    /// instead fade from their intensities stored in Awake, whatever they were changed to since.
    /// </summary>
    private void EnterFadeOut()
    {
        _storedAmbientColor = RenderSettings.ambientLight;
        _fadeOutTimer = 0f;
    }

    /// <summary>
    /// A mirror of UpdateFadeIn: at 0.5 s, lights are at half their stored intensity and the
    /// overlay alpha is 0.5. After one second everything is black and GameOver is entered.
    /// </summary>
    private void UpdateFadeOut()
    {
        _fadeOutTimer += Time.deltaTime;

        float fadeOutInSeconds = 1f;
        float percent = Mathf.Clamp(_fadeOutTimer / fadeOutInSeconds, 0f, 1f);
        // Clamp fade out.
        if (percent > 1f)
        {
            percent = 1f;
        }

        // Adjust brightness.
        int lightIndex = 0;
        foreach (var light in _lights)
        {
            light.intensity = (1f - percent) * _storedLightIntensities[lightIndex++];
        }
        RenderSettings.ambientLight = Color.Lerp(Color.black, _storedAmbientColor, 1f - percent);

        if (VideoGuiTexture != null)
        {
            var color = VideoGuiTexture.color;
            color.a = 1f - percent;
            VideoGuiTexture.color = color;
        }

        if (percent >= 1f)
        {
            _stateMachine.ChangeState((int)State.GameOver);
        }
    }

    private void ExitFadeOut()
    {
    }

    /// <summary>
    /// The play timer restarts on each entry into Play, so the SyncValues restart with it. The
    /// scene track with its beat offset takes priority; the ambient track plays only when the scene
    /// track is not requested.
    /// </summary>
    private void EnterPlayState()
    {
        _playTimer = 0f;

        if (Singleton<SceneInfo>.Instance.PlaySceneTrackOnStart)
        {
            MusicManager.Instance.PlaySceneTrack(Singleton<SceneInfo>.Instance.SceneTrack, Singleton<SceneInfo>.Instance.SceneTrackBeatOffset);
        }
        else if (Singleton<SceneInfo>.Instance.AmbientTrack != null)
        {
            MusicManager.Instance.PlayTrack(Singleton<SceneInfo>.Instance.AmbientTrack);
        }
        // When this flag is set, VideoTrack must be assigned, because it is read without a null
        // check. Textures that are not a MovieTexture are ignored.
        if (Singleton<SceneInfo>.Instance.PlayVideoTrackOnStart)
        {
            var movieTexture = Singleton<SceneInfo>.Instance.VideoTrack.texture as MovieTexture;
            if (movieTexture != null)
            {
                movieTexture.Play();
            }
        }
    }

    private void UpdatePlayState()
    {
        _playTimer += Time.deltaTime;

        // The half and double versions scale both the seconds and the beats. At 4 s and 8 beats,
        // the half-time value gets 2 s and 4 beats, and the double-time value gets 8 s and 16
        // beats.
        SyncValue.UpdateValues(_playTimer, MusicManager.Instance.TimeInBeats);
        HalfTimeSyncValue.UpdateValues(_playTimer * 0.5f, MusicManager.Instance.TimeInBeats * 0.5f);
        DoubleTimeSyncValue.UpdateValues(_playTimer * 2f, MusicManager.Instance.TimeInBeats * 2f);

        // Checked every frame; the FadeOut call leaves Play, so it fires only once. If the video
        // is not a MovieTexture, this never ends the scene.
        if (TransitionScene)
        {
            var movieTexture = Singleton<SceneInfo>.Instance.VideoTrack.texture as MovieTexture;
            if (movieTexture != null)
            {
                if (!movieTexture.isPlaying)
                {
                    FadeOut();
                }
            }
        }
    }

    /// <summary>
    /// Loading is asynchronous: the state stays GameOver, and its timer keeps counting until the
    /// new scene replaces this one.
    /// </summary>
    private void EnterGameOverState()
    {
        _gameOverTimer = 0f;
        switch (_levelToLoad)
        {
            case LevelToLoad.NextLevel:
                // A normal scene stores its next level in the static name and loads the
                // "Transition" scene. The transition scene then takes its own SceneInfo.NextLevel
                // if set, else that stored name.
                if (!TransitionScene)
                {
                    LevelToLoadName = Singleton<SceneInfo>.Instance.NextLevel;
                    Application.LoadLevelAsync("Transition");
                }
                else
                {
                    if (string.IsNullOrEmpty(Singleton<SceneInfo>.Instance.NextLevel))
                    {
                        Application.LoadLevelAsync(LevelToLoadName);
                    }
                    else
                    {
                        Application.LoadLevelAsync(Singleton<SceneInfo>.Instance.NextLevel);
                    }

                }
                break;
            // Reloads the current scene by name (Ctrl+R).
            case LevelToLoad.ThisLevel:
                Application.LoadLevelAsync(Application.loadedLevelName);
                break;
            case LevelToLoad.LevelByIndex:
                Application.LoadLevelAsync(_levelIndexToLoad);
                break;
        }
    }

    private void UpdateGameOverState()
    {
        _gameOverTimer += Time.deltaTime;
    }

    /// <summary>
    /// Each door of the given room gets one random room that has a door facing the opposite way. A
    /// door gets no room when no such prefab turns up.
    /// </summary>
    private void CreateConnectingRooms(Room room)
    {
        // Connected rooms.
        foreach (var door in room.DoorList)
        {
            // A room attached to a door on one side needs a door on the opposing side to meet it.
            RoomBorderOrientation linkOrientation = RoomBorder.GetOpposingOrientation(door.Orientation);
            Room connectedRoomPrefab = GetRandomRoomPrefabWithDoorOrientation(linkOrientation);
            if (connectedRoomPrefab != null)
            {
                GameObject connectedRoomObject = (GameObject)GameObject.Instantiate(connectedRoomPrefab.gameObject);
                Room connectedRoom = connectedRoomObject.GetComponent<Room>();
                if( connectedRoom != null )
                {
                    // Setup new room.
                    if (connectedRoom.PlayerSpawn != null)
                    {
                        GameObject.DestroyImmediate(connectedRoom.PlayerSpawn);
                    }
                    // The first matching door is used when the new room has several that face the
                    // right way.
                    Door connectedDoor = connectedRoom.DoorList.Find(d => (d.Orientation == linkOrientation));
                    if (connectedDoor != null)
                    {
                        // The new room's root is set to the source door's position minus the
                        // matching door's world position. If the new instance sits at the origin,
                        // a source door at (10,0,0) and a matching door at (-5,0,0) give a root of
                        // (15,0,0), which puts the two doors together at (10,0,0).
                        Vector3 wantedPosition = door.transform.position;
                        wantedPosition -= connectedDoor.transform.position;
                        connectedRoomObject.transform.position = wantedPosition;
                    }

                    _roomList.Add(connectedRoom);
                }
            }
        }
    }

    /// <summary>
    /// Draws prefabs at random until one has a door with the given orientation, for up to about
    /// 1001 draws. The final check returns null if the last draw still has no such door.
    /// </summary>
    private Room GetRandomRoomPrefabWithDoorOrientation(RoomBorderOrientation orientation)
    {
        Room roomPrefab = null;
        const int MaxIterations = 1000;
        int iterations = 0;
        do
        {
            roomPrefab = RoomPrefabs[Util.RandomRangeNoRepeat(0, RoomPrefabs.Length)];
            if (roomPrefab.DoorList.Exists(door => door.Orientation == orientation))
            {
                break;
            }
        } while (iterations++ < MaxIterations);
        if (roomPrefab.DoorList.Exists(door => door.Orientation == orientation))
        {
            return roomPrefab;
        }
        return null;
    }

    /// <summary>
    /// Returns null when the pool is empty. Remove takes out only the first equal entry, so an
    /// object listed twice can be handed out twice.
    /// </summary>
    public GameObject ReserveRandomAvailablePickup()
    {
        if (AvailableDronePickups.Count > 0)
        {
            // Takes and removes a random item so no pickup is handed out twice (sorting with a
            // random comparer throws on a long list).
            var pickup = AvailableDronePickups[Random.Range(0, AvailableDronePickups.Count)];
            AvailableDronePickups.Remove(pickup);

            return pickup;
        }
        return null;
    }
}//END OF CLASS
