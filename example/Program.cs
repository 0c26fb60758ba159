using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part of Unity's player: registers the levels, builds them from the game's classes
/// (blank placeholder art), feeds input and runs frames until the game asks for "Transition".
/// </summary>
public static class Program
{
    private const string PlayLevel = "Meadow";
    private const float TrackSeconds = 12f;
    private const float BeatsPerSecond = 2.5f;
    private static float _nextLine = 0.5f;
    private static GameObject _crate;
    private static GameObject _firstCreature;

    public static int Main()
    {
        Host.Reset();
        Host.AddLevel("Title", BuildTitle);
        Host.AddLevel(PlayLevel, BuildPlayLevel);
        Host.AddLevel("Transition", () => Console.WriteLine("Level: Transition (asked for by GameManager, next \"" + GameManager.LevelToLoadName + "\")"));

        Host.LoadLevel("Title");
        Host.Run(0.5f);
        Console.WriteLine("Press Space");
        Host.Press(KeyCode.Space);
        Host.Step();

        Run(2f);
        Console.WriteLine("Hold Horizontal");
        Host.SetAxis("Horizontal", 1f);
        Run(1.2f);
        Host.SetAxis("Horizontal", 0f);
        Run(0.8f);
        Console.WriteLine("Press Interact beside the crate");
        Host.PressButton(Const.Input.Interact);
        Run(60f);

        bool done = Application.loadedLevelName == "Transition" && Host.Exceptions.Count == 0;
        Console.WriteLine(done ? "Done." : "Stopped in " + Application.loadedLevelName + " with " + Host.Exceptions.Count + " exceptions.");
        return done ? 0 : 1;
    }

    /// <summary>Runs frames while the play level is loaded, printing a line a second.</summary>
    private static void Run(float seconds)
    {
        for (int i = 0; i < seconds * 60 && Application.loadedLevelName == PlayLevel; i++)
        {
            Host.Step();
            if (Application.loadedLevelName == PlayLevel && Time.timeSinceLevelLoad >= _nextLine)
            {
                _nextLine += 1f;
                PrintLine();
            }
        }
    }

    private static void PrintLine()
    {
        Func<Vector3, string> format = v => string.Format("({0:0.00}, {1:0.00}, {2:0.00})", v.x, v.y, v.z);
        var music = MusicManager.Instance;
        // GameManager's state is private; this is what shows of it: the lights fade in before the
        // scene track starts, the state is Play while it plays, and they fade out after it ends.
        string state = music.SceneTrackIsPlaying() ? "Play" : music.SceneTrack == null ? "FadeIn" : "FadeOut";
        Console.WriteLine(string.Format("{0,5:0.0}s {1} state={2,-7} light={3:0.00} beat={4,2} rms={5:0.000} player={6} creatures={7} first={8} crate={9}",
            Time.timeSinceLevelLoad, Application.loadedLevelName, state, Object.FindObjectOfType<Light>().intensity,
            music.BeatCount, music.RmsValue, format(GameObject.FindGameObjectWithTag(Const.Tag.Player).transform.position),
            Object.FindObjectsOfType<AiController>().Length, format(_firstCreature.transform.position), format(_crate.transform.position)));
    }

    private static void BuildTitle()
    {
        Console.WriteLine("Level: Title");
        new GameObject("SceneInfo").AddComponent<SceneInfo>().NextLevel = PlayLevel;
        new GameObject("Title").AddComponent<TitleScene>();
    }

    private static void BuildPlayLevel()
    {
        Console.WriteLine("Level: " + PlayLevel);
        var sceneInfo = new GameObject("SceneInfo").AddComponent<SceneInfo>();
        sceneInfo.PlaySceneTrackOnStart = true;
        sceneInfo.LeaveSceneOnSceneTrackComplete = true;
        sceneInfo.NextLevel = "Title";
        sceneInfo.SceneTrack = new GameObject("SceneTrack").AddComponent<AudioSource>();
        sceneInfo.SceneTrack.clip = BeatClip();
        new GameObject("MusicManager").AddComponent<MusicManager>().BeatsPerSecond = BeatsPerSecond;
        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(PlayerCamera));
        camera.tag = Const.Tag.MainCamera;
        camera.transform.rotation = Quaternion.Euler(60f, 0f, 0f);
        new GameObject("Light").AddComponent<Light>().intensity = 1.5f;

        // The room: a 21 x 21 ground tile map of blank tiles for the Pathfinder, on a floor box.
        gameManager.SceneRoom = new GameObject("Room", typeof(Pathfinder)).AddComponent<Room>();
        TileMap ground = gameManager.SceneRoom.GroundTileMap = new GameObject("Ground").AddComponent<TileMap>();
        ground.transform.parent = gameManager.SceneRoom.transform;
        Transform tile = Host.Prefab("GroundTile", typeof(MeshRenderer)).transform;
        for (int i = 0; i < 21 * 21; i++)
        {
            ground.SetTile(i % 21 - 10, i / 21 - 10, tile, 0, false);
        }
        Box("Floor", new Vector3(0f, -0.5f, 0f), Const.Tag.Ground, 0).transform.localScale = new Vector3(40f, 1f, 40f);

        Box("Player", new Vector3(0f, 0.5f, 0f), Const.Tag.Player, Const.Layer.Player, typeof(Rigidbody), typeof(PlayerController));
        // Creatures stand with their pivot at their feet, on the ground tiles' path nodes (y 0).
        for (int i = 0; i < 3; i++)
        {
            GameObject creature = Box("Creature" + i, new Vector3(-5f + 5f * i, 0f, 5f), Const.Tag.NPC, Const.Layer.NPC, typeof(Rigidbody),
                typeof(WanderBehavior), typeof(Pathfinding), typeof(EnemyController));
            creature.GetComponent<EnemyController>().MoveSpeed = 2f;
            creature.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
            if (i == 0)
            {
                _firstCreature = creature;
            }
        }
        _crate = Box("Crate", new Vector3(7.5f, 0.5f, 0f), Const.Tag.Prop, Const.Layer.Prop, typeof(Rigidbody), typeof(PhysicsObjectKickResponder));
        _crate.GetComponent<Rigidbody>().drag = 1f;
    }

    /// <summary>A blank placeholder: a MeshRenderer and a BoxCollider, with the given components.</summary>
    private static GameObject Box(string name, Vector3 position, string tag, int layer, params Type[] components)
    {
        var go = new GameObject(name, typeof(MeshRenderer), typeof(BoxCollider));
        go.tag = tag;
        go.layer = layer;
        go.transform.position = position;
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>The scene track: a 220 Hz tone struck on each beat, dying away before the next, louder as the song goes on.</summary>
    private static AudioClip BeatClip()
    {
        const int Frequency = 8000;
        var clip = AudioClip.Create("SceneTrack", (int)(TrackSeconds * Frequency), 1, Frequency, false);
        var data = new float[clip.samples];
        for (int i = 0; i < data.Length; i++)
        {
            float t = (float)i / Frequency;
            data[i] = (1f - t * BeatsPerSecond % 1f) * (0.3f + 0.6f * t / TrackSeconds) * Mathf.Sin(2f * Mathf.PI * 220f * t);
        }
        clip.SetData(data, 0);
        return clip;
    }
}
