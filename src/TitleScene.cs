/*
 * On Space, Return or a left mouse click, loads the level given by SceneInfo's NextLevel.
 */
using UnityEngine;

public class TitleScene : MonoBehaviour
{
	private void Start()
	{

	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetMouseButtonDown(0))
		{
			Application.LoadLevel(Singleton<SceneInfo>.Instance.NextLevel);
		}
	}
}
