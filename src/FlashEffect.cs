/*
 * Tints the VoxelAnimController's material from white toward TargetColor and back over MaxTime
 * seconds. It then restores white and removes only this component. EntityController adds one on
 * each non-lethal hit.
 */
using UnityEngine;

public class FlashEffect : MonoBehaviour
{
    public Color TargetColor;
    public float MaxTime = 0.5f;
    private float _timer;
    private VoxelAnimController _voxelAnimController;

    void Start()
    {
        _voxelAnimController = gameObject.GetComponent<VoxelAnimController>();
    }

    // Update is called once per frame
    void Update()
    {
        _timer += Time.deltaTime;
        float progress = _timer/MaxTime;

        if (progress >= 1f)
        {
            if (_voxelAnimController != null)
            {
                _voxelAnimController.SetMaterialColor(Color.white);
            }
            Destroy(this);
        }
        else
        {
            // Smoothed progress is folded by PingPong and doubled into a rise and fall: 0.25 gives
            // 0.5, 0.5 gives 1 (full TargetColor), and 0.75 gives 0.5.
            progress = Util.HermiteSmooth(progress);

            progress = Mathf.PingPong(progress, 0.5f);
            progress *= 2f;

            Color sourceColor = Color.white;
            Color flashColor = Color.Lerp(sourceColor, TargetColor, progress);

            if (_voxelAnimController != null)
            {
                _voxelAnimController.SetMaterialColor(flashColor);
            }
        }
    }
}
