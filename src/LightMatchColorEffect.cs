using UnityEngine;

public class LightMatchColorEffect : MonoBehaviour
{
	public VoxelAnimController	VoxelAnimController;

	private Light _light;

	// Use this for initialization
	void Start()
	{
		_light = gameObject.GetComponent<Light>();
	}
	
	// Update is called once per frame
	void Update()
	{
		if( VoxelAnimController != null && _light != null )
		{
			// Copies the referenced controller's material colour every frame; both references must
			// be set for anything to happen.
			_light.color = VoxelAnimController.GetMaterialColor();
		}
	}
}
