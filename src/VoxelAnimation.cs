/*
 * Holds one animation as a set of pre-instantiated frame objects, showing one active frame at a
 * time. Load copies the settings, creates every prefab from a Resources folder as an inactive
 * child, and adds it to the caller's frame and material lists. Play sets the start frame from a
 * seek time and plays the sound. Each Update then advances a fractional frame counter by fps and
 * switches the active frame, wrapping or stopping at the end. Stop hides the current frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class VoxelAnimation
{
    public AnimId AnimId;
    public float AnimFps = 12;
    public bool Looping = false;
	public float ActionTime = 0;
    public float BaseFps { get; private set; }
    public bool Finished { get; private set; }
    public SphereCollider Collider = null;
    public float Damage = 0;
    public AudioSource Sound = null;
    public float SoundPlayDelay = 0;

    /// <summary>
    /// Duration in seconds, for example 24 frames at 12 fps gives 2 s; 0 when there are no frames
    /// or the fps is not positive.
    /// </summary>
    public float Length
    {
        get
        {
            if (_animFrames != null && AnimFps > 0)
                return _animFrames.Length/AnimFps;
            
            return 0;
        }
    }

    private int _currFrame;
    private float _frameTimer;
    private GameObject[] _animFrames;
    private bool _playing;

    // Use this for initialization
    private void Awake () 
	{
	}
	
    public void Load(VoxelAnimInfo voxelAnimInfo, GameObject parentGameObject, List<GameObject> frameList, List<Material> materialList)
    {
        AnimId = voxelAnimInfo.AnimId;
        // BaseFps keeps the loaded rate even if the public AnimFps is changed later.
        BaseFps = AnimFps = voxelAnimInfo.AnimFps;
        Looping = voxelAnimInfo.Looping;
		ActionTime = voxelAnimInfo.ActionTime;
        Collider = voxelAnimInfo.Collider;
        Damage = voxelAnimInfo.Damage;
        Sound = voxelAnimInfo.Sound;
        SoundPlayDelay = voxelAnimInfo.SoundPlayDelay;

        // Frames are shown in the order LoadAll returns them; an empty folder logs an error and
        // leaves Length at 0.
        var frames = Resources.LoadAll<GameObject>(voxelAnimInfo.AnimFolder);
        if (frames.Length > 0)
        {
            _animFrames = new GameObject[frames.Length];

            var idx = 0;
            foreach (var frame in frames)
            {
                _animFrames[idx] = (GameObject)Object.Instantiate(frame, parentGameObject.transform.position, parentGameObject.transform.rotation);
                _animFrames[idx].transform.parent = parentGameObject.transform;
                // Keeps each prefab's own local offset relative to the parent.
                _animFrames[idx].transform.localPosition = frame.transform.localPosition;

                frameList.Add(_animFrames[idx]);
                // Takes the material of the first Renderer found under each frame.
                materialList.Add(_animFrames[idx].GetComponentInChildren<Renderer>().material);
                _animFrames[idx].SetActive(false);
                idx++;
            }
        }
        else
        {
            Debug.LogError("VoxelAnimation::Load - no Anim Frames found in folder:" + voxelAnimInfo.AnimFolder);
        }
    }

    private void Start()
    {
    }

    public void Update()
    {
        if (_playing && Finished == false)
        {
            // The counter counts frames, not seconds. At 12 fps and a 0.05 s step it moves 0.6
            // frames.
            _frameTimer += Time.deltaTime*AnimFps;

            var newFrameIdx = (int)_frameTimer;
            if (newFrameIdx >= _animFrames.Length)
            {
                if (Looping)
                {
                    // Looping wraps the index, so a counter of 25 with 10 frames shows frame 5;
                    // without looping it holds the last frame and sets Finished, which halts later
                    // updates.
                    newFrameIdx %= _animFrames.Length;
                }
                else
                {
                    newFrameIdx = _animFrames.Length - 1;
                    Finished = true;
                }
            }
            
            // Frames are toggled only when the whole-frame index changes.
            if (newFrameIdx != _currFrame)
            {
                _animFrames[_currFrame].SetActive(false);
                _currFrame = newFrameIdx;
                _animFrames[_currFrame].SetActive(true);
            }
        }
    }

    public void Stop()
    {
        // Only looping sounds are cut off; one-shot sounds finish on their own.
        if(Sound != null && Sound.loop)
            Sound.Stop();
        _animFrames[_currFrame].SetActive(false);
        _playing = false;
    }

    public void Play(float seekInTime = 0)
    {
        _playing = true;
        Finished = false;
        _frameTimer = seekInTime * AnimFps; 
	    // Seeking converts seconds to a frame. For example, 1.5 s at 12 fps with 10 frames gives
	    // 18, and 18 mod 10 is frame 8.
	    _currFrame = (int)_frameTimer % _animFrames.Length;
        _animFrames[_currFrame].SetActive(true);

        if (Sound != null)
            Sound.PlayDelayed(SoundPlayDelay);
    }
}
