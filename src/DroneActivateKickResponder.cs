/*
 * Spawns a drone when kicked or after TimeLimit seconds. Update counts time and calls Kick itself.
 * Kick places a copy of DronePrefab at this object's position with a random yaw, restarts the
 * scene's music track through MusicManager using the SceneInfo track and beat offset, and then
 * destroys this object.
 */
using UnityEngine;

public class DroneActivateKickResponder : AbstractKickResponder
{
    public GameObject DronePrefab;
    public float TimeLimit = 30;
    private float _timer;

    public void Update()
    {
        _timer += Time.deltaTime;
        if (_timer > TimeLimit)
        {
            Kick(Vector3.forward);//Give us some speed
        }
    }

    public override void Kick(Vector3 kickVelocity)
    {
        if (DronePrefab != null)
        {
            // Random rotation about the vertical axis, from 0 to 360 degrees.
            Quaternion newRotation = Quaternion.AngleAxis(UnityEngine.Random.value * 360, Vector3.up);
            GameObject newDrone = GameObject.Instantiate(DronePrefab) as GameObject;
            if (newDrone != null)
            {
                newDrone.transform.position = gameObject.transform.position;
                newDrone.transform.rotation = newRotation;
            }

            Singleton<MusicManager>.Instance.PlaySceneTrack(
                Singleton<SceneInfo>.Instance.SceneTrack,
                Singleton<SceneInfo>.Instance.SceneTrackBeatOffset);

            Destroy(gameObject);
        }
    }

    public override bool CanBeKicked()
    {
        return true;
    }
}
