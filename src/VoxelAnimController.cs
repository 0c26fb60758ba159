/*
 * Builds voxel animations from inspector data and plays one at a time. Start removes the
 * placeholder visual and creates a VoxelAnimation for each VoxelAnimInfo. Each animation loads its
 * frame objects as children of this object and adds them, with their materials, to shared lists,
 * so colour and scale calls reach every frame of every animation. Idle then starts at a random
 * point, and Update forwards each frame to whichever animation is current.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VoxelAnimInfo
{
    public AnimId AnimId;
    public string AnimFolder;
    public float AnimFps = 12;
    public bool Looping = false;
	public float ActionTime = 0;
    public SphereCollider Collider = null;
    public float Damage = 0;
    public AudioSource Sound = null;
    public float SoundPlayDelay = 0;
}

public class VoxelAnimController : MonoBehaviour
{
    public GameObject PlaceholderVisual;
    public VoxelAnimInfo[] VoxelAnimInfo;

    private VoxelAnimation[] _voxelAnimations;
    private List<Material> _materialList;
    private List<GameObject> _frameList;
	
	public AnimId ActiveAnimId
	{
	    // Reports None until an animation has been played.
	    get { return CurrAnimation != null ? CurrAnimation.AnimId : AnimId.None; }
	}

    public VoxelAnimation CurrAnimation { get; private set; }

    // Use this for initialization
    public virtual void Start()
    {
        _materialList = new List<Material>();
        _frameList = new List<GameObject>();

        if (PlaceholderVisual != null)
        {
            Destroy(PlaceholderVisual);
            PlaceholderVisual = null;
        }

        // This array is what HasAnimation checks, so it stays null until Start runs.
        _voxelAnimations = new VoxelAnimation[VoxelAnimInfo.Length];
      
        var idx = 0;
        foreach (var voxelAnimInfo in VoxelAnimInfo)
        {
            _voxelAnimations[idx] = new VoxelAnimation();
            _voxelAnimations[idx].Load(voxelAnimInfo, gameObject, _frameList, _materialList);

            idx++;
        }
		
		// Starts Idle at a random offset within its length. For example, a 2 s clip with
		// Random.value 0.25 starts 0.5 s in.
		if (HasAnimation(AnimId.Idle))
			PlayAnimation(AnimId.Idle, GetAnimation(AnimId.Idle).Length * Random.value);
    }
	
	public void SetMaterialColor(Color color)
	{
		// Covers every frame's material, not just the current animation's, so the colour still
		// applies after switching animations.
		foreach (var material in _materialList)
			material.SetColor("_Color", color);
	}
	
	public Color GetMaterialColor()
	{
		var color = Color.white;
		// Reads only the first material and returns white when none are loaded.
		var material = _materialList.FirstOrDefault();
		if (material != null)
			color = material.GetColor("_Color");
		
		return color;
	}

    public void SetScale(Vector3 scale)
    {
        foreach (var frame in _frameList)
        {
            frame.transform.localScale = scale;
        }
    }

    public virtual void Update ()
	{
        if (CurrAnimation != null)
            CurrAnimation.Update();
	}

    public void PlayAnimation(AnimId animId, float seekInTime = 0)
    {
        // Stops the current animation before searching. If no id matches, the old animation stays
        // in CurrAnimation but stopped.
        if (CurrAnimation != null)
            CurrAnimation.Stop();

        foreach (var voxelAnimation in _voxelAnimations)
        {
            // The first animation whose id matches wins.
            if (voxelAnimation.AnimId == animId)
            {
                voxelAnimation.Play(seekInTime);
                CurrAnimation = voxelAnimation;
                break;
            }
        }
    }

    public bool HasAnimation(AnimId animId)
    {
        // None before Start has loaded them (a state may be entered before Start).
        if (_voxelAnimations == null)
        {
            return false;
        }
        foreach (var voxelAnimation in _voxelAnimations)
        {
            if (voxelAnimation.AnimId == animId)
            {
                return true;
            }
        }
        return false;
    }

    public VoxelAnimation GetAnimation(AnimId animId)
    {
        foreach (var voxelAnimation in _voxelAnimations)
        {
            if (voxelAnimation.AnimId == animId)
            {
                return voxelAnimation;
            }
        }
        // Returns null when no animation has this id.
        return null;
    }
}
