/*
 * Once the song is past a set fraction, a random timer toggles the deer between a far hidden point
 * and a spot a fixed distance from the player. While shown, it is hidden early if the player comes
 * within MinDistToPlayer, or after it has been seen on screen for a random time. The main timer
 * then shows it again at its next toggle. RelocateSound plays on every move.
 */
using UnityEngine;

public class Deer : MonoBehaviour
{
    /// <summary>
    /// Hiding moves the deer to this far point; the object stays active.
    /// </summary>
    public Vector3 OffScreenPosition = new Vector3(9999f, 0, 9999f);

    public float PercentThroughSongToStartAppearing = 0.3f;
    public float RelocateMinTime = 20f;
    public float RelocateMaxTime = 40f;
    public bool IsOffScreen = true;
    public float RelocateDistanceFromPlayer = 20f;
    public float MinDistToPlayer = 10f;
    public float RelocateMinTimeOnScreen = 4f;
    public float RelocateMaxTimeOnScreen = 8f;
    public AudioSource RelocateSound;

    GameObject _player;

    /// <summary>
    /// _relocateTime starts at 0, so the first toggle happens on the first frame past the song
    /// threshold.
    /// </summary>
    float _relocateTimer, _relocateTime;
    float _onScreenTimer, _relocateTimeOnScreen;

    // Use this for initialization
    void Start()
    {
        _player = GameObject.FindGameObjectWithTag(Const.Tag.Player);

        if (IsOffScreen)
        {
            transform.position = OffScreenPosition;
        }

    }

    // Update is called once per frame
    void Update()
    {
        // MusicManager progress is clamped to 0–1 before the comparison.
        float percentThroughSong = Mathf.Clamp(Singleton<MusicManager>.Instance.PercentThroughSong, 0f, 1f);

        if (percentThroughSong > PercentThroughSongToStartAppearing)
        {
            _relocateTimer += Time.deltaTime;
            if (_relocateTimer >= _relocateTime)
            {
                if (IsOffScreen)
                {
                    IsOffScreen = false;
                    _onScreenTimer = 0;
                    _relocateTimeOnScreen = Random.Range(RelocateMinTimeOnScreen, RelocateMaxTimeOnScreen);

                    Vector3 playerPosition = _player.transform.position;
                    // The random x/z direction is normalized, so the deer lands exactly
                    // RelocateDistanceFromPlayer away (for example 20 units) and turns to face the
                    // player.
                    Vector3 randomOffset = new Vector3(Random.Range(-1.0f, 1), 0, Random.Range(-1.0f, 1.0f)).normalized;
                    transform.position = playerPosition + randomOffset * RelocateDistanceFromPlayer;
                    transform.LookAt(playerPosition);


                    if (RelocateSound != null)
                    {
                        RelocateSound.Play();
                    }
                }

                else
                {
                    transform.position = OffScreenPosition;
                    IsOffScreen = true;


                    if (RelocateSound != null)
                    {
                        RelocateSound.Play();
                    }
                }
                // The timer resets after either toggle, and the next wait is drawn between
                // RelocateMinTime and RelocateMaxTime.
                _relocateTimer = 0;
                _relocateTime = Random.Range(RelocateMinTime, RelocateMaxTime);
            }
        }

        // These hide the deer and set IsOffScreen, so it stays off screen until the next toggle.
        if (!IsOffScreen)
        {
            Vector3 playerPosition = _player.transform.position;
            // Getting too close sends it away.
            if (Vector3.Distance(playerPosition, transform.position) < MinDistToPlayer)
            {
                transform.position = OffScreenPosition;
                IsOffScreen = true;

                if (RelocateSound != null)
                {
                    RelocateSound.Play();
                }

            }

            // isVisible is true when any camera renders this renderer, so _onScreenTimer only
            // counts frames in which the deer is actually drawn.
            Renderer r = GetComponentInChildren<Renderer>();

            if (r != null && r.isVisible)
            {
                _onScreenTimer += Time.deltaTime;
                if (_onScreenTimer >= _relocateTimeOnScreen)
                {
                    transform.position = OffScreenPosition;
                    IsOffScreen = true;


                    if (RelocateSound != null)
                    {
                        RelocateSound.Play();
                    }
                }
            }
        }
    }
}
