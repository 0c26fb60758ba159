/*
 * Runs the seed bank ending once the player enters this trigger. It stops the mammoth's audio,
 * hands this object's AudioSource to MusicManager, shows an optional looping dream movie and dims
 * the ambient colour and the listed lights. From then on, Update pulls the player across the
 * ground toward the pod as the song progresses and finally locks them inside it. Meanwhile a
 * coroutine waits for the track to end, types out the panel texts, waits for Return and spawns
 * particles for ten seconds before GameManager fades out. _triggered gates both the Update work
 * and any repeat entry.
 */
using System.Linq;
using UnityEngine;

public class SeedBankMammothTrigger : MonoBehaviour
{
	public GameObject Mammoth;
	public GUITexture MammothDream;
    public Color TargetLightsColor = Color.black;
    /// <summary>
    /// Wraps the global ambient light as an instance property so it can be named by the string
    /// "Ambient" in the colorProp config on entry.
    /// </summary>
    public Color Ambient
    {
        get { return RenderSettings.ambientLight; }
        set { RenderSettings.ambientLight = value; }
    }

	public Light[] LightsToDim;

	public GameObject PodGameObject;
	public float PullValueStart;
	public float PullValueEnd = 10f;

	public float TurnOnPodSpotlightPercent = 0.88f;
	public float SetInPodTimePercent = 0.91f;
	private PlayerController _player;
	private DogeItPanel _dogeItPanel;

	public GameObject DogeItParticlePrefab;
	private ParticleSystem _dogeItParticleSystem;
	private bool _triggered;

	private void Start()
	{
		_player = GameObject.FindGameObjectWithTag(Const.Tag.Player).GetComponent<PlayerController>();
		_dogeItPanel = FindObjectOfType<DogeItPanel>();
	}

	private void Update()
	{
		if (_triggered)
		{
			if (Singleton<MusicManager>.Instance.PercentThroughSong >= TurnOnPodSpotlightPercent)
			{
				// The true argument also finds lights on inactive children; only the first one
				// found is switched on.
				var podLights = PodGameObject.GetComponentsInChildren<Light>(true);

				var podLight = podLights.FirstOrDefault();
				if(podLight != null && !podLight.enabled) 
					podLight.enabled = true;
			}

			if (Singleton<MusicManager>.Instance.PercentThroughSong >= SetInPodTimePercent)
			{
				// This runs every frame past the threshold, so the player stays pinned at the
				// pod's origin with gravity and movement off.
				_player.gameObject.transform.parent = PodGameObject.transform;
				_player.gameObject.transform.localPosition = Vector3.zero;
				_player.gameObject.transform.localRotation = Quaternion.identity;
				_player.GetComponent<Rigidbody>().useGravity = false;
				_player.MoveSpeed = 0;
			}
			else
			{
				// Pull speed rises with song progress and is scaled by loudness. For example, with
				// start 0 and end 10 at 50% through, speed is 5; an RmsValue of 0.1 gives a
				// multiplier of 0.4, so the pull is 2 units per second.
				var pullValue = Mathf.Lerp(PullValueStart, PullValueEnd,Singleton<MusicManager>.Instance.PercentThroughSong);
				var direction = PodGameObject.transform.position - _player.transform.position;
				// Zeroing y keeps the pull horizontal; if the player stands straight above the
				// pod, the vector normalizes to zero and nothing moves.
				direction.y = 0;
				direction.Normalize();

				// multiply by Rms Value
				var rmsMultiplier = Mathf.Clamp(Singleton<MusicManager>.Instance.RmsValue*3f+0.1f,0,1);
			
				pullValue *= rmsMultiplier;

				_player.gameObject.transform.position += direction*pullValue * Time.deltaTime;
			}
		}
	}

	private void OnTriggerEnter(Collider c)
	{
		if (!_triggered && c.gameObject.CompareTag(Const.Tag.Player))
		{
			Mammoth.GetComponent<AudioSource>().Stop();
			Singleton<MusicManager>.Instance.PlayTrack(gameObject.GetComponent<AudioSource>());
			StartCoroutine(FadeToNextSceneEnumerator());
			if (MammothDream != null)
			{
				MammothDream.gameObject.SetActive(true);
				var movie = MammothDream.texture as MovieTexture;
				if (movie != null)
				{
					movie.loop = true;
					movie.Play();
				}
			}

            Go.to(this, 1f, new GoTweenConfig().colorProp("Ambient", TargetLightsColor));

            foreach (var l in LightsToDim)
			{
				Go.to(l, 1f, new GoTweenConfig().floatProp("intensity", 0));
			}

			// Set only after all the one-time effects have started, so any later entry is ignored
			// and Update begins the pull.
			_triggered = true;
		}
	}

	private System.Collections.IEnumerator FadeToNextSceneEnumerator()
	{
		var audioSource = gameObject.GetComponent<AudioSource>();
		while (audioSource.isPlaying && audioSource.time < audioSource.clip.length - 0.05f) yield return null;
		_dogeItPanel.TitleText.TypeOut = true;
		yield return new WaitForSeconds(_dogeItPanel.TitleText.UncorruptTime);
		yield return new WaitForSeconds(1f);
		_dogeItPanel.DogeItText.TypeOut = true;
		yield return new WaitForSeconds(_dogeItPanel.DogeItText.UncorruptTime);
		while (!Input.GetKeyDown(KeyCode.Return)) yield return null;

		_dogeItPanel.gameObject.SetActive(false);

		var timer = 0f;
		var particleTimer = 0f;

		while (timer < 10f)
		{
			timer += Time.deltaTime;

			// Spawns a new particle object at the player when none exists yet or the previous
			// one's duration has passed. Its EndPitch is raised with elapsed time, for example 1.5
			// times at 5 s and nearly 2 times near the 10 s end.
			if (_dogeItParticleSystem == null || particleTimer > _dogeItParticleSystem.duration)
			{
				particleTimer = 0f;
				var particleObject = (GameObject) Instantiate(DogeItParticlePrefab, _player.transform.position,
					DogeItParticlePrefab.transform.rotation);
				_dogeItParticleSystem = particleObject.GetComponent<ParticleSystem>();
				var dogeParticle = particleObject.GetComponent<DogeParticle>();
				dogeParticle.EndPitch *= 1f + timer/10f;
			}

			particleTimer += Time.deltaTime;

			yield return null;
		}

		Singleton<GameManager>.Instance.FadeOut();
	}
}
