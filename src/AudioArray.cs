using UnityEngine;

public class AudioArray : MonoBehaviour
{

    public AudioClip[] AudioClipArray;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Does nothing when no clips are set; needs an AudioSource on this GameObject.
    /// </summary>
    public void PlayRandomAudio()
    {
        if (AudioClipArray != null && AudioClipArray.Length > 0)
        {
            // The int overload of Random.Range excludes the max, so every index is valid.
            GetComponent<AudioSource>().clip = AudioClipArray[Random.Range(0, AudioClipArray.Length)];
            GetComponent<AudioSource>().Play();
        }
    }


    // Update is called once per frame
    void Update()
    {

    }
}
