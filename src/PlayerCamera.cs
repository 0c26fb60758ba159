using UnityEngine;

/// <summary>
/// Follows Target from behind along the camera's own forward, keeping the camera's rotation. The
/// distance can be moved between the zoomed-in and gameplay distances over time.
/// </summary>
public class PlayerCamera : MonoBehaviour
{
    public GameObject Target;
    public float ZoomInDistance = 5f;
    public float GameplayDistance = 20f;

    private float _currDistance;
    private float _fromDistance;
    private float _toDistance;
    private float _moveTime;
    private float _moveTimer;

    private void Awake()
    {
        _currDistance = GameplayDistance;
        _toDistance = GameplayDistance;
    }

    /// <summary>
    /// Moves the current distance to the given one over time seconds, at once when time <= 0.
    /// </summary>
    public void SetCurrDistance(float distance, float time)
    {
        _fromDistance = _currDistance;
        _toDistance = distance;
        _moveTime = time;
        _moveTimer = 0f;
        if (time <= 0f)
        {
            _currDistance = distance;
        }
    }

    private void LateUpdate()
    {
        if (_currDistance != _toDistance)
        {
            _moveTimer += Time.deltaTime;
            float t = _moveTime > 0f ? Mathf.Clamp01(_moveTimer / _moveTime) : 1f;
            _currDistance = Mathf.Lerp(_fromDistance, _toDistance, t);
        }

        if (Target != null)
        {
            transform.position = Target.transform.position - transform.forward * _currDistance;
        }
    }
}
