/*
 * At startup, scatters SpawnCount copies of each CreatureInfo prefab across the ground, at least
 * 15 units from the origin. It then spawns one glob per starting weapon near the origin. Spawned
 * objects become children of this manager.
 */
using UnityEngine;

public class CreatureManager : Singleton<CreatureManager>
{
    public CreatureInfo[] CreatureInfo;
    public GameObject GlobPrefab;
    public GameObject[] GlobWeaponPrefabs;
    public GameObject[] StartingGlobWeapons;

    GameObject _ground;

    // Use this for initialization
    void Start()
    {
        _ground = GameObject.FindGameObjectWithTag(Const.Tag.Ground);

        foreach (var info in CreatureInfo)
        {
            for (var i = 0; i < info.SpawnCount; i++)
            {
                // Ground localScale sets the range: a scale of 50 on x gives x between -50 and 50.
                Vector3 randomPosition = new Vector3(Random.Range(-1f, 1f) * _ground.transform.localScale.x, 0,
                    Random.Range(-1f, 1f) * _ground.transform.localScale.z);
                // Points inside radius 15 are pushed out to it: (3,0,4) has length 5 and is scaled
                // by 3 to (9,0,12). A point at the origin goes to (15,0,0).
                if (randomPosition.magnitude < 15)
                {
                    if (Mathf.Abs (randomPosition.magnitude) > 0.01f) {
                        randomPosition *= 15f / randomPosition.magnitude;
                    } else {
                        randomPosition = new Vector3(15f, 0, 0);
                    }
                }

                Quaternion randomRotation = Quaternion.AngleAxis(Random.value * 360, Vector3.up);

				GameObject go = Instantiate(info.Prefab) as GameObject;

				if (go != null) {
					go.transform.parent = this.transform;
					// Adding the prefab's own local position keeps its authored offset, such as
					// its height.
					go.transform.position = randomPosition + info.Prefab.transform.localPosition;
					go.transform.rotation = randomRotation;
				}
            }
        }

        foreach (var startingGlob in StartingGlobWeapons)
        {
            // IndexOf gives -1 when a starting weapon is not in GlobWeaponPrefabs.
            SpawnGlob(Vector3.zero, System.Array.IndexOf(GlobWeaponPrefabs, startingGlob));
        }
    }

    public void SpawnGlob(Vector3 position, int weaponIdx = -1)
    {
        // Each glob is jittered up to 2.5 units on x and z and gets a random yaw.
        position += new Vector3(Random.Range(-1f, 1f) * 2.5f, 0,
                    Random.Range(-1f, 1f) * 2.5f);

        Quaternion randomRotation = Quaternion.AngleAxis(Random.value * 360, Vector3.up);
        GameObject glob = Instantiate(GlobPrefab) as GameObject;

        if (glob != null)
        {
			glob.transform.parent = this.transform;
            glob.transform.position = position;
            glob.transform.rotation = randomRotation;
        }
    }
}
