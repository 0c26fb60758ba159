using UnityEngine;
using UnityEngine.UI;

public class DogeItPanel : MonoBehaviour
{
	/// <summary>
	/// Only holds the two text references; this class never drives them itself.
	/// </summary>
	public TypeOutText		TitleText;
	public TypeOutText		DogeItText;
	// Use this for initialization
	void					Start () 
	{
		
	}
	
	// Update is called once per frame
	void					Update () 
	{
		
	}
}
