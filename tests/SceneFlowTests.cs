/*
 * Integration tests that drive whole scenes built by Scenes.Load and Scenes.Play through Host,
 * then check lights, ambient colour, music, player state and which level is loaded. Host.Run
 * advances simulated time, and Host.Step advances a single frame. Load resets Host first, so each
 * test starts from a fresh level. The static GameManager.LevelToLoadName is cleared by hand before
 * the test that reads it. Singleton<GameManager> and Singleton<MusicManager> reach the scene's
 * managers after loading, and each test ends by requiring Host.Exceptions to be empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneFlowTests
{
    [Fact]
    public void SceneFadesInThenPlaysItsTrackToTheBeat()
    {
        // Play adds a light of intensity 2 and a 10 s scene track, and the fade-in raises the
        // light from 0 over 1 s. At 0.5 s it is about 1, and at 1.5 s it is exactly 2.
        Scenes.Load(() => Scenes.Play());
        var light = Object.FindObjectOfType<Light>();

        Host.Run(0.5f);
        Assert.InRange(light.intensity, 0.9f, 1.1f);

        Host.Run(1f);
        Assert.Equal(2f, light.intensity, 3);
        // The scene track starts once the fade-in ends, so one more second at 2 beats a second
        // must raise BeatCount.
        var music = Singleton<MusicManager>.Instance;
        Assert.True(music.SceneTrackIsPlaying());
        int beat = music.BeatCount;
        Host.Run(1f);
        Assert.True(music.BeatCount > beat);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void FadeInRaisesAmbientAndVideoThenPlaysAmbientTrackAndVideo()
    {
        var ambient = new Color(0.4f, 0.2f, 0.6f, 1f);
        SceneInfo info = null;
        // The build lambda runs inside Load, so info is captured through the closure. Setup runs
        // after Play's defaults and overrides them.
        Scenes.Load(() => info = Scenes.Play(setup: s =>
        {
            RenderSettings.ambientLight = ambient;
            s.PlaySceneTrackOnStart = false;
            s.AmbientTrack = Scenes.Track("Ambient", 10f);
            s.PlayVideoTrackOnStart = true;
            s.VideoTrack = Video(5f);
        }));
        var movie = (MovieTexture)info.VideoTrack.texture;
        // The video is handed to GameManager before the first frame, and after that first Step its
        // alpha is already near 0.
        Singleton<GameManager>.Instance.VideoGuiTexture = info.VideoTrack;

        // One frame in, the light, the ambient colour and the video alpha all start close to black
        // or transparent.
        Host.Step();
        Assert.InRange(Object.FindObjectOfType<Light>().intensity, 0f, 0.05f);
        Assert.InRange(RenderSettings.ambientLight.r, 0f, 0.05f);
        Assert.InRange(info.VideoTrack.color.a, 0f, 0.05f);
        // Ambient red is 0.4, so halfway through the 1 s fade it is near 0.2 and the alpha near
        // 0.5. Neither the ambient track nor the movie has started yet.
        Host.Run(0.5f);
        Assert.InRange(RenderSettings.ambientLight.r, 0.18f, 0.22f);
        Assert.InRange(info.VideoTrack.color.a, 0.45f, 0.55f);
        Assert.False(info.AmbientTrack.isPlaying || movie.isPlaying);

        // At 1.1 s the fade has reached its exact targets and the ambient track and movie have
        // started. The scene track stays silent because PlaySceneTrackOnStart is false.
        Host.Run(0.6f);
        Assert.Equal(ambient, RenderSettings.ambientLight);
        Assert.Equal(1f, info.VideoTrack.color.a);
        Assert.True(info.AmbientTrack.isPlaying);
        Assert.False(info.SceneTrack.isPlaying);
        Assert.True(movie.isPlaying);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void FadeInTargetsBaseAmbientWhenOverridden()
    {
        var baseAmbient = new Color(0.2f, 0.3f, 0.4f, 1f);
        // Without the override, the white set in the build would be the fade's target. With it,
        // BaseAmbient is reached after 1.1 s.
        Scenes.Load(() => Scenes.Play(setup: s =>
        {
            RenderSettings.ambientLight = Color.white;
            s.OverrideBaseAmbient = true;
            s.BaseAmbient = baseAmbient;
        }));
        Host.Run(1.1f);
        Assert.Equal(baseAmbient, RenderSettings.ambientLight);
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData("", "Cave")]
    [InlineData("Title", "Title")]
    public void LeavingGoesThroughTransitionToTheNextLevel(string transitionNext, string expected)
    {
        // This static field outlives the level being built, so it is cleared before the chain
        // Forest, Transition, Cave or Title starts.
        GameManager.LevelToLoadName = string.Empty;
        Host.Reset();
        Host.AddLevel("Forest", () => Scenes.Play(setup: s => s.NextLevel = "Cave"));
        Host.AddLevel("Transition", () => Scenes.Play(setup: s =>
        {
            // With an empty NextLevel, the transition level goes on to LevelToLoadName (Cave). A
            // non-empty value such as Title takes its place.
            s.NextLevel = transitionNext;
            s.PlayVideoTrackOnStart = true;
            s.VideoTrack = Video(2f);
            Object.FindObjectOfType<GameManager>().TransitionScene = true;
        }));
        Host.AddLevel("Cave", () => Scenes.Play());
        // A null build leaves Title with no GameManager, so nothing fades or leaves there.
        Host.AddLevel("Title", null);
        Host.LoadLevel("Forest");
        Host.Run(1.5f);
        var light = Object.FindObjectOfType<Light>();

        // The fade-out takes the light from 2 to 0 over 1 s, so it is about 1 at 0.5 s. By 1.1 s
        // Transition is loaded and Cave is remembered as the level to load next.
        Singleton<GameManager>.Instance.FadeOut();
        Host.Run(0.5f);
        Assert.InRange(light.intensity, 0.9f, 1.1f);
        Host.Run(0.6f);
        Assert.Equal("Transition", Application.loadedLevelName);
        Assert.Equal("Cave", GameManager.LevelToLoadName);

        // Fade-in (1 s) and 1.5 s of the 2 s video: still there, lights up.
        Host.Run(2.5f);
        Assert.Equal("Transition", Application.loadedLevelName);
        Assert.Equal(2f, Object.FindObjectOfType<Light>().intensity, 3);
        // Inside Transition the 2 s video ends at 3 s and the 1 s fade-out ends at 4 s, so the
        // next level is loaded by 4.5 s.
        Host.Run(2f);
        Assert.Equal(expected, Application.loadedLevelName);
        // Each level starts from the default ambient light, not the black the fade-out left.
        Host.Run(1.5f);
        Assert.Equal(new Color(0.2f, 0.2f, 0.2f), RenderSettings.ambientLight);
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData(true, "Transition")]
    [InlineData(false, "Test")]
    public void SceneTrackEndingLeavesOnlyWhenAsked(bool leave, string expected)
    {
        // The 2 s track starts after the 1 s fade-in and ends at 3 s, so nothing plays at 3.5 s.
        // When asked to leave, a 1 s fade-out loads Transition by 4.5 s; otherwise the level stays
        // Test.
        Scenes.Load(() => Scenes.Play(2f, s => s.LeaveSceneOnSceneTrackComplete = leave));
        Host.Run(3.5f);
        Assert.False(Singleton<MusicManager>.Instance.TrackIsPlaying());
        Host.Run(1f);
        Assert.Equal(expected, Application.loadedLevelName);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SceneTrackEndingPutsThePlayerToSleepThenLeaves()
    {
        Scenes.Load(() => Scenes.Play(2f, s =>
        {
            s.PlayerEndSleeping = true;
            s.PlayerSleepZoomInTime = 2f;
            s.PlayerTimeToWatchSleeping = 3f;
        }));
        // A SceneRoom is assigned before the first frame; the room test below shows random rooms
        // being joined when there is none.
        Singleton<GameManager>.Instance.SceneRoom = new GameObject("Room").AddComponent<Room>();
        var player = Object.FindObjectOfType<PlayerController>();

        // The track ends at 3 s; the camera goes from 20 to 5 over 2 s.
        Host.Run(4f);
        // The zoom from 20 to 5 runs from 3 s to 5 s. At 4 s it is halfway, about 12.5, and the
        // player has not yet slept.
        Assert.InRange(CameraDistance(player), 11f, 14f);
        Assert.Equal(EntityStateId.Base, player.CurrentStateId);
        // At 5.2 s the zoom has ended at 5 s, the camera is 5 away and the player is in Sleep.
        Host.Run(1.2f);
        Assert.Equal(5f, CameraDistance(player), 3);
        Assert.Equal(EntityStateId.Sleep, player.CurrentStateId);
        // Watching lasts 3 s from 5 s, so the level is still Test at 7.9 s. The following 1 s
        // fade-out loads Transition by 9.4 s.
        Host.Run(2.7f);
        Assert.Equal("Test", Application.loadedLevelName);
        Host.Run(1.5f);
        Assert.Equal("Transition", Application.loadedLevelName);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void PlayerStartsAsleepAndWakesAsTheCameraZoomsOut()
    {
        Scenes.Load(() => Scenes.Play(setup: s =>
        {
            s.PlayerStartSleeping = true;
            s.PlayerTimeToWakeup = 1f;
            s.PlayerWakeupZoomOutTime = 2f;
        }));
        Singleton<GameManager>.Instance.SceneRoom = new GameObject("Room").AddComponent<Room>();
        var player = Object.FindObjectOfType<PlayerController>();
        // A frame under the Pose folder gives both animations in VoxelAnimInfo something to load.
        Host.AddResource("Pose/Frame0", Host.Prefab("Frame", typeof(MeshRenderer)));
        player.VoxelAnimInfo = new[] { AnimId.Idle, AnimId.Death }
            .Select(id => new VoxelAnimInfo { AnimId = id, AnimFolder = "Pose" }).ToArray();

        // Horizontal input held while asleep neither moves nor turns the player, and the sleep
        // pose uses AnimId.Death.
        Host.SetAxis("Horizontal", 1f);
        Host.Run(0.5f);
        Assert.Equal(5f, CameraDistance(player), 3);
        Assert.Equal(EntityStateId.Sleep, player.CurrentStateId);
        Assert.Equal(AnimId.Death, player.ActiveAnimId);
        Assert.Equal(Vector3.zero, player.transform.position);
        Assert.Equal(Vector3.forward, player.transform.forward);

        Host.SetAxis("Horizontal", 0f);
        // Waking happens at 1 s, and then the zoom-out from 5 to 20 runs over 2 s. At 2 s it is
        // halfway, about 12.5, with the player back in Base and Idle.
        Host.Run(1.5f);
        Assert.InRange(CameraDistance(player), 11f, 14f);
        Assert.Equal(EntityStateId.Base, player.CurrentStateId);
        Assert.Equal(AnimId.Idle, player.ActiveAnimId);
        // The zoom-out ends at 3 s, so at 3.2 s the camera is 20 away and Horizontal input turns
        // the player to face right.
        Host.Run(1.2f);
        Assert.Equal(20f, CameraDistance(player), 3);
        Host.SetAxis("Horizontal", 1f);
        Host.Step();
        Assert.Equal(Vector3.right, player.EntityFaceDirection);
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData(KeyCode.N, "Transition")]
    [InlineData(KeyCode.R, "Test")]
    [InlineData(KeyCode.Alpha2, "Second")]
    [InlineData(KeyCode.Alpha9, null)]
    public void CtrlLevelKeysFadeOutAndLoad(KeyCode key, string expected)
    {
        Scenes.Load(() => Scenes.Play());
        Host.AddLevel("Second", null);
        Host.Run(1.2f);
        var gameManager = Singleton<GameManager>.Instance;

        // With Ctrl held, N loads Transition, R reloads Test and a digit loads the level at that
        // index. An index not in the build list keeps the level.
        Host.Hold(KeyCode.LeftControl, true);
        Host.Press(key);
        Host.Run(0.5f);
        // Halfway through the 1 s fade-out the old GameManager still exists. Unity's == reports a
        // destroyed object as null, so after the load at 1.2 s it compares equal to null unless
        // the level stayed.
        Assert.True(gameManager != null);
        Host.Run(0.7f);
        // A level index not in the build list logs an error and the level stays.
        Assert.Equal(expected == null, gameManager != null);
        Assert.Equal(expected ?? "Test", Application.loadedLevelName);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void CtrlBracketsScaleTimeMutingAndPitchingTheTrack()
    {
        Scenes.Load(() => Scenes.Play());
        Host.Run(1.2f);
        var track = Singleton<MusicManager>.Instance.SceneTrack;
        // Time scale, track pitch and volume are checked together, because the keys change all
        // three at once.
        void Check(float scale, float volume)
        {
            Assert.Equal(scale, Time.timeScale);
            Assert.Equal(volume, track.volume);
            Assert.Equal(scale, track.pitch);
        }

        Host.Hold(KeyCode.LeftControl, true);
        // Ctrl+] doubles the time scale to 2, and the track is pitched to 2 and muted.
        Key(KeyCode.RightBracket);
        Check(2f, 0f);
        // The track keeps pace with the game: half a real second is one game and one track second.
        float trackTime = track.time;
        Host.Run(0.5f);
        Assert.Equal(1f, track.time - trackTime, 3);
        // Ctrl+[ from 2 returns to 1 and unmutes. M toggles mute twice, and a second Ctrl+[ halves
        // the scale to 0.5 and mutes again.
        Key(KeyCode.LeftBracket);
        Check(1f, 1f);
        Key(KeyCode.M);
        Check(1f, 0f);
        Key(KeyCode.M);
        Check(1f, 1f);
        Key(KeyCode.LeftBracket);
        Check(0.5f, 0f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void CtrlShiftDShowsDebugTextAndCtrl0MovesThePlayerInSeedbank()
    {
        // The level is named Seedbank because Ctrl+0 is checked to move the player there, to (118,
        // 0, -90).
        Scenes.Load(() => Scenes.Play(), "Seedbank");
        var text = new GameObject("DebugText").AddComponent<GUIText>();
        text.gameObject.SetActive(false);
        Singleton<GameManager>.Instance.DebugText = text;
        // The debug text starts inactive. After 1.5 s the track has run 0.5 s, about one beat at 2
        // beats a second, which is above the 0.5 asserted below.
        Host.Run(1.5f);

        Host.Hold(KeyCode.LeftControl, true);
        // Shift stays held, so Ctrl+0 is also pressed with Shift down.
        Host.Hold(KeyCode.LeftShift, true);
        Key(KeyCode.D);
        Key(KeyCode.Alpha0);
        var music = Singleton<MusicManager>.Instance;
        Assert.True(text.gameObject.activeSelf);
        Assert.True(music.TimeInBeats > 0.5f);
        // The debug text shows beat and song values formatted with "0.00".
        Assert.Contains("beat timer: " + music.TimeInBeats.ToString("0.00"), text.text);
        Assert.Contains("song percent: " + music.PercentThroughSong.ToString("0.00"), text.text);
        Assert.Contains("time scale: 1", text.text);
        Assert.Equal(new Vector3(118f, 0f, -90f), Object.FindObjectOfType<PlayerController>().transform.position);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WithoutSceneRoomRandomRoomsJoinAtTheStartRoomsDoors()
    {
        Scenes.Load(() => Scenes.Play());
        // Of the four prefabs, two have North and East doors, one of them with a player spawn, and
        // the others have a South or a West door.
        Singleton<GameManager>.Instance.RoomPrefabs = new[]
        {
            RoomPrefab(false, RoomBorderOrientation.North, RoomBorderOrientation.East),
            RoomPrefab(true, RoomBorderOrientation.North, RoomBorderOrientation.East),
            RoomPrefab(false, RoomBorderOrientation.South),
            RoomPrefab(false, RoomBorderOrientation.West),
        };
        // The rooms are placed during this one frame.
        Host.Step();

        var rooms = Object.FindObjectsOfType<Room>();
        // The start room is the one with two doors; one room joins each of its doors, and no Spawn
        // object remains.
        Assert.Equal(3, rooms.Length);
        var start = rooms.Single(r => r.DoorList.Count == 2);
        Assert.True(start.PlayerSpawn == null);
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "Spawn");
        foreach (var door in start.DoorList)
        {
            // Each start door needs exactly one other room with a door of the opposing orientation
            // at the same world position.
            var opposite = RoomBorder.GetOpposingOrientation(door.Orientation);
            Assert.Single(rooms, r => r != start && r.DoorList.Exists(d =>
                d.Orientation == opposite && d.transform.position == door.transform.position));
        }
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void CoinsArePlacedApartOnPathNodesTurnedOnlyAboutY()
    {
        Scenes.Load(() =>
        {
            Scenes.Play();
            // The waypoint pathfinder gets a 5×5 grid of PathTile nodes spaced 12 apart, so
            // neighbouring nodes already clear the 10 unit spacing.
            new GameObject("Pathfinder").AddComponent<Pathfinder>().PathfinderType = PathfinderType.WaypointBased;
            for (int i = 0; i < 25; i++)
            {
                new GameObject("Node", typeof(PathTile)).transform.position = new Vector3(i % 5 * 12, 0f, i / 5 * 12);
            }
        });
        var gameManager = Singleton<GameManager>.Instance;
        gameManager.CoinPrefab = Host.Prefab("Coin", typeof(MeshRenderer));
        gameManager.CoinCount = 6;
        Host.Step();

        var nodes = Object.FindObjectsOfType<PathTile>().Select(t => t.transform.position).ToList();
        var coins = Object.FindObjectsOfType<MeshRenderer>().Select(r => r.transform).ToList();
        // The list of taken points starts at the origin where the player stands, so a coin may not
        // lie within 10 of it, which rules out the node at (0, 0, 0).
        var taken = new List<Vector3> { Vector3.zero };
        Assert.Equal(6, coins.Count);
        foreach (var coin in coins)
        {
            Assert.Contains(coin.position, nodes);
            // Each coin must sit on a node and at least 10 from the player and from every coin
            // checked before it.
            Assert.All(taken, p => Assert.True(Vector3.Distance(p, coin.position) >= 10f));
            taken.Add(coin.position);
            // Up staying world up means the coins are turned only about Y, and the next check
            // requires at least one coin turned away from forward.
            Assert.True(Vector3.Distance(coin.up, Vector3.up) < 1e-4f);
        }
        Assert.Contains(coins, c => Vector3.Angle(c.forward, Vector3.forward) > 1f);
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData(KeyCode.Space)]
    [InlineData(KeyCode.Return)]
    [InlineData(KeyCode.Mouse0)]
    public void TitleLoadsTheNextLevelOnSpaceReturnOrClick(KeyCode key)
    {
        Scenes.Load(() =>
        {
            // The title level reads NextLevel from its SceneInfo, so a press is enough to load
            // Forest on the next frame.
            new GameObject("SceneInfo").AddComponent<SceneInfo>().NextLevel = "Forest";
            new GameObject("Title").AddComponent<TitleScene>();
        }, "Title");
        Host.Step();
        Assert.Equal("Title", Application.loadedLevelName);
        Host.Press(key);
        Host.Step();
        Assert.Equal("Forest", Application.loadedLevelName);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void DronePickupsAreHandedOutOnceEach()
    {
        Scenes.Load(() => Scenes.Play());
        var gameManager = Singleton<GameManager>.Instance;
        // A long list: shuffling it by sorting with a random comparer threw.
        var pickups = Enumerable.Range(0, 200).Select(i => new GameObject("Pickup" + i)).ToList();
        gameManager.AvailableDronePickups.AddRange(pickups);
        Host.Step();

        // One reservation is made per pickup, and the result must hold the same objects by name in
        // a different order. The chance of 200 matching by accident is negligible. A further
        // reservation returns null.
        var handed = pickups.Select(p => gameManager.ReserveRandomAvailablePickup()).ToList();
        Assert.Equal(pickups.OrderBy(p => p.name), handed.OrderBy(p => p.name));
        Assert.NotEqual(pickups, handed);
        Assert.Null(gameManager.ReserveRandomAvailablePickup());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void MusicManagerFollowsThePlayingTrack()
    {
        Scenes.Load(() => Scenes.Play(4f, s => s.LeaveSceneOnSceneTrackComplete = true));
        var music = Singleton<MusicManager>.Instance;
        // The 4 s track only starts after the 1 s fade-in, so RmsValue is still 0.
        Host.Run(1f, 0.25f);
        Assert.Equal(0f, music.RmsValue);

        // 1.6 s into the 4 s track at 2 beats a second.
        Host.Step(1.6f);
        // BeatCount is the 3 whole beats of 3.2, and the song is 1.6 / 4 = 0.4 through. A ±0.5
        // square wave has an RMS of 0.5.
        Assert.Equal(3.2f, music.TimeInBeats, 3);
        Assert.Equal(3, music.BeatCount);
        Assert.Equal(0.8f, music.TickTock, 3);
        Assert.Equal(0.4f, music.PercentThroughSong, 3);
        Assert.Equal(0.5f, music.RmsValue, 3);

        var sceneTrack = music.SceneTrack;
        var other = Scenes.Track("Other", 10f, 0.25f);
        // Playing another track stops the scene track. Pitch 2 makes 0.75 s advance it 1.5 s, and
        // RmsValue follows its 0.25 amplitude.
        music.PlayTrack(other);
        music.SetPitch(2f);
        Host.Step(0.75f);
        Assert.False(sceneTrack.isPlaying);
        Assert.Equal(1.5f, other.time, 3);
        Assert.Equal(0.25f, music.RmsValue, 3);

        // The scene track was stopped, not run out: the scene stays.
        Host.Run(2f);
        Assert.Equal("Test", Application.loadedLevelName);
        other.Stop();
        // With no track playing, RmsValue drops back to 0.
        Host.Step();
        Assert.Equal(0f, music.RmsValue);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SyncValuesSwayUntilTheSceneTrackPlaysThenPulseWithinASecond()
    {
        SceneInfo info = null;
        Scenes.Load(() => info = Scenes.Play(setup: s => s.PlaySceneTrackOnStart = false));
        var gameManager = Singleton<GameManager>.Instance;
        Host.Run(1f, 0.25f);

        // Sway alone, 1 s into Play: sin over a 4 s period at 1, 0.5 and 2 s.
        Host.Step(1f);
        // Sway is 0.5 + 0.5·sin(360°·t/4). At t = 1 it is 1, at t = 0.5 it is 0.5 + 0.5·sin 45° ≈
        // 0.854, and at t = 2 it is 0.5.
        Assert.Equal(1f, gameManager.SyncValue.Value, 3);
        Assert.Equal(0.854f, gameManager.HalfTimeSyncValue.Value, 3);
        Assert.Equal(0.5f, gameManager.DoubleTimeSyncValue.Value, 3);

        // Half a second of the track (beat 1): half sway, half pulse.
        Singleton<MusicManager>.Instance.PlaySceneTrack(info.SceneTrack, 0f);
        Host.Step(0.5f);
        // At 1.5 s the sway is 0.5 + 0.5·sin 135° ≈ 0.854, so 0.927 puts the pulse part at 1. The
        // half-time sway is ≈0.962, giving a pulse of 0.25; the double-time sway is 0, giving a
        // pulse of 1.
        Assert.Equal(0.927f, gameManager.SyncValue.Value, 3);
        Assert.Equal(0.606f, gameManager.HalfTimeSyncValue.Value, 3);
        Assert.Equal(0.5f, gameManager.DoubleTimeSyncValue.Value, 3);

        // 1.25 s in (beat 2.5): pulse alone.
        Host.Step(0.75f);
        Assert.Equal(0.25f, gameManager.SyncValue.Value, 3);
        Assert.Equal(0.5625f, gameManager.HalfTimeSyncValue.Value, 3);
        Assert.Equal(1f, gameManager.DoubleTimeSyncValue.Value, 3);
        Assert.Empty(Host.Exceptions);
    }

    private static float CameraDistance(PlayerController player)
    {
        // Camera.main depends on the MainCamera tag that Scenes.Play sets on the camera.
        return Vector3.Distance(Camera.main.transform.position, player.transform.position);
    }

    private static void Key(KeyCode key)
    {
        // A frame is stepped after the press so that Update sees the key.
        Host.Press(key);
        Host.Step();
    }

    private static GUITexture Video(float seconds)
    {
        var video = new GameObject("Video").AddComponent<GUITexture>();
        // The movie's length sets how long the video plays before it ends.
        video.texture = new MovieTexture(seconds);
        return video;
    }

    private static Room RoomPrefab(bool spawn, params RoomBorderOrientation[] doors)
    {
        var room = Host.Prefab("Room", typeof(Room)).GetComponent<Room>();
        if (spawn)
        {
            // The spawn is parented to the room, so it belongs to that room's hierarchy.
            room.PlayerSpawn = Host.Prefab("Spawn");
            room.PlayerSpawn.transform.parent = room.transform;
        }
        foreach (var orientation in doors)
        {
            var door = Host.Prefab("Door", typeof(Door)).GetComponent<Door>();
            door.Orientation = orientation;
            door.transform.parent = room.transform;
            // Each door sits 10 units from the room origin, turned 90° about Y for each step of
            // the orientation's integer value.
            door.transform.position = Quaternion.Euler(0f, 90f * (int)orientation, 0f) * new Vector3(0f, 0f, 10f);
            room.DoorList.Add(door);
        }
        return room;
    }
}
