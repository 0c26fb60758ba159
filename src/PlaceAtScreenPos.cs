using UnityEngine;
 
public class PlaceAtScreenPos : MonoBehaviour {
 
    public RectTransform CanvasRectTransform;
    public RectTransform AttachRectTransform;
    public Camera Camera;
 
    // Use this for initialization
    void Start () {
 
        UpdatePos();
    }

    void UpdatePos()
    {
        var pos = AttachRectTransform.position;
        // Places the object 5 units along negative z from the UI element's world position, e.g. z
        // 0 becomes -5.
        pos.z -= 5f;
        transform.position = pos;
    }
	
	// Update is called once per frame
	void Update () {
        UpdatePos();
	}
}
