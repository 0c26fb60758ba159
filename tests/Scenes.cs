using System;
using UnityEngine;

/// <summary>
/// Builds test scenes through the stand-in's Host, as a level of the game would be built.
/// </summary>
public static class Scenes
{
    /// <summary>Resets the host, then builds and loads a level made by build.</summary>
    public static void Load(Action build, string levelName = "Test")
    {
        Host.Reset();
        Host.AddLevel(levelName, build);
        Host.LoadLevel(levelName);
    }

    /// <summary>An object with an AudioSource holding a 1 kHz square wave of that amplitude.</summary>
    public static AudioSource Track(string name, float seconds, float amplitude = 0.5f)
    {
        var clip = AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
        var data = new float[clip.samples];
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = i % 2 == 0 ? amplitude : -amplitude;
        }
        clip.SetData(data, 0);
        var source = new GameObject(name).AddComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    /// <summary>
    /// SceneInfo (scene track of trackSeconds played on start), MusicManager, GameManager, a main
    /// camera with PlayerCamera, a light of intensity 2 and the player.
    /// </summary>
    public static SceneInfo Play(float trackSeconds = 10f, Action<SceneInfo> setup = null)
    {
        var sceneInfo = new GameObject("SceneInfo").AddComponent<SceneInfo>();
        sceneInfo.PlaySceneTrackOnStart = true;
        sceneInfo.SceneTrack = Track("SceneTrack", trackSeconds);
        new GameObject("MusicManager").AddComponent<MusicManager>();
        new GameObject("GameManager").AddComponent<GameManager>();
        var camera = new GameObject("Camera", typeof(Camera), typeof(PlayerCamera));
        camera.tag = Const.Tag.MainCamera;
        new GameObject("Light").AddComponent<Light>().intensity = 2f;
        Player(Vector3.zero);
        if (setup != null)
        {
            setup(sceneInfo);
        }
        return sceneInfo;
    }

    /// <summary>The player: PlayerController on a box with a Rigidbody, on the Player layer.</summary>
    public static PlayerController Player(Vector3 position)
    {
        var player = new GameObject("Player", typeof(BoxCollider), typeof(Rigidbody));
        player.tag = Const.Tag.Player;
        player.layer = Const.Layer.Player;
        player.transform.position = position;
        player.GetComponent<Rigidbody>().useGravity = false;
        return player.AddComponent<PlayerController>();
    }
}
