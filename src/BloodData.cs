/*
 * Inspector settings for a row of blood icons: prefab, count, spacing, active and inactive colors,
 * and refill tween timing and scale.
 */
using UnityEngine;

public class BloodData : MonoBehaviour
{

    public GameObject BloodPrefab;
    public int BloodCount = 5;
    public Vector3 BloodArrayPositionOffset = new Vector3(0.5f, 0, 0);

    public Color BloodActiveColor = new Color(1, 1, 1, 1);
    public Color BloodInactiveColor = new Color(0.5f, 0.5f, 0.5f, .5f);
    public float RefillTweenDuration = 1f;
    public float RefillTweenScale = 2f;


}
