using UnityEngine;

/// <summary>
/// Per-scene settings read by GameManager and the effects: ambient, music, video, player sleep and
/// the level that follows.
/// </summary>
public class SceneInfo : MonoBehaviour
{
    public bool OverrideBaseAmbient = false;
    public Color BaseAmbient = Color.black;

    public bool PlayerStartSleeping = false;
    public float PlayerTimeToWakeup = 3f;
    public float PlayerWakeupZoomOutTime = 2f;

    public bool LeaveSceneOnSceneTrackComplete = false;
    public bool PlayerEndSleeping = false;
    public float PlayerSleepZoomInTime = 2f;
    public float PlayerTimeToWatchSleeping = 3f;

    public bool PlaySceneTrackOnStart = false;
    public AudioSource SceneTrack;
    public float SceneTrackBeatOffset = 0f;
    public AudioSource AmbientTrack;

    public bool PlayVideoTrackOnStart = false;
    public GUITexture VideoTrack;

    public string NextLevel;
}
