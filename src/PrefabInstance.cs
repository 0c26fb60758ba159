using UnityEngine;

/// <summary>
/// Keeps the prefab this object came from alongside its index.
/// </summary>
[ExecuteInEditMode]
public class PrefabInstance : MonoBehaviour
{
	public GameObject Prefab;

	public int Index; //used for identifying in a list of tiles

}
