using UnityEngine;

public class CarryableObject : MonoBehaviour {

	public bool Carried { get; private set; }
	public EntityController Carrier { get; private set; }
	private int _layer;

	/// <summary>
	/// While carried, physics and collisions are switched off so the object follows its carrier.
	/// </summary>
	public virtual void SetCarried(bool carried, EntityController carrier)	{
		Carried = carried;
		Carrier = carrier;

		if (carried)
		{
			if (GetComponent<Collider>() != null)
			{
				GetComponent<Collider> ().enabled = false;
				// The layer is only changed when a collider exists, and it is put back on
				// release.
				_layer = gameObject.layer;
				gameObject.layer = Const.Layer.Offscreen;
			}
			if (GetComponent<Rigidbody> () != null)
			{
				GetComponent<Rigidbody> ().isKinematic = true;
			}
		}
		else
		{
			if (GetComponent<Collider>() != null)
			{
				GetComponent<Collider> ().enabled = true;
				gameObject.layer = _layer;
			}
			if (GetComponent<Rigidbody>() != null)
			{
				GetComponent<Rigidbody> ().isKinematic = false;
			}
		}
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {


	}
}
