/*
 * Lazily finds the scene's one component of type T and caches it in a static field per T. It never
 * creates one: when none exists it logs an error and returns null.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	/// <summary>
	/// Access singleton instance through this propriety.
	/// </summary>
	public static T Instance
	{
		get
		{
			// Unity's null check also treats a destroyed instance as null, so the lookup runs
			// again.
			if (_instance == null)
			{
				_instance = (T) FindObjectOfType(typeof (T));

				if (_instance == null)
				{
					Debug.LogError("An instance of " + typeof (T) + " is needed in the scene, but there is none.");
				}
			}

			return _instance;
		}
	}
}
