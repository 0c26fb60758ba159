/*
 * Fits the camera's viewport to a fixed aspect ratio, adding black bars on the sides or top and
 * bottom, and converts screen and mouse values into that viewport. Awake copies the inspector
 * settings into static fields, stores the camera and calls SetCamera. The static properties read
 * that stored camera, so they need Awake to have found one first.
 */
using System;
using UnityEngine;

public class AspectUtility : MonoBehaviour {
    
    public float WantedAspectRatio = 16f/9;
    public bool LandscapeModeOnly = true;
    public static bool StaticLandscapeModeOnly = true;
    /// <summary>
    /// Static copy of WantedAspectRatio, so the static SetCamera can run without an instance.
    /// </summary>
    static float _wantedAspectRatio;
     
    static Camera _cam;
    static Camera _backgroundCam;

	    void Awake(){
        StaticLandscapeModeOnly = LandscapeModeOnly;
		_cam = GetComponent<Camera>();
		if(!_cam) {
			_cam = Camera.main;
			Debug.Log("Setting the main camera " + (_cam ? _cam.name : "(none)"));
		} else {
			Debug.Log("Setting the main camera " + _cam.name);
		}
        
        if(!_cam) {
             Debug.LogError("No camera available"); 
             return;
        }
        
        _wantedAspectRatio = WantedAspectRatio;
        
        SetCamera();
    }
     
    public static void SetCamera()
    {
        float currentAspectRatio = 0;
        
        if(Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight){
            Debug.Log("Landscape detected...");
            currentAspectRatio = (float)Screen.width/Screen.height;
        } else {
            Debug.Log("Portrait detected...?");
            // With landscape-only set, a tall portrait screen's ratio is inverted so it is handled
            // as landscape.
            if(Screen.height > Screen.width && StaticLandscapeModeOnly) {
                currentAspectRatio = (float)Screen.height/Screen.width;
            } else {
                currentAspectRatio = (float)Screen.width/Screen.height;
            }
        }
                
        Debug.Log("currentAspectRatio = " + currentAspectRatio + ", wantedAspectRatio = " + _wantedAspectRatio); 
                

        // Both ratios are cut to two decimals before comparing. So 1920x1080 (1.777… becomes 1.77)
        // matches 16:9, uses the full viewport and drops the background camera.
        if(Math.Abs((int)(currentAspectRatio * 100) / 100f - (int)(_wantedAspectRatio * 100) / 100f) < Mathf.Epsilon)
        {
            _cam.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
            if(_backgroundCam)
            {
                Destroy(_backgroundCam.gameObject);
            }
            return;
        }
     
        // Wider screen: 2560x1080 is about 2.37, so inset = 1 − 1.78/2.37 ≈ 0.25 and the viewport
        // spans x 0.125 to 0.875, with bars left and right.
        if(currentAspectRatio > _wantedAspectRatio)
        {
            float inset = 1.0f - _wantedAspectRatio/currentAspectRatio;
            _cam.rect = new Rect(inset/2, 0.0f, 1.0f - inset, 1.0f);
        }
        else 
        {
            // Taller screen: 4:3 gives inset = 1 − 1.33/1.78 ≈ 0.25, so the viewport starts at y
            // 0.125 with height 0.75, with bars top and bottom.
            float inset = 1.0f - currentAspectRatio / _wantedAspectRatio;
            _cam.rect = new Rect(0.0f, inset/2, 1.0f, 1.0f - inset);
        }
        
        if(!_backgroundCam)
        {
            // The extra camera renders first (lowest depth), draws no layers (culling mask 0) and
            // only clears to black, which fills the bars.
            _backgroundCam = new GameObject("BackgroundCam", typeof(Camera)).GetComponent<Camera>();
            _backgroundCam.depth = int.MinValue;
            _backgroundCam.clearFlags = CameraClearFlags.SolidColor;
            _backgroundCam.backgroundColor = Color.black;
            _backgroundCam.cullingMask = 0;
        }
    }
    
    /// <summary>
    /// These turn the normalized viewport rect into whole pixels, truncating fractions.
    /// </summary>
    public static int ScreenHeight
    {
        get
        {
            return (int)(Screen.height * _cam.rect.height); 
        }
    }

    public static int ScreenWidth
    {
        get
        {
            return (int)(Screen.width * _cam.rect.width); 
        }
    }        
    
    public static int XOffset
    {
        get
        {
            return (int)(Screen.width * _cam.rect.x);
        }
    }
    
    public static int YOffset
    {
        get
        {
            return (int)(Screen.height * _cam.rect.y);
        }
    }

    public static Rect ScreenRect
    {
        get
        {
            return new Rect( _cam.rect.x * Screen.width, _cam.rect.y * Screen.height,  _cam.rect.width * Screen.width,  _cam.rect.height * Screen.height);
        }
    }

    public static Vector3 MousePosition
    {
        get
        {
            // Shifts the mouse so (0,0) is the viewport's lower-left corner rather than the
            // screen's.
            Vector3 ret = Input.mousePosition;
            ret.y -= (int)(_cam.rect.y * Screen.height);
            ret.x -= (int)(_cam.rect.x * Screen.width);
            return ret;
        }
    }

    public static Vector2 GuiMousePosition
    {
        get
        {
            // Clamps the GUI event position into the viewport's pixel bounds without moving its
            // origin. Event.current is only set during GUI callbacks.
            Vector2 ret = Event.current.mousePosition;
            ret.y = Mathf.Clamp(ret.y, _cam.rect.y * Screen.height, _cam.rect.y * Screen.height + _cam.rect.height * Screen.height);
            ret.x = Mathf.Clamp(ret.x, _cam.rect.x * Screen.width, _cam.rect.x * Screen.width + _cam.rect.width * Screen.width);
            return ret;
        }
    }




}
