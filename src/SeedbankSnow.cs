/*
 * Keeps this snow emitter over the player on x and z while keeping its own height; it stays put if
 * no player was found.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class SeedbankSnow : MonoBehaviour
{
    private GameObject _player;

    private void Start()
    {
        _player = GameObject.FindGameObjectWithTag(Const.Tag.Player);
    }

    private void Update()
    {
        if (_player != null)
        {
            transform.position = new Vector3(_player.transform.position.x, transform.position.y, _player.transform.position.z);
        }
    }
}
