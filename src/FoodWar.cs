/*
 * The War and Peace buttons switch between two states, changing the label, music and spin speed.
 * Each frame the music's RMS level is smoothed into a position on the color correction ramp. The
 * background and text are colored from opposite ends of the ramp, so they contrast.
 */
using UnityEngine;
using UnityEngine.UI;

public class FoodWar : MonoBehaviour
{
    public AudioSource WarAudio;
    public AudioSource PeaceAudio;
    public Image BackgroundImage;
    public Text Text;
    public string WarText = "FOOD WAR IN PROGRESS";
    public string PeaceText = "FOOD WAR NOT IN PROGRESS";
    public RotateEffect RotateEffect;
    public float PeaceRotation = 180;
    public float WarRotation = 450;

    float _currRampSampleOffset;
    bool _foodWar;
    Texture2D _rampTexture;

    public Renderer RendererToColourize;

    // Use this for initialization
    void Start()
    {
        // Starting in Peace plays the peace track and pauses the war one.
        Peace();

        var colCorr = FindObjectOfType(typeof(ColorCorrectionEffect)) as ColorCorrectionEffect;
        if (colCorr != null)
        {
            // GetPixel needs a readable ramp texture. Without a ColorCorrectionEffect, the colors
            // are left alone.
            _rampTexture = colCorr.textureRamp as Texture2D;
        }


    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("War"))
        {
            War();
        }
        else if (Input.GetButtonDown("Peace"))
        {
            Peace();
        }

        // RMS is tripled and clamped: 0.2 becomes 0.6, and anything above about 0.33 becomes 1.
        float currRmsPercent = Mathf.Clamp(Singleton<MusicManager>.Instance.RmsValue * 3f, 0f, 1f);
        if (_rampTexture)
        {
            int foregroundRampSampleOffset;
            int backgroundRampSampleOffset;

                        if (_foodWar)
            {
                // SmoothStep clamps its last argument to 0–1. War uses a step five times larger
                // than peace, and a long frame can jump straight to the target.
                _currRampSampleOffset = Mathf.SmoothStep(_currRampSampleOffset, currRmsPercent, 10 * Time.deltaTime);
                // 0.6 maps to column 153, leaving 102 for the other side. In war the text takes
                // the higher column; in peace the background does.
                foregroundRampSampleOffset = Mathf.FloorToInt(_currRampSampleOffset * 255.999f);
                backgroundRampSampleOffset = 255 - foregroundRampSampleOffset;
            }
            else
            {
                _currRampSampleOffset = Mathf.SmoothStep(_currRampSampleOffset, currRmsPercent, 2 * Time.deltaTime);
                backgroundRampSampleOffset = Mathf.FloorToInt(_currRampSampleOffset * 255.999f);
                foregroundRampSampleOffset = 255 - backgroundRampSampleOffset;
            }

            BackgroundImage.color = _rampTexture.GetPixel(backgroundRampSampleOffset, 0);
            Text.color = _rampTexture.GetPixel(foregroundRampSampleOffset, 0);

            if (RendererToColourize != null)
            {
                RendererToColourize.material.color = Text.color;
            }
        }
    }

    void War()
    {
        Text.text = WarText;

        if (PeaceAudio != null)
        {
            PeaceAudio.Stop();
        }

        if (WarAudio != null)
        {
            // UnPause resumes the war track where it stopped, while Peace calls Play, which
            // restarts its track.
            WarAudio.UnPause();
        }

        _foodWar = true;
        if (RotateEffect != null)
        {
            RotateEffect.RotationPerSec = WarRotation;
        }
    }

    void Peace()
    {
        Text.text = PeaceText;

        if (PeaceAudio != null)
        {
            PeaceAudio.Play();
        }

        if (WarAudio != null)
        {
            WarAudio.Pause();
        }

        _foodWar = false;
        if (RotateEffect != null)
        {
            RotateEffect.RotationPerSec = PeaceRotation;
        }
    }
}
